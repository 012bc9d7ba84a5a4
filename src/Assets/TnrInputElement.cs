/*
 * Exposes each form element's key, which is its GameObject's name, and its value, read from the
 * component that matches current. Switch and Slider share one reading, the slider value as a
 * rounded whole number, so 2.6 gives "3". Uploadfile has no text value and counts as binary only
 * while setParameter holds bytes.
 */
using UnityEngine;
using UnityEngine.UI;

// The part of each form element that the submit button reads: its name and its value.
public class TnrInputElement : MonoBehaviour {

    public enum inputElementList { Hidden, Inputbox, Checkbox, Switch, Slider, Select, Uploadfile }

    public inputElementList current;

    public string getKey() {
        return gameObject.name;
    }

    public string getValue() {
        switch (current) {
        case inputElementList.Hidden: return GetComponent<Text> ().text;
        case inputElementList.Inputbox: return GetComponent<InputField> ().text;
        case inputElementList.Checkbox: return GetComponent<CheckboxHandler> ().getValue ();
        case inputElementList.Switch:
        case inputElementList.Slider: return GetComponent<Slider> ().value.ToString ("f0");
        case inputElementList.Select: return GetComponent<dropdownHandler> ().getValue (GetComponent<Dropdown> ().value);
        }
        return null;
    }

    public bool isBinary() {
        return current == inputElementList.Uploadfile && getBinary () != null;
    }

    public byte[] getBinary() {
        return GetComponent<setParameter> ().getVariable ();
    }
}
