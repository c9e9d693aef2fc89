/*
 * Runs a static state machine in which each STATES value names a scene. Changing state loads that
 * scene, or the loading screen when the new state object asks for asynchronous loading. Scene load
 * and unload notifications fire OnEnter on the current state object and OnExit on the previous
 * one. The first access to Instance or sceneLoaded builds the machine from the scene already
 * loaded.
 */
using UnityEngine;

public class StateMachine
{
	#region static fields
	static StateMachine _instance;
	public static State previousStateObject;
	public static State currentStateObject;

	public static STATES currentState = STATES.Null;
	public static STATES previousState = STATES.Null;
	public static STATES levelToLoadAsynchronously = STATES.Null;
	#endregion

	/// <summary>
	/// Creating this instance during static initialization runs StaticInitializer's static
	/// constructor, which loads the cards text into CardManager.
	/// </summary>
	static StaticInitializer _initializer = new StaticInitializer();

	#region singleton methods
	public static StateMachine Instance {
		get {
			if (_instance == null) {
				InitStateMachine();
			}
			return _instance;
		}
	}

	static void InitStateMachine() {
		_instance = new StateMachine();

		// Relies on the enum's numeric order matching the build's scene order; debug builds throw
		// when the names differ.
		STATES loadedScene = (STATES)Application.loadedLevel;
		if (Debug.isDebugBuild && Application.loadedLevelName != loadedScene.ToString())
			throw new System.Exception ("invalid state: Scenes are in wrong order or enum names don't match: " + Application.loadedLevelName + " doesnt match " + loadedScene.ToString());
		
		AudioManager._PlayMusicForState(loadedScene);

		currentState = loadedScene;
		currentStateObject = States.CreateState(currentState);
	}
	#endregion

	public static void ChangeState(STATES nextState ) {
		previousState = currentState;
		currentState = nextState;
		previousStateObject = currentStateObject;
		currentStateObject = States.CreateState(currentState);
		try {
			AudioManager._ChangeMusicForState(nextState);
			
			if(currentStateObject.asyncLoadingRequired) {
				// Stores the target state, since the scene loaded here is LoadingScreen rather
				// than nextState.
				levelToLoadAsynchronously = nextState;
 				Application.LoadLevel(STATES.LoadingScreen.ToString());
			}
			else {
				Application.LoadLevel(currentState.ToString());
			}
		} catch {
			Debug.Log("error: no such scene: "+nextState.ToString());
		}
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}
	
	public static void sceneLoaded() {
		if(_instance == null) {
			// The first call builds the machine and does not trigger OnEnter.
			InitStateMachine();
		}
		else {
			currentStateObject.Trigger(SM_EVENTS.OnEnter);
		}
	}
	
	public static void sceneUnloaded() {
		if(previousStateObject != null) {
			previousStateObject.Trigger(SM_EVENTS.OnExit);
		}
	}

	public static void Trigger(SM_EVENTS eventType) {
		currentStateObject.Trigger(eventType);
	}
}

public class StaticInitializer {

	static StaticInitializer(){
		TextAsset cards = Resources.Load("cards", typeof(TextAsset)) as TextAsset;
		string data = cards.text;
		GarbeRio.GameEngine.CardManager.Initialize(data);
	}
}
