// Stand-in for the Unity player (the host program): runs the frames (Start, Update, coroutines, in real
// time) and takes the user's input on standard input, one line each:
//   click NAME | set NAME VALUE | wait SECONDS | show
// NAME is an object's name or the text that it shows (for set, one word); the last match on the screen
// (the topmost) is taken. set takes an input's text, a select's option (its text or index), a slider's value.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine {
	public static class Player {
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		internal static List<Coroutine> coroutines = new List<Coroutine> ();
		static Stopwatch clock = Stopwatch.StartNew ();
		static float lastFrame;
		const BindingFlags anyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// what the screen shows: the canvas that the scene hands over
		public static GameObject screen;

		// the scene's canvas is handed over: whatever lives outside it (prefabs, an earlier scene) does not run
		public static void load (GameObject canvas) {
			behaviours.RemoveAll (behaviour => !isUnder (behaviour.gameObject, canvas));
			coroutines.Clear ();
			screen = canvas;
			clock.Restart ();
			lastFrame = 0;
		}
		static bool isUnder (GameObject obj, GameObject root) {
			for (Transform t = obj.transform; t != null; t = t.parent) if (t.gameObject == root) return true;
			return false;
		}

		/// <summary>
		/// Only Start and Update are called. Awake, OnEnable and LateUpdate never run here, unlike
		/// in Unity.
		/// </summary>
		public static void frame () {
			Time.time = (float)clock.Elapsed.TotalSeconds;
			Time.deltaTime = Time.time - lastFrame;
			lastFrame = Time.time;
			behaviours.RemoveAll (behaviour => behaviour.destroyed);
			foreach (MonoBehaviour behaviour in behaviours.ToList ()) {
				if (behaviour.started || !behaviour.gameObject.activeInHierarchy) continue;
				behaviour.started = true;
				call (behaviour, "Start");
			}
			foreach (MonoBehaviour behaviour in behaviours.ToList ())
				if (behaviour.started && !behaviour.destroyed && behaviour.gameObject.activeInHierarchy) call (behaviour, "Update");
			foreach (Coroutine coroutine in coroutines.ToList ()) {
				if (!coroutines.Contains (coroutine)) continue; // stopped earlier in this frame
				if (coroutine.owner.destroyed || (Time.time >= coroutine.wakeAt && !coroutine.step ())) coroutines.Remove (coroutine);
			}
		}
		static void call (MonoBehaviour behaviour, string method) {
			// If Start returns an IEnumerator, the result is dropped and its body never runs.
			// Unity runs it as a coroutine.
			behaviour.GetType ().GetMethod (method, anyInstance, Type.EmptyTypes)?.Invoke (behaviour, null);
		}

		public static void wait (float seconds) {
			float until = (float)clock.Elapsed.TotalSeconds + seconds;
			do {
				frame ();
				Thread.Sleep (16);
			} while (clock.Elapsed.TotalSeconds < until);
		}

		// runs frames until the input ends, taking one command between frames
		public static void run (TextReader input) {
			BlockingCollection<string> lines = new BlockingCollection<string> ();
			new Thread (() => {
				string line;
				while ((line = input.ReadLine ()) != null) lines.Add (line);
				lines.CompleteAdding ();
			}) { IsBackground = true }.Start ();
			while (!lines.IsCompleted) {
				wait (0);
				if (lines.TryTake (out string line, 16)) Console.Write (command (line));
			}
		}

		// one line of input; returns what it prints
		public static string command (string line) {
			string[] words = line.TrimStart ().TrimEnd ('\r', '\n').Split (' ', 2);
			string argument = words.Length > 1 ? words[1] : string.Empty;
			switch (words[0]) {
			case "click":
				return click (argument);
			case "set":
				int space = argument.IndexOf (' ');
				return space < 0 ? "set NAME VALUE\n" : set (argument.Substring (0, space), argument.Substring (space + 1));
			case "wait":
				wait (float.Parse (argument, CultureInfo.InvariantCulture));
				return string.Empty;
			case "show":
				return show ();
			case "":
				return string.Empty;
			}
			return "unknown command: " + words[0] + " (click NAME, set NAME VALUE, wait SECONDS, show)\n";
		}

		static string click (string target) {
			Selectable found = find<Selectable> (target);
			if (found is Button button && button.interactable) button.onClick.Invoke ();
			else if (found is Toggle toggle) toggle.isOn = !toggle.isOn;
			else return "nothing to click: " + target + "\n";
			return string.Empty;
		}

		static string set (string target, string value) {
			Selectable found = find<Selectable> (target);
			if (found is InputField input) {
				input.text = value;
				input.onEndEdit.Invoke (value);
			} else if (found is Dropdown dropdown) {
				int index = dropdown.options.FindLastIndex (option => option.text == value);
				dropdown.value = index >= 0 ? index : int.Parse (value);
			} else if (found is Slider slider) {
				slider.value = float.Parse (value, CultureInfo.InvariantCulture);
			} else if (found is Toggle toggle) {
				toggle.isOn = bool.Parse (value);
			} else {
				return "nothing to set: " + target + "\n";
			}
			return string.Empty;
		}

		static T find<T> (string target) where T : Component {
			return visible (screen).Select (obj => obj.GetComponent<T> ())
				.LastOrDefault (part => part != null && (part.name == target || shownText (part.gameObject) == target));
		}
		static string shownText (GameObject obj) {
			Text text = obj.GetComponentInChildren<Text> ();
			return text == null ? null : text.text;
		}

		// the active objects on the screen, in drawing order; a panel that its Animator hides is left out
		static IEnumerable<GameObject> visible (GameObject obj) {
			if (obj == null || !obj.activeSelf) yield break;
			yield return obj;
			Animator animator = obj.GetComponent<Animator> ();
			if (animator != null && animator.bools.TryGetValue ("isHidden", out bool hidden) && hidden) yield break;
			foreach (Transform child in obj.transform)
				foreach (GameObject shown in visible (child.gameObject)) yield return shown;
		}

		public static string show () {
			StringBuilder screenText = new StringBuilder ();
			foreach (GameObject obj in visible (screen)) {
				int depth = 0;
				for (Transform t = obj.transform.parent; t != null && t.gameObject != screen; t = t.parent) depth++;
				screenText.Append (' ', depth * 2).Append (obj.name).Append (describe (obj)).Append ('\n');
			}
			return screenText.ToString ();
		}
		static string describe (GameObject obj) {
			string what = string.Empty;
			foreach (Component part in obj.components) {
				if (part is Graphic graphic && graphic.alpha < 1) what += " (faded)";
				if (part is Text text && text.text != string.Empty) what += ": " + text.text.Replace ("\n", " | ");
				else if (part is InputField input) what += " [input: " + input.text + "]";
				else if (part is Dropdown dropdown) what += " [select " + dropdown.value + ": " + string.Join (" / ", dropdown.options.Select (option => option.text)) + "]";
				else if (part is Slider slider) what += " [value " + slider.value.ToString (CultureInfo.InvariantCulture) + " of " + slider.minValue + ".." + slider.maxValue + "]";
				else if (part is Toggle toggle) what += toggle.isOn ? " [x]" : " [ ]";
				else if (part is Button button) what += button.interactable ? " (button)" : " (disabled)";
				else if (part is Image image && image.sprite != null) what += " [image " + image.sprite.texture.width + "x" + image.sprite.texture.height + "]";
			}
			return what;
		}
	}
}
