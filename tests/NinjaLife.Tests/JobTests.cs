/*
 * Each test builds a Game, drives it with text commands through run, and checks three records it
 * exposes: the rendered screen text, the log of requests the server received, and the printed
 * output. Game.until waits on a condition for asynchronous work such as logins and page loads.
 * Fixed steps like "wait 0.6" let transitions and timers advance before the next command. With
 * login: true a test starts already logged in through a remembered login, and the using
 * declaration disposes each Game when its test ends.
 */
using UnityEngine;
using Xunit;

// One test for each job in shared/jobs.md, driven through the player as a user would.
public class JobTests {
	[Fact]
	public void StartFillsTheSavedLoginAndHidesTheWidgets () {
		using Game play = new Game (login: true);
		play.start ();
		// A non-empty push registration ID is taken as the sign that start-up has finished, so the
		// screen read next reflects the completed start.
		Game.until (() => play.game.pushServiceRegistrationID != string.Empty);
		string screen = play.screen ();
		Assert.Contains ("loginName [input: bob]", screen);
		Assert.Contains ("loginPass [input: secret]", screen);
		Assert.Contains ("loginMemory [select 0: <b>Remembered Logins</b> / bob]", screen);
		widgetPanelHandler widgets = play.game.widgetPanel.GetComponent<widgetPanelHandler> ();
		// None of the three quick widgets may be visible after start; the travel widget is checked
		// as a GameObject, the other two through their components.
		Assert.False (widgets.combatWidget.gameObject.activeSelf || widgets.sleepWidget.gameObject.activeSelf || widgets.travelWidget.activeSelf);

		// an unreadable save: the start goes on afresh, and the next login saves again
		string save = Path.Combine (play.dataFolder, "save.binary");
		// Overwriting the save with text that is not a valid save makes the next start fail to
		// read it.
		File.WriteAllText (save, "not a save");
		play.start ();
		// After the bad save, the memory list holds only its header entry and no remembered names.
		Assert.Contains ("loginMemory [select 0: <b>Remembered Logins</b>]", play.screen ());
		play.run ("set loginName bob", "set loginPass secret", "click Login");
		Game.until (() => play.screen ().Contains ("Welcome back"));
		// A successful login writes the save again, so the file no longer holds the text written
		// above.
		Assert.NotEqual ("not a save", File.ReadAllText (save));
	}

	[Fact]
	public void LoginKeepsTheSessionAndShowsTheGameOrTheServersError () {
		using Game play = new Game (login: true);
		// The first request carries the push provider and registration ID, with the space in the
		// provider escaped as %20.
		Assert.Contains ("request /?id=2&pushProvider=push-service%20stand-in&pushRegistrationID=" + play.game.pushServiceRegistrationID, play.received ());
		Assert.Contains ("post lgn_usr_stpd=bob\n  post login_password=secret", play.received ());
		// The session IDs the server handed out must match those stored in playerData.
		Assert.Contains ("new session <session userID=\"" + play.game.playerData.userID + "\" sessionID=\"" + play.game.playerData.sessionID + "\"/>", play.received ());
		Assert.True (File.Exists (Path.Combine (play.dataFolder, "save.binary")));
		// Indentation in the screen text shows nesting: gamePanel sits beside loginPanel, and the
		// character menu sits inside gamePanel.
		Assert.Contains ("loginPanel\ngamePanel\n  character [select 0: Character / Profile / Settings]", play.screen ());

		// After logging out, an empty password makes the server reject the login.
		play.run ("set general Logout", "set loginPass ", "click Login");
		Game.until (() => play.screen ().Contains ("Login failed"));
		Assert.Contains ("Message: Wrong or empty username or password.", play.screen ());
		// A rejected login leaves no session ID behind.
		Assert.Null (play.game.playerData.sessionID);
	}

	[Fact]
	public void ChoosingARememberedLoginFillsNameAndPassword () {
		using Game play = new Game (login: true);
		// Typed values are replaced when a remembered entry is chosen, so the last command wins
		// over the two before it.
		play.run ("set general Logout", "set loginName kai", "set loginPass other", "set loginMemory bob");
		Assert.Contains ("loginName [input: bob]", play.screen ());
		Assert.Contains ("loginPass [input: secret]", play.screen ());
	}

