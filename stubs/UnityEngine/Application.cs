// Stand-in for the Unity engine (UnityEngine): the player's services — Application (scene loads
// built by the host, quit, URLs, platform), Resources (text files of the Resources folder),
// PlayerPrefs (a key/value file), Debug (standard output), Input (what the host's user pressed),
// Screen (its size UNITY_SCREEN), TextAsset and ScriptableObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace UnityEngine {

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer, IPhonePlayer, Android }

	/// <summary>
	/// Scenes: the host gives the scene list (sceneNames, in build order) and builds each scene when
	/// sceneBuilder is called. Objects made then are scene objects: their scripts wake (Awake, OnEnable,
	/// unset inspector references filled) once the builder returns, so the host sets inspector values
	/// first. A load asked for inside a frame happens at the end of that frame, as the player does it.
	/// </summary>
	public sealed class Application {
		/// <summary>The scenes in build order; loadedLevel is an index into it. Set by the host.</summary>
		public static string[] sceneNames = new string[0];
		/// <summary>Builds the named scene's objects (called by a load after the old scene is cleared). Set by the host.</summary>
		public static Action<string> sceneBuilder;
		/// <summary>Set by Quit(); the host stops running frames when it sees it.</summary>
		public static bool quitRequested;

		private static int _loadedLevel = -1;
		private static string _loadedLevelName = "";

		public static int loadedLevel { get { return _loadedLevel; } }
		public static string loadedLevelName { get { return _loadedLevelName; } }

		public static RuntimePlatform platform {
			get {
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static void LoadLevel(string name) { Load(Array.IndexOf(sceneNames, name), name, null); }
		public static void LoadLevel(int index) { Load(index, index.ToString(), null); }

		public static AsyncOperation LoadLevelAsync(string levelName) {
			AsyncOperation op = new AsyncOperation();
			int index = Array.IndexOf(sceneNames, levelName);
			if (index < 0) {
				Load(index, levelName, op);
				return op;
			}
			// Done over the next frame, never inside the call.
			PlayerLoop.atEndOfFrame += () => Load(index, levelName, op);
			return op;
		}

		private static void Load(int index, string asked, AsyncOperation op) {
			if (index < 0 || index >= sceneNames.Length) {
				Debug.LogError("Level '" + asked + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (PlayerLoop.inFrame) {
				PlayerLoop.atEndOfFrame += () => Load(index, asked, op);
				return;
			}
			foreach (GameObject g in PlayerLoop.world.ToArray())
				if (g.tr.parent == null && !Kept(g))
					PlayerLoop.DestroyNow(g);
			_loadedLevel = index;
			_loadedLevelName = sceneNames[index];
			if (sceneBuilder != null) {
				PlayerLoop.buildingScene = true;
				try {
					sceneBuilder(_loadedLevelName);
				} finally {
					PlayerLoop.buildingScene = false;
				}
				foreach (GameObject g in PlayerLoop.world.ToArray())
					if (g.activeInHierarchy)
						foreach (Component c in g.components.ToArray())
							if (!c.awoken)
								c.Activated();
			}
			if (op != null)
				op.done = true;
			PlayerLoop.SendToAll("OnLevelWasLoaded", index);
		}

		/// <summary>Kept across a load: DontDestroyOnLoad, or a placeholder standing for a reference of a kept object.</summary>
		private static bool Kept(GameObject g) {
			if (g.keep)
				return true;
			GameObject owner = g.refOwner;
			return owner != null && Kept(owner.tr.root.go);
		}

		/// <summary>Asks the player to quit: OnApplicationQuit is sent (at the end of the frame), the preferences written and quitRequested set.</summary>
		public static void Quit() {
			if (PlayerLoop.inFrame) {
				PlayerLoop.atEndOfFrame += Quit;
				return;
			}
			if (quitRequested)
				return;
			quitRequested = true;
			PlayerLoop.SendToAll("OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		/// <summary>No browser here: the address is logged.</summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	/// <summary>
	/// Assets under the Resources folder: UNITY_RESOURCES, or Resources/ next to the assemblies.
	/// A text file (any extension) is a TextAsset; what no file holds is a blank placeholder.
	/// </summary>
	public sealed class Resources {
		public static Object Load(string path) { return Load(path, null); }

		public static Object Load(string path, Type systemTypeInstance) {
			Type type = systemTypeInstance;
			if (type == null || type == typeof(TextAsset) || type == typeof(Object)) {
				string file = FindFile(path);
				if (file != null)
					return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileNameWithoutExtension(file) };
			}
			if (type == null || type == typeof(Object))
				type = ScriptableObject.Named(path.Substring(path.LastIndexOf('/') + 1));
			return Placeholders.Asset(path, type);
		}

		/// <summary>Nothing is held beyond what the game keeps referenced.</summary>
		public static void UnloadUnusedAssets() { }

		private static string FindFile(string path) {
			string root = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
			if (string.IsNullOrEmpty(root))
				root = Path.Combine(AppContext.BaseDirectory, "Resources");
			string full = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
				return null;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full))
					return f;
			return null;
		}
	}

	/// <summary>Text loaded from the Resources folder.</summary>
	public class TextAsset : Object {
		private readonly string _text;
		internal TextAsset() : this("") { }
		internal TextAsset(string text) { _text = text; }
		public string text { get { return _text; } }
	}

	/// <summary>A data asset of the game.</summary>
	public class ScriptableObject : Object {
		/// <summary>The game's ScriptableObject type of that name (such assets are named after their class), or null.</summary>
		internal static Type Named(string name) {
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies()) {
				Type t = a.GetType(name, false);
				if (t != null && typeof(ScriptableObject).IsAssignableFrom(t))
					return t;
			}
			return null;
		}
	}

	/// <summary>
	/// Preferences kept in a small file: the path is UNITY_PLAYERPREFS, else playerprefs.txt in the
	/// user's local application data folder. Read on first use; Save writes it.
	/// </summary>
	public sealed class PlayerPrefs {
		private static Dictionary<string, string> values;
		private static string loadedFrom;

		private static string FilePath {
			get {
				string p = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
				if (string.IsNullOrEmpty(p))
					p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GarbeRio", "playerprefs.txt");
				return p;
			}
		}

		/// <summary>The values, read from the file (again when the path setting has changed).</summary>
		private static Dictionary<string, string> Values {
			get {
				string path = FilePath;
				if (values != null && loadedFrom == path)
					return values;
				values = new Dictionary<string, string>();
				loadedFrom = path;
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path)) {
						int tab = line.IndexOf('\t');
						if (tab > 0)
							values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				return values;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }

		public static void SetInt(string key, int value) { Values[key] = "i:" + value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) {
			string v;
			int i;
			return Values.TryGetValue(key, out v) && v.StartsWith("i:") && int.TryParse(v.Substring(2), out i) ? i : defaultValue;
		}

		public static void SetString(string key, string value) { Values[key] = "s:" + value; }
		public static string GetString(string key) {
			string v;
			return Values.TryGetValue(key, out v) && v.StartsWith("s:") ? v.Substring(2) : "";
		}

		/// <summary>Writes the preferences to the file.</summary>
		public static void Save() {
			string path = FilePath;
			Dictionary<string, string> v = Values;
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in v)
				sb.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
			string dir = Path.GetDirectoryName(Path.GetFullPath(path));
			Directory.CreateDirectory(dir);
			File.WriteAllText(path, sb.ToString());
		}

		private static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		private static string Unescape(string s) {
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++) {
				if (s[i] != '\\' || i + 1 == s.Length) {
					sb.Append(s[i]);
					continue;
				}
				char c = s[++i];
				sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return sb.ToString();
		}
	}

	/// <summary>Log messages go to standard output.</summary>
	public sealed class Debug {
		/// <summary>A development player: the game's debug-only checks run.</summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
		/// <summary>Pauses the editor; a player goes on.</summary>
		public static void Break() { }
	}

	public enum KeyCode { None, Escape }

	/// <summary>
	/// What the host's user pressed: Press/PressButton take effect in the next frame (down and up in
	/// that frame, a tap); the mouse position is what the host last set.
	/// </summary>
	public sealed class Input {
		private static readonly HashSet<string> queued = new HashSet<string>(), current = new HashSet<string>();
		private static Vector3 _mousePosition;

		/// <summary>The host's user tapped the key.</summary>
		public static void Press(KeyCode key) { queued.Add("key:" + key); }
		/// <summary>The host's user pressed and released the virtual button (e.g. "Fire1").</summary>
		public static void PressButton(string buttonName) { queued.Add("button:" + buttonName); }
		/// <summary>Moves the pointer (screen pixels).</summary>
		public static void SetMousePosition(Vector3 position) { _mousePosition = position; }

		internal static void NextFrame() {
			current.Clear();
			current.UnionWith(queued);
			queued.Clear();
		}

		public static bool GetKeyUp(KeyCode key) { return current.Contains("key:" + key); }
		public static bool GetButtonDown(string buttonName) { return current.Contains("button:" + buttonName); }
		public static bool GetButtonUp(string buttonName) { return current.Contains("button:" + buttonName); }
		public static Vector3 mousePosition { get { return _mousePosition; } }
	}

	/// <summary>The player's screen: UNITY_SCREEN (WIDTHxHEIGHT, e.g. 1536x2048), else 640x960, unless the game sets another size.</summary>
	public sealed class Screen {
		private static int _width = Size(0, 640), _height = Size(1, 960);

		private static int Size(int part, int otherwise) {
			string[] size = (Environment.GetEnvironmentVariable("UNITY_SCREEN") ?? "").Split('x');
			int pixels;
			return size.Length == 2 && int.TryParse(size[part], out pixels) ? pixels : otherwise;
		}

		public static int width { get { return _width; } }
		public static int height { get { return _height; } }
		public static void SetResolution(int width, int height, bool fullscreen) { _width = width; _height = height; }
	}
}
