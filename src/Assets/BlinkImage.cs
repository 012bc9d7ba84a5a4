/*
 * Blinks this object's Image: startBlinking runs a coroutine that fades alpha to 0.2 and back to
 * full three times, each fade lasting 0.3 seconds, about 1.8 seconds in all.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

// Lets its Image blink a few times.
public class BlinkImage : MonoBehaviour {

    int blinks = 3;
    float blinkTime = 0.3f;

    public void startBlinking() {
        StartCoroutine (blink ());
    }

    IEnumerator blink() {
        Image image = GetComponent<Image> ();
        for (int i = 0; i < blinks; i++) {
            image.CrossFadeAlpha (0.2f, blinkTime, false);
            yield return new WaitForSeconds (blinkTime);
            image.CrossFadeAlpha (1, blinkTime, false);
            yield return new WaitForSeconds (blinkTime);
        }
    }
}