	[Fact]
	public void RegistrationWalksFiveStepsAndPostsEveryField () {
		using Game play = new Game ();
		// Registering with empty fields stops at once with a form-data bubble.
		play.run ("click Register");
		Assert.Contains ("Header: Form data missing", play.screen ());
		play.run ("click Okay", "set loginName kai", "set loginPass pw1", "click Register", "wait 0.6", "set Select(Clone) Konoki", "click Continue Registration", "wait 0.6", "click Back to Start", "wait 0.6");
		Assert.DoesNotContain ("Choose your clan element", play.screen ());
		play.run ("click Register", "wait 0.6", "click Continue Registration", "wait 0.6", "set Select(Clone) Water", "click Continue Registration", "wait 0.6");
		play.run ("set Select(Clone) Female", "click Continue Registration", "wait 0.6", "click Continue Registration");
		// Leaving the password-repeat field empty blocks that step until it is filled.
		Assert.Contains ("Message: You need to fill in this field to register", play.screen ());
		play.run ("click Okay", "set Input(Clone) pw1", "click Continue Registration", "wait 0.6", "set Input(Clone) kai@mail.example", "click Finish Registration");
		Assert.Contains ("Header: Terms of Service & Rules", play.screen ());
		play.run ("click Read Terms", "click Read Rules", "click Accept Terms & Rules");
		Game.until (() => play.screen ().Contains ("Your account has been created"));
		// Reading the terms and then the rules opens their two pages in that order.
		Assert.Contains ("OpenURL http://www.game.example/?id=7\nOpenURL http://www.game.example/?id=15", play.printed ());
		Assert.Contains ("request /?id=63", play.received ());
		// Every field collected over the steps is posted in one request, together with the rules
		// and terms flags and a Submit marker.
		Assert.Contains ("post rules=1\n  post terms=1\n  post username=kai\n  post password=pw1\n  post password_v=pw1\n  post mail=kai@mail.example\n  post mail_v=kai@mail.example\n  post gender=Female\n  post village=Konoki\n  post clanElement=Water\n  post Submit=Submitted", play.received ());
		// After registering, the login form is prefilled with the new account name.
		Assert.Contains ("loginPanel\n  loginName [input: kai]", play.screen ());
	}

	[Fact]
	public void MenusLoadPagesOpenLinksToggleWidgetsAndLogOut () {
		using Game play = new Game (login: true);
		play.run ("set character Settings");
		Game.until (() => play.screen ().Contains ("TextNode: Settings"));
		Assert.Contains ("request /?id=10&sessionID=" + play.game.playerData.sessionID, play.received ());
		play.run ("set communications Forum", "set quickmenu Travel widget", "set quickmenu Combat widget", "set quickmenu Sleep widget");
		Assert.Contains ("OpenURL http://forum.game.example/", play.printed ());
		Assert.Contains ("quickmenu [select 0:", play.screen ());
		Assert.Contains ("combatWidget (button)", play.screen ());
		Assert.Contains ("sleepWidget (button)", play.screen ());
		Assert.Contains ("travelNorth (button)", play.screen ());
		play.run ("set quickmenu Combat widget", "set notifications Notifications on/off");
		Assert.DoesNotContain ("combatWidget", play.screen ());
		Assert.False (play.game.GetComponent<serverCommunicator> ().EnableNotifications);
		// A split giving 3 parts means the push-registration request appears twice: once at login
		// and once after notifications were switched off.
		Game.until (() => play.received ().Split ("request /?id=2&").Length == 3);
		play.run ("set general Logout", "wait 0.6");
		Assert.Contains ("loginPanel\n  loginName", play.screen ());
		Assert.Null (play.game.playerData.sessionID);
	}

