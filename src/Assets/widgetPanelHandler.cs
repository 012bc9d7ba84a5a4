/*
 * Wires the panel's combat, sleep and four travel buttons to GET requests sent through serverComm,
 * and shows or hides the combat, sleep and travel widgets. Each travel request carries a page id
 * derived from serverComm's last page plus a direction. The sleep button's target is supplied
 * later through setSleepLink rather than in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class widgetPanelHandler : MonoBehaviour
{
	private void Start()
	{
		this.combatWidget.onClick.AddListener(delegate()
		{
			// Combat always requests page 50; unlike the travel requests, it passes true as the
			// final argument.
			this.serverComm.sendRequest(this.serverComm.parseUrlGET("?id=50"), null, null, false, null, true, true, true);
		});
		this.travelWidgetNorth.onClick.AddListener(delegate()
		{
			// getTravelPageID runs at click time, not in Start, so each move uses the LastPage
			// current when the button is pressed.
			this.serverComm.sendRequest(this.serverComm.parseUrlGET("?id=" + this.getTravelPageID() + "&move=north"), null, null, false, null, true, true, false);
		});
		this.travelWidgetEast.onClick.AddListener(delegate()
		{
			this.serverComm.sendRequest(this.serverComm.parseUrlGET("?id=" + this.getTravelPageID() + "&move=east"), null, null, false, null, true, true, false);
		});
		this.travelWidgetSouth.onClick.AddListener(delegate()
		{
			this.serverComm.sendRequest(this.serverComm.parseUrlGET("?id=" + this.getTravelPageID() + "&move=south"), null, null, false, null, true, true, false);
		});
		this.travelWidgetWest.onClick.AddListener(delegate()
		{
			this.serverComm.sendRequest(this.serverComm.parseUrlGET("?id=" + this.getTravelPageID() + "&move=west"), null, null, false, null, true, true, false);
		});
	}

	/// <summary>
	/// "50" or "30" pass through unchanged; null or any other value, e.g. "12", falls back to "8".
	/// </summary>
	private string getTravelPageID()
	{
		string lastPage = this.serverComm.LastPage;
		if (lastPage != null)
		{
			if (lastPage == "50")
			{
				return "50";
			}
			if (lastPage == "30")
			{
				return "30";
			}
		}
		return "8";
	}

	public void setSleepLink(string link)
	{
		// Clearing first keeps repeated calls from stacking listeners, so a click sends only the
		// most recent link.
		this.sleepWidget.onClick.RemoveAllListeners();
		this.sleepWidget.onClick.AddListener(delegate()
		{
			this.serverComm.sendRequest(this.serverComm.parseUrlGET(link), null, null, false, null, true, true, true);
		});
	}

	public void toggleCombat(bool toggle)
	{
		this.combatWidget.gameObject.SetActive(toggle);
	}

	public void toggleSleep(bool toggle)
	{
		this.sleepWidget.gameObject.SetActive(toggle);
	}

	public void toggleTravel(bool toggle)
	{
		this.travelWidget.SetActive(toggle);
	}

	public Button combatWidget;

	public Button sleepWidget;

	public serverCommunicator serverComm;

	public GameObject travelWidget;

	public Button travelWidgetNorth;

	public Button travelWidgetEast;

	public Button travelWidgetSouth;

	public Button travelWidgetWest;
}
