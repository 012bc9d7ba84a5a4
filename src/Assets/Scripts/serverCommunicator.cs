/*
 * Turns each request into an HTTP call to serverUrl and applies the XML answer to the game.
 * sendRequest starts the request coroutine, which builds the query, appends the session and push
 * registration, posts a form when there is data, and shows the loading panel until the download
 * ends. It then walks the answer's top-level nodes in document order: session stores and saves the
 * login and opens the game screen, menu refills a dropdown and its links, sleep sets the widget's
 * link, message shows a bubble, and content rebuilds the page. Start must run before any request,
 * since it fetches the other two components.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

// The client's link to the game server: sends each request, and takes the XML page that answers it
// into the session, the menus, the widgets, the messages and the game panel.
public class serverCommunicator : MonoBehaviour {

	public string serverUrl;
	public trackNotifications notificationTracker;
	public bool EnableNotifications = true;

	private gameController gameControl;
	private contentParser contentParser;
	/// <summary>
	/// Holds the query of the last request made without keepScreen, with no session or push
	/// parameters, because those are appended after it is saved.
	/// </summary>
	private string lastCallUrl = "?id=2";
	private string lastPage;
	private Dictionary<string, List<string>> menuLinks = new Dictionary<string, List<string>> ();

	void Start () {
		gameControl = GetComponent<gameController> ();
		contentParser = GetComponent<contentParser> ();
	}

	public string getServerUrl () {
		return serverUrl;
	}

	public string getLastCallUrl () {
		return lastCallUrl;
	}

	public string LastPage {
		get { return lastPage; }
	}

	/// <summary>
	/// Everything after the first '?' (the whole string when there is none) is split on '&amp;',
	/// each pair on its first '=' only, and both halves are unescaped. For example
	/// "x?a=1&amp;b=c%3Dd&amp;e" gives a=1, b=c=d and e empty; empty pairs from "&amp;&amp;" are
	/// skipped and a repeated key keeps its last value.
	/// </summary>
	public Dictionary<string, string> parseUrlGET (string url) {
		Dictionary<string, string> parameters = new Dictionary<string, string> ();
		foreach (string pair in url.Substring (url.IndexOf ('?') + 1).Split ('&')) {
			if (pair != string.Empty) {
				string[] keyValue = pair.Split (new char[] { '=' }, 2);
				parameters[Uri.UnescapeDataString (keyValue [0])] = keyValue.Length > 1 ? Uri.UnescapeDataString (keyValue [1]) : string.Empty;
			}
		}
		return parameters;
	}

	/// <summary>
	/// The index counts entries only, because the dropdown's option 0 is the title, so dropdown
	/// value v maps to index v - 1; a menu not yet received or an index out of range throws.
	/// </summary>
	public string getMenuLink (string menuName, int index) {
		return menuLinks [menuName] [index];
	}

	public void unsetPlayerSession () {
		gameControl.playerData.sessionID = null;
		gameControl.playerData.userID = 0;
		gameControl.saveGame ();
	}

	// keepScreen: the answer's session and page are not taken (the registration, after which gameController returns to the login screen);
	// contentContainer: where the page is built, GameContentContainer when null; lockScreen: the loading panel blocks the screen
	public void sendRequest (Dictionary<string, string> getData, Dictionary<string, string> postData = null, Dictionary<string, byte[]> binaryData = null, bool keepScreen = false, GameObject contentContainer = null, bool showMessages = true, bool updateMenus = true, bool lockScreen = true) {
		StartCoroutine (request (getData, postData, binaryData, keepScreen, contentContainer, showMessages, updateMenus, lockScreen));
	}

	IEnumerator request (Dictionary<string, string> getData, Dictionary<string, string> postData, Dictionary<string, byte[]> binaryData, bool keepScreen, GameObject contentContainer, bool showMessages, bool updateMenus, bool lockScreen) {
		// Each key and value is escaped, so a value such as "a&b" becomes a%26b and cannot split
		// into two parameters.
		string query = "?" + string.Join ("&", getData.Select (pair => Uri.EscapeDataString (pair.Key) + "=" + Uri.EscapeDataString (pair.Value)));
		// Only requests allowed to replace the screen become the last call; lastPage becomes null
		// when getData has no id.
		if (!keepScreen) {
			lastCallUrl = query;
			getData.TryGetValue ("id", out lastPage);
		}
		if (gameControl.playerData.sessionID != null) {
			query += "&sessionID=" + Uri.EscapeDataString (gameControl.playerData.sessionID);
		}
		if (gameControl.pushServiceRegistrationID != string.Empty) {
			query += "&pushProvider=" + Uri.EscapeDataString (gameControl.pushServiceProvider) + "&pushRegistrationID=" + Uri.EscapeDataString (gameControl.pushServiceRegistrationID);
		}

		WWWForm form = null;
		// A form, and with it a POST, is built only when there are fields or files; otherwise the
		// call is a plain GET. Each file is posted under its key with the file name key plus
		// ".png".
		if ((postData != null && postData.Count > 0) || (binaryData != null && binaryData.Count > 0)) {
			form = new WWWForm ();
			foreach (KeyValuePair<string, string> field in postData ?? new Dictionary<string, string> ()) {
				form.AddField (field.Key, field.Value);
			}
			foreach (KeyValuePair<string, byte[]> file in binaryData ?? new Dictionary<string, byte[]> ()) {
				form.AddBinaryData (file.Key, file.Value, file.Key + ".png");
			}
		}

		loadPanelController loadPanelControl = gameControl.loadingPanel.GetComponent<loadPanelController> ();
		loadPanelControl.startLoading ("Loading", lockScreen);
		WWW www = form == null ? new WWW (serverUrl + query) : new WWW (serverUrl + query, form);
		while (!www.isDone) {
			yield return null;
		}
		loadPanelControl.stopLoading ();

		XmlDocument page = new XmlDocument ();
		// A transport error and an answer that is not well-formed XML both end in one "Connection
		// failed" bubble, and nothing of the answer is applied.
		string failure = www.error;
		if (failure == null) {
			try {
				page.LoadXml (www.text);
			} catch (XmlException e) {
				failure = e.Message;
			}
		}
		if (failure != null) {
			contentParser.processMain_bubble ("Connection failed", "The game server could not be reached: " + failure, ref gameControl.mainCanvas);
			yield break;
		}

		// Order matters: a session node before content switches to the game screen before the page
		// is built. Unknown node names are ignored.
		foreach (XmlNode node in page.DocumentElement.ChildNodes) {
			switch (node.Name) {
			case "session":
				if (!keepScreen) {
					// A missing attribute or a non-numeric userID throws here, which ends the
					// coroutine and leaves the rest of the answer unapplied.
					gameControl.playerData.userID = int.Parse (node.Attributes ["userID"].Value);
					gameControl.playerData.sessionID = node.Attributes ["sessionID"].Value;
					gameControl.saveGame ();
					gameControl.gameScreen ();
				}
				break;
			case "menu":
				if (updateMenus) {
					fillMenu (node);
				}
				break;
			case "sleep":
				gameControl.widgetPanel.GetComponent<widgetPanelHandler> ().setSleepLink (node.Attributes ["href"].Value);
				break;
			case "message":
				if (showMessages) {
					contentParser.processMain_bubble (node.Attributes ["title"].Value, node.InnerText, ref gameControl.mainCanvas);
				}
				break;
			case "content":
				if (!keepScreen) {
					GameObject container = contentContainer ?? gameControl.GameContentContainer;
					foreach (Transform child in container.transform) {
						Destroy (child.gameObject);
					}
					contentParser.ResetParser ();
					contentParser.processContent (node, container);
				}
				break;
			}
		}
	}

	// option 0 is the menu's title, its entries follow
	void fillMenu (XmlNode menuNode) {
		// The dropdown and its link list are rebuilt whole, so link indexes stay in step with the
		// entries, and ClearOptions resets the selection to the title.
		string menuName = menuNode.Attributes ["name"].Value;
		Dropdown menu = menuDropdown (menuName);
		List<string> links = new List<string> ();
		menu.ClearOptions ();
		menu.options.Add (new Dropdown.OptionData () { text = menuNode.Attributes ["title"].Value });
		foreach (XmlNode entry in menuNode.SelectNodes ("entry")) {
			menu.options.Add (new Dropdown.OptionData () { text = entry.InnerText });
			links.Add (entry.Attributes ["href"].Value);
		}
		menu.RefreshShownValue ();
		menuLinks [menuName] = links;
		if (menuName == "notifications") {
			notificationTracker.updateLabel ();
		}
	}

	/// <summary>
	/// Any name not listed, quickmenu included, fills the quick menu.
	/// </summary>
	Dropdown menuDropdown (string menuName) {
		switch (menuName) {
		case "character": return gameControl.character;
		case "communications": return gameControl.communications;
		case "village": return gameControl.village;
		case "training": return gameControl.training;
		case "map": return gameControl.map;
		case "combat": return gameControl.combat;
		case "support": return gameControl.support;
		case "general": return gameControl.general;
		case "notifications": return gameControl.notifications;
		default: return gameControl.quickmenu;
		}
	}
}