	[Fact]
	public void GamePageShowsItsElements () {
		using Game play = new Game (login: true);
		// The page's image arrives last, so the test waits for it before reading the whole page.
		Game.until (() => play.screen ().Contains ("[image 64x64]"));
		string screen = play.screen ();
		// The page's markup is shown as rich-text tags, with separate text pieces joined by " | ".
		Assert.Contains ("TextNode: <b>Health</b> and <i>chakra</i> refill over time. | <color=red>Stay alert</color>", screen);
		Assert.Contains ("TableRow\n      TableColumn\n        LinkBtn (button)\n          Text: Profile\n          icon_profile(Clone)", screen);
		Assert.Contains ("ButtonList\n      LinkBtn (button)\n        Text: Travel\n      LinkBtn (button)\n        Text: Shop", screen);
		Assert.Contains ("ColorGroup\n      TextNode: News: the village festival starts soon.\n      EmptyPlaceholder", screen);
		Assert.Contains ("Label: Chakra\n", screen);
		// The missions block stays hidden until its button is clicked.
		Assert.DoesNotContain ("Missions: 3 open", screen);
		play.run ("click Show missions");
		Assert.Contains ("missions\n      TextNode: Missions: 3 open, 1 done.", play.screen ());
		// The health bar is read from "Values: current / max". After 0.5 s the current value must
		// be higher, showing the bar refills over time.
		float health = float.Parse (play.screen ().Split ("Values: ") [1].Split (" / ") [0]);
		play.run ("wait 0.5");
		Assert.True (float.Parse (play.screen ().Split ("Values: ") [1].Split (" / ") [0]) > health);

		play.run ("set village Festival");
		// While the page loads, the loading panel shows a 10-second timeout.
		Assert.Contains ("loadingText: Loading\n  timeoutText: Timeout in: 10 seconds", play.screen ());
		Game.until (() => play.screen ().Contains ("The festival starts in 2 seconds."));
		Assert.DoesNotContain ("loadingPanel", play.screen ());
		// A split giving 3 parts means the festival page was requested twice, so the page reloads
		// itself after its countdown. The countdown text is still shown afterwards.
		Game.until (() => play.received ().Split ("request /?id=13").Length == 3);
		Assert.Contains ("TextNode: The festival starts in", play.screen ());
	}

	[Fact]
	public void FormSendsItsValuesAndPicture () {
		using Game play = new Game (login: true);
		play.run ("set character Settings");
		Game.until (() => play.screen ().Contains ("avatar (button)"));
		// Every kind of form control is set, including a toggle, a slider, a dropdown and a file
		// picker.
		play.run ("set nickname Hiro", "set age 14", "set newPassword kunai", "set email hiro@mail.example", "click newsletter", "set publicProfile 1", "set volume 30", "set title Jonin", "click Choose a picture");
		Assert.Contains ("One: Public", play.screen ());
		Assert.Contains ("Value: 30%", play.screen ());
		Assert.Contains ("Text: placeholder.png", play.screen ());
		play.run ("click Save");
		Game.until (() => play.screen ().Contains ("Your settings have been saved."));
		Assert.Contains ("request /?id=11", play.received ());
		// The dropdown posts its option value in lower case rather than its label. The ticked
		// checkbox posts "yes", and the picture goes as a file part named avatar.
		Assert.Contains ("post save=Save\n  post act=settings\n  post nickname=Hiro\n  post age=14\n  post newPassword=kunai\n  post email=hiro@mail.example\n  post newsletter=yes\n  post formToken=f00d\n  post publicProfile=1\n  post volume=30\n  post title=jonin\n  file avatar avatar.png", play.received ());
	}

	[Fact]
	public void TravelWidgetMovesAndSwitchesMapAndLocations () {
		using Game play = new Game (login: true);
		play.run ("set map Travel");
		// The travel page's location line appears once the widget has its data.
		Game.until (() => play.screen ().Contains ("Location: Your Location: 5.7 - Shine (Shine)"));
		Assert.Contains ("travelWidget\n      Map\n      PlayerIcon", play.screen ());
		// Show Locations and Show Map swap the widget's middle view; PlayerIcon stays after either
		// one.
		play.run ("click Show Locations");
		Assert.Contains ("travelWidget\n      Locations\n      PlayerIcon", play.screen ());
		play.run ("click Show Map", "click Move North");
		Assert.Contains ("travelWidget\n      Map\n      PlayerIcon", play.screen ());
		Game.until (() => play.received ().Contains ("request /?id=8&move=north"));
		// After the move request, the loading panel must not stay behind in its faded state.
		Assert.DoesNotContain ("loadingPanel\n  outerLoadCircle\n  innerLoadCircle\n  loadingText: Loading (faded)", play.screen ());
	}

