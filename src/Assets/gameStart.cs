/*
 * Builds the whole client scene in code, then passes standard input to Player.run. buildScene
 * reads --name value pairs from the arguments, prepares the data folder and the gallery picture,
 * and creates one Canvas object that carries gameController, contentParser and serverCommunicator.
 * It wires the login panel, menus, widgets and loading panel to them, then buildPrefabs fills the
 * parser's templates, and Player.load receives the canvas only after all wiring is done. Small
 * helpers create named child objects with their components, so each object's place in the
 * hierarchy follows its parent argument.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Tastybits.NativeGallery;

// The start: builds in code the scene that Unity's editor would hold (objects, public fields, prefabs, wiring)
// and hands it to the player. Settings: --server URL (the game server, ending in "/"),
// --data FOLDER (the device's data folder), --gallery FILE (the PNG picture that the gallery offers).
public class gameStart {

    public static void Main(string[] args) {
        buildScene (args);
        Player.run (Console.In);
    }

    public static gameController buildScene(string[] args) {
        Func<string, string, string> setting = (name, fallback) => {
            int at = Array.IndexOf (args, "--" + name);
            return at >= 0 && at + 1 < args.Length ? args [at + 1] : fallback;
        };
        Application.persistentDataPath = setting ("data", "data");
        // CreateDirectory does nothing when the folder already exists; the fallback "data" is
        // relative to the working directory.
        Directory.CreateDirectory (Application.persistentDataPath);
        NativeGalleryController.imagePath = setting ("gallery", null);

        GameObject canvasObject = new GameObject ("Canvas");
        canvasObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (1080, 1920);
        // These three components share one object because serverCommunicator and Purchaser find
        // the others with GetComponent on it.
        gameController game = canvasObject.AddComponent<gameController> ();
        contentParser parser = canvasObject.AddComponent<contentParser> ();
        serverCommunicator serverComm = canvasObject.AddComponent<serverCommunicator> ();
        serverComm.serverUrl = setting ("server", "http://127.0.0.1:8080/");
        game.mainCanvas = canvasObject.AddComponent<Canvas> ();
        game.playerData = new playerData ();
        game.normalFont = new Font () { name = "normal" };
        game.boldFont = new Font () { name = "bold" };
        game.italicFont = new Font () { name = "italic" };

        game.gameLogo = panel ("gameLogo", canvasObject);
        // panel() starts every panel with isHidden false; the logo also gets isUp true, and the
        // game panel is set to isHidden true below.
        game.gameLogo.GetComponent<Animator> ().SetBool ("isUp", true);
        game.loginPanel = panel ("loginPanel", canvasObject);
        game.loginName = input ("loginName", game.loginPanel, "Username");
        game.loginPass = input ("loginPass", game.loginPanel, "Password");
        game.loginPass.contentType = InputField.ContentType.Password;
        game.loginBtn = button ("loginBtn", game.loginPanel, "Login");
        game.loginBtn.onClick.AddListener (game.sendLoginRequest);
        button ("registerBtn", game.loginPanel, "Register").onClick.AddListener (game.registerScreen);
        game.loginMemory = dropdown ("loginMemory", game.loginPanel);
        // Any change of the loginMemory selection calls updateLoginData; the chosen index is not
        // passed on.
        game.loginMemory.onValueChanged.AddListener (delegate(int value) { game.updateLoginData (); });

        game.gamePanel = panel ("gamePanel", canvasObject);
        game.gamePanel.GetComponent<Animator> ().SetBool ("isHidden", true);
        // Each menu dropdown is a child of the game panel and asks gameController for its menu by
        // name when its selection changes; these names match the ones serverCommunicator maps back
        // to these fields.
        game.character = menu ("character", game);
        game.communications = menu ("communications", game);
        game.village = menu ("village", game);
        game.training = menu ("training", game);
        game.map = menu ("map", game);
        game.combat = menu ("combat", game);
        game.support = menu ("support", game);
        game.general = menu ("general", game);
        game.notifications = menu ("notifications", game);
        game.quickmenu = menu ("quickmenu", game);
        // The notification counter gets the notifications dropdown and a Count text, and starts
        // inactive; serverCommunicator refreshes it whenever the notifications menu is refilled.
        trackNotifications notificationCount = part<trackNotifications> ("notificationCount", game.gamePanel);
        notificationCount.gameObject.AddComponent<Image> ();
        notificationCount.gameObject.AddComponent<BlinkImage> ();
        notificationCount.notificationList = game.notifications;
        notificationCount.myLabel = text ("Count", notificationCount.gameObject, string.Empty);
        notificationCount.gameObject.SetActive (false);
        serverComm.notificationTracker = notificationCount;
        game.GameContentContainer = part<VerticalLayoutGroup> ("GameContent", game.gamePanel).gameObject;

        game.widgetPanel = part ("widgetPanel", game.gamePanel);
        widgetPanelHandler widgets = game.widgetPanel.AddComponent<widgetPanelHandler> ();
        widgets.serverComm = serverComm;
        widgets.combatWidget = button ("combatWidget", game.widgetPanel, "Combat");
        widgets.sleepWidget = button ("sleepWidget", game.widgetPanel, "Sleep");
        // The four travel buttons are children of travelWidget, not of the widget panel itself.
        widgets.travelWidget = part ("travelWidget", game.widgetPanel);
        widgets.travelWidgetNorth = button ("travelNorth", widgets.travelWidget, "North");
        widgets.travelWidgetEast = button ("travelEast", widgets.travelWidget, "East");
        widgets.travelWidgetSouth = button ("travelSouth", widgets.travelWidget, "South");
        widgets.travelWidgetWest = button ("travelWest", widgets.travelWidget, "West");

        // The loading panel is a direct child of the canvas; serverCommunicator fetches its
        // loadPanelController for every request.
        game.loadingPanel = part ("loadingPanel", canvasObject);
        game.loadingPanel.AddComponent<Image> ();
        loadPanelController loading = game.loadingPanel.AddComponent<loadPanelController> ();
        loading.outerLoadCircle = part<Image> ("outerLoadCircle", game.loadingPanel).gameObject;
        loading.innerLoadCircle = part<Image> ("innerLoadCircle", game.loadingPanel).gameObject;
        loading.loadingText = text ("loadingText", game.loadingPanel, string.Empty);
        loading.timeoutText = text ("timeoutText", game.loadingPanel, string.Empty);

        buildPrefabs (parser);
        Player.load (canvasObject);
        return game;
    }

    // the prefabs, outside the screen; the parser clones them
    static void buildPrefabs(contentParser parser) {
        // The holder is inactive and outside the canvas, so in Unity none of the templates'
        // components run Start or Update while they sit here.
        GameObject prefabs = new GameObject ("Prefabs");
        prefabs.SetActive (false);

        InputBarManager bar = part<InputBarManager> ("InputBar", prefabs);
        bar.gameObject.AddComponent<LayoutElement> ();
        bar.fill = part<Image> ("Fill", bar.gameObject);
        bar.label = text ("Label", bar.gameObject, string.Empty);
        bar.valueText = text ("Values", bar.gameObject, string.Empty);
        parser.inputBarPrefab = bar.gameObject;

        // Each form template gets a TnrInputElement of its kind, and that kind decides which
        // component getValue reads, so Select needs both Dropdown and dropdownHandler.
        parser.dropdownPrefab = dropdown ("Select", prefabs);
        parser.dropdownPrefab.gameObject.AddComponent<LayoutElement> ();
        parser.dropdownPrefab.gameObject.AddComponent<dropdownHandler> ();
        formElement (parser.dropdownPrefab, TnrInputElement.inputElementList.Select);

        parser.myBtnPrefab = button ("Button", prefabs, string.Empty);

        parser.mySliderPrefab = part<Slider> ("Slider", prefabs);
        parser.mySliderPrefab.gameObject.AddComponent<LayoutElement> ();
        // The slider's Value child gets a setTextFunction whose setText becomes the slider's value
        // listener, so the shown number follows the slider.
        parser.mySliderPrefab.onValueChanged.AddListener (text ("Value", parser.mySliderPrefab.gameObject, string.Empty).gameObject.AddComponent<setTextFunction> ().setText);
        formElement (parser.mySliderPrefab, TnrInputElement.inputElementList.Slider);

        // The bubble's button destroys the bubble once Start has run; Content is a vertical layout
        // for extra items.
        bubbleMessageHandler bubble = part<bubbleMessageHandler> ("Bubble", prefabs);
        bubble.gameObject.AddComponent<Image> ();
        bubble.header = text ("Header", bubble.gameObject, string.Empty);
        bubble.mainText = text ("Message", bubble.gameObject, string.Empty);
        bubble.contentGroup = part<VerticalLayoutGroup> ("Content", bubble.gameObject).gameObject;
        bubble.mainBtn = button ("BubbleBtn", bubble.gameObject, string.Empty);
        parser.bubblePrefab = bubble.gameObject;

        parser.checkBoxPrefab = part<Toggle> ("Checkbox", prefabs);
        // TnrInputElement reads a checkbox's value through CheckboxHandler, which gives null while
        // it is unticked.
        parser.checkBoxPrefab.gameObject.AddComponent<CheckboxHandler> ();
        formElement (parser.checkBoxPrefab, TnrInputElement.inputElementList.Checkbox);

        parser.inputPrefab = input ("Input", prefabs, string.Empty);
        parser.inputPrefab.gameObject.AddComponent<LayoutElement> ();
        formElement (parser.inputPrefab, TnrInputElement.inputElementList.Inputbox);

        parser.fileuploadPrefab = button ("Upload", prefabs, "Choose a picture");
        part<Image> ("RawImage", parser.fileuploadPrefab.gameObject);
        // TnrInputElement takes the upload's bytes from this setParameter.
        parser.fileuploadPrefab.gameObject.AddComponent<setParameter> ();
        formElement (parser.fileuploadPrefab, TnrInputElement.inputElementList.Uploadfile);

        parser.switchPrefab = part<Slider> ("Switch", prefabs);
        parser.switchPrefab.gameObject.AddComponent<LayoutElement> ();
        // The switch is a Slider read as a whole number, with Zero and One texts handed to
        // switchController.
        switchController switchTexts = parser.switchPrefab.gameObject.AddComponent<switchController> ();
        switchTexts.zeroText = text ("Zero", parser.switchPrefab.gameObject, string.Empty);
        switchTexts.oneText = text ("One", parser.switchPrefab.gameObject, string.Empty);
        formElement (parser.switchPrefab, TnrInputElement.inputElementList.Switch);

        parser.teacherNinjaPrefab = button ("TeacherNinja", prefabs, "Teacher Ninja").gameObject;
        parser.teacherNinjaPrefab.AddComponent<scaleUpDown> ();
        parser.panelPrefab = part<Image> ("Panel", prefabs).gameObject;

        // In the travel widget the Locations image starts hidden, and the two show buttons call
        // mapHandler's own methods.
        mapHandler travel = part<mapHandler> ("TravelWidget", prefabs);
        travel.myContent = travel.gameObject.AddComponent<ScrollRect> ();
        travel.gameMap = part<Image> ("Map", travel.gameObject);
        travel.gameLocations = part<Image> ("Locations", travel.gameObject);
        travel.gameLocations.gameObject.SetActive (false);
        travel.playerIcon = part<Image> ("PlayerIcon", travel.gameObject).gameObject;
        travel.locationText = text ("Location", travel.gameObject, string.Empty);
        travel.moveNorthBtn = button ("moveNorth", travel.gameObject, "Move North");
        travel.moveEastBtn = button ("moveEast", travel.gameObject, "Move East");
        travel.moveSouthBtn = button ("moveSouth", travel.gameObject, "Move South");
        travel.moveWestBtn = button ("moveWest", travel.gameObject, "Move West");
        travel.showMapBtn = button ("showMap", travel.gameObject, "Show Map");
        travel.showMapBtn.onClick.AddListener (travel.showMap);
        travel.showLocationsBtn = button ("showLocations", travel.gameObject, "Show Locations");
        travel.showLocationsBtn.onClick.AddListener (travel.showLocations);
        parser.travelWidget = travel.gameObject;

        reputationShopHandler shop = part<reputationShopHandler> ("ReputationShop", prefabs);
        // Purchaser sits beside reputationShopHandler because it finds the handler with
        // GetComponent. The twelve shop fields are filled by reflection: pack "20", for example,
        // sets repTitle20, repPriceTag20 and repBtn20, so these must be public fields with exactly
        // these names, or GetField returns null and SetValue throws.
        shop.gameObject.AddComponent<Purchaser> ();
        foreach (string pack in new string[] { "10", "20", "50", "100" }) {
            typeof(reputationShopHandler).GetField ("repTitle" + pack).SetValue (shop, text ("repTitle" + pack, shop.gameObject, string.Empty));
            typeof(reputationShopHandler).GetField ("repPriceTag" + pack).SetValue (shop, text ("repPriceTag" + pack, shop.gameObject, string.Empty));
            typeof(reputationShopHandler).GetField ("repBtn" + pack).SetValue (shop, button ("repBtn" + pack, shop.gameObject, "Buy " + pack));
        }
        parser.reputationShop = shop.gameObject;

        parser.icon_profile = part<Image> ("icon_profile", prefabs);
        parser.icon_report = part<Image> ("icon_report", prefabs);
        parser.icon_pm = part<Image> ("icon_pm", prefabs);
    }

    /// <summary>
    /// Creates an empty named child of parent; every other helper builds on it.
    /// </summary>
    static GameObject part(string name, GameObject parent) {
        GameObject newObject = new GameObject (name);
        newObject.transform.SetParent (parent.transform);
        return newObject;
    }

    static T part<T>(string name, GameObject parent) where T : Component {
        return part (name, parent).AddComponent<T> ();
    }

    static GameObject panel(string name, GameObject parent) {
        GameObject newPanel = part<Image> (name, parent).gameObject;
        newPanel.AddComponent<Animator> ().SetBool ("isHidden", false);
        return newPanel;
    }

    static Text text(string name, GameObject parent, string shown) {
        Text newText = part<Text> (name, parent);
        newText.text = shown;
        return newText;
    }

    /// <summary>
    /// A button gets an Image, a LayoutElement and a child named Text that shows label;
    /// bubbleMessageHandler changes that child's text through GetComponentInChildren.
    /// </summary>
    static Button button(string name, GameObject parent, string label) {
        Button newButton = part<Button> (name, parent);
        newButton.gameObject.AddComponent<Image> ();
        newButton.gameObject.AddComponent<LayoutElement> ();
        text ("Text", newButton.gameObject, label);
        return newButton;
    }

    static InputField input(string name, GameObject parent, string placeholder) {
        InputField newInput = part<InputField> (name, parent);
        text ("Placeholder", newInput.gameObject, placeholder);
        return newInput;
    }

    static Dropdown dropdown(string name, GameObject parent) {
        Dropdown newDropdown = part<Dropdown> (name, parent);
        // captionText gives RefreshShownValue a Text to show the chosen option in.
        newDropdown.captionText = text ("Label", newDropdown.gameObject, string.Empty);
        return newDropdown;
    }

    static Dropdown menu(string name, gameController game) {
        Dropdown newMenu = dropdown (name, game.gamePanel);
        // The listener captures name, so each menu reports its own name and ignores the selected
        // index.
        newMenu.onValueChanged.AddListener (delegate(int value) { game.sendMenuRequest (name); });
        return newMenu;
    }

    static void formElement(Component element, TnrInputElement.inputElementList kind) {
        element.gameObject.AddComponent<TnrInputElement> ().current = kind;
    }
}
