// Stand-in for Unity's UI (UnityEngine.UI) and events (UnityEngine.Events): the members that the game's
// scripts call; values and events behave as in Unity, nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events {
	public delegate void UnityAction ();
	public delegate void UnityAction<T0> (T0 arg0);

	public abstract class UnityEventBase {
		internal List<Delegate> calls = new List<Delegate> ();
		public void RemoveAllListeners () { calls.Clear (); }
		// a copy whose listeners on the cloned objects point at their clones
		internal UnityEventBase copy (Dictionary<object, object> map) {
			UnityEventBase copy = (UnityEventBase)MemberwiseClone ();
			copy.calls = calls.Select (call => call.Target != null && map.TryGetValue (call.Target, out object target)
				? Delegate.CreateDelegate (call.GetType (), target, call.Method) : call).ToList ();
			return copy;
		}
	}

	public class UnityEvent : UnityEventBase {
		public void AddListener (UnityAction call) { calls.Add (call); }
		public void Invoke () { foreach (UnityAction call in calls.ToList ()) call (); }
	}

	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener (UnityAction<T0> call) { calls.Add (call); }
		public void Invoke (T0 arg0) { foreach (UnityAction<T0> call in calls.ToList ()) call (arg0); }
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;

	public class Graphic : MonoBehaviour {
		public Color color = new Color (1, 1, 1, 1);
		public bool raycastTarget = true;
		internal float alpha = 1;
		/// <summary>
		/// Sets the alpha at once and ignores duration and ignoreTimeScale, unlike Unity's
		/// CrossFadeAlpha, which fades the rendered alpha gradually over duration.
		/// </summary>
		public void CrossFadeAlpha (float alpha, float duration, bool ignoreTimeScale) { this.alpha = alpha; }
	}

	public class Text : Graphic {
		public string text = string.Empty;
		public Font font;
		public int fontSize = 14;
		public TextAnchor alignment;
		public HorizontalWrapMode horizontalOverflow;
	}

	public class Image : Graphic {
		public Sprite sprite;
		public bool preserveAspect;
	}

	public class Selectable : MonoBehaviour {
		public bool interactable = true;
	}

	public class Button : Selectable {
		public UnityEvent onClick = new UnityEvent ();
	}

	public class Toggle : Selectable {
		bool on;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool> ();
		public bool isOn {
			get { return on; }
			set { if (value != on) { on = value; onValueChanged.Invoke (value); } }
		}
	}

	public class Slider : Selectable {
		float min, max = 1, current;
		public UnityEvent<float> onValueChanged = new UnityEvent<float> ();
		public float minValue { get { return min; } set { min = value; this.value = current; } }
		public float maxValue { get { return max; } set { max = value; this.value = current; } }
		public float value {
			get { return current; }
			set {
				float clamped = Math.Clamp (value, min, Math.Max (min, max));
				if (clamped != current) { current = clamped; onValueChanged.Invoke (clamped); }
			}
		}
	}

	public class Dropdown : Selectable {
		public class OptionData {
			public string text;
		}
		int current;
		public List<OptionData> options = new List<OptionData> ();
		public Text captionText;
		public UnityEvent<int> onValueChanged = new UnityEvent<int> ();
		public int value {
			get { return current; }
			set {
				int clamped = Math.Clamp (value, 0, Math.Max (0, options.Count - 1));
				if (clamped != current) {
					current = clamped;
					RefreshShownValue ();
					onValueChanged.Invoke (clamped);
				}
			}
		}
		public void RefreshShownValue () {
			if (captionText != null) captionText.text = current < options.Count ? options[current].text : string.Empty;
		}
		public void ClearOptions () {
			options.Clear ();
			current = 0;
			RefreshShownValue ();
		}
	}

	public class InputField : Selectable {
		public enum LineType { SingleLine, MultiLineNewline }
		public enum ContentType { Standard, IntegerNumber, Password, EmailAddress }
		public string text = string.Empty;
		public LineType lineType;
		public ContentType contentType;
		public UnityEvent<string> onEndEdit = new UnityEvent<string> ();
	}

	public class LayoutElement : MonoBehaviour {
		public bool ignoreLayout;
		public float minWidth, minHeight, preferredWidth, preferredHeight;
	}

	public class HorizontalOrVerticalLayoutGroup : MonoBehaviour {
		public float spacing;
		public RectOffset padding = new RectOffset (0, 0, 0, 0);
		public TextAnchor childAlignment;
		public bool childForceExpandWidth = true, childForceExpandHeight = true;
	}
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class ContentSizeFitter : MonoBehaviour {
		public enum FitMode { Unconstrained, MinSize, PreferredSize }
		public FitMode verticalFit;
	}

	public class ScrollRect : MonoBehaviour {
		public RectTransform content;
		public float horizontalNormalizedPosition, verticalNormalizedPosition;
	}
}
