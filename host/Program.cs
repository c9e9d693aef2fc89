using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using GarbeRio.GameEngine;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does the Unity player's part. It loads scene Splash through the Unity stand-in, builds
/// each scene from the table below when it loads, runs frames in real time until the game quits, and
/// carries out the user's commands, one a line from standard input (see Run).
/// </summary>
public static class Program
{
	/// <summary>
	/// For each scene, the GameObjects with the project's components that the scene holds, and the few
	/// inspector values a scene must give. Everything else a screen looks up is a placeholder of the
	/// Unity stand-in.
	/// </summary>
	static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action> {
		{ "Splash", () => {
			Object.DontDestroyOnLoad (Add<MainSupport> ("MainSupport").gameObject);
			Object.DontDestroyOnLoad (Add<IABAndroidEventListener> ("IABAndroidEventListener").gameObject);
			ScriptSplash splash = Add<ScriptSplash> ("Splashes");
			splash.splashHoldTimes = new float[] { 1f, 1f };
			splash.transitionTime = 0.5f;
			Child<SimpleSprite> (splash.gameObject, "Splash1");
			Child<SimpleSprite> (splash.gameObject, "Splash2");
			Add<ResolutionSelect> ("ResolutionSelect").splashes = splash.gameObject;
		} },
		{ "LoginScreen", () => {
			LoginHandler login = Add<LoginMenu> ("LoginMenu").gameObject.AddComponent<LoginHandler> ();
			login.ChooseDefaultDeckMenu = Prefab<DefaultDeckSelection> ("ChooseDefaultDeckMenu").gameObject;
		} },
		{ "MainMenu", () => {
			MainMenuManager menu = Add<MainMenuManager> ("MainMenu");
			menu.panelManager = menu.gameObject.AddComponent<UIPanelManager> ();
			Child<UIPanel> (menu.gameObject, "Main");
			Child<UIPanel> (menu.gameObject, "Play").gameObject.active = false;
			// The buttons MainMenuManager looks up, each calling its GlobalUIController method.
			GlobalUIController ui = (GlobalUIController)Object.FindObjectOfType (typeof(GlobalUIController));
			foreach (string[] button in new string[][] { new[] { "Main/OptionsButton", "buttonMainMenuOptions" }, new[] { "Main/DeckManagerButton", "buttonMainMenuDeckManager" },
					new[] { "Main/LeaderboardButton", "buttonMainMenuLeaderboards" }, new[] { "Main/ShopButton", "buttonMainMenuShop" },
					new[] { "Main/LoginButton", "buttonMainMenuLogin" }, new[] { "Main/PlayButton", "buttonMainMenuPlay" },
					new[] { "Play/OnlineMatchButton", "buttonMainMenuQuickChallenge" }, new[] { "Play/SinglePlayerButton", "buttonMainMenuOffline" },
					new[] { "Play/TutorialButton", "buttonMainMenuTutorial" }, new[] { "Play/PlayBackButton", "buttonMainMenuPlayBack" } })
				Calls (menu.transform.Find (button [0]).GetComponent<UIButton> (), ui, button [1]);
		} },
		{ "OptionsScreen", () => {
			GameCamera ();
			// The buttons AccountMenu looks up; the zoom toggle in the submenu it hides on a screen too small for it.
			UIButton zoom = new GameObject ("Video submenu").transform.Find ("ZoomToggle").GetComponent<UIButton> ();
			AccountMenu account = Add<AccountMenu> ("AccountMenu");
			Calls (zoom, account, "ToggleZoom");
			foreach (string[] button in new string[][] { new[] { "ButtonSaveUserName", "SaveUserName" }, new[] { "MusicToggle", "MusicToggleClick" },
					new[] { "SoundToggle", "SoundToggleClick" }, new[] { "TipsToggle", "ToggleTips" } })
				Calls (GameObject.Find (button [0]).GetComponent<UIButton> (), account, button [1]);
		} },
		{ "HelpMenu", () => {
			HelpScrollList help = Add<HelpScrollList> ("HelpScrollList");
			GameObject images = new GameObject ("TutorialImages");
			help.tutorialImages = HelpScrollList.tutorialTopics.Select ((topic, i) => Child<SimpleSprite> (images, "TutorialImage" + (i + 1)).gameObject).ToArray ();
			// The page buttons, among the items shown with an open topic, in front of its popup (z -5).
			help.popupItems = new GameObject ("popupItems");
			help.popupItems.transform.position = new Vector3 (0f, 0f, -6f);
			help.nextButton = Calls (help.popupItems.transform.Find ("nextButton").GetComponent<UIButton> (), help, "nextTutorialPressed");
			help.prevButton = Calls (help.popupItems.transform.Find ("prevButton").GetComponent<UIButton> (), help, "prevTutorialPressed");
		} },
		{ "SinglePlayerLobby", () => {
			GameObject heroes = new GameObject ("Heroes");
			heroes.transform.parent = Add<SinglePlayerManager> ("SinglePlayerManager").transform;
			foreach (int hero in new int[] { 2, 13, 47, 50, 62, 65, 79 })
				Child<SimpleSprite> (heroes, "SP-Hero-Face-" + hero);
			Prefab<EnemyTab> ("SP/EnemyTab");
		} },
		{ "Leaderboard", () => Add<LeaderboardScrollList> ("LeaderboardScrollList") },
		{ "ShopScreen", () => {
			UIScrollList list = Add<UIScrollList> ("ScrollList");
			list.gameObject.AddComponent<ShopScrollList> ();
			new GameObject ("Mover").transform.parent = list.transform;
			ShopInfluenceCounter counter = Add<ShopInfluenceCounter> ("InfluenceCounter");
			counter.pollWaitTime = 5f;
			Child<SpriteText> (counter.gameObject, "NumberDisplay").gameObject.AddComponent<NumberDisplay> ();
			ZoomedCardView zoom = Add<ZoomedCardView> ("ZoomedCardView");
			UIButton buy = Child<UIButton> (zoom.gameObject, "buyButton");
			buy.gameObject.AddComponent<SpriteText> ();
			buy.gameObject.AddComponent<ShopBuyButtonState> ();
			Child<SpriteText> (zoom.gameObject, "Price").gameObject.AddComponent<ShopPriceCountLabel> ().content = ShopPriceCountLabel.Content.PRICE;
			Child<SpriteText> (zoom.gameObject, "Count").gameObject.AddComponent<ShopPriceCountLabel> ().content = ShopPriceCountLabel.Content.COUNT;
			Shop shop = Add<Shop> ("Shop");
			shop.zoomView = zoom;
			shop.buyButton = buy;
			buy.scriptWithMethodToInvoke = shop;
			shop.boosterView = Add<BoosterView> ("BoosterView");
			shop.boosterView.rows = 2;
			shop.boosterView.columns = 5;
			UIButton close = Child<UIButton> (shop.boosterView.gameObject, "BoosterCloseButton");
			Calls (close, shop.boosterView, "Hide");
			shop.boosterView.hiddenPosition = shop.boosterView.transform.position = new Vector3 (10f, 0f, 0f);
			shop.buyDeckButton = Child<UIButton> (new GameObject ("BuyDeck"), "buyDeckButton");
			shop.buyDeckButton.gameObject.AddComponent<SpriteText> ();
			Calls (shop.buyDeckButton, shop, "PurchaseDeck");
		} },
		{ "MainGame", () => {
			GameObject bar = Add<PackedSprite> ("MessageBar").gameObject;
			bar.tag = "MainGameNotifier";
			Child<SpriteText> (bar, "MessageText1");
			Child<SpriteText> (bar, "MessageText2");
			bar.AddComponent<MessageBar> ();
			Add<IfGameOverScreen> ("GameOverScreen");
			GameObject timeOut = new GameObject ("TimeOutView");
			Child<SpriteText> (timeOut, "TimeLeft").Text = "0";
			timeOut.AddComponent<TimeOutView> ();
			MainGameUIController controller = Add<MainGameUIController> ("MainGameUIController");
			controller.gameObject.tag = "MainGameUIController";
			controller.endturnButton = Calls (controller.transform.Find ("endturnButton").GetComponent<UIButton> (), controller, "EndTurn");
			// The sound and music toggles lie in the pause menu, closed until MenuClick.
			controller.pauseMenu = controller.transform.Find ("pauseMenu").GetComponent<UIPanel> ();
			controller.pauseMenu.gameObject.active = false;
			controller.soundToggleButton = Calls (controller.pauseMenu.transform.Find ("soundToggleButton").GetComponent<UIButton> (), controller, "SoundToggleClick");
			controller.musicToggleButton = Calls (controller.pauseMenu.transform.Find ("musicToggleButton").GetComponent<UIButton> (), controller, "MusicToggleClick");
			UIButton background = Add<UIButton> ("MainGameBackground");
			Calls (background, background.gameObject.AddComponent<MainGameBackgroundClick> (), "click");
			// The local player's faction symbol; its turn marker is an instance of turnIndicatorPrefab.
			Add<PackedSprite> ("BarFactionSymbol").gameObject.AddComponent<BarFactionSymbol> ();
			// The hand lies along the foot of the camera's view.
			GameCamera ();
			BoxCollider hand = Add<HandTouchManager> ("HandTouchManager").gameObject.AddComponent<BoxCollider> ();
			hand.size = new Vector3 (26.6f, 8f, 1f);
			hand.transform.position = new Vector3 (-13.3f, -16f, 0f);
			IfNode node = ((GameObject)Resources.Load ("Node")).GetComponent<IfNode> ();
			Calls (node.GetComponent<UIButton> (), node, "Click");
			Add<GridTest> ("Grid").nodePrefab = node.gameObject;
			IfAbility ability = ((GameObject)Resources.Load ("AbilityMarker")).GetComponent<IfAbility> ();
			Calls (ability.GetComponent<UIButton> (), ability, "click");
			Add<CreatureInspector> ("CreatureInspector").abilityMarkerPrefab = ability.gameObject;
			Add<ZoomedCardView> ("ZoomedCardView");
		} },
		{ "DeckManagement", () => {
			GameCamera ();
			Add<DeckScrollList> ("DeckScrollList").gameObject.tag = "DeckScrollList";
			Add<NewDeckCreator> ("NewDeckCreator").gameObject.tag = "NewDeckCreator";
			// The deck above the card pool: a card dragged up lands in the deck, one dragged down in the pool.
			EditorDeckEdit deck = EditorList<EditorDeckEdit> ("DeckEdit", 3f);
			// The card pool finds its rings by this prefab's name and moves the ring's first child.
			GameObject ring = (GameObject)Resources.Load ("DeckEditorCardRing");
			ring.transform.Find ("Border");
			EditorCardPoolEdit pool = EditorList<EditorCardPoolEdit> ("CardPoolEdit", -3f);
			pool.cardRingPrefab = ring;
			DeckEditor editor = Add<DeckEditor> ("DeckEditor");
			// The buttons the deck editor looks up or holds, each calling its GlobalUIController method.
			GlobalUIController ui = (GlobalUIController)Object.FindObjectOfType (typeof(GlobalUIController));
			Calls (editor.transform.Find ("ButtonBack").GetComponent<UIStateToggleBtn> (), ui, "buttonDeckManagerExitMenu");
			Calls (editor.transform.Find ("ButtonTrash").GetComponent<UIStateToggleBtn> (), ui, "buttonDeckManagerTrashMenu");
			editor.toggleFaction = Calls (editor.transform.Find ("toggleFaction").GetComponent<UIStateToggleBtn> (), ui, "buttonDeckManagerChangeFactionFilter");
			editor.toggleCardType = Calls (editor.transform.Find ("toggleCardType").GetComponent<UIStateToggleBtn> (), ui, "buttonDeckManagerChangeCardTypeFilter");
			deck.buttonScrollLeft = Calls (deck.transform.Find ("buttonScrollLeft").GetComponent<UIButton> (), ui, "buttonDeckManagerDeckScrollLeft");
			deck.buttonScrollRight = Calls (deck.transform.Find ("buttonScrollRight").GetComponent<UIButton> (), ui, "buttonDeckManagerDeckScrollRight");
			pool.buttonScrollLeft = Calls (pool.transform.Find ("buttonScrollLeft").GetComponent<UIButton> (), ui, "buttonDeckManagerCardpoolScrollLeft");
			pool.buttonScrollRight = Calls (pool.transform.Find ("buttonScrollRight").GetComponent<UIButton> (), ui, "buttonDeckManagerCardpoolScrollRight");
		} },
		{ "DeckSelection", () => Add<DeckScrollList> ("DeckScrollList") },
	};

