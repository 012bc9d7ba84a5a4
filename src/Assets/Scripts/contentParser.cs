/*
 * Builds a Unity UI from server-sent XML page markup and wires its controls back to the server.
 * processContent walks each node's children and dispatches on the element name to a processMain_
 * builder. Each builder instantiates a prefab or a new GameObject under the given parent and
 * places it with adjustTransform. Click listeners send requests through the serverCommunicator
 * found on the same GameObject. Shared state is the layout width computed by updatePrefWidth and
 * the contentElements lookup created by ResetParser, which toggle controls read when clicked.
 * Submit buttons collect values from every TnrInputElement under the game panel, and a few
 * features are refused on WebGL with a message bubble.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System;
using UnityEngine.UI;
using TextureManager;
using System.Text.RegularExpressions;
using Tastybits.NativeGallery;
using UnityEngine.Networking;
using UnityEngine.Advertisements;

public class contentParser: MonoBehaviour {
    /// <summary>
    /// Sibling component on the same GameObject, fetched in Start; supplies colors, fonts, the main
    /// canvas and the game panel.
    /// </summary>
    private gameController gameControl;
    /// <summary>
    /// Sibling component that sends every request built here; also supplies the server URL and the
    /// last called URL.
    /// </summary>
    private serverCommunicator serverComm;
    /// <summary>
    /// Server base URL cached in Start; processMain_img uses it twice when building an image
    /// address.
    /// </summary>
    private string serverURL;
    public GameObject inputBarPrefab;
		public UnityEngine.UI.Dropdown dropdownPrefab;
		public UnityEngine.UI.Button myBtnPrefab;
		public UnityEngine.UI.Slider mySliderPrefab;
		public GameObject bubblePrefab;
		public UnityEngine.UI.Toggle checkBoxPrefab;
		public UnityEngine.UI.InputField inputPrefab;
		public UnityEngine.UI.Button fileuploadPrefab;
		public UnityEngine.UI.Slider switchPrefab;
		public GameObject teacherNinjaPrefab;
		public GameObject panelPrefab;
		public GameObject travelWidget;
		public GameObject reputationShop;
		public UnityEngine.UI.Image icon_profile;
		public UnityEngine.UI.Image icon_report;
		public UnityEngine.UI.Image icon_pm;
		/// <summary>
		/// Default row height in pixels for inputs, dropdowns, submit and link buttons; inputbox
		/// multiplies it by its heightFactor.
		/// </summary>
		private int elementHeight = 160;


	private float prefWidth;//preferred width of certain objects
	/// <summary>
	/// Main canvas size cached by updatePrefWidth; setObjectWidth and setObjectHeight use it for
	/// percentage and full-screen sizes.
	/// </summary>
	private float canvasWidth;
	private float canvasHeight;
	private Dictionary<string, GameObject> contentElements;//lookup list for accelerated parser work

	/// <summary>
	/// The order matters: serverComm must be fetched before the URL is read, and updatePrefWidth
	/// needs gameController's mainCanvas to be set up already.
	/// </summary>
	void Start () {
		gameControl= gameObject.GetComponent<gameController>();
		serverComm = gameObject.GetComponent<serverCommunicator>();
		serverURL = serverComm.getServerUrl();
		updatePrefWidth();
	}
	/// <summary>
	/// Schedules a local notification from a notification node, or does nothing while notifications
	/// are disabled on the server communicator.
	/// </summary>
	public void processMain_notification(XmlNode xmlNode) {

		if (serverComm.EnableNotifications) {
			// The title, notificationID and time attributes are all required; time and
			// notificationID must parse as integers, or int.Parse throws before anything is
			// scheduled.
			string title = xmlNode.Attributes["title"].Value;
			string notificationID = xmlNode.Attributes["notificationID"].Value;
			string time = xmlNode.Attributes["time"].Value;
			string content = xmlNode.InnerText;
			Debug.Log("Creating Notification with title: " + title + " - ID: " + notificationID + " - time: " + time + " - text: " + content);
			// The title is also passed as the notification group summary.
			Dictionary<string, string> extra = new Dictionary<string, string>() {
				{ "notification_group_summary", title }
			};
			UTNotifications.Manager.Instance.ScheduleNotification (
				int.Parse (time),
				title, 
				content, 
				int.Parse (notificationID),
				extra,
				null
			);
		}
	}
		
	/// <summary>
	/// Builds a button that plays a rewarded video ad, or returns null on WebGL after notOnWebGL
	/// has shown its notice.
	/// </summary>
	public GameObject processMain_rewardedAdsBtn(XmlNode xmlNode, ref GameObject parentObject) {
		if (!notOnWebGL ()) {
			return null;
		}
		GameObject myBtn;
		string btnText = xmlNode.InnerText;
		// addListener is false so the href handler is not attached; the node's inner text is
		// forced as the label, and the only click action is the ad coroutine below.
		myBtn = processMain_button (xmlNode, ref parentObject, "blue", "white", 5, 5, btnText, false);
		myBtn.GetComponent<Button> ().onClick.AddListener (() => {
			Debug.Log("Start Ads Now");
			StartCoroutine(ShowRewardedAd());
		});
		return myBtn;
	}

	/// <summary>
	/// Polls once per frame until the rewarded video placement is ready, then shows it with
	/// HandleShowResult as the callback. The wait has no time limit.
	/// </summary>
	IEnumerator ShowRewardedAd() {
			while (!Advertisement.IsReady("rewardedVideo"))
				yield return null;

			if (Advertisement.IsReady("rewardedVideo")) {
			var options = new ShowOptions {
				resultCallback = HandleShowResult
			};
				Advertisement.Show("rewardedVideo", options);
			}
	}

	void HandleShowResult(ShowResult result) {
				// Only a finished ad reports to the server; a skipped or failed ad is only logged.
				switch (result) {
				case ShowResult.Finished:
					Debug.Log ("The ad was successfully shown.");
					// Request parameters that report the watched ad to the server.
					Dictionary<string, string> adTracker = new Dictionary<string, string>() {
						{ "act", "mobile_advertisement" },
						{ "id", "71" },
					};
					serverComm.sendRequest(adTracker);
						break;
				case ShowResult.Skipped:
					Debug.Log ("The ad was skipped before reaching the end.");
						break;
				case ShowResult.Failed:
					Debug.LogError ("The ad failed to be shown.");
						break;
				}
	}
	/// <summary>
	/// Instantiates the reputation shop prefab and hands it the server communicator; on WebGL it
	/// returns null instead.
	/// </summary>
	public GameObject processMain_repShop(XmlNode xmlNode, ref GameObject parentObject) {
		if (!notOnWebGL ()) {
			return null;
		}
						GameObject myObject = GameObject.Instantiate (reputationShop);
						myObject.transform.SetParent (parentObject.transform);
						myObject.name = "Reputation Shop";

						// Assigned before setCustomField and updateTexts so the Purchaser already
						// has its communicator when those run.
						myObject.GetComponent<Purchaser> ().serverComm = serverComm;
	
						adjustTransform (myObject, 0, 0, 0, 0, 0, 0, 0, 1, 1);
	
						// The custom attribute is optional and is forwarded only when present.
						if (xmlNode.Attributes ["custom"] != null) {
							myObject.GetComponent<Purchaser> ().setCustomField (xmlNode.Attributes ["custom"].Value);
						}
	
						myObject.GetComponent<Purchaser> ().updateTexts ();
						return myObject;

	}
	/// <summary>
	/// Instantiates the travel map and binds its four move buttons to the URLs in the node's north,
	/// east, south and west attributes.
	/// </summary>
	public GameObject processMain_travelWidget(XmlNode xmlNode, ref GameObject parentObject) {
					GameObject myObject = GameObject.Instantiate (travelWidget);
					myObject.transform.SetParent (parentObject.transform);
					myObject.name = xmlNode.Attributes ["name"].Value;
					
					adjustTransform (myObject, 0, 0, 0, 0, 0, 0, 0, 1, 1);
		
		
					mapHandler mapHandlerComponent = myObject.GetComponent<mapHandler> ();
					// The name, x, y, location and owner attributes are required; x and y must be
					// integers. For x=12, y=34, location "Port", owner "Ann" the label reads "Your
					// Location: 12.34 - Port (Ann)".
					mapHandlerComponent.setUserPosition (int.Parse (xmlNode.Attributes ["x"].Value), int.Parse (xmlNode.Attributes ["y"].Value));
					mapHandlerComponent.setLocationText ("Your Location: " + xmlNode.Attributes ["x"].Value + "."
					+ xmlNode.Attributes ["y"].Value + " - "
					+ xmlNode.Attributes ["location"].Value + " ("
					+ xmlNode.Attributes ["owner"].Value + ")");
		
					// Each lambda reads its attribute when clicked, through the captured node, and
					// sends the parsed URL with the same fixed set of extra flags.
					mapHandlerComponent.moveNorthBtn.onClick.AddListener (() => {
						serverComm.sendRequest (serverComm.parseUrlGET (xmlNode.Attributes ["north"].Value), null, null, false, null, true, true, false);
					});
					mapHandlerComponent.moveEastBtn.onClick.AddListener (() => {
						serverComm.sendRequest (serverComm.parseUrlGET (xmlNode.Attributes ["east"].Value), null, null, false, null, true, true, false);
					});
					mapHandlerComponent.moveSouthBtn.onClick.AddListener (() => {
						serverComm.sendRequest (serverComm.parseUrlGET (xmlNode.Attributes ["south"].Value), null, null, false, null, true, true, false);
					});
					mapHandlerComponent.moveWestBtn.onClick.AddListener (() => {
						serverComm.sendRequest (serverComm.parseUrlGET (xmlNode.Attributes ["west"].Value), null, null, false, null, true, true, false);
					});
					return myObject;
	}
	/// <summary>
	/// Instantiates the teacher prefab in the rightmost fifth of the parent (anchor x from 0.8 to
	/// 1), shifted 60 units down; a click requests the node's href.
	/// </summary>
	public GameObject processMain_teacherNinja(XmlNode xmlNode, ref GameObject parentObject) {
					GameObject myObject = GameObject.Instantiate (teacherNinjaPrefab);
					myObject.transform.SetParent (parentObject.transform);
					myObject.name = xmlNode.Attributes ["name"].Value;
					adjustTransform (myObject, 0, -60, 0, 0, 0,
						0.8f, 0, 1, 1);

					
					myObject.GetComponent<Button> ().onClick.AddListener (() => {
						serverComm.sendRequest (serverComm.parseUrlGET (xmlNode.Attributes ["href"].Value));
					
					});
		
					return myObject;
	}
	/// <summary>
	/// Builds an image upload button: a click opens the device gallery, and the picked image is
	/// scaled down if needed, stored as PNG bytes on the button's setParameter component and shown
	/// as a preview.
	/// </summary>
	public GameObject processMain_uploadfile(XmlNode xmlNode, ref GameObject parentObject) {
					UnityEngine.UI.Button myInput = GameObject.Instantiate (fileuploadPrefab);
					myInput.transform.SetParent (parentObject.transform);
					myInput.name = xmlNode.Attributes ["name"].Value;
					adjustTransform (myInput.gameObject, 0, 0, 0, 0, 0, 0, 0, 1, 1);
		
					myInput.onClick.AddListener (() => {
						NativeGalleryController.OpenGallery((Texture2D tex) => {
							// Scaling is done on this copy, so the texture returned by the gallery
							// keeps its size.
							Texture2D resizedTex = GameObject.Instantiate (tex);
							if(xmlNode.Attributes["xDim"] != null && xmlNode.Attributes["yDim"] != null) {
								float maxDimX = float.Parse(xmlNode.Attributes["xDim"].Value);
								float maxDimY = float.Parse(xmlNode.Attributes["yDim"].Value);
								// Each axis ratio is below 1 only when that side exceeds its
								// bound. The smaller ratio is used for both axes so the aspect
								// ratio is kept and both bounds hold. For 2000x1000 with xDim=500
								// and yDim=500: ratios 0.25 and 0.5, so 0.25 is used and the
								// result is 500x250. An image already within bounds keeps ratio 1.
								float resizeX = tex.width > maxDimX ? maxDimX / tex.width : 1;
								float resizeY = tex.height > maxDimY ? maxDimY / tex.height : 1;
								float newRatio = (resizeX < resizeY ? resizeX : resizeY);
								TextureScale.Bilinear( resizedTex, (int)(newRatio * tex.width), (int)(newRatio * tex.height) );
							}
							myInput.GetComponent<setParameter>().setVariable(resizedTex.EncodeToPNG());
							myInput.transform.Find("RawImage").GetComponent<Image>().sprite = Sprite.Create(resizedTex, new Rect(0, 0, resizedTex.width, resizedTex.height), new Vector2(0.5f, 0.5f));
							// The label shows the name of the picked texture, not of the resized
							// copy.
							myInput.transform.Find("Text").GetComponent<Text>().text = tex.name;
						});
					});
		
					return myInput.gameObject;
	}
	/// <summary>
	/// Builds a multi-line input field. xmlNode may be null, which gives an unnamed field with
	/// placeholder text; otherwise its name attribute is required. Height is elementHeight times
	/// heightFactor, e.g. 160 x 2 = 320.
	/// </summary>
	public GameObject processMain_inputbox(XmlNode xmlNode, ref GameObject parentObject, int heightFactor = 1, string type = "text") {
					InputField myInput = GameObject.Instantiate (inputPrefab);
					myInput.transform.SetParent (parentObject.transform);
					adjustTransform (myInput.gameObject, 0, 0, 0, 0, 0, 0, 0, 1, 1);
		
					myInput.lineType = InputField.LineType.MultiLineNewline;
		
					myInput.GetComponent<UnityEngine.UI.LayoutElement> ().ignoreLayout = false;
					myInput.GetComponent<UnityEngine.UI.LayoutElement> ().preferredHeight = elementHeight * heightFactor;
					// Types other than number, password, email or mail, including the default
					// "text", keep the content type the prefab already has.
					switch (type) {
						case("number"):
							myInput.contentType = InputField.ContentType.IntegerNumber;
							break;
						case("password"):
							myInput.contentType = InputField.ContentType.Password;
							break;
						case("email"):
						case("mail"):
							myInput.contentType = InputField.ContentType.EmailAddress;
							break;
					}
		
		
					// This is the first Text found among the field's children. It receives the
					// initial text, or the "input <type> here" hint when there is no node.
					Text inputText = myInput.GetComponentInChildren<Text> ();
					if (xmlNode != null) {
						myInput.name = xmlNode.Attributes ["name"].Value;
						// An empty inner text leaves the prefab's own texts in place.
						if (xmlNode.InnerText != string.Empty) {
							inputText.text = xmlNode.InnerText;
							myInput.text = xmlNode.InnerText;
						}
					} else {
						inputText.text = "input " + type + " here";
					}
					inputText.color = gameControl.getColor ("darkgrey");

		
					return myInput.gameObject;
	}
	/// <summary>
	/// Builds a fixed 80x80 checkbox pinned to the parent's centre anchor. The value attribute is
	/// passed to CheckboxHandler as its starting state.
	/// </summary>
	public GameObject processMain_checkbox(XmlNode xmlNode, ref GameObject parentObject) {
					UnityEngine.UI.Toggle myInput = GameObject.Instantiate (checkBoxPrefab);
					myInput.transform.SetParent (parentObject.transform);
					myInput.name = xmlNode.Attributes ["name"].Value;
					adjustTransform (myInput.gameObject, 0, 0, 0, 80, 80, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f);
		
					myInput.GetComponent<CheckboxHandler> ().setValue (xmlNode.Attributes ["value"].Value);
		
		
					return myInput.gameObject;
	}
	/// <summary>
	/// Builds an invisible form field: a zero-height layout element tagged as a hidden
	/// TnrInputElement whose Text holds the value attribute. pressedSubmitBtn gathers
	/// TnrInputElement components, so it finds this object.
	/// </summary>
	public GameObject processMain_hidden(XmlNode xmlNode, ref GameObject parentObject) {
					GameObject myObject = new GameObject ();
					myObject.transform.SetParent (parentObject.transform);
		
					myObject.name = xmlNode.Attributes ["name"].Value;
					myObject.AddComponent<UnityEngine.UI.LayoutElement> ();
					myObject.GetComponent<UnityEngine.UI.LayoutElement> ().minHeight = 0;
					myObject.GetComponent<UnityEngine.UI.LayoutElement> ().preferredHeight = 0;
		
					myObject.AddComponent<TnrInputElement> ();
					myObject.GetComponent<TnrInputElement> ().current = TnrInputElement.inputElementList.Hidden;
					myObject.AddComponent<Text> ();
					myObject.GetComponent<Text>().text = xmlNode.Attributes["value"].Value;
					return myObject;
	}
	/// <summary>
	/// Builds a two-state switch from a slider prefab. It is pinned horizontally at the parent's
	/// centre and stretched vertically, with its 360-unit width coming from the layout element.
	/// </summary>
	public GameObject processMain_switch(XmlNode xmlNode, ref GameObject parentObject) {
					UnityEngine.UI.Slider myInput = GameObject.Instantiate (switchPrefab);
					myInput.transform.SetParent (parentObject.transform);
					myInput.name = xmlNode.Attributes ["name"].Value;
					myInput.GetComponent<UnityEngine.UI.LayoutElement> ().minHeight = 150;
					myInput.GetComponent<UnityEngine.UI.LayoutElement> ().preferredWidth = 360;
					adjustTransform (myInput.gameObject, 0, 0, 0, 0, 0, 0.5f, 0, 0.5f, 1, 0.5f);
		
					// value must be an integer string; oneValue and zeroValue label the two ends
					// through switchController.
					myInput.value = int.Parse (xmlNode.Attributes ["value"].Value);
		
					myInput.GetComponent<switchController> ().setOneText (xmlNode.Attributes ["oneValue"].Value);
					myInput.GetComponent<switchController> ().setZeroText (xmlNode.Attributes ["zeroValue"].Value);		
					return myInput.gameObject;
	}
	/// <summary>
	/// Builds a slider spanning 10–90% of the parent's width. The data-postfix, min and max
	/// attributes are all required.
	/// </summary>
	public GameObject processMain_slider(XmlNode xmlNode, ref GameObject parentObject) {
					UnityEngine.UI.Slider mySlider = GameObject.Instantiate (mySliderPrefab);
					mySlider.transform.SetParent (parentObject.transform);
					mySlider.name = xmlNode.Attributes ["name"].Value;
					mySlider.GetComponent<UnityEngine.UI.LayoutElement> ().minHeight = 150;
		
					RectTransform rt = mySlider.GetComponent<RectTransform> ();
					rt.sizeDelta = new Vector2 (0, 120);
					rt.anchorMin = new Vector2 (0.1f, 0.5f);
					rt.anchorMax = new Vector2 (0.9f, 0.5f);
					rt.localScale = new Vector3 (1, 1, 1);
					rt.pivot = new Vector2 (0.5f, 0.5f);
					rt.anchoredPosition3D = new Vector3 (0, 0, 0);
		
					mySlider.GetComponentInChildren<setTextFunction> ().postText = xmlNode.Attributes ["data-postfix"].Value;
					mySlider.minValue = float.Parse (xmlNode.Attributes ["min"].Value);
					mySlider.maxValue = float.Parse (xmlNode.Attributes ["max"].Value);
					// Starting value is (max + min) / 1.5, and Unity clamps slider values to the
					// range. min=0, max=90 starts at 60; min=60, max=100 gives 106.7, which clamps
					// to 100.
					mySlider.value = (mySlider.maxValue + mySlider.minValue) / 1.5f;
		
					return mySlider.gameObject;
	}
	/// <summary>
	/// Builds a dropdown from a select node whose children are option nodes. selectNode may be
	/// null, which gives an empty, unnamed dropdown.
	/// </summary>
	public GameObject processMain_select(ref GameObject parentObject, XmlNode selectNode = null) {
					bool selectionFound = false;
					UnityEngine.UI.Dropdown myInput = GameObject.Instantiate (dropdownPrefab);
					myInput.transform.SetParent (parentObject.transform);
					myInput.GetComponent<UnityEngine.UI.LayoutElement> ().minHeight = elementHeight;
					if (selectNode != null) {
						myInput.name = selectNode.Attributes ["name"].Value;
					}
					RectTransform rt = myInput.GetComponent<RectTransform> ();
					rt.sizeDelta = new Vector2 (0, elementHeight);
					rt.anchorMin = new Vector2 (0.05f, 0.5f);
					rt.anchorMax = new Vector2 (0.95f, 0.5f);
					rt.localScale = new Vector3 (1, 1, 1);
					rt.pivot = new Vector2 (0.5f, 0.5f);
					rt.anchoredPosition3D = new Vector3 (0, 0, 0);
		
					if (selectNode != null) {
						dropdownHandler dropdownScript = myInput.GetComponent<dropdownHandler> ();
						// i counts only options that were actually added, so the index given to
						// value matches both the dropdown list and the order of values in
						// dropdownHandler.
						int i = 0;
						foreach (XmlNode curOption in selectNode.ChildNodes) {
							// Options with empty inner markup are skipped entirely and get no
							// value entry.
							if (curOption.InnerXml != string.Empty) {
								myInput.options.Add (new UnityEngine.UI.Dropdown.OptionData () { 
									text = curOption.InnerXml
								});
								dropdownScript.addData (curOption.Attributes ["value"].Value);
								// The option with action="selected" becomes current. If several
								// are marked, the last one wins.
								if (curOption.Attributes ["action"] != null && curOption.Attributes ["action"].Value == "selected") {
									selectionFound = true;
									myInput.value = i;
									myInput.RefreshShownValue ();
								}
								i++;
							}
						}
					}
					// Stepping through 1 first means setting 0 counts as a change, so option 0 is
					// applied and shown even though 0 is already the stored value.
					if (!selectionFound) {
						myInput.value = 1;
						myInput.value = 0;
					}
		
					return myInput.gameObject;
	}
	/// <summary>
	/// Builds a grey horizontal bar, 150 units high and extending 10% past each side of the parent.
	/// Each child node becomes a dark button with white text, built by processMain_button with 10
	/// and 5 as its padding arguments.
	/// </summary>
	public GameObject processMain_buttonList(XmlNode xmlNode, ref GameObject parentObject) {
					//create a layer with no button containing myBtnPrefab
					//populate it with stuff
					GameObject buttonList = new GameObject ();
					buttonList.transform.SetParent (parentObject.transform);
					buttonList.name = "ButtonList";
					buttonList.AddComponent<RectTransform> ();
					buttonList.AddComponent<HorizontalLayoutGroup> ();
					buttonList.AddComponent<Image> ();
					buttonList.GetComponent<HorizontalLayoutGroup> ().spacing = 50;
		
					RectTransform rt = buttonList.GetComponent<RectTransform> ();
					rt.sizeDelta = new Vector2 (0, 150);
					rt.anchorMin = new Vector2 (-0.1f, 0.5f);
					rt.anchorMax = new Vector2 (1.1f, 0.5f);
					rt.localScale = new Vector3 (1, 1, 1);
					rt.pivot = new Vector2 (0.5f, 0.5f);
					rt.anchoredPosition3D = new Vector3 (0, 0, 0);
					buttonList.GetComponent<Image> ().color = gameControl.getColor ("grey");
					foreach (XmlNode curOption in xmlNode.ChildNodes) {
						processMain_button (curOption, ref buttonList, "dark", "white", 10, 5);
					}
					return buttonList;
	}
	/// <summary>
	/// Builds a form submit button. Its label is the value attribute unless the node has inner
	/// text. When clicked, it posts the form to its href, or to the last called URL if there is
	/// none.
	/// </summary>
	public GameObject processMain_submit(XmlNode inputNode, ref GameObject parentObject) {
					UnityEngine.UI.Button myBtn = GameObject.Instantiate (myBtnPrefab);
					myBtn.transform.SetParent (parentObject.transform);
					// name and value are required here, and pressedSubmitBtn adds them again as
					// the first request parameter.
					myBtn.name = inputNode.Attributes ["name"].Value;
					myBtn.GetComponent<UnityEngine.UI.LayoutElement> ().minHeight = elementHeight;
					// Only the exact string "true" applies the shared preferred width.
					if (inputNode.Attributes ["updatePrefWidth"] != null && inputNode.Attributes ["updatePrefWidth"].Value == "true") {
						myBtn.GetComponent<UnityEngine.UI.LayoutElement> ().preferredWidth = prefWidth;
					}
					RectTransform rt = myBtn.GetComponent<RectTransform> ();
					rt.sizeDelta = new Vector2 (0, elementHeight);
					rt.anchorMin = new Vector2 (0.05f, 0.5f);
					rt.anchorMax = new Vector2 (0.95f, 0.5f);
					rt.localScale = new Vector3 (1, 1, 1);
					rt.pivot = new Vector2 (0.5f, 0.5f);
					rt.anchoredPosition3D = new Vector3 (0, 0, 0);
					if (inputNode != null) {
						if (inputNode.Attributes ["color"] != null) {
							myBtn.GetComponent<UnityEngine.UI.Image> ().color = gameControl.getColor (inputNode.Attributes ["color"].Value);
						}
						// Comes after the color attribute, so a disabled button is always dark
						// grey, whatever color was given.
						if (inputNode.Attributes ["disabled"] != null && inputNode.Attributes ["disabled"].Value == "true") {//if set to non-interactive, grey it out
							myBtn.interactable = false;
							myBtn.GetComponent<UnityEngine.UI.Image> ().color = gameControl.getColor ("darkgrey");
						}
			
			
			
					}
					myBtn.GetComponentInChildren<Text> ().text = inputNode.Attributes ["value"].Value;
					if (inputNode.InnerText != string.Empty) {
						myBtn.GetComponentInChildren<Text> ().text = inputNode.InnerText;
					}
		
					myBtn.onClick.AddListener (() => {
						if (inputNode.Attributes ["href"] != null) {
							pressedSubmitBtn (inputNode.Attributes ["href"].Value, inputNode);
						} else {
							pressedSubmitBtn (serverComm.getLastCallUrl (), inputNode);
						}
					});
		
					return myBtn.gameObject;
	}
	/// <summary>
	/// Collects the form: the submit button's own name/value pair, any extraKeyValue pairs, then
	/// every TnrInputElement under the game panel. Text values go into parameters and binary ones
	/// into binaryParameters, and both are sent to callUrl.
	/// </summary>
	public void pressedSubmitBtn(string callUrl, XmlNode inputNode) {
					Dictionary<string, string> parameters = new Dictionary<string, string> ();
					Dictionary<string, byte[]> binaryParameters = new Dictionary<string, byte[]> ();
		
					parameters.Add (inputNode.Attributes ["name"].Value, inputNode.Attributes ["value"].Value);
					if (inputNode.Attributes ["extraKeyValue"] != null) {
						// extraKeyValue is "key:value" pairs separated by '|', e.g. "a:1|b:2" adds
						// a=1 and b=2. Empty segments, such as one after a trailing '|', are
						// skipped. Every other segment needs a colon, or reading the value throws.
						string[] extraKeyValues = inputNode.Attributes ["extraKeyValue"].Value.Split ('|');
						foreach (string curKeyValue in extraKeyValues) {
							if (curKeyValue != string.Empty) {
								string[] splitKeyValue = curKeyValue.Split (':');
								Debug.Log ("Working on key: " + splitKeyValue [0] + " - " + splitKeyValue [1]);
								// Dictionary.Add throws on a repeated key, so an extra key must
								// not repeat the submit name or any input element's key.
								parameters.Add (splitKeyValue [0], splitKeyValue [1]);
							}
						}
					}
					Component[] curInputElements = gameControl.gamePanel.GetComponentsInChildren (typeof(TnrInputElement));
					foreach (TnrInputElement curInputElement in curInputElements) {
						// Elements with a null or empty key are ignored. Non-binary elements whose
						// value is null are also left out.
						if (curInputElement.getKey () != null && curInputElement.getKey () != string.Empty) {
			
							if (curInputElement.isBinary ()) {
								binaryParameters.Add (curInputElement.getKey (), curInputElement.getBinary ());
							} else if (curInputElement.getValue () != null) {
								Debug.Log ("Working on key: " + curInputElement.getKey ());
								parameters.Add (curInputElement.getKey (), curInputElement.getValue ());
							}
						}
					}
		
					serverComm.sendRequest (serverComm.parseUrlGET (callUrl), parameters, binaryParameters);
	}
	/// <summary>
	/// Builds a button under parentObject. With a node it takes the node's text, optional icon,
	/// optional color and, if addListener is true, a click action on its href. With a null node
	/// only the passed colors and forceBtnTxt apply.
	/// </summary>
	public GameObject processMain_button(XmlNode inputNode, ref GameObject parentObject, string buttonColor = "blue", string fontColor = "white", float leftPadding = 5f, float rightPadding = 5f, string forceBtnTxt = null, bool addListener = true) {
		UnityEngine.UI.Button myBtn = GameObject.Instantiate (myBtnPrefab);
		myBtn.transform.SetParent (parentObject.transform);
		myBtn.name = "LinkBtn";
		myBtn.GetComponent<UnityEngine.UI.Image> ().color = gameControl.getColor (buttonColor);
		myBtn.GetComponent<UnityEngine.UI.LayoutElement> ().minHeight = elementHeight;
		myBtn.GetComponent<UnityEngine.UI.LayoutElement>().preferredWidth = prefWidth;

		// The padding values become the horizontal anchors directly: anchorMin.x = leftPadding and
		// anchorMax.x = 1 - rightPadding. For example, 0.1 and 0.1 give anchors from 0.1 to 0.9.
		adjustTransform (myBtn.gameObject, 0, 0, 0, 0, elementHeight, leftPadding, 0, 1 - rightPadding, 1, 0.5f);
					
		// Runs before the node check, but addContentControl itself returns at once for a null
		// node.
		addContentControl (myBtn.gameObject, inputNode);
		myBtn.GetComponentInChildren<Text> ().color = gameControl.getColor (fontColor);
		
		if (inputNode != null) {
			
			myBtn.GetComponentInChildren<Text> ().text = inputNode.InnerText;
			if (inputNode.Attributes["icon"] != null) {
				UnityEngine.UI.Image icon = null;
				// Only the three listed icon names produce an icon. Any other value adds nothing.
				switch(inputNode.Attributes["icon"].Value) {
					case("icon_profile"):
						icon = GameObject.Instantiate(icon_profile);
						break;
					case("icon_report"):
						icon = GameObject.Instantiate(icon_report);
						break;
					case("icon_pm"):
						icon = GameObject.Instantiate(icon_pm);
						break;
				}
				if (icon != null) {
					icon.transform.SetParent (myBtn.transform);
					adjustTransform (icon.gameObject, 0, 0, 0, 0, 0, 0.1f, 0.1f, 0.9f, 0.9f, 0.5f, 0.5f);
				}
			}
			// Overrides the buttonColor argument set above.
			if (inputNode.Attributes ["color"] != null) {
				myBtn.GetComponent<UnityEngine.UI.Image> ().color = gameControl.getColor (inputNode.Attributes ["color"].Value);
			}
			if (addListener) {
				myBtn.onClick.AddListener(() => {
					// An href containing "http" anywhere is opened outside the app. Any other href
					// is requested through the server communicator. With addListener true, href is
					// required, or the click throws.
					if(inputNode.Attributes["href"].Value.Contains("http")) {
						Application.OpenURL (inputNode.Attributes["href"].Value);
					}
					else {
						serverComm.sendRequest (serverComm.parseUrlGET (inputNode.Attributes["href"].Value));
					}
				});
			}
		}
		
		// Applied last, so it overrides the node's inner text.
		if (forceBtnTxt != null) {
			myBtn.GetComponentInChildren<Text>().text = forceBtnTxt;
		}
		
		return myBtn.gameObject;
	}
	/// <summary>
	/// Instantiates the panel prefab directly under the given canvas. It sets no layout and reads
	/// nothing from the node.
	/// </summary>
	public GameObject processMain_panel(ref Canvas parentObject, XmlNode panelNode = null) {
					GameObject panel = GameObject.Instantiate (panelPrefab);
					panel.transform.SetParent (parentObject.transform);
					panel.name = "Panel";
					return panel;
	}
	/// <summary>
	/// Builds a progress bar from 0 to maxVal, filled to curVal and tinted with the color
	/// attribute. All three attributes are required; the rest are optional.
	/// </summary>
	public GameObject processMain_bar(XmlNode barNode, ref GameObject parentObject) {
					GameObject myObject;
		
					myObject = GameObject.Instantiate (inputBarPrefab);
					myObject.transform.SetParent (parentObject.transform);
					myObject.name = "BarNode";
					myObject.GetComponent<UnityEngine.UI.LayoutElement> ().preferredWidth = prefWidth;
					RectTransform rt = myObject.GetComponent<RectTransform> ();
					rt.sizeDelta = new Vector2 (0, 120);
					rt.anchorMin = new Vector2 (0.1f, 0.5f);
					rt.anchorMax = new Vector2 (0.9f, 0.5f);
					rt.localScale = new Vector3 (1, 1, 1);
					rt.pivot = new Vector2 (0.5f, 0.5f);
					rt.anchoredPosition3D = new Vector3 (0, 0, 0);
		
					float cur = float.Parse (barNode.Attributes ["curVal"].Value);
					float max = float.Parse (barNode.Attributes ["maxVal"].Value);
					string color = barNode.Attributes ["color"].Value;
					
					InputBarManager inputBarScript = myObject.GetComponent<InputBarManager> ();
					inputBarScript.setMin (0);
					inputBarScript.setMax (max);
					inputBarScript.setCur (cur);
					inputBarScript.setColor (gameControl.getColor (color));
		
					if (barNode.Attributes ["title"] != null) {
						string title = barNode.Attributes ["title"].Value;
						inputBarScript.setLabel (title);
						// A present but empty title hides the label. A missing title leaves the
						// prefab's label as it is.
						if (barNode.Attributes ["title"].Value == string.Empty) {
							inputBarScript.labelActive (false);
						}
					}
					if (barNode.Attributes ["showValues"] != null && barNode.Attributes ["showValues"].Value == "false") {
						inputBarScript.valueActive (false);
					}
					// height sets both the layout height and the bar's own height, so the two stay
					// equal.
					if (barNode.Attributes ["height"] != null) {
						myObject.GetComponent<UnityEngine.UI.LayoutElement> ().preferredHeight = float.Parse (barNode.Attributes ["height"].Value);

						inputBarScript.setHeight (float.Parse (barNode.Attributes ["height"].Value));
					}
					// refillSpeed must parse as a float, and its meaning is decided by
					// InputBarManager.startRefilling.
					if (barNode.Attributes ["refillSpeed"] != null) {
						inputBarScript.startRefilling (float.Parse (barNode.Attributes ["refillSpeed"].Value));
					}
					return myObject;
	}
	/// <summary>
	/// Builds an image node that stays invisible until its picture arrives. The texture is fetched
	/// through the server's image-grab script, with src appended to the server URL as the imgPath
	/// query value.
	/// </summary>
	public GameObject processMain_img(XmlNode imgNode, ref GameObject parentObject) {

		string imgURL = serverURL + "clusterup/imageGrab.php?imgPath=" + serverURL + imgNode.Attributes["src"].Value;

		GameObject imgParentNode = new GameObject ();
		imgParentNode.transform.parent = parentObject.transform;
		imgParentNode.name = "ImageNode";

		imgParentNode.AddComponent<RectTransform> ();
		imgParentNode.AddComponent<UnityEngine.UI.Image> ();
		imgParentNode.AddComponent<UnityEngine.UI.LayoutElement>();

		UnityEngine.UI.Image imageComponent = imgParentNode.GetComponent<UnityEngine.UI.Image> ();

		RectTransform childRectTransform = imgParentNode.GetComponent<RectTransform> ();
		imgParentNode.GetComponent<UnityEngine.UI.LayoutElement> ().preferredWidth = prefWidth;

		
		childRectTransform.anchoredPosition3D = new Vector3 (0, 0, 0);
		childRectTransform.sizeDelta = new Vector2 (0, 0);
		childRectTransform.anchorMin = new Vector2 (0, 0);
		childRectTransform.anchorMax = new Vector2 (1, 1);
		// Scale 0 hides the node while it downloads. If the download fails or times out, it stays
		// at 0 and never shows.
		childRectTransform.localScale = new Vector3 (0f, 0f, 0f);
		childRectTransform.pivot = new Vector2 (0, 1);
		
		addContentControl (imgParentNode, imgNode);
		imageComponent.preserveAspect = true;
		// setObjectHeight reads imgNode without a null check, so imgNode must not be null here.
		setObjectHeight (imgParentNode, imgNode);

		// The callback runs later, after this method has already returned the node, and ignores a
		// null texture.
		StartCoroutine(downloadImg(imgURL, (texture) => {
			if (texture == null) {
				return;
			}
			imageComponent.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			childRectTransform.localScale = new Vector3 (1, 1, 1);
		}));
		return imgParentNode;
	}
	/// <summary>
	/// Downloads with WWW for at most about 10 seconds of frame time. On timeout or error it passes
	/// null to result; otherwise it passes the downloaded texture.
	/// </summary>
	private IEnumerator downloadImg(string url, Action<Texture2D> result) {
		WWW www = new WWW(url);
		float elapsedTime = 0.0F;
		while (!www.isDone) {
			elapsedTime += Time.deltaTime;
			// Time.deltaTime is added once per frame, so the limit counts game time between
			// frames.
			if (elapsedTime >= 10f) {
				break;
			}
			yield return null;
		}

		if (!www.isDone || !string.IsNullOrEmpty(www.error)) {
			Debug.LogError ("Load Failed");
			Debug.Log (www.error);
			result (null);
			yield break;
		}
		result(www.texture);
	}	
	/// <summary>
	/// Builds a text line showing prepend + time + postpend in black at size 50, then starts the
	/// per-second countdown that rewrites it. prepend, time and postpend are all required.
	/// </summary>
	public GameObject processMain_countdown(XmlNode textNode, ref GameObject parentObject) {
		string curText = textNode.Attributes ["prepend"].Value + textNode.Attributes ["time"].Value + textNode.Attributes ["postpend"].Value;

		GameObject textObject = processMain_text (textNode, ref parentObject, gameControl.getColor ("black"), gameControl.normalFont, 50, curText);
		StartCoroutine (textCountdown (textNode, textObject));
		return textObject;
	}
	/// <summary>
	/// Counts down from the time attribute, rewriting the text once a second. When it reaches zero
	/// it requests the last called URL again. If the text object is destroyed first, for example
	/// because the page was replaced, it stops without any request.
	/// </summary>
	public IEnumerator textCountdown(XmlNode xmlNode, GameObject textObject) {
		int curTime = int.Parse (xmlNode.Attributes ["time"].Value);
		while (curTime > 0 && textObject != null) {
			string timeText;
			// format="true" spells the time out. 90061 seconds gives "1 days, 1 hours, 1 minutes,
			// 1 seconds", and 3725 gives "1 hours, 2 minutes, 5 seconds". Without it the raw
			// number is shown.
			if (xmlNode != null && xmlNode.Attributes ["format"] != null && xmlNode.Attributes ["format"].Value == "true") {
				TimeSpan timeSpan = TimeSpan.FromSeconds (curTime);
				if (curTime >= 86400) {
					timeText = string.Format ("{0:D} days, {1:D} hours, {2:D} minutes, {3:D} seconds",
						timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
				} else if (curTime >= 3600) {
					timeText = string.Format ("{0:D} hours, {1:D} minutes, {2:D} seconds",
						timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
				} else if (curTime >= 60) {
					timeText = string.Format ("{0:D} minutes, {1:D} seconds",
						timeSpan.Minutes, timeSpan.Seconds);
				} else {
					timeText = string.Format ("{0:D} seconds",
						timeSpan.Seconds);
				}
				
			} else {
				timeText = curTime.ToString();
			}
			
			textObject.GetComponent<UnityEngine.UI.Text> ().text = xmlNode.Attributes ["prepend"].Value + timeText + 
				xmlNode.Attributes ["postpend"].Value;
			// The text is written before the decrement and the wait. A time of 3 shows 3, 2 and 1,
			// and the loop exits one second after showing 1.
			curTime--;
			yield return new WaitForSeconds (1f);
		}
		if (curTime <= 0) {
			serverComm.sendRequest (serverComm.parseUrlGET (serverComm.getLastCallUrl ()));
		}
		
		
	}
	/// <summary>
	/// Builds a wrapping, top-left aligned text node. forceText wins over the node's inner XML. The
	/// node's color and height attributes override the arguments, and markup is converted to Unity
	/// rich text. textNode may be null only when forceText is given.
	/// </summary>
	public GameObject processMain_text(XmlNode textNode, ref GameObject parentObject, Color textColor, Font textFont, int fontSize = 50, string forceText = null) {
		GameObject newTextNode = new GameObject();
		newTextNode.transform.parent = parentObject.transform;
		newTextNode.name = "TextNode";
		
		newTextNode.AddComponent<RectTransform> ();
		newTextNode.AddComponent<Text> ();
		newTextNode.AddComponent<UnityEngine.UI.LayoutElement> ();
		newTextNode.GetComponent<UnityEngine.UI.LayoutElement> ().preferredWidth = prefWidth;

		adjustTransform (newTextNode, 0, 0, 0, 0, 0, 0, 0, 1, 1);

		addContentControl (newTextNode, textNode);
		
		Text newText = newTextNode.GetComponent<Text> ();
		newText.alignment = TextAnchor.UpperLeft;
		newText.color = textColor;
		newText.fontSize = fontSize;
		newText.font = textFont;
		newText.horizontalOverflow = HorizontalWrapMode.Wrap;
		if (forceText != null) {
			newText.text = forceText;
		} else {
			// InnerXml is used rather than InnerText so inline tags survive for the conversions
			// below.
			newText.text = textNode.InnerXml;
		}

		// Font tags that carry a quoted attribute become color tags, and any other font tags are
		// stripped.
		if (newText.text.Contains ("</font>")) {
			Debug.Log ("Replacing in: " + newText.text);
			newText.text = Regex.Replace (newText.text, "<font[^>]+[color|class]=\"(.+)\"[^>]?>(.[^<]+)</font>", "<color=$1>$2</color>");
			newText.text = Regex.Replace (newText.text, "<font[^>]+>", string.Empty);
			newText.text = Regex.Replace (newText.text, "</font>", string.Empty);
			Debug.Log ("Result: " + newText.text);
		}
		if (textNode != null) {
			if (textNode.Attributes ["color"] != null) {
				newText.color = gameControl.getColor (textNode.Attributes ["color"].Value);
			}
			if (textNode.Attributes ["height"] != null) {
				newTextNode.GetComponent<UnityEngine.UI.LayoutElement> ().preferredHeight = int.Parse (textNode.Attributes ["height"].Value);
			}
			// Its mere presence turns on the bracket conversions, whatever its value. For example,
			// "[b]x[/b][br]" becomes "<b>x</b>" followed by a newline.
			if (textNode.Attributes ["bbcode"] != null) {
				
				newText.text = Regex.Replace (newText.text, @"\[/i\]", "</i>");
				newText.text = Regex.Replace (newText.text, @"\[/b\]", "</b>");
				newText.text = Regex.Replace (newText.text, @"\[b\]", "<b>");
				newText.text = Regex.Replace (newText.text, @"\[i\]", "<i>");
				newText.text = Regex.Replace (newText.text, @"\[br\]", "\n");
				newText.text = Regex.Replace (newText.text, @"\[color=(.+)\](.[^\[]+)\[/color\]", "<color=$1>$2</color>");
				newText.text = Regex.Replace (newText.text, @"\[size=(.+)\](.[^\[]+)\[/size\]", "<size=$1>$2</size>");
				newText.text = Regex.Replace (newText.text, "<span[^>]+[color|class]=\"(.+)\"[^>]?>(.[^<]+)</font>", "<color=$1>$2</color>");
			}
			// Width is applied only when there is a node, from its screenWidth or width attribute.
			setObjectWidth(newTextNode, textNode);
		}
		// List and paragraph tags are always flattened. "<li>a</li><li>b</li>" becomes "--a", a
		// newline, "--b", a newline.
		newText.text = Regex.Replace (newText.text, @"</li>", "\n");
		newText.text = Regex.Replace (newText.text, @"<li>", "--");
		newText.text = Regex.Replace (newText.text, @"<p>", "");
		newText.text = Regex.Replace (newText.text, @"</p>", "");
		return newTextNode;
	}

    /// <summary>
    /// Shows a message bubble stretched over the whole canvas, with a header, body text and an
    /// optional button labelled buttonText.
    /// </summary>
    public GameObject processMain_bubble(string Header, string MainText, ref Canvas parentObject, string buttonText = "Okay", bool showBtn = true) {
        GameObject bubbleObject = GameObject.Instantiate(bubblePrefab);
        bubbleObject.transform.SetParent(parentObject.transform);
        bubbleObject.name = "BubbleMessage";
        bubbleObject.GetComponent<bubbleMessageHandler>().setBtnText(buttonText);

        if (!showBtn) {
            bubbleObject.GetComponent<bubbleMessageHandler>().mainBtn.gameObject.SetActive(false);
        }
        RectTransform rt = bubbleObject.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(0, 0);
        rt.anchorMin = new Vector2(0, 0);
        rt.anchorMax = new Vector2(1, 1);
        rt.localScale = new Vector3(1, 1, 1);
        rt.pivot = new Vector2(0.5f, 0.5f);
        rt.anchoredPosition3D = new Vector3(0, 0, 0);

        bubbleMessageHandler bubbleHandler = bubbleObject.GetComponent<bubbleMessageHandler>();
        bubbleHandler.setHeader(Header);
        bubbleHandler.setMain(MainText);

        return bubbleObject;
    }
    /// <summary>
    /// Creates a hidden vertical container, registered by its name so controls with a matching
    /// contentControl attribute can toggle it. contentElements must already exist, so ResetParser
    /// has to run before any page with a contentElement is parsed.
    /// </summary>
    public GameObject processMain_contentElement(GameObject parentObject, XmlNode node)
    {
        GameObject contentObject = new GameObject();
        contentObject.transform.parent = parentObject.transform;


        contentObject.AddComponent<RectTransform>();
        contentObject.AddComponent<VerticalLayoutGroup>();
		adjustTransform (contentObject, 0, 0, 0, 0, 0, 0, 0, 1, 1);
        contentObject.name = node.Attributes["name"].Value;
        // A later element with the same name replaces the earlier entry, so toggles reach only the
        // newest one.
        if (contentElements.ContainsKey(node.Attributes["name"].Value))
        {
            contentElements.Remove(node.Attributes["name"].Value);
        }
        contentElements.Add(node.Attributes["name"].Value, contentObject);
        // Starts inactive. processContent still fills it, and it appears only when a
        // contentControl toggles it.
        contentObject.SetActive(false);
        return contentObject;
    }
    /// <summary>
    /// Adds an empty spacer at the shared preferred width, filling the parent's rect.
    /// </summary>
    public GameObject processMain_empty(ref GameObject parentObject) {
		GameObject emptyObject = new GameObject ();
		emptyObject.transform.parent = parentObject.transform;

		emptyObject.AddComponent<RectTransform> ();
		emptyObject.AddComponent<UnityEngine.UI.LayoutElement> ();
		emptyObject.GetComponent<UnityEngine.UI.LayoutElement> ().preferredWidth = prefWidth;
		
		adjustTransform (emptyObject, 0, 0, 0, 0, 0, 0, 0, 1, 1);
		emptyObject.name = "EmptyPlaceholder";
		return emptyObject;
	}

	/// <summary>
	/// Adds a colored vertical container. The color attribute is required, and processContent
	/// places the node's children inside it.
	/// </summary>
	public GameObject processMain_bg(XmlNode xmlNode, ref GameObject parentObject) {
		GameObject colorGroup = new GameObject ();
		colorGroup.transform.parent = parentObject.transform;

		colorGroup.AddComponent<RectTransform> ();
		colorGroup.AddComponent<UnityEngine.UI.Image> ();
		colorGroup.AddComponent<VerticalLayoutGroup> ();
		
		adjustTransform (colorGroup, 0, 0, 0, 0, 0, 0, 0, 1, 1);
		colorGroup.GetComponent<UnityEngine.UI.Image> ().color = gameControl.getColor (xmlNode.Attributes ["color"].Value);
		colorGroup.name = "ColorGroup";
		return colorGroup;
	}


	/// <summary>
	/// Adds a table row: a horizontal layout group that processContent fills with the node's
	/// children. node may be null, which skips the color, alignment, expansion and spacing options.
	/// </summary>
	public GameObject processMain_tr(GameObject parentObject, XmlNode node = null) {
		GameObject trObject = new GameObject ();
		trObject.transform.parent = parentObject.transform;
		
		trObject.AddComponent<RectTransform> ();
		trObject.AddComponent<HorizontalLayoutGroup> ();
		
		trObject.name = "TableRow";
		
		adjustTransform(trObject, 0, 0, 0, 0, 0, 0, 0, 1, 1);
		addColor (trObject, node);
		check_childExpand (trObject, node);
		check_childCenter (trObject, node);
		
		if (node != null && node.Attributes ["spacing"] != null) {
			// spacing must parse as an integer.
			trObject.GetComponent<HorizontalLayoutGroup> ().spacing = int.Parse (node.Attributes ["spacing"].Value);
		}
		return trObject;

	}

	/// <summary>
	/// Adds a table cell: a vertical group with 20-unit padding and spacing whose width comes from
	/// setObjectWidth. contentFit="true" makes its height follow its content.
	/// </summary>
	public GameObject processMain_td(GameObject parentObject, XmlNode node = null) {
		GameObject tdObject = new GameObject ();
		tdObject.transform.parent = parentObject.transform;
		
		tdObject.AddComponent<RectTransform> ();
		tdObject.AddComponent<UnityEngine.UI.LayoutElement> ();
		tdObject.AddComponent<VerticalLayoutGroup> ();
		
		tdObject.GetComponent<VerticalLayoutGroup> ().padding = new RectOffset (20, 20, 20, 20);
		tdObject.GetComponent<VerticalLayoutGroup> ().spacing = 20;
		
		adjustTransform(tdObject, 0, 0, 0, 0, 0, 0, 0, 1, 1);
		setObjectWidth (tdObject, node);
		addColor(tdObject, node);
		check_childExpand (tdObject, node);
		check_childCenter (tdObject, node);
		
		if (node != null && node.Attributes ["contentFit"] != null && node.Attributes ["contentFit"].Value == "true") {
			tdObject.AddComponent<UnityEngine.UI.ContentSizeFitter> ();
			tdObject.GetComponent<UnityEngine.UI.ContentSizeFitter> ().verticalFit = UnityEngine.UI.ContentSizeFitter.FitMode.PreferredSize;
		}
		
		tdObject.name = "TableColumn";
		return tdObject;
	}
	/// <summary>
	/// Only centerContent="true" has an effect: it sets UpperCenter alignment on whichever layout
	/// group the object has.
	/// </summary>
	public void check_childCenter(GameObject refObject, XmlNode xmlNode) {
					if (xmlNode != null && xmlNode.Attributes ["centerContent"] != null && xmlNode.Attributes ["centerContent"].Value == "true") {
						if (refObject.GetComponent<VerticalLayoutGroup> () != null) {
							refObject.GetComponent<VerticalLayoutGroup> ().childAlignment = TextAnchor.UpperCenter;
						}
						if (refObject.GetComponent<HorizontalLayoutGroup> () != null) {
							refObject.GetComponent<HorizontalLayoutGroup> ().childAlignment = TextAnchor.UpperCenter;
						}
					}
	}
	/// <summary>
	/// Only childExpand="false" has an effect: it turns off forced child expansion in both axes.
	/// </summary>
	public void check_childExpand(GameObject refObject, XmlNode xmlNode) {
					if (xmlNode != null && xmlNode.Attributes ["childExpand"] != null && xmlNode.Attributes ["childExpand"].Value == "false") {
						if (refObject.GetComponent<VerticalLayoutGroup> () != null) {
							refObject.GetComponent<VerticalLayoutGroup> ().childForceExpandWidth = false;
							refObject.GetComponent<VerticalLayoutGroup> ().childForceExpandHeight = false;
						}
						if (refObject.GetComponent<HorizontalLayoutGroup> () != null) {
							refObject.GetComponent<HorizontalLayoutGroup> ().childForceExpandWidth = false;
							refObject.GetComponent<HorizontalLayoutGroup> ().childForceExpandHeight = false;
						}
					}
	}
	/// <summary>
	/// For a node with contentControl, makes the object clickable, adding a Button if needed, so
	/// each click flips the active state of the content element of that name.
	/// </summary>
	public void addContentControl(GameObject refObject, XmlNode xmlNode) {
		if (xmlNode != null) {
			if (xmlNode.Attributes ["contentControl"] != null) {
				if (refObject.GetComponent<UnityEngine.UI.Button> () == null) {
					refObject.AddComponent<UnityEngine.UI.Button> ();
				}
				refObject.GetComponent<UnityEngine.UI.Button> ().onClick.AddListener (() => {
					// The name is looked up only when clicked, so the element may come later in
					// the page than the control. A name never registered makes this lookup throw.
					GameObject showObject = contentElements [xmlNode.Attributes ["contentControl"].Value];
					showObject.SetActive (!showObject.activeSelf);
				});
			}
		}
	}
	/// <summary>
	/// Sets size, anchors, position, scale and pivot of the object's RectTransform in one call. The
	/// defaults stretch it over the whole parent with a top-centre pivot (0.5, 1). The object must
	/// already have a RectTransform.
	/// </summary>
	public void adjustTransform(GameObject myObject, float anchorPosX = 0, float anchorPosY = 0, float anchorPosZ = 0, float sizeX = 0, float sizeY = 0, float anchorMinX = 0,  float anchorMinY = 0, float anchorMaxX = 1, float anchorMaxY = 1, float pivotX = 0.5f, float pivotY = 1, float scaleX = 1, float scaleY = 1, float scaleZ = 1) {
					RectTransform rt = myObject.GetComponent<RectTransform> ();
					rt.sizeDelta = new Vector2 (sizeX, sizeY);
					rt.anchorMin = new Vector2 (anchorMinX, anchorMinY);
					rt.anchorMax = new Vector2 (anchorMaxX, anchorMaxY);
					rt.anchoredPosition3D = new Vector3 (anchorPosX, anchorPosY, anchorPosZ);
		
					rt.localScale = new Vector3 (scaleX, scaleY, scaleZ);
					rt.pivot = new Vector2 (pivotX, pivotY);
	}
		
	/// <summary>
	/// Adds an Image tinted with the node's color attribute. Nothing is added without a node or
	/// attribute.
	/// </summary>
	public void addColor(GameObject myObject, XmlNode xmlNode) {
					if (xmlNode != null && xmlNode.Attributes ["color"] != null) {
						myObject.AddComponent<UnityEngine.UI.Image> ();
						myObject.GetComponent<UnityEngine.UI.Image> ().color = gameControl.getColor (xmlNode.Attributes ["color"].Value);
					}
	}
	/// <summary>
	/// screenWidth, with any value, wins and sets the minimum width to the full canvas width.
	/// Otherwise width is either a percentage of the canvas or a plain number: "50%" on a 1080-wide
	/// canvas gives 540, and "300" gives 300. The object needs a LayoutElement.
	/// </summary>
	public void setObjectWidth(GameObject myObject, XmlNode xmlNode) {
					if (xmlNode != null) {
						if (xmlNode.Attributes ["screenWidth"] != null) {
							myObject.GetComponent<UnityEngine.UI.LayoutElement> ().minWidth = canvasWidth;
						} else if (xmlNode.Attributes ["width"] != null) {
							
							float setWidth;
							
							
							if (xmlNode.Attributes ["width"].Value.Contains ("%")) {
								setWidth = float.Parse (xmlNode.Attributes ["width"].Value.Replace ("%", "")) / 100f * canvasWidth;
							} else {
								setWidth = float.Parse (xmlNode.Attributes ["width"].Value);

							}
							myObject.GetComponent<UnityEngine.UI.LayoutElement> ().minWidth = setWidth;
						}
					}
	}
	/// <summary>
	/// Like setObjectWidth but for minimum height, with no percentage form. xmlNode must not be
	/// null.
	/// </summary>
	public void setObjectHeight(GameObject myObject, XmlNode xmlNode) {
					if (xmlNode.Attributes ["screenHeight"] != null) {
						myObject.GetComponent<UnityEngine.UI.LayoutElement> ().minHeight = canvasHeight;
					} else if (xmlNode.Attributes ["height"] != null) {
						myObject.GetComponent<UnityEngine.UI.LayoutElement> ().minHeight = float.Parse (xmlNode.Attributes ["height"].Value);
					}
	}
	/// <summary>
	/// Returns true on every platform except WebGL. On WebGL it sends a request with id 2 and shows
	/// a notice bubble whose button opens the server URL, then returns false, so callers build
	/// nothing.
	/// </summary>
	private bool notOnWebGL() {
		if (Application.platform == RuntimePlatform.WebGLPlayer) {
			Dictionary<string, string> parameters = new Dictionary<string, string> {
				{ "id", "2" },
			};
			serverComm.sendRequest (parameters);
			GameObject bubbleObject = processMain_bubble ("Limited Feature", "This feature is not currently supported on this platform. Please login on our main site to access this feature.", ref gameControl.mainCanvas);//prepare bubblemessage
			
			// A table cell inside the bubble's content group holds the link button, which gets no
			// node and its own click listener.
			GameObject tableObject = processMain_td (bubbleObject.GetComponent<bubbleMessageHandler> ().contentGroup);

			GameObject myBtn = processMain_button (null, ref tableObject, "yellow", "white", 5, 5, "Go to game-portal.example", false);
			myBtn.GetComponent<Button> ().onClick.AddListener (() => {
				Application.OpenURL (serverComm.getServerUrl ());
			});
			return false;
		} else {
			return true;
		}
	}
	/// <summary>
	/// Caches the canvas size and derives the shared preferred width as canvasWidth / (8 x
	/// canvasWidth / canvasHeight)^0.6. A 1080x1920 canvas gives 4.5^0.6 ≈ 2.47 and a width of
	/// about 438. A 1920x1080 canvas gives about 4.92 and about 390.
	/// </summary>
	public void updatePrefWidth() {
		canvasWidth = gameObject.GetComponent<gameController> ().mainCanvas.GetComponent<RectTransform> ().rect.width;
		canvasHeight = gameObject.GetComponent<gameController> ().mainCanvas.GetComponent<RectTransform> ().rect.height;
		//make phones more 8:5 and keep the screen filled
		float aspectRatioModifier = Mathf.Pow(8 * canvasWidth / canvasHeight, 0.6f);

		prefWidth = canvasWidth / aspectRatioModifier;
	}
	/// <summary>
	/// Creates a fresh content element lookup, dropping entries from the previous page. It must run
	/// before the first page is parsed.
	/// </summary>
	public void ResetParser() {
			contentElements = new Dictionary<string, GameObject> ();
	}
	//builds each element of a page with the processMain_ method of its name, the children of tr, td, bg and contentElement inside it
	public void processContent(XmlNode xmlNode, GameObject parentObject) {
		// Each child is built once, in document order. Names not listed below create nothing, and
		// their children are not visited.
		foreach (XmlNode node in xmlNode.ChildNodes) {
			GameObject innerObject = null;
			switch (node.Name) {
				case "text":
					// With no font attribute the normal font is used. "bold" selects the bold
					// font, and any other value selects the italic font.
					Font font = node.Attributes ["font"] == null ? gameControl.normalFont : (node.Attributes ["font"].Value == "bold" ? gameControl.boldFont : gameControl.italicFont);
					processMain_text (node, ref parentObject, gameControl.getColor ("black"), font);
					break;
				case "button": processMain_button (node, ref parentObject); break;
				case "buttonList": processMain_buttonList (node, ref parentObject); break;
				case "submit": processMain_submit (node, ref parentObject); break;
				case "inputbox": processMain_inputbox (node, ref parentObject, 1, node.Attributes ["type"] == null ? "text" : node.Attributes ["type"].Value); break;
				case "checkbox": processMain_checkbox (node, ref parentObject); break;
				case "hidden": processMain_hidden (node, ref parentObject); break;
				case "switch": processMain_switch (node, ref parentObject); break;
				case "slider": processMain_slider (node, ref parentObject); break;
				case "select": processMain_select (ref parentObject, node); break;
				case "uploadfile": processMain_uploadfile (node, ref parentObject); break;
				case "bar": processMain_bar (node, ref parentObject); break;
				case "img": processMain_img (node, ref parentObject); break;
				case "countdown": processMain_countdown (node, ref parentObject); break;
				case "empty": processMain_empty (ref parentObject); break;
				case "travelWidget": processMain_travelWidget (node, ref parentObject); break;
				case "teacherNinja": processMain_teacherNinja (node, ref parentObject); break;
				case "repShop": processMain_repShop (node, ref parentObject); break;
				case "rewardedAdsBtn": processMain_rewardedAdsBtn (node, ref parentObject); break;
				// Notifications create no UI object and are only scheduled.
				case "notification": processMain_notification (node); break;
				case "tr": innerObject = processMain_tr (parentObject, node); break;
				case "td": innerObject = processMain_td (parentObject, node); break;
				case "bg": innerObject = processMain_bg (node, ref parentObject); break;
				case "contentElement": innerObject = processMain_contentElement (parentObject, node); break;
			}
			// Only tr, td, bg and contentElement set innerObject, so only they have their own
			// children parsed into the object they created.
			if (innerObject != null) {
				processContent (node, innerObject);
			}
		}
	}
 }