	[Fact]
	public void QuickWidgetsRequestCombatSleepAndTravelOnTheLastPage () {
		using Game play = new Game (login: true);
		// Widget clicks made on the first page send their requests with that page's IDs.
		play.run ("set quickmenu Travel widget", "set quickmenu Combat widget", "set quickmenu Sleep widget", "click North", "click Combat", "click Sleep");
		play.run ("set map Ocean");
		Game.until (() => play.screen ().Contains ("Travel: Ocean"));
		// After the Ocean page loads, West goes to id=30 where North had gone to id=8. The
		// widgets' travel target follows the most recently loaded page.
		play.run ("click West");
		Game.until (() => play.received ().Contains ("request /?id=30&move=west"));
		string received = play.received ();
		Assert.Contains ("request /?id=8&move=north", received);
		Assert.Contains ("request /?id=50&", received);
		Assert.Contains ("request /?id=20&act=sleep&", received);
	}

	[Fact]
	public void TeacherNinjaPulsesAndRequestsItsLink () {
		using Game play = new Game (login: true);
		Transform ninja = play.game.GameContentContainer.transform.Find ("teacherNinja");
		play.run ("wait 0.1");
		// After 0.1 s the ninja's scale has shrunk into the range 0.95 to 1, which shows the pulse
		// is running.
		Assert.True (ninja.localScale.x < 1 && ninja.localScale.x >= 0.95f);
		play.run ("click Teacher Ninja");
		Game.until (() => play.screen ().Contains ("Your teacher says"));
		Assert.Contains ("request /?id=14&", play.received ());
	}

	[Fact]
	public void NotificationsAreScheduledAndCounted () {
		// The scheduled list is static and shared across tests, so it is cleared before the Game
		// is built. That way only this game's schedule is checked.
		UTNotifications.Manager.Instance.scheduled.Clear ();
		using Game play = new Game (login: true);
		Assert.Contains ((60, "Training done", "Your training is complete.", 1), UTNotifications.Manager.Instance.scheduled);
		// The notification badge shows a count of 2 and then fades out.
		Assert.Contains ("    Count: 2", play.screen ());
		Game.until (() => play.screen ().Contains ("notificationCount (faded)"));
		Assert.Contains ("notificationCount (faded)", play.screen ());
	}

	[Fact]
	public void FinishedRewardedAdIsReported () {
		using Game play = new Game (login: true);
		play.run ("set village Reputation Shop");
		Game.until (() => play.screen ().Contains ("Watch an ad"));
		play.run ("click Watch an ad for 1 reputation point");
		Game.until (() => play.screen ().Contains ("Your reward has been credited."));
		// A finished ad is reported with the mobile_advertisement action.
		Assert.Contains ("request /?act=mobile_advertisement&id=71&", play.received ());
	}

	[Fact]
	public void ReputationShopShowsPacksAndTheUnpaidStoreCreditsNothing () {
		using Game play = new Game (login: true);
		play.run ("set village Reputation Shop");
		Game.until (() => play.screen ().Contains ("repTitle100"));
		// Each pack's title is paired with its own price tag.
		Assert.Contains ("repTitle10: 10 Reputation Points\n      repPriceTag10: 0.99 USD", play.screen ());
		Assert.Contains ("repTitle100: 100 Reputation Points\n      repPriceTag100: 9.90 USD", play.screen ());
		// Store.paid is left false here, so Buy 50 ends in a failure message and no purchase
		// request reaches the server.
		play.run ("wait 0.1", "click Buy 50", "wait 0.3");
		Assert.Contains ("Message: Nothing was bought: the payment was not made.", play.screen ());
		Assert.DoesNotContain ("mobile_purchase", play.received ());
	}
}