	/// <summary>What every scene holds: the target of the buttons' methods and the back key.</summary>
	static void CommonObjects ()
	{
		GameObject ui = Add<GlobalUIController> ("GlobalUIController").gameObject;
		ui.tag = "GlobalUIController";
		ui.AddComponent<KeyboardInput> ();
	}

	/// <summary>The game's camera: its view is 40 units high and 26.7 wide, the size iPadCameraAdjust gives on a 640x960 screen.</summary>
	static void GameCamera ()
	{
		Camera camera = Add<Camera> ("Main Camera");
		camera.orthographicSize = 20f;
		camera.gameObject.AddComponent<iPadCameraAdjust> ().gameObject.tag = "MainCamera";
	}

	/// <summary>Has a tap of the control call the script's method, as the scene's control does.</summary>
	static T Calls<T> (T control, MonoBehaviour script, string method) where T : AutoSpriteControlBase
	{
		control.scriptWithMethodToInvoke = script;
		control.methodToInvoke = method;
		return control;
	}

	static T Add<T> (string name) where T : Component
	{
		return new GameObject (name).AddComponent<T> ();
	}

	static T Child<T> (GameObject parent, string name) where T : Component
	{
		T child = Add<T> (name);
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>
	/// A deck editor list at height y, its first page from the left of the view: its area (a box) and
	/// the mover holding its cards (a child the scene hands).
	/// </summary>
	static T EditorList<T> (string name, float y) where T : EditorScrollList
	{
		T list = Add<T> (name);
		list.gameObject.AddComponent<BoxCollider> ().size = new Vector3 (100f, 4f, 1f);
		list.transform.position = new Vector3 (-11f, y, 0f);
		list.mover = list.transform.Find ("Mover");
		return list;
	}

	/// <summary>A prefab carrying the component: an asset, woken only in its instances.</summary>
	static T Prefab<T> (string name) where T : Component
	{
		return ((GameObject)Resources.Load (name)).GetComponent<T> ();
	}

	static readonly BlockingCollection<string> commands = new BlockingCollection<string> ();

	public static void Main (string[] args)
	{
		Thread reader = new Thread (() => {
			string line;
			while ((line = Console.ReadLine ()) != null)
				commands.Add (line);
			commands.Add ("quit");
		});
		reader.IsBackground = true;
		reader.Start ();

		Boot ();
		while (!Application.quitRequested) {
			Frame ();
			string command;
			if (commands.TryTake (out command))
				Run (command.Trim ());
		}
	}

	/// <summary>Gives the stand-in the scenes (in STATES order) and their builder, then loads Splash.</summary>
	public static void Boot ()
	{
		InstallScenes ();
		Application.LoadLevel ("Splash");
	}

	public static void InstallScenes ()
	{
		Application.sceneNames = Enum.GetNames (typeof(STATES)).Where (name => name != "Null").ToArray ();
		Application.sceneBuilder = name => {
			CommonObjects ();
			Action build;
			if (Scenes.TryGetValue (name, out build))
				build ();
		};
	}

	/// <summary>One frame; in real time unless the stand-in runs a fixed step.</summary>
	public static void Frame ()
	{
		PlayerLoop.RunFrame ();
		if (PlayerLoop.frameStep == 0f)
			Thread.Sleep (15);
	}

	/// <summary>
	/// press METHOD: what a button whose methodToInvoke is METHOD does when tapped.
	/// tap NAME: taps the control of that name (NAME#N: the Nth of that name, as show numbers them).
	/// drag NAME TARGET: drags the control onto the control or object TARGET and lets go there.
	/// type NAME TEXT: types TEXT into the text field NAME. back: the back key (Escape). wait
	/// SECONDS: lets the game run. show: the state, the scene, every visible text by object name and
	/// the controls. quit.
	/// </summary>
	public static void Run (string command)
	{
		string[] parts = command.Split (new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0)
			return;
		string argument = parts.Length > 1 ? parts [1] : "";
		try {
			switch (parts [0]) {
			case "press":
				Press (argument);
				break;
			case "tap":
				AutoSpriteControlBase control = Control (argument);
				if (control == null || !control.Tap ())
					Console.WriteLine ("No control to tap: " + argument);
				break;
			case "drag":
				control = Control (argument);
				AutoSpriteControlBase onto = Control (parts.Length > 2 ? parts [2] : "");
				GameObject target = onto != null ? onto.gameObject : Controls<Transform> ().Select (t => t.gameObject).FirstOrDefault (g => parts.Length > 2 && g.name == parts [2]);
				if (control == null || target == null || !control.Drag (Camera.main.WorldToScreenPoint (control.transform.position),
						Camera.main.WorldToScreenPoint (target.transform.position), target, () => Wait (1f)))
					Console.WriteLine ("No control to drag, or no target: " + command.Substring (5));
				break;
			case "type":
				UITextField field = Controls<UITextField> ().FirstOrDefault (c => c.name == argument);
				if (field == null || !field.Type (parts.Length > 2 ? parts [2] : ""))
					Console.WriteLine ("No text field: " + argument);
				break;
			case "back":
				Input.Press (KeyCode.Escape);
				break;
			case "wait":
				Wait (float.Parse (argument, CultureInfo.InvariantCulture));
				break;
			case "show":
				Console.Write (Show ());
				break;
			case "quit":
				Application.Quit ();
				break;
			default:
				Console.WriteLine ("Commands: press METHOD, tap NAME, drag NAME TARGET, type NAME TEXT, back, wait SECONDS, show, quit");
				break;
			}
		} catch (Exception e) {
			// What a game script throws as the user acts is reported as the player loop reports it.
			PlayerLoop.Report (e);
		}
	}

	static void Wait (float seconds)
	{
		float until = Time.time + seconds;
		while (Time.time < until && !Application.quitRequested)
			Frame ();
	}

	/// <summary>The control NAME that takes a tap now; NAME#N is the Nth of them, as show numbers them.</summary>
	static AutoSpriteControlBase Control (string name)
	{
		int hash = name.LastIndexOf ('#'), n;
		if (hash < 0 || !int.TryParse (name.Substring (hash + 1), out n)) {
			hash = name.Length;
			n = 1;
		}
		return Controls<AutoSpriteControlBase> ().Where (c => c.name == name.Substring (0, hash) && Usable (c)).ElementAtOrDefault (n - 1);
	}

	/// <summary>
	/// Whether a user could touch the control now: it takes input, lies across the main camera's view
	/// and is not covered by an open popup, whose background fills the screen: it is part of every
	/// such popup or lies in front of it (smaller z, as the camera looks along +z). Only x is judged
	/// across: the game slides a hidden view off to the side, while the scene objects that the Unity
	/// stand-in hands as placeholders lie at the origin whatever height the camera shows.
	/// </summary>
	static bool Usable (AutoSpriteControlBase control)
	{
		float x = Camera.main.WorldToScreenPoint (control.transform.position).x;
		return control.AcceptsInput () && x >= 0f && x <= Screen.width && Controls<SimplePopup> ().All (popup =>
			control.transform.position.z < popup.transform.position.z || control.transform.IsChildOf (popup.transform));
	}

	/// <summary>
	/// Taps a usable button that invokes the method; when the scene's buttons that invoke it are all
	/// greyed, hidden or off the screen, does nothing. With no such button in the scene, calls the
	/// method on the scene's script that has it, as the scene's button would.
	/// </summary>
	static void Press (string method)
	{
		List<AutoSpriteControlBase> buttons = Controls<AutoSpriteControlBase> ().Where (b => b.methodToInvoke == method && b.scriptWithMethodToInvoke != null).ToList ();
		AutoSpriteControlBase button = buttons.FirstOrDefault (Usable);
		if (button != null) {
			button.Tap ();
			return;
		}
		if (buttons.Count > 0) {
			Console.WriteLine ("Not available now: " + method);
			return;
		}
		foreach (MonoBehaviour script in Controls<MonoBehaviour> ()) {
			MethodInfo target = script.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (target != null) {
				target.Invoke (script, BindingFlags.DoNotWrapExceptions, null, null, null);
				return;
			}
		}
		Console.WriteLine ("Nothing in this scene answers " + method);
	}

	static IEnumerable<T> Controls<T> () where T : Component
	{
		return Object.FindObjectsOfType (typeof(T)).Cast<T> ();
	}

	/// <summary>
	/// The current state and scene, every visible text by object name, and the controls that take a
	/// tap: where several share a name, each on a line as NAME#N with what it shows.
	/// </summary>
	public static string Show ()
	{
		StringBuilder shown = new StringBuilder ();
		shown.AppendLine ("state: " + StateMachine.currentState + "  scene: " + Application.loadedLevelName);
		foreach (SpriteText text in Controls<SpriteText> ().Where (t => !t.IsHidden () && !string.IsNullOrEmpty (t.Text)).OrderBy (t => t.name))
			shown.AppendLine ("  " + text.name + ": " + text.Text);
		foreach (UITextField field in Controls<UITextField> ().OrderBy (t => t.name))
			shown.AppendLine ("  " + field.name + " [field]: " + field.Text);
		List<IGrouping<string, AutoSpriteControlBase>> controls = Controls<AutoSpriteControlBase> ().Where (Usable).GroupBy (c => c.name).OrderBy (g => g.Key).ToList ();
		shown.AppendLine ("  controls: " + string.Join (", ", controls.Where (g => g.Count () == 1).Select (g => g.Key)));
		foreach (IGrouping<string, AutoSpriteControlBase> named in controls.Where (g => g.Count () > 1))
			shown.Append (string.Concat (named.Select ((c, i) => "  " + c.name + "#" + (i + 1) + Describe (c) + "\n")));
		return shown.ToString ();
	}

	/// <summary>
	/// ": " and what a control shows, if anything: a board cell its grid position, kind and unit; a
	/// card its name and where it lies (a unit its cell, another card the object it is in); the
	/// visible texts under it.
	/// </summary>
	static string Describe (AutoSpriteControlBase control)
	{
		List<string> shown = new List<string> ();
		IfNode cell = control.GetComponentsInChildren<IfNode> ().FirstOrDefault ();
		IfCard card = control.GetComponentsInChildren<IfCard> ().FirstOrDefault (c => c.gameObject == control.gameObject);
		if (cell != null) {
			shown.Add (At (cell.node) + " " + ((NodeStats)cell.node.GetActiveStats ()).type);
			if (cell.node.Card != null)
				shown.Add (cell.node.Card.Name + (cell.node.Card.Owner == Game.Instance.LocalPlayerID ? " (yours)" : " (opponent's)"));
		} else if (card != null && card.Card != null) {
			Creature unit = card.Card as Creature;
			shown.Add (card.Card.Name + (unit != null && unit.HostNode != null ? " at " + At (unit.HostNode) : " in " + control.transform.root.name));
		}
		shown.AddRange (control.GetComponentsInChildren<SpriteText> ().Where (t => !t.IsHidden () && !string.IsNullOrEmpty (t.Text)).Select (t => t.Text));
		return shown.Count > 0 ? ": " + string.Join (", ", shown) : "";
	}

	/// <summary>The cell's grid position, x,y.</summary>
	static string At (Node node)
	{
		KeyValuePair<int, int> at = node.Grid.GetIndexFromReference (node);
		return at.Key + "," + at.Value;
	}
}
