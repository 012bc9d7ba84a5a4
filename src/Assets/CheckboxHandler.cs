using UnityEngine;
using UnityEngine.UI;

// The value that a checkbox sends while it is ticked.
public class CheckboxHandler : MonoBehaviour {

    string value;

    public void setValue(string value) {
        this.value = value;
    }

    public string getValue() {
        return GetComponent<Toggle> ().isOn ? value : null;
    }
}
