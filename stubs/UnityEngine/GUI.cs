// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI (GUI, GUILayout) drawn from
// OnGUI. Nothing is drawn: what the controls show is listed for the host, and the host's user
// clicks a button by its caption or types into a text field by its place in the frame's draw order.
using System.Collections.Generic;

namespace UnityEngine {

	public sealed class GUI {
		/// <summary>What the controls showed in the last frame's OnGUI, in draw order (passwords masked).</summary>
		public static readonly List<string> shown = new List<string>();

		private static readonly List<string> clicks = new List<string>(), clicksNow = new List<string>();
		private static readonly Dictionary<int, string> typed = new Dictionary<int, string>(), typedNow = new Dictionary<int, string>();
		private static int fieldIndex;

		/// <summary>The host's user clicks the button (or grid cell) with that caption in the next frame.</summary>
		public static void Click(string caption) { clicks.Add(caption); }

		/// <summary>The host's user types text into the field-th text field (0 = first drawn) in the next frame.</summary>
		public static void Type(int field, string text) { typed[field] = text; }

		internal static void NextFrame() {
			shown.Clear();
			fieldIndex = 0;
			clicksNow.Clear();
			clicksNow.AddRange(clicks);
			clicks.Clear();
			typedNow.Clear();
			foreach (KeyValuePair<int, string> t in typed)
				typedNow[t.Key] = t.Value;
			typed.Clear();
		}

		internal static bool Clicked(string caption) {
			shown.Add(caption);
			return clicksNow.Remove(caption);
		}

		internal static string Field(string text, int maxLength, char mask) {
			string value;
			if (typedNow.TryGetValue(fieldIndex++, out value))
				text = maxLength > 0 && value.Length > maxLength ? value.Substring(0, maxLength) : value;
			shown.Add(mask == '\0' ? text : new string(mask, text.Length));
			return text;
		}

		public static string TextField(Rect position, string text, int maxLength) { return Field(text, maxLength, '\0'); }
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength) { return Field(password, maxLength, maskChar); }
		public static string TextArea(Rect position, string text, int maxLength) { return Field(text, maxLength, '\0'); }
		public static bool Button(Rect position, string text) { return Clicked(text); }
	}

	/// <summary>Controls laid out one after another; the layout itself is not computed.</summary>
	public sealed class GUILayout {
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void Label(string text) { GUI.shown.Add(text); }
		public static string TextField(string text) { return GUI.Field(text, 0, '\0'); }
		public static bool Button(string text) { return GUI.Clicked(text); }

		/// <summary>A row of toggles: a click on one's caption selects it.</summary>
		public static int SelectionGrid(int selected, string[] texts, int xCount) {
			int result = selected;
			for (int i = 0; i < texts.Length; i++)
				if (GUI.Clicked(texts[i]))
					result = i;
			return result;
		}
	}
}
