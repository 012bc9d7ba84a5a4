/*
 * Shows a blinking count badge for the notification dropdown, hiding it when no options remain
 * beyond the first.
 */
using UnityEngine;
using UnityEngine.UI;

public class trackNotifications : MonoBehaviour
{
	public void updateLabel()
	{
		// The first option is not counted: 4 options show "3", and a single option hides the
		// badge.
		int notificationCount = this.notificationList.options.Count - 1;
		if (notificationCount > 0)
		{
			base.gameObject.SetActive(true);
			this.myLabel.text = notificationCount.ToString();
			base.gameObject.GetComponent<BlinkImage>().startBlinking();
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	public Dropdown notificationList;

	public Text myLabel;
}
