/*
 * Drives the client's login, five-step registration and menu screens, and saves player data
 * between sessions. Start loads the saved player data, builds the remembered-login list and hides
 * the widgets. Registration is a chain of panels built by a coroutine, each keeping its answer in
 * the Reg_ fields; the terms bubble at the end packs those fields into one server request. Menu
 * dropdown choices become server requests, external links or widget toggles through the links
 * serverComm returns. Panels slide by interpolating RectTransform anchors in MoveOverSeconds,
 * while animator bools switch the login, game and logo views.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

//Serialization library
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class gameController : MonoBehaviour {

    public GameObject loginPanel;
    public GameObject gamePanel;
    public GameObject gameLogo;
    public GameObject loadingPanel;
    public GameObject GameContentContainer;
    public Canvas mainCanvas;
    public GameObject widgetPanel;

    /// <summary>
    /// Cached in Start from widgetPanel; the three widget bools below hold the on/off state that
    /// each toggle flips.
    /// </summary>
    widgetPanelHandler widgetPanelHandle;

    /// <summary>
    /// Reg_step is the last registration step the player confirmed, 0 before step 1; the Reg_
    /// answers outlive each panel, so a step's panel that is built again shows the earlier choice.
    /// </summary>
    int Reg_step = 0;
    int Reg_villageVal = 0;
    int Reg_genderVal = 0;
    int Reg_clanVal = 0;
    string Reg_password_v = string.Empty;
    string Reg_mail = string.Empty;
    /// <summary>
    /// These defaults match option 0 of each dropdown, so steps 1 to 3 can pass without touching
    /// the dropdown.
    /// </summary>
    string Reg_gender = "Male";
    string Reg_village = "Shine";
    string Reg_clan = "Fire";

    /// <summary>
    /// Seconds used by each slide and screen switch here, and by the waits before the loading
    /// overlay stops.
    /// </summary>
    float animationTime = 0.5f;

    public Button loginBtn;

    public Font normalFont;
    public Font boldFont;
    public Font italicFont;
    public Dropdown character;
    public Dropdown communications;
    public Dropdown village;
    public Dropdown training;
    public Dropdown map;
    public Dropdown combat;
    public Dropdown support;
    public Dropdown general;
    public Dropdown notifications;
    public Dropdown quickmenu;

    public Dropdown loginMemory;

    public playerData playerData;

    public InputField loginName;
    public InputField loginPass;

    Animator loginAnim;
    Animator logoAnim;
    Animator gameAnim;

    serverCommunicator serverComm;
    contentParser contentParser;

    Color red = new Color (1, 0.45f, 0.44f, 1);
    Color darkred = new Color (0.81f, 0.28f, 0.29f, 1);
    Color green = new Color (0.17f, 0.93f, 0.55f, 1);
    Color blue = new Color (0.15f, 0.61f, 1, 1);
    Color yellow = new Color (0.98f, 0.73f, 0.23f, 1);
    Color black = new Color (0, 0, 0, 1);
    Color grey = new Color (0.91f, 0.91f, 0.91f, 1);
    Color darkgrey = new Color (0.51f, 0.51f, 0.51f, 1);
    Color dark = new Color (0.26f, 0.26f, 0.26f, 1);
    Color white = new Color (1, 1, 1, 1);

    bool travelWidget = false;
    bool combatWidget = false;
    bool sleepWidget = false;

    bool enablePayments = false;

    /// <summary>
    /// Filled by SendRegistrationId through the push properties near the end of the class.
    /// </summary>
    string pushProvider = string.Empty;
    string pushRegistrationID = string.Empty;

    void Start() {
        // The handler is attached before Initialize, so it is in place once the manager starts
        // reporting ids.
        UTNotifications.Manager.Instance.OnSendRegistrationId += SendRegistrationId;
        UTNotifications.Manager.Instance.Initialize (false, 0, false);
        
        serverComm = GetComponent<serverCommunicator> ();
        contentParser = GetComponent<contentParser> ();
        loginAnim = loginPanel.GetComponent<Animator> ();
        gameAnim = gamePanel.GetComponent<Animator> ();
        logoAnim = gameLogo.GetComponent<Animator> ();

        // loadGame runs first because the remembered-login list is built from the loaded
        // playerData.
        loadGame ();
        refreshLoginMemory ();

        widgetPanelHandle = widgetPanel.GetComponent<widgetPanelHandler> ();
        // All widgets start hidden, matching the false state of the three widget flags.
        widgetPanelHandle.toggleCombat (false);
        widgetPanelHandle.toggleSleep (false);
        widgetPanelHandle.toggleTravel (false);

        // True on Android and iPhone players and in the macOS and Windows editors.
        enablePayments = Application.platform == RuntimePlatform.Android ||
		Application.platform == RuntimePlatform.IPhonePlayer ||
		Application.platform == RuntimePlatform.OSXEditor ||
		Application.platform == RuntimePlatform.WindowsEditor;
    }

    /// <summary>
    /// Stores the provider name and registration id the notification manager reports, through the
    /// push properties.
    /// </summary>
    private void SendRegistrationId(string providerName, string registrationId) {
        pushServiceProvider = providerName;
		pushServiceRegistrationID = registrationId;
    }

    /// <summary>
    /// Registration needs a name and password on the login form, since both are sent from those
    /// fields later; it restarts at step 0 and opens step 1.
    /// </summary>
    public void registerScreen() {
        if (loginName.text != string.Empty && loginPass.text != string.Empty) {
            Reg_step = 0;
            StartCoroutine (goToRegistrationScreen (Reg_step + 1));
        } else {
            contentParser.processMain_bubble ("Form data missing", "You need to fill in both username and password to register", ref mainCanvas);
        }
    }

    /// <summary>
    /// Builds the panel for newRegStep, fills it with that step's header, text and control, wires
    /// Continue and Back, then slides it in while the login and game views hide; the loading
    /// overlay covers the animation time.
    /// </summary>
    IEnumerator goToRegistrationScreen(int newRegStep) {
        loadPanelController loadPanelControl = loadingPanel.GetComponent<loadPanelController> ();
        loadPanelControl.startLoading ("Going to register screen");
        GameObject panel = contentParser.processMain_panel (ref mainCanvas);
        panel.transform.SetSiblingIndex (3);
        // The conditional values pick an off-screen side for the new panel: 1.05 to 1.95 lies
        // right of the 0.05 to 0.95 span the panel slides to below, so a rising step enters from
        // the right.
        contentParser.adjustTransform (panel, 0, 0, 0, 0, 0, (newRegStep > Reg_step ? 1.05f : -0.95f), 0.05f, (newRegStep > Reg_step ? 1.95f : -0.05f), 0.65f, 0.5f, 1, 1, 1, 1);
        GameObject verticalGroup = contentParser.processMain_td (panel);
        verticalGroup.GetComponent<VerticalLayoutGroup> ().childForceExpandHeight = false;

        string headerText = string.Empty;
        string panelText = string.Empty;
        // Step numbers outside 1 to 5 fall to the default and show an error header.
        switch (newRegStep) {
        case 1:
            headerText = "Choose your starting village";
            panelText = "As you progress through the game, more and more options will be unlocked for you, and eventually you will join other players from your village in fighting the other villages.";
            break;
        case 2:
            headerText = "Choose your clan element";
            panelText = "Which element do you prefer? You will be part of a village clan as you join. Don't worry, you can change this later in the game if you wish.";
            break;
        case 3:
            headerText = "Choose your Gender";
            panelText = "This does not affect your character in any way!";
            break;
        case 4:
            headerText = "Confirm password";
            panelText = "Just to make sure, please enter your password one more time.";
            break;
        case 5:
            headerText = "Email address";
            panelText = "Please enter your email address. We will not spam your email, but in case you want to contact support at some point, we need it to verify that you own your account.";
            break;
        default:
            headerText = "Error!";
            panelText = "Could not determine registration step";
            break;
        }

        contentParser.processMain_text (null, ref verticalGroup, getColor ("black"), boldFont, 70, headerText);
        contentParser.processMain_text (null, ref verticalGroup, getColor ("black"), normalFont, 50, panelText);

        switch (newRegStep) {
        case 1:
            Dropdown vilDrop = contentParser.processMain_select (ref verticalGroup).GetComponent<Dropdown>();
            vilDrop.options.Add (new Dropdown.OptionData (){ text = "Shine" });
            vilDrop.options.Add (new Dropdown.OptionData (){ text = "Samui" });
            vilDrop.options.Add (new Dropdown.OptionData (){ text = "Shroud" });
            vilDrop.options.Add (new Dropdown.OptionData (){ text = "Konoki" });
            vilDrop.options.Add (new Dropdown.OptionData (){ text = "Silence" });
            
            // The stored index reselects the earlier choice; the listener keeps both the caption
            // text, which is what gets sent, and the index, which restores the selection.
            vilDrop.value = (Reg_village != string.Empty) ? Reg_villageVal : 0;
            vilDrop.RefreshShownValue ();
            vilDrop.onValueChanged.AddListener (delegate(int a) {
                Reg_village = vilDrop.captionText.text;
                Reg_villageVal = vilDrop.value;
            });
            break;
        case 2:
            Dropdown clanDrop = contentParser.processMain_select (ref verticalGroup).GetComponent<Dropdown>();
            clanDrop.options.Add (new Dropdown.OptionData (){ text = "Fire" });
            clanDrop.options.Add (new Dropdown.OptionData (){ text = "Wind" });
            clanDrop.options.Add (new Dropdown.OptionData (){ text = "Lightning" });
            clanDrop.options.Add (new Dropdown.OptionData (){ text = "Earth" });
            clanDrop.options.Add (new Dropdown.OptionData (){ text = "Water" });

            clanDrop.value = (Reg_clan != string.Empty) ? Reg_clanVal : 0;
            clanDrop.RefreshShownValue ();
            clanDrop.onValueChanged.AddListener (delegate(int a) {
                Reg_clan = clanDrop.captionText.text;
                Reg_clanVal = clanDrop.value;
            });
            break;
        case 3:
            Dropdown genderDrop = contentParser.processMain_select (ref verticalGroup).GetComponent<Dropdown>();
            genderDrop.options.Add (new Dropdown.OptionData (){ text = "Male" });
            genderDrop.options.Add (new Dropdown.OptionData (){ text = "Female" });

            genderDrop.value = (Reg_gender != string.Empty) ? Reg_genderVal : 0;
            genderDrop.RefreshShownValue ();
            genderDrop.onValueChanged.AddListener (delegate(int a) {
                Reg_gender = genderDrop.captionText.text;
                Reg_genderVal = genderDrop.value;
            });
            break;
        case 4:
            InputField passInput = contentParser.processMain_inputbox (null, ref verticalGroup, 1, "password").GetComponent<InputField> ();
            passInput.text = Reg_password_v;
            // The entry is stored when editing ends, not on each keystroke.
            passInput.onEndEdit.AddListener (delegate(string a) {
                Reg_password_v = passInput.text;
            });
            break;
		case 5:
			InputField emailInput = contentParser.processMain_inputbox (null, ref verticalGroup, 1, "email").GetComponent<InputField> ();
			emailInput.text = Reg_mail;
			emailInput.onEndEdit.AddListener (delegate(string a) {
				Reg_mail = emailInput.text;
			});
			break;
        }

        // Step 5 gets a green Finish button; earlier steps get a yellow Continue button.
        Button next = contentParser.processMain_button (null, ref verticalGroup, (newRegStep == 5) ? "green" : "yellow", "white", 5, 5, (newRegStep == 5 ? "Finish Registration" : "Continue Registration"), false).GetComponent<Button>();
        next.onClick.AddListener (delegate() {
            // A step advances only when its stored value is non-empty; steps 1 to 3 start with
            // defaults, while the password and email steps need input.
            bool adv = true;
            switch (newRegStep) {
            case 1: adv = Reg_village != string.Empty; break;
            case 2: adv = Reg_clan != string.Empty; break;
            case 3: adv = Reg_gender != string.Empty; break;
            case 4: adv = Reg_password_v != string.Empty; break;
            case 5: adv = Reg_mail != string.Empty; break;
            }
            if (adv) {
                // Reg_step trails the shown step by one. On step 4, Reg_step goes from 3 to 4 and
                // step 5 opens; on step 5, Reg_step is already 4, so the terms bubble opens
                // instead.
                if (Reg_step < 4) {
                    Reg_step = newRegStep;
                    // The current panel slides off to the left and is destroyed, while the next
                    // one is built off to the right.
                    StartCoroutine (MoveOverSeconds (panel, new Vector2 (-0.95f, 0.05f), new Vector2 (-0.05f, 0.65f), animationTime, true));
                    StartCoroutine (goToRegistrationScreen (Reg_step + 1));
                } else {
                    // The panel is handed over so it can slide out once the terms are accepted.
                    sendRegisterRequest (panel);
                }
            } else {
                contentParser.processMain_bubble ("Form data missing", "You need to fill in this field to register", ref mainCanvas);
            }
        });

        Button back = contentParser.processMain_button (null, ref verticalGroup, "red", "white", 5, 5, "Back to Start", false).GetComponent<Button>();
        back.onClick.AddListener (delegate() {
            // Resetting Reg_step sends the player back to the start; the answers in the Reg_
            // fields stay and reappear when the steps are reopened.
            Reg_step = 0;
            StartCoroutine (MoveOverSeconds (panel, new Vector2 (1.05f, 0.05f), new Vector2 (1.95f, 0.65f), animationTime, true));
            loginScreen ();
        });

        // Animate panel onto screen
        StartCoroutine (MoveOverSeconds (panel, new Vector2 (0.05f, 0.05f), new Vector2 (0.95f, 0.65f), animationTime, false));
        loginAnim.SetBool ("isHidden", true);
        gameAnim.SetBool ("isHidden", true);

        // stopLoading waits until the slide has had animationTime to run.
        yield return new WaitForSeconds (animationTime);
        loadPanelControl.stopLoading ();
    }

    /// <summary>
    /// Moves a panel by interpolating its anchors from their current values to the targets over
    /// seconds, then snaps to the targets, because the last frame's fraction stays below 1. With
    /// seconds 0.5, a frame at 0.25 s puts the anchors halfway. If seconds is zero or less, the
    /// loop is skipped and the move is instant. killOnEnd destroys the object once it arrives.
    /// </summary>
    public IEnumerator MoveOverSeconds (GameObject objectToMove, Vector2 endAnchorMin, Vector2 endAnchorMax, float seconds, bool killOnEnd = false) {
        float elapsedTime = 0f;
        RectTransform transform = objectToMove.GetComponent<RectTransform>();
        Vector2 startAnchorMin = transform.anchorMin;
        Vector2 startAnchorMax = transform.anchorMax;
        while (elapsedTime < seconds) {
            transform.anchorMin = Vector2.Lerp(startAnchorMin, endAnchorMin, (elapsedTime / seconds));
            transform.anchorMax = Vector2.Lerp(startAnchorMax, endAnchorMax, (elapsedTime / seconds));
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        transform.anchorMin = endAnchorMin;
        transform.anchorMax = endAnchorMax;
        if (killOnEnd) {
            Destroy (objectToMove);
        }
    }

    public void loginScreen() {
        StartCoroutine (loginScreenRoutine ());
    }

    /// <summary>
    /// Shows the login view, hides the game view, raises the logo and rebuilds the remembered-login
    /// list, keeping the overlay up for the animation time.
    /// </summary>
    IEnumerator loginScreenRoutine() {
        loadPanelController loadPanelControl = loadingPanel.GetComponent<loadPanelController> ();
        loadPanelControl.startLoading ("Going to register screen");
        loginAnim.SetBool ("isHidden", false);
        gameAnim.SetBool ("isHidden", true);
        logoAnim.SetBool ("isUp", true);
        refreshLoginMemory ();
        yield return new WaitForSeconds (animationTime);


        loadPanelControl.stopLoading ();
    }

    public void gameScreen() {
        StartCoroutine (gameScreenRoutine ());
    }

    /// <summary>
    /// Reverses loginScreenRoutine: game view shown, login hidden and logo lowered, with no loading
    /// overlay.
    /// </summary>
    IEnumerator gameScreenRoutine() {
        loginAnim.SetBool ("isHidden", true);
        gameAnim.SetBool ("isHidden", false);
        logoAnim.SetBool ("isUp", false);
        yield return new WaitForSeconds (animationTime);
    }

    /// <summary>
    /// Sends the typed credentials with request id 2 and copies them into playerData; the login is
    /// remembered before the request goes out.
    /// </summary>
    public void sendLoginRequest() {
        Dictionary<string, string> formData = new Dictionary<string, string>();
        formData.Add ("lgn_usr_stpd", loginName.text);
        formData.Add ("login_password", loginPass.text);
        playerData.userName = loginName.text;
        playerData.password = loginPass.text;

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add ("id", "2");

        addToMemory (loginName.text, loginPass.text);

        serverComm.sendRequest (param, formData, null, false, null);
    }

    /// <summary>
    /// Opens a terms bubble with two link buttons and an accept button; only the accept button
    /// builds and sends the registration.
    /// </summary>
    public void sendRegisterRequest(GameObject registerPanel) {
        GameObject bubble = contentParser.processMain_bubble ("Terms of Service & Rules", "By registering you agree to the terms and conditions, as well as the rules of the game. Please read through both documents prior to registering.\n", ref mainCanvas, "Accept Terms & Rules", true);
        GameObject newObjectTD = contentParser.processMain_td (bubble.GetComponent<bubbleMessageHandler> ().contentGroup);

		GameObject termBtn = contentParser.processMain_button (null, ref newObjectTD, "red", "white", 5, 5, "Read Terms", true);
		GameObject ruleBtn = contentParser.processMain_button (null, ref newObjectTD, "red", "white", 5, 5, "Read Rules", true);


        contentParser.processMain_text (null, ref newObjectTD, getColor ("black"), normalFont, 40, "By pushing the button below you agree to having read the above terms of service and rules.");

		termBtn.GetComponent<Button> ().onClick.AddListener (
			delegate()
			{
				Application.OpenURL ("http://www.game.example/?id=7");
			}
		);

		ruleBtn.GetComponent<Button> ().onClick.AddListener (
			delegate()
			{
				Application.OpenURL ("http://www.game.example/?id=15");
			}
		);

		loginBtn.gameObject.SetActive (true);
		bubble.GetComponent<bubbleMessageHandler> ().mainBtn.onClick.AddListener (
			delegate() {
				// The email is sent as both mail and mail_v; the password comes from the login
				// form, with the step 4 entry as its confirmation.
				Dictionary<string, string> postData = new Dictionary<string, string>();
				postData.Add("rules", "1");
				postData.Add("terms", "1");
				postData.Add("username", loginName.text);
				postData.Add("password", loginPass.text);
				postData.Add("password_v", Reg_password_v);
				postData.Add("mail", Reg_mail);
				postData.Add("mail_v", Reg_mail);
				postData.Add("gender", Reg_gender);
				postData.Add("village", Reg_village);
				postData.Add("clanElement", Reg_clan);
				postData.Add("Submit", "Submitted");

				// fbID is added only when playerData holds one, and it is exempt from the
				// empty-field check.
				if (playerData.fbID != null) {
					postData.Add ("fbID", playerData.fbID);
				}

				// missingData keeps the last empty field found, so one field is named per attempt.
				string missingData = string.Empty;
				foreach (KeyValuePair<string, string> data in postData) {
					if (data.Value == string.Empty && data.Key != "fbID") {
						missingData = "\n You need to fill the field: " + data.Key;
					}
				}

				if (missingData == string.Empty) {
					playerData.userName = loginName.text;
					playerData.password = loginPass.text;

                    // The current session is cleared before the request with id 63 is sent.
                    serverComm.unsetPlayerSession ();

					Dictionary<string, string> param = new Dictionary<string, string>();
					param.Add ("id", "63");
					serverComm.sendRequest (param, postData, null, true, null);

					// After sending, the step 5 panel slides left and is destroyed, and the login
					// view returns; a failed check leaves everything in place and shows a bubble.
					StartCoroutine (MoveOverSeconds (registerPanel, new Vector2 (-0.95f, 0.05f), new Vector2 (-0.05f, 0.65f), animationTime, true));

					loginScreen ();
                } else {
                    contentParser.processMain_bubble ("Not all fields entered", missingData, ref mainCanvas);
                }
		});
    }

    /// <summary>
    /// Reads the chosen index of the named menu dropdown; an unknown name leaves loc at 0, so
    /// nothing happens.
    /// </summary>
    public void sendMenuRequest(string menuName) {
        int loc = 0;
        switch (menuName) {
        case "character": loc = character.value; break;
        case "communications": loc = communications.value; break;
        case "village": loc = village.value; break;
        case "training": loc = training.value; break;
        case "map": loc = map.value; break;
        case "combat": loc = combat.value; break;
        case "support": loc = support.value; break;
        case "general": loc = general.value; break;
        case "notifications": loc = notifications.value; break;
        case "quickmenu": loc = quickmenu.value; break;
        }

        // Index 0 triggers nothing; other entries map to zero-based menu links, so choosing index
        // 3 asks for link 2.
        if (loc > 0) {
            string menuLink = serverComm.getMenuLink (menuName, loc - 1);
            // Special link names log out, toggle one of the three widgets or switch notifications;
            // any other link containing http opens outside the game, and the rest is sent as a GET
            // request.
            switch (menuLink) {
            case "LOGOUT":
                serverComm.unsetPlayerSession ();
                loginScreen ();
                break;
            case "TRAVEL_WIDGET":
                travelWidget = !travelWidget;
                widgetPanelHandle.toggleTravel (travelWidget);
                // The quick menu returns to its first entry after each widget toggle.
                quickmenu.value = 0;
                quickmenu.RefreshShownValue ();
                Debug.Log ("Toggle travel widget");
                break;
            case "COMBAT_WIDGET":
                combatWidget = !combatWidget;
                widgetPanelHandle.toggleCombat (combatWidget);
                quickmenu.value = 0;
                quickmenu.RefreshShownValue ();
                Debug.Log ("Toggle combat widget");
                break;
            case "SLEEP_WIDGET":
                sleepWidget = !sleepWidget;
                widgetPanelHandle.toggleSleep (sleepWidget);
                quickmenu.value = 0;
                quickmenu.RefreshShownValue ();
                Debug.Log ("Toggle sleep widget");
                break;
            case "NOTIFICATION_TOGGLE":
                serverComm.EnableNotifications = !serverComm.EnableNotifications;
                // After the notification flag flips, request id 2 is sent.
                serverComm.sendRequest (serverComm.parseUrlGET ("?id=2"), null, null, false, null);
                break;
            default:
                if (menuLink.Contains ("http")) {
                    Application.OpenURL (menuLink);
                } else {
                    serverComm.sendRequest (serverComm.parseUrlGET (menuLink), null, null, false, null);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Option 0 is a bold header and each remembered user follows in the dictionary's enumeration
    /// order; updateLoginData walks the same dictionary, so option i maps to the i-th entry. A null
    /// dictionary is replaced with an empty one, which addToMemory relies on.
    /// </summary>
    public void refreshLoginMemory() {
        loginMemory.ClearOptions ();
        if (playerData.loginMemory == null) {
            playerData.loginMemory = new Dictionary<string, string> ();
        }
        loginMemory.options.Add(new Dropdown.OptionData(){ text = "<b>Remembered Logins</b>" });
        foreach (KeyValuePair<string, string> mem in playerData.loginMemory) {
            loginMemory.options.Add(new Dropdown.OptionData(){ text = mem.Key });
        }
    }

    /// <summary>
    /// Stores or updates a username's password. A new name arriving while three or more are stored
    /// first removes the second entry enumerated, so with three stored, a fourth name still leaves
    /// three. A known name only has its password replaced.
    /// </summary>
    public void addToMemory(string username, string password) {
        int maxMemory = 2;
        if (!playerData.loginMemory.ContainsKey (username)) {
            if (playerData.loginMemory.Count > maxMemory) {
                int i = 1;
                foreach (KeyValuePair<string, string> mem in playerData.loginMemory) {
                    if (i == maxMemory) {
                        // Breaking right after Remove ends the enumeration before the changed
                        // dictionary is stepped again.
                        playerData.loginMemory.Remove (mem.Key);
                        break;
                    }
                    i++;
                }
            }
        }
        playerData.loginMemory [username] = password;
    }

    /// <summary>
    /// Copies the chosen remembered login into the form; value 0 is the header and does nothing.
    /// </summary>
    public void updateLoginData() {
        if (loginMemory.value > 0) {
            int i = 1;
            foreach (KeyValuePair<string, string> mem in playerData.loginMemory) {
                if (i == loginMemory.value) {
                    loginName.text = mem.Key;
                    loginPass.text = mem.Value;
                }
                i++;
            }
        }
    }

    /// <summary>
    /// Writes playerData to save.binary under the persistent data path, replacing any earlier file.
    /// </summary>
    public void saveGame() {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create (Application.persistentDataPath + "/save.binary");
        bf.Serialize (file, playerData);
        file.Close ();
    }

    /// <summary>
    /// An unreadable save leaves the current playerData in place, and the file is closed either
    /// way. Only a save with a non-zero userID and both credentials fills the login form.
    /// </summary>
    public void loadGame() {
        if (File.Exists (Application.persistentDataPath + "/save.binary")) {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open (Application.persistentDataPath + "/save.binary", FileMode.Open);
            try {
                playerData = (playerData)bf.Deserialize (file);
            } catch (SerializationException) {
                // an unreadable save is left for the next saveGame to overwrite
            } finally {
                file.Close ();
            }

            if (playerData.userID != 0 && playerData.userName != null && playerData.password != null) {
                loginName.text = playerData.userName;
                loginPass.text = playerData.password;
            }
        }
    }

    /// <summary>
    /// Lets other code preset the email that step 5 shows and later sends.
    /// </summary>
    public void setEmail(string email) {
        Reg_mail = email;
    }

    public string pushServiceProvider
	{
        get {
            return pushProvider;
        }
        set {
            pushProvider = value;
        }
    }

    public string pushServiceRegistrationID
	{
        get {
            return pushRegistrationID;
        }
        set {
            pushRegistrationID = value;
        }
    }

    /// <summary>
    /// Maps a colour name to its fixed colour; the log names share the plain colours, and any
    /// unknown name, such as purple, returns white.
    /// </summary>
    public Color getColor(string colorname) {
        switch (colorname) {
            case "red": return red;
            case "logRed": return red;
            case "darkred": return darkred;
            case "green": return green;
            case "logGreen": return green;
            case "blue": return blue;
            case "logBlue": return blue;
            case "yellow": return yellow;
            case "black": return black;
            case "grey": return grey;
            case "white": return white;
            case "darkgrey": return darkgrey;
            case "dark": return dark;
        }
        return white;
    }
}
