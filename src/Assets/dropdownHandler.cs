/*
 * Holds an ordered list of strings and returns the one at a given index; an index outside the list
 * throws.
 */
using System.Collections.Generic;
using UnityEngine;

public class dropdownHandler : MonoBehaviour {

    public string key;
    public List<string> textData = new List<string> ();

    void Start () {
        
    }

    public void addData(string text) {
        textData.Add (text);
    }

    public string getValue(int value) {
        return textData [value];
    }
}
