using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Forwards strings to the zeroText and oneText labels; each setter changes only its own label.
/// </summary>
public class switchController : MonoBehaviour
{
	public void setZeroText(string text)
	{
		this.zeroText.text = text;
	}

	public void setOneText(string text)
	{
		this.oneText.text = text;
	}

	public Text zeroText;

	public Text oneText;
}
