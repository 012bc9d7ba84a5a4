/*
 * These tests cover smaller rules that the job tests depend on: query parsing, which form fields a
 * submit sends, countdown and rich-text formatting, the login-memory limit, the loading timeout,
 * connection failure and purchase reporting. Some call components directly, handing parser methods
 * an XmlNode built by node along with the content container by ref. Others drive a Game the same
 * way the job tests do.
 */
using System.Net;
using System.Net.Sockets;
using System.Xml;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The rules that the jobs rest on.
public class RuleTests {
	/// <summary>
	/// Parses a fragment and returns its root element. Malformed XML throws XmlException.
	/// </summary>
	static XmlNode node (string xml) {
		XmlDocument document = new XmlDocument ();
		document.LoadXml (xml);
		return document.DocumentElement;
	}

	[Fact]
	public void ParseUrlGetSplitsAndUnescapesParameters () {
		serverCommunicator serverComm = new GameObject ().AddComponent<serverCommunicator> ();
		Assert.Equal (new Dictionary<string, string> { { "id", "8" }, { "move", "north" } }, serverComm.parseUrlGET ("?id=8&move=north"));
		// The leading "?" is optional, and %20 and %3D are unescaped after splitting, so "="
		// inside a value survives. A key without "=" maps to an empty string.
		Assert.Equal (new Dictionary<string, string> { { "id", "3" }, { "name", "a b=c" }, { "flag", "" } }, serverComm.parseUrlGET ("id=3&name=a%20b%3Dc&flag"));
	}

	[Fact]
	public void SubmitSendsOnlyWhatIsShownAndTickedToTheLastPage () {
		using Game play = new Game (login: true);
		play.run ("set character Settings");
		Game.until (() => play.screen ().Contains ("refresh (button)"));
		play.run ("click Reload");
		Game.until (() => play.received ().Contains ("post refresh=Reload"));
		// Only the log after the last settings request is checked, so earlier loads of the page
		// are excluded.
		string sent = play.received ().Substring (play.received ().LastIndexOf ("request /?id=10&"));
		// Empty inputs are still sent as empty values, while controls left at their defaults send
		// those defaults.
		Assert.Contains ("post refresh=Reload\n  post nickname=Kenji\n  post age=\n  post newPassword=\n  post email=\n  post formToken=f00d\n  post publicProfile=0\n  post volume=67\n  post title=chunin", sent);
		// An unticked checkbox, a hidden field and an unchosen file are all left out.
		Assert.DoesNotContain ("newsletter", sent);
		Assert.DoesNotContain ("motto", sent);
		Assert.DoesNotContain ("file avatar", sent);
	}

	[Fact]
	public void CountdownFormatsItsTime () {
		using Game play = new Game ();
		contentParser parser = play.game.GetComponent<contentParser> ();
		GameObject container = play.game.GameContentContainer;
		// The prepend and postpend attributes wrap the shown text in brackets.
		Func<string, string> shown = attributes => parser.processMain_countdown (node ("<countdown prepend=\"[\" postpend=\"]\" " + attributes + "/>"), ref container).GetComponent<Text> ().text;
		// 90061 = 86400 + 3600 + 60 + 1, which is one of each unit.
		Assert.Equal ("[1 days, 1 hours, 1 minutes, 1 seconds]", shown ("time=\"90061\" format=\"true\""));
		// 3700 = 3600 + 100, giving 1 hour, 1 minute and 40 seconds. Zero days are left out.
		Assert.Equal ("[1 hours, 1 minutes, 40 seconds]", shown ("time=\"3700\" format=\"true\""));
		Assert.Equal ("[1 minutes, 1 seconds]", shown ("time=\"61\" format=\"true\""));
		// Zero seconds are still shown once a larger unit is present.
		Assert.Equal ("[1 minutes, 0 seconds]", shown ("time=\"60\" format=\"true\""));
		Assert.Equal ("[59 seconds]", shown ("time=\"59\" format=\"true\""));
		// Without format="true" the raw number is shown.
		Assert.Equal ("[90061]", shown ("time=\"90061\""));
	}

