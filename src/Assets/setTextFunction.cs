/*
 * Writes a number between fixed prefix and suffix strings into this object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class setTextFunction : MonoBehaviour
{
	public void setText(float value)
	{
		// "f0" rounds to no decimals, so 2.6 with prefix "x" shows "x3".
		base.gameObject.GetComponent<Text>().text = this.preText + value.ToString("f0") + this.postText;
	}

	public string preText = string.Empty;

	public string postText = string.Empty;
}
