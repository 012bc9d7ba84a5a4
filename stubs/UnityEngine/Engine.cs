// Stand-in for the Unity engine (UnityEngine): only the members that the game's scripts call,
// with no layout and no drawing. The player loop that runs it is in Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		public virtual string name { get; set; }

		// as in Unity, a destroyed object compares equal to null
		public static bool operator == (Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public override bool Equals (object other) { return base.Equals (other); }
		public override int GetHashCode () { return base.GetHashCode (); }

		public static T Instantiate<T> (T original) where T : Object {
			if (original is Component component) {
				Dictionary<object, object> map = new Dictionary<object, object> ();
				component.gameObject.cloneTree (map, null);
				return (T)map[component];
			}
			return (T)original.clone ();
		}
		internal virtual Object clone () { return shallowCopy (); }
		internal Object shallowCopy () { return (Object)MemberwiseClone (); }

		/// <summary>
		/// Destruction takes effect at once here, so the object and its tree compare equal to null
		/// immediately, whereas Unity delays destruction until after the current Update loop.
		/// </summary>
		public static void Destroy (Object obj) { if (obj != null) obj.destroy (); }
		internal virtual void destroy () { destroyed = true; }
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		bool active = true;
		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }

		public GameObject () : this ("New Game Object") { }
		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<RectTransform> ();
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive (bool value) { active = value; }

		public T AddComponent<T> () where T : Component {
			if (typeof(T) == typeof(RectTransform) && transform != null) return (T)(Component)transform;
			T component = (T)Activator.CreateInstance (typeof(T));
			attach (component);
			return component;
		}
		void attach (Component component) {
			component.gameObject = this;
			components.Add (component);
			// Adding a MonoBehaviour calls no Awake or OnEnable here, unlike Unity; the behaviour
			// only gets Start and Update later, from Player.frame.
			if (component is MonoBehaviour behaviour) Player.behaviours.Add (behaviour);
		}

		public T GetComponent<T> () { return components.OfType<T> ().FirstOrDefault (); }
		public T GetComponentInChildren<T> () { return GetComponentsInChildren (typeof(T)).OfType<T> ().FirstOrDefault (); }
		public Component[] GetComponentsInChildren (Type type) {
			List<Component> found = new List<Component> ();
			collect (type, found);
			return found.ToArray ();
		}
		void collect (Type type, List<Component> found) {
			if (!activeSelf || destroyed) return;
			found.AddRange (components.Where (type.IsInstanceOfType));
			foreach (Transform child in transform) child.gameObject.collect (type, found);
		}

		internal override Object clone () {
			return cloneTree (new Dictionary<object, object> (), null);
		}
		// copies the whole tree, then points every copied reference, list and listener at the copy's own parts
		internal GameObject cloneTree (Dictionary<object, object> map, Transform parent) {
			bool top = map.Count == 0;
			GameObject copy = (GameObject)shallowCopy ();
			map[this] = copy;
			copy.components = new List<Component> ();
			foreach (Component component in components) {
				Component part = (Component)component.shallowCopy ();
				map[component] = part;
				if (part is MonoBehaviour behaviour) behaviour.started = false;
				copy.attach (part);
			}
			copy.transform = (Transform)map[transform];
			copy.transform.children = new List<Transform> ();
			copy.transform.parentTransform = parent;
			foreach (Transform child in transform) copy.transform.children.Add (child.gameObject.cloneTree (map, copy.transform).transform);
			if (top) {
				copy.name = name + "(Clone)";
				foreach (Component part in map.Values.OfType<Component> ().ToList ()) remap (part, map);
			}
			return copy;
		}
		static void remap (Component part, Dictionary<object, object> map) {
			for (Type type = part.GetType (); type != typeof(Component); type = type.BaseType) {
				if (type == typeof(Transform)) continue;
				foreach (FieldInfo field in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object value = field.GetValue (part);
					if (value == null) continue;
					if (map.TryGetValue (value, out object mapped)) field.SetValue (part, mapped);
					else if (value is UnityEventBase unityEvent) field.SetValue (part, unityEvent.copy (map));
					else if (value is IList list && !(value is Array)) {
						IList copy = (IList)Activator.CreateInstance (value.GetType ());
						foreach (object item in list) copy.Add (item != null && map.TryGetValue (item, out object m) ? m : item);
						field.SetValue (part, copy);
					}
				}
			}
		}
		internal override void destroy () {
			foreach (Transform child in transform) child.gameObject.destroy ();
			foreach (Component component in components) component.destroyed = true;
			destroyed = true;
			transform.SetParent (null);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T> () { return gameObject.GetComponent<T> (); }
		public T GetComponentInChildren<T> () { return gameObject.GetComponentInChildren<T> (); }
		public Component[] GetComponentsInChildren (Type type) { return gameObject.GetComponentsInChildren (type); }
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour {
		internal bool started;
		public Coroutine StartCoroutine (IEnumerator routine) {
			Coroutine coroutine = new Coroutine { routine = routine, owner = this };
			if (coroutine.step ()) Player.coroutines.Add (coroutine);
			return coroutine;
		}
		public void StopAllCoroutines () { Player.coroutines.RemoveAll (coroutine => coroutine.owner == this); }
	}

	public class Coroutine {
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal float wakeAt;
		// runs to the next yield; false when the routine has ended
		internal bool step () {
			if (!routine.MoveNext ()) return false;
			wakeAt = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
			return true;
		}
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}
	public class WaitForEndOfFrame { }

	public class Transform : Component, IEnumerable {
		internal List<Transform> children = new List<Transform> ();
		internal Transform parentTransform;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		public Vector3 localPosition;

		public Transform parent { get { return parentTransform; } set { SetParent (value); } }
		public void SetParent (Transform newParent) {
			if (parentTransform != null) parentTransform.children.Remove (this);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add (this);
		}
		/// <summary>
		/// Only direct children are matched, by exact name; Unity's Find also takes a path such as
		/// a/b.
		/// </summary>
		public Transform Find (string childName) { return children.FirstOrDefault (child => child.name == childName); }
		/// <summary>
		/// This needs a parent: for a root object parentTransform is null and this throws, whereas
		/// Unity reorders root objects in the scene.
		/// </summary>
		public void SetSiblingIndex (int index) {
			List<Transform> siblings = parentTransform.children;
			siblings.Remove (this);
			siblings.Insert (Math.Min (index, siblings.Count), this);
		}
		public IEnumerator GetEnumerator () { return children.ToList ().GetEnumerator (); }
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta, anchorMin, anchorMax, pivot;
		public Vector3 anchoredPosition3D;
		/// <summary>
		/// Built from sizeDelta alone, at origin 0,0; Unity's rect also depends on the anchors and
		/// the parent's size, and is offset by the pivot.
		/// </summary>
		public Rect rect { get { return new Rect (0, 0, sizeDelta.x, sizeDelta.y); } }
	}

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static Vector2 Lerp (Vector2 a, Vector2 b, float t) {
			t = Math.Clamp (t, 0, 1);
			return new Vector2 (a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		/// <summary>
		/// Any index other than 0 or 1 reads and writes z, whereas Unity throws
		/// IndexOutOfRangeException for indexes outside 0 to 2.
		/// </summary>
		public float this[int index] {
			get { return index == 0 ? x : index == 1 ? y : z; }
			set { if (index == 0) x = value; else if (index == 1) y = value; else z = value; }
		}
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		/// <summary>
		/// t is not clamped here, so values outside 0..1 extrapolate; Unity's Color.Lerp clamps t
		/// to 0..1.
		/// </summary>
		public static Color Lerp (Color from, Color to, float t) {
			return new Color (from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
		}
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public class RectOffset {
		public int left, right, top, bottom;
		public RectOffset (int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	public static class Mathf {
		public static float Pow (float f, float p) { return MathF.Pow (f, p); }
		public static float Abs (float f) { return MathF.Abs (f); }
		public static float Sin (float f) { return MathF.Sin (f); }
		public static float Min (float a, float b) { return MathF.Min (a, b); }
		public static float Floor (float f) { return MathF.Floor (f); }
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float timeSinceLevelLoad { get { return time; } }
		internal static float time;
	}

	public static class Debug {
		public static void Log (object message) { Console.WriteLine (message); }
		public static void LogError (object message) { Console.WriteLine ("Error: " + message); }
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer, OSXEditor, WindowsEditor, WebGLPlayer }

	public static class Application {
		/// <summary>
		/// Fixed to LinuxPlayer, whereas Unity reports the platform it runs on; persistentDataPath
		/// below is settable and starts at the working folder, while Unity's is a read-only
		/// per-platform folder.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static string persistentDataPath { get; set; } = ".";
		/// <summary>
		/// Only prints the URL; Unity opens it in the device's browser.
		/// </summary>
		public static void OpenURL (string url) { Console.WriteLine ("OpenURL " + url); }
	}

	public enum TextAnchor { UpperLeft, UpperCenter }
	public enum HorizontalWrapMode { Wrap, Overflow }

	public class Font : Object { }
	public class Canvas : Behaviour { }

	public class Animator : Behaviour {
		internal Dictionary<string, bool> bools = new Dictionary<string, bool> ();
		/// <summary>
		/// Only stores the value; no states or transitions run, unlike Unity's Animator.
		/// </summary>
		public void SetBool (string parameter, bool value) { bools[parameter] = value; }
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }
		/// <summary>
		/// The rect and pivot arguments are ignored; the sprite keeps only the texture.
		/// </summary>
		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
	}

	// pixels start at the bottom row, as in Unity; an image's art is not decoded: it loads as blank pixels of its size
	public class Texture2D : Object {
		Color[] pixels;
		public int width { get; private set; }
		public int height { get; private set; }
		public Texture2D (int width, int height) { Reinitialize (width, height); }

		public void Reinitialize (int width, int height) {
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
		public Color[] GetPixels () { return (Color[])pixels.Clone (); }
		public void SetPixels (Color[] colors) { pixels = (Color[])colors.Clone (); }
		public void Apply () { }
		internal override Object clone () {
			Texture2D copy = (Texture2D)shallowCopy ();
			copy.pixels = GetPixels ();
			return copy;
		}

		/// <summary>
		/// Only PNG data is accepted, recognised by its signature, and the size is read from the
		/// IHDR width and height fields; Unity's LoadImage also takes JPG.
		/// </summary>
		public bool LoadImage (byte[] data) {
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			Reinitialize (bigEndian (data, 16), bigEndian (data, 20));
			return true;
		}
		static int bigEndian (byte[] data, int at) { return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3]; }

		public byte[] EncodeToPNG () {
			MemoryStream rows = new MemoryStream ();
			using (ZLibStream zlib = new ZLibStream (rows, CompressionLevel.Optimal, true)) {
				for (int y = height - 1; y >= 0; y--) {
					zlib.WriteByte (0);
					for (int x = 0; x < width; x++) {
						Color c = pixels[y * width + x];
						foreach (float channel in new[] { c.r, c.g, c.b, c.a }) zlib.WriteByte ((byte)Math.Round (Math.Clamp (channel, 0, 1) * 255));
					}
				}
			}
			MemoryStream png = new MemoryStream ();
			png.Write (new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] header = new byte[13];
			for (int i = 0; i < 4; i++) {
				header[i] = (byte)(width >> (24 - 8 * i));
				header[4 + i] = (byte)(height >> (24 - 8 * i));
			}
			header[8] = 8;
			header[9] = 6;
			chunk (png, "IHDR", header);
			chunk (png, "IDAT", rows.ToArray ());
			chunk (png, "IEND", new byte[0]);
			return png.ToArray ();
		}
		static void chunk (Stream png, string type, byte[] data) {
			byte[] body = Encoding.ASCII.GetBytes (type).Concat (data).ToArray ();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body) {
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			crc ^= 0xFFFFFFFF;
			writeBigEndian (png, (uint)data.Length);
			png.Write (body);
			writeBigEndian (png, crc);
		}
		static void writeBigEndian (Stream png, uint word) { png.Write (new[] { (byte)(word >> 24), (byte)(word >> 16), (byte)(word >> 8), (byte)word }); }
	}

	public class WWWForm {
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>> ();
		internal List<(string field, byte[] data, string fileName)> files = new List<(string, byte[], string)> ();
		public void AddField (string fieldName, string value) { fields.Add (new KeyValuePair<string, string> (fieldName, value)); }
		public void AddBinaryData (string fieldName, byte[] contents, string fileName) { files.Add ((fieldName, contents, fileName)); }
		internal HttpContent content () {
			if (files.Count == 0) return new FormUrlEncodedContent (fields);
			MultipartFormDataContent multipart = new MultipartFormDataContent ();
			foreach (KeyValuePair<string, string> field in fields) multipart.Add (new StringContent (field.Value ?? string.Empty), field.Key);
			foreach (var file in files) multipart.Add (new ByteArrayContent (file.data), file.field, file.fileName);
			return multipart;
		}
	}

	// real HTTP, asynchronous: a coroutine waits for isDone
	public class WWW {
		static readonly HttpClient client = new HttpClient ();
		volatile bool done;
		byte[] bytes = new byte[0];
		public string error { get; private set; }

		public WWW (string url) : this (url, null) { }
		public WWW (string url, WWWForm form) { Task.Run (() => fetch (url, form)); }
		async Task fetch (string url, WWWForm form) {
			try {
				HttpResponseMessage response = form == null ? await client.GetAsync (url) : await client.PostAsync (url, form.content ());
				bytes = await response.Content.ReadAsByteArrayAsync ();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = e.Message;
			}
			done = true;
		}
		public bool isDone { get { return done; } }
		public string text { get { return Encoding.UTF8.GetString (bytes); } }
		public Texture2D texture {
			get {
				Texture2D texture = new Texture2D (8, 8);
				texture.LoadImage (bytes);
				return texture;
			}
		}
	}
}

// namespaces that the game's files name and use nothing from
namespace UnityEngine.Networking { internal class NamespaceMarker { } }
namespace UnityEngine.SceneManagement { internal class NamespaceMarker { } }