	[Fact]
	public void TextMarkupBecomesRichText () {
		using Game play = new Game ();
		contentParser parser = play.game.GetComponent<contentParser> ();
		GameObject container = play.game.GameContentContainer;
		Func<string, string> shown = xml => parser.processMain_text (node (xml), ref container, new Color (0, 0, 0, 1), play.game.normalFont).GetComponent<Text> ().text;
		Assert.Equal ("a <color=red>bc</color> d", shown ("<text>a <font color=\"red\">bc</font> d</text>"));
		// Each li becomes "--" plus its text on its own line, and p text follows on a new line.
		Assert.Equal ("--one\n--two\nend", shown ("<text><li>one</li><li>two</li><p>end</p></text>"));
		Assert.Equal ("<b>x</b><i>y</i>\n<color=red>zz</color>", shown ("<text bbcode=\"1\">[b]x[/b][i]y[/i][br][color=red]zz[/color]</text>"));
		Assert.Equal ("<size=20>ww</size>", shown ("<text bbcode=\"1\">[size=20]ww[/size]</text>"));
		// BBCode is only converted when bbcode="1" is set; otherwise it stays literal.
		Assert.Equal ("[b]x[/b]", shown ("<text>[b]x[/b]</text>"));
	}

	[Fact]
	public void LoginMemoryKeepsThreeNamesOnce () {
		using Game play = new Game ();
		// With a limit of three and the duplicate "a" counted once, the result is a, c and d, so
		// "b" is dropped. The keys are sorted, so their stored order is not tested.
		foreach (string name in new[] { "a", "b", "a", "c", "d" }) play.game.addToMemory (name, name + "pw");
		Assert.Equal (new[] { "a", "c", "d" }, play.game.playerData.loginMemory.Keys.Order ());
		// Adding an existing name replaces its stored password.
		play.game.addToMemory ("a", "changed");
		Assert.Equal ("changed", play.game.playerData.loginMemory ["a"]);
	}

	[Fact]
	public void LoadingPanelGivesUpAfterItsTimeout () {
		// Port 0 picks a free port. The listener accepts connections but never answers, so the
		// login request hangs until it times out.
		TcpListener silent = new TcpListener (IPAddress.Loopback, 0);
		silent.Start ();
		using Game play = new Game (serverUrl: "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/");
		play.run ("set loginName bob", "set loginPass secret");
		// Stopping a load just before the login starts checks that the new load still gets its own
		// timeout.
		play.game.loadingPanel.GetComponent<loadPanelController> ().stopLoading (); // a load has just ended as the next begins
		play.run ("click Login", "wait 1.2");
		// 1.2 s into a 10-second timeout, the panel shows 9 seconds.
		Assert.Contains ("timeoutText: Timeout in: 9 seconds", play.screen ());
		// By about 10.5 s the load has given up, and the login panel is back.
		play.run ("wait 9.3");
		Assert.DoesNotContain ("loadingPanel", play.screen ());
		Assert.Contains ("loginPanel\n  loginName", play.screen ());
		silent.Stop ();
	}

	[Fact]
	public void FailedRequestShowsABubble () {
		using Game play = new Game (serverUrl: "http://127.0.0.1:1/");
		play.run ("set loginName bob", "set loginPass secret", "click Login");
		Game.until (() => play.screen ().Contains ("Connection failed"));
		Assert.Contains ("Message: The game server could not be reached", play.screen ());
	}

	[Fact]
	public void ConfirmedPurchaseReachesTheServerWithItsCustomField () {
		using Game play = new Game (login: true);
		play.run ("set village Reputation Shop");
		Game.until (() => play.screen ().Contains ("repBtn20"));
		// Store.paid is static, so it is reset in finally even if the click throws. Otherwise
		// later tests would see a paying store.
		Store.paid = true;
		try {
			play.run ("click Buy 20");
		} finally {
			Store.paid = false;
		}
		Game.until (() => play.screen ().Contains ("Your reward has been credited."));
		Assert.Contains ("request /?act=mobile_purchase&id=71&", play.received ());
		// The purchase posts the product together with a custom field for the page it came from.
		Assert.Contains ("post product=reputation20\n  post custom=shop-page-12", play.received ());
	}
}
