/*
 * Keeps a bar's fill width and its "cur / max" text in step with min, max and cur. Each setter
 * stores one value and redraws at once. After startRefilling gets a positive speed, Update raises
 * cur by speed per second, capped at max, and stops once cur reaches max.
 */
using UnityEngine;
using UnityEngine.UI;

// A bar whose fill, label and "cur / max" text follow its values; refilling raises cur by speed each second up to max.
public class InputBarManager : MonoBehaviour {

    public Image fill;
    public Text label;
    public Text valueText;

    float min;
    float max;
    float cur;
    float refillSpeed;

    void Update() {
        if (refillSpeed > 0 && cur < max) {
            setCur (Mathf.Min (cur + refillSpeed * Time.deltaTime, max));
        }
    }

    public void setMin(float value) {
        min = value;
        show ();
    }

    public void setMax(float value) {
        max = value;
        show ();
    }

    public void setCur(float value) {
        cur = value;
        show ();
    }

    public void setColor(Color color) {
        fill.color = color;
    }

    public void setLabel(string text) {
        label.text = text;
    }

    public void labelActive(bool active) {
        label.gameObject.SetActive (active);
    }

    public void valueActive(bool active) {
        valueText.gameObject.SetActive (active);
    }

    public void setHeight(float height) {
        RectTransform rt = GetComponent<RectTransform> ();
        rt.sizeDelta = new Vector2 (rt.sizeDelta.x, height);
    }

    public void startRefilling(float speed) {
        refillSpeed = speed;
    }

    void show() {
        // With min 0, max 50 and cur 20 this gives 0.4, so the fill's right anchor sits at 40% of
        // the bar; an empty or inverted range gives 0 instead of dividing by zero.
        float part = max > min ? (cur - min) / (max - min) : 0;
        fill.GetComponent<RectTransform> ().anchorMax = new Vector2 (part, 1);
        valueText.text = Mathf.Floor (cur) + " / " + max;
    }
}
