/*
 * Shows a fading loading overlay with a per-second countdown and hides it after the timeout or an
 * explicit stop. startLoading cancels running coroutines, fades the overlay in and starts the
 * countdown; stopLoading fades everything out and deactivates the object once the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class loadPanelController : MonoBehaviour {

    public GameObject outerLoadCircle;
    public GameObject innerLoadCircle;
    public Text loadingText;
    public Text timeoutText;

    int curLoadTime;
    bool isLoading;
    float fadeTime = 0.2f;
    int timeoutSecs = 10;

	// Use this for initialization
	void Start () {
        stopLoading ();
	}

    /// <summary>
    /// With lockScreen false, the backing image fades to zero and stops catching raycasts, so input
    /// reaches the UI beneath while the circles and texts still fade to alpha.
    /// </summary>
    void toggleObjects(float alpha, bool ignoreTimeScale, bool lockScreen = true) {
        if (lockScreen) {
			gameObject.GetComponent<Image> ().CrossFadeAlpha (alpha, fadeTime, ignoreTimeScale);
            gameObject.GetComponent<Image> ().raycastTarget = true;
        } else {
			gameObject.GetComponent<Image> ().CrossFadeAlpha (0, fadeTime, ignoreTimeScale);
            gameObject.GetComponent<Image> ().raycastTarget = false;
        }
		outerLoadCircle.GetComponent<Image> ().CrossFadeAlpha (alpha, fadeTime, ignoreTimeScale);
		innerLoadCircle.GetComponent<Image> ().CrossFadeAlpha (alpha, fadeTime, ignoreTimeScale);
		loadingText.CrossFadeAlpha (alpha, fadeTime, ignoreTimeScale);
		timeoutText.CrossFadeAlpha (alpha, fadeTime, ignoreTimeScale);
    }

    IEnumerator toggleActiveAfterTime(float time, bool toggle) {
        yield return new WaitForSeconds (time);
        gameObject.SetActive (toggle);
    }

    public void startLoading(string loadText, bool lockScreen = true) {
        // Stopping coroutines first cancels a pending deactivation from an earlier stopLoading,
        // which would otherwise switch the panel off mid-load.
        StopAllCoroutines ();
        isLoading = true;
        setLoadText (loadText);
        toggleObjects (1, false, lockScreen);
        gameObject.SetActive (true);
        StartCoroutine (timeoutUpdater ());
    }

    public void setLoadText(string loadText) {
        loadingText.text = loadText;
    }

    /// <summary>
    /// With timeoutSecs 10, the text counts 10 down to 1, one second apart; if loading is still on
    /// after the last wait, stopLoading runs.
    /// </summary>
    public IEnumerator timeoutUpdater() {
        curLoadTime = timeoutSecs;
        while(isLoading && curLoadTime > 0) {
            timeoutText.text = "Timeout in: "+ curLoadTime +" seconds";
            curLoadTime--;
            yield return new WaitForSeconds (1f);
        }
        if (isLoading && curLoadTime <= 0) {
            stopLoading ();
        }
    }
	
    public void stopLoading() {
        isLoading = false;
        toggleObjects (0, false, true);
        // Deactivation waits for fadeTime, so the fade can finish first.
        StartCoroutine (toggleActiveAfterTime(fadeTime, false));
    }
}
