using UnityEngine;
using UnityEngine.UI;

// A message bubble: header, text, more content in contentGroup, and mainBtn that closes it.
public class bubbleMessageHandler : MonoBehaviour {

    public Text header;
    public Text mainText;
    public Button mainBtn;
    public GameObject contentGroup;

    void Start() {
        mainBtn.onClick.AddListener (delegate() {
            Destroy (gameObject);
        });
    }

    public void setHeader(string text) {
        header.text = text;
    }

    public void setMain(string text) {
        mainText.text = text;
    }

    public void setBtnText(string text) {
        mainBtn.GetComponentInChildren<Text> ().text = text;
    }
}
