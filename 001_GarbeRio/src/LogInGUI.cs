/*
 * Draws an immediate-mode login form and runs a login-or-register sequence against the server
 * through MessageCreator callbacks. A click hides the form and shows a loader. A failed login is
 * retried as a registration, and a successful registration logs in again. Success triggers the
 * state machine's Default event after two seconds, while a failure removes the loader after two
 * seconds and shows the form again.
 */
using UnityEngine;
using System.Collections;

using GarbeRio.GameEngine;
using System.Security.Cryptography;

public class LogInGUI : MonoBehaviour {
	public GameObject loaderPrefab;
	private GameObject loaderGameObject;
	private LoaderIcon loaderScript;
	
	private bool disable = false;
	string email = "player@example.com";
	string password = "YOUR_PASSWORD";
	string status = "status";

	void OnGUI() {
		// The disable flag hides the whole form while a request is pending, so the button cannot
		// start a second sequence.
		if(!disable){
			float w = 300;
			float h = 40;
			float ystart = 50;
			float ystep = 50;
			int maxLength = 50;
			
			// Controls are centred, 300 wide, and stacked every 50 pixels from y = 50, giving rows
			// at 50, 100, 150 and 200.
			email = GUI.TextField(new Rect(Screen.width/2-w/2, ystart,  w, h),email, maxLength );
			password = GUI.PasswordField (new Rect(Screen.width/2-w/2, ystart+ystep,  w, h),  password , '*' , maxLength );
			
			if (GUI.Button (new Rect(Screen.width/2-w/2, ystart+ystep*2, w, h), "Log in / Register")) {
				buttonLoginLogin();
			}
			
			GUI.TextArea (new Rect(Screen.width/2-w/2, ystart+ystep*3,w,h),status,maxLength);
		}
	}
			
	private void buttonLoginLogin(){
		disable = true;
		loaderGameObject = Instantiate(loaderPrefab, new Vector3(0,0,-10),Quaternion.identity) as GameObject;
		loaderScript = loaderGameObject.GetComponent<LoaderIcon>();
		loaderScript.SetFeedbackText("Contacting server...");
		GlobalUIController.playSoundEffect();
		
		if(Validation._EmailFormat(email)){
			MessageCreator._LogIn(LogInReply, email,password);	
			status = "Send log in message";
			Debug.Log("Send log in message");
		}else{
			status = "Not valid email format";
			Debug.Log("Not valid email address format");
			LoginFailed();
		}
	}
	
	void LogInReply (string error){
		if(error == null){
			loaderScript.SetFeedbackText("Login successful");
			Debug.Log ("Change state");
			ProceedToMainMenu();
		}else{
			Debug.Log("Log in failed: " + error);
			// Any login error, not only an unknown account, leads to a registration attempt;
			// RegisterReply then decides the outcome.
			MessageCreator._Register(RegisterReply, email, password);	
		}
	}

	void RegisterReply (string error){
		if(error == null){
			loaderScript.SetFeedbackText("New account created");
			Debug.Log ("New account created");
			MessageCreator._LogIn(LogInReply, email, password);	
		}else{
			loaderScript.SetFeedbackText("Login failed - wrong password");
			Debug.Log("Wrong password: " + error);
			LoginFailed();
		}
	}
	
		
	void LoginFailed(){
		StartCoroutine(DelayRemoveLoader());
	}
	
	IEnumerator DelayRemoveLoader () {
		yield return new WaitForSeconds(2);
		loaderScript = null;
		GameObject.Destroy(loaderGameObject);
		disable = false;
	}
	
	void ProceedToMainMenu(){
		StartCoroutine(DelayStateChange());
	}
	
	IEnumerator DelayStateChange () {
		yield return new WaitForSeconds(2);
		StateMachine.Trigger(SM_EVENTS.Default);
	}
}
