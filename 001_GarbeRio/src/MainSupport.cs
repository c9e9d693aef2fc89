using UnityEngine;
using System.Collections;


/// <summary>
/// Session state lives in static fields. This object only carries the Unity callbacks and survives
/// scene loads.
/// </summary>
public class MainSupport : MonoBehaviour
{
	#region CONSTANTS

	private const bool USE_SAVE = false;
	public const string ANDROID_PUBLIC_KEY = "YOUR_ANDROID_PUBLIC_KEY";
	public const string FLURRY_API_KEY = "YOUR_FLURRY_API_KEY";

	private const string LOADING_SCENE_NAME = "CommonSceneLoading";


	#endregion

	#region STATIC FIELDS
	
	public static GameState gameState;
	public static GameOptions gameOptions;
	public static AudioManager audioManager;
	public static string playerNick = "_NICK_NOT_SET_";
	public static int userId = -1;
	public static int playerRating;
	public static bool canMakePayments;
	public static string levelToLoad;
	#endregion

	#region PROPERTIES
	static MainSupport _instance;
	public static MainSupport instance
	{
		get {
			// Created on first access, together with a new gameState. Reading instance can
			// therefore add a new object to the scene.
			if (_instance == null) {
				GameObject go = new GameObject("MainSupport");
				_instance = go.AddComponent<MainSupport>();
				gameState = new GameState();
			}

			return _instance;
		}
	}

	#endregion

	string sceneToBeLoaded;


	void Awake() 
	{
		// Keeps this object alive across Application.LoadLevel, so its callbacks still run after a
		// scene change.
		DontDestroyOnLoad(transform.gameObject);
		
		
	}

	/// <summary>
	/// Joins scene loads to the state machine. The loading scene only loads the pending state's
	/// scene; any other scene ends the state left and enters the current one (the first builds the
	/// machine).
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if ((STATES)level == STATES.LoadingScreen) {
			new LoadingScreen().Trigger(SM_EVENTS.OnEnter);
			return;
		}
		StateMachine.sceneUnloaded();
		StateMachine.sceneLoaded();
	}

	public static void UserInformationReceiver(string error, int idUser, string username, double rating, double ratingsDeviation, int wins, int losses, int influence, int SPexperience)
	{
		// A null error means success, and the server's experience then overwrites the local save.
		// Otherwise the locally saved experience is used.
		if (error == null) {
			SinglePlayerGame.Instance.SetExperienceFromSave(SPexperience);
			SaveManager.SetSPexperience(SPexperience);
			playerNick = username;
			userId = idUser;
			FlurryCrossplatform.setUserID(idUser.ToString());

		} else {
			DebugSupport.Print(error);
			SinglePlayerGame.Instance.SetExperienceFromSave(SaveManager.GetSPexperience());
		}
	}

	/// <summary>
	/// Checks if we are running on the AI thread, in that case do not let the game run 
	/// the events, so abortion safety operations are possible.
	/// </summary>
	/// <returns> false when it is on the AI thread.</returns>
	public static bool AllowEvents()
	{
		// Only a thread named exactly "AI" is blocked. Unnamed threads return true.
		if(System.Threading.Thread.CurrentThread.Name == "AI")
		{
			return false;
		}
		return true;
	}

	private void printArrayContent(int[] array)
	{
		for(int i = 0; i < array.Length; i++)
		{
			Debug.Log("index: " + i + " value: " + array[i]);
		}
	}

	public void OnApplicationQuit() {
		// Cleared so the instance getter no longer returns this object.
		_instance = null;
		FlurryCrossplatform.logEvent("Exit application");
		IABAndroid.stopBillingService();
	}



	public static bool CameraPixelPerfect {
		get {
			return SaveManager.GetCameraPixelPerfect();
		} 
		set {
			iPadCameraAdjust IpadCamera = (iPadCameraAdjust)FindObjectOfType(typeof(iPadCameraAdjust));
			SaveManager.SetCameraPixelPerfect(value);
			IpadCamera.ResetCamera();
			IpadCamera.Readjust();
		}
	}
	
	public void fromIngameToMenu( string loadScene)
	{		
		fadeIngameMusicAndDelayLoading(1.5f, loadScene);		
	}
	
	
	IEnumerator fadeMenuMusicAndDelayLoading(float duration, string loadScene) {
		duration = 0f;
		yield return new WaitForSeconds(duration); 
		Application.LoadLevel(LOADING_SCENE_NAME);
	}

	
	public void fadeIngameMusicAndDelayLoading( float duration, string loadScene) {
		sceneToBeLoaded = loadScene;
	}

	public void callbackFromIngameToMenu()
	{
		// Reset in case play was paused or slowed. The next scene would otherwise inherit that
		// time scale.
		Time.timeScale = 1f;		
		MainSupport.ToMenuFromCoreGame(sceneToBeLoaded);
	}
	
	public void cameraFadeEnd() {
		Debug.Log("Camera fade end");
		Application.LoadLevel(LOADING_SCENE_NAME);
	}


	/// <summary>
	/// This parameter hides the static levelToLoad field, so that field is not changed here.
	/// </summary>
	public static void ToMenuFromCoreGame(string levelToLoad) 
	{		
		if(audioManager != null)
		{	
			Destroy(audioManager);
			audioManager = null;
		}
		Application.LoadLevel(levelToLoad);		
	}

}
