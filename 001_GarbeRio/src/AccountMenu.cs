/*
 * Runs the account and options menu. On Start it finds its controls by scene object name, then
 * either wires up username editing when online or locks the field when offline. Saving a name
 * shows a loader, sends a change request through MessageCreator, and on reply either commits the
 * new name or restores the last confirmed one. The sound, music, zoom and tips toggles flip
 * settings held by AudioManager, MainSupport and SaveManager and then relabel their buttons.
 * Redeeming a voucher sends the typed code and shows a popup built from the reply. The save and
 * redeem flows share one loader field, and each reply handler destroys it.
 */
using UnityEngine;
using System;
using GarbeRio.GameEngine;

//-------------------------------------------------------------------------

public class AccountMenu : MonoBehaviour {
	UITextField tfUsername;
	UIButton saveButton;

	UITextField tfVoucher;
	UIButton redeemButton;

	UIButton musicToggleButton;
	UIButton soundToggleButton;
	UIButton zoomToggleButton;
	UIButton tipsToggleButton;

	/// <summary>
	/// Reads and writes the text field directly, so it returns whatever is typed right now, not the
	/// last saved name.
	/// </summary>
	public string Username {
		get { return tfUsername.Text; }
		set { tfUsername.Text = value; }
	}

	/// <summary>
	/// Awake runs before Start. The gift voucher submenu is always hidden, and the video submenu is
	/// hidden unless IsLargerThanPixelPerfect is true.
	/// </summary>
	void Awake() {
		GameObject.Find("GiftVoucher submenu").SetActiveRecursively(false);
		if (!iPadCameraAdjust.IsLargerThanPixelPerfect()) {
			GameObject.Find("Video submenu").SetActiveRecursively(false);
		}
	}

	void Start() {
		tfUsername = GameObject.Find("TextFieldUserName").GetComponent<UITextField>();
		saveButton = GameObject.Find("ButtonSaveUserName").GetComponent<UIButton>();

		musicToggleButton = GameObject.Find("MusicToggle").GetComponent<UIButton>();
		soundToggleButton = GameObject.Find("SoundToggle").GetComponent<UIButton>();
		tipsToggleButton = GameObject.Find("TipsToggle").GetComponent<UIButton>();

		// The zoom button is looked up, and its label set, only under the same condition that
		// keeps the Video submenu active in Awake.
		if (iPadCameraAdjust.IsLargerThanPixelPerfect()) {
			zoomToggleButton = GameObject.Find("ZoomToggle").GetComponent<UIButton>();
			RefreshZoomText();
		}

		// When online, edits drive the Save button's state. UserNameReceiver is called directly
		// with a null error and the stored nick, which fills the field, records previousName and
		// greys out Save.
		if (!SinglePlayerGame.offlineGame) {
			tfUsername.AddValueChangedDelegate(new EZValueChangedDelegate(UserNameTextFieldEdited));
			UserNameReceiver(null, MainSupport.playerNick);
		} else {
			// When offline, the field shows a placeholder, Save is disabled through
			// MainMenuManager, and the field is locked and greyed.
			Username = "Unavailable(offline)";
			MainMenuManager.SetMenuItemState(saveButton, false);

			tfUsername.controlIsEnabled = false;
			tfUsername.gameObject.GetComponentInChildren<SpriteText>().SetColor(Color.gray);
		}

		UpdateMenuToggles();
	}

	void Exit() {
		StateMachine.Trigger(SM_EVENTS.Back);
	}

	//---------------------------------------------------------------------

	string previousName;

	/// <summary>
	/// A null error means success. Any other value shows "Failed" on the loader and closes the menu
	/// through Exit after 2 seconds.
	/// </summary>
	void UserNameReceiver (string error, string username) {
		if (error == null) {
			tfUsername.Text = username;
			previousName = username;
			DisableButton (saveButton);
		} else {
			loader.SetFeedbackText("Failed");
			Invoke ("Exit", 2);
			Debug.LogError (error);
		}
	}
	
	/// <summary>
	/// Any non-empty text enables Save, even text equal to previousName. Clearing the field to zero
	/// characters disables it.
	/// </summary>
	void UserNameTextFieldEdited (IUIObject obj) {
		if ((obj as UITextField).Text.Length == 0) {
			DisableButton (saveButton);
		} else {
			EnableButton (saveButton);
		}
	}

	void VoucherTextFieldEdited (IUIObject obj) {
		if ((obj as UITextField).Text.Length == 0) {
			DisableButton (redeemButton);
		} else {
			EnableButton (redeemButton);
		}
	}

	//---------------------------------------------------------------------

	void SaveUserName () {
		Debug.Log ("Saving Username...");
		
		GameObject loaderGameObject = (GameObject)Instantiate(Resources.Load("Support/Loader"));
		// The loader is placed at the main camera's position plus 5 on the world z axis.
		loaderGameObject.transform.position = Camera.mainCamera.transform.position + new Vector3(0f, 0f, 5f);
		loader = loaderGameObject.GetComponent<LoaderIcon>();
		
		loader.SetFeedbackText("Saving username...");

		AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
		// The reply arrives in changeUserNameReply, which is responsible for destroying this
		// loader.
		MessageCreator._ChangeUserName (new DelegateResult (changeUserNameReply), Username);
		FlurryCrossplatform.logEvent ("Options: Save Username");
	}

	void changeUserNameReply (string error) {
		if (error == null) {
			Debug.Log ("Username saved");
			// On success the typed name becomes both previousName and MainSupport.playerNick, and
			// Save greys out again until the next edit.
			previousName = Username;
			MainSupport.playerNick = Username;
			DisableButton (saveButton);
			Destroy (loader.gameObject);
		} else {
			// These three prefixes get a short message, and the loader is removed after 3 seconds;
			// any other error removes it at once.
			if (error.StartsWith ("Username already in use")) {
				loader.SetFeedbackText ("Name already in use");
				Destroy (loader.gameObject, 3);
			} else if (error.StartsWith ("Username too short")) {
				loader.SetFeedbackText ("Name too short");
				Destroy (loader.gameObject, 3);
			} else if (error.StartsWith ("Username too long")) {
				loader.SetFeedbackText ("Name too long");
				Destroy (loader.gameObject, 3);
			} else {
				Destroy (loader.gameObject);
			}
			// On any error the field reverts to the last confirmed name.
			Username = previousName;
			Debug.LogError (error);
		}
	}
	//---------------------------------------------------------------------

	void ToggleZoom () {
		// Flips the shared camera flag. The label then reads "Zoom" while CameraPixelPerfect is
		// true and "Unzoom" while it is false.
		MainSupport.CameraPixelPerfect = !MainSupport.CameraPixelPerfect;
		RefreshZoomText ();
	}

	void RefreshZoomText () {
		if (MainSupport.CameraPixelPerfect) {
			zoomToggleButton.Text = "Zoom";
		} else {
			zoomToggleButton.Text = "Unzoom";
		}
	}
	
	void ToggleTips() {
		// The tips setting lives in SaveManager. The label always reflects the value read back
		// after the flip.
		SaveManager.SetShowTips(!SaveManager.GetShowTips());
		RefreshTipsText();
	}

	void RefreshTipsText()
	{
		if (SaveManager.GetShowTips()) {
			tipsToggleButton.Text = "Hide Tips";
		} else {
			tipsToggleButton.Text = "Show Tips";
		}
	}

	//---------------------------------------------------------------------

	void DisableButton (UIButton button) {
		// Disabling changes both the enabled flag and the text colour. EnableButton reverses both,
		// using white.
		button.enabled = false;
		button.spriteText.SetColor (Color.gray);
	}

	void EnableButton (UIButton button) {
		button.enabled = true;
		button.spriteText.SetColor (Color.white);
	}

	//---------------------------------------------------------------------

	LoaderIcon loader;

	void RedeemVoucher () {
		string code = tfVoucher.Text;
		
		// An empty code sends nothing and shows no loader.
		if (code.Length > 0) {
			MessageCreator._RedeemVoucher (new DelegateRedeemVoucher (RedeemVoucherReply), code);
			
			loader = LoaderIcon.Instantiate ();
			loader.SetFeedbackText ("Sending voucher...");
		}
	}

	void RedeemVoucherReply (string error, string description) {
		
		SimplePopup popup;
		// The large popup is used only on success with a description over 100 characters. For
		// example, a 150-character description gives a large popup, while any error gives a small
		// one.
		if (error == null && description != null && description.Length > 100) {
			popup = SimplePopup._PopupLarge ();
		} else {
			popup = SimplePopup._PopupSmall ();
		}

		string title, message;
		if (error == null) {
			title = "*thank you*";
			message = description;
		} else {
			// Only errors starting with this prefix are titled invalid. Every other error is
			// titled already redeemed, and the raw error text becomes the message.
			if (error.StartsWith ("Please check your voucher")) {
				title = "*invalid voucher*";
			} else {
				title = "*already redeemed*";
			}
			message = error;
		}
		
		// After any reply the field is cleared, Redeem is greyed out and the loader is removed,
		// all before the popup appears.
		DisableButton (redeemButton);
		tfVoucher.Text = String.Empty;
		Destroy (loader.gameObject);

		popup.Initialize (title, message, true, -49);
	}
	
	//---------------------------------------------------------------------
	
	void UpdateMenuToggles () {
		// Labels come from the current AudioManager state. The tips label is refreshed here too,
		// but the zoom label is not.
		if (AudioManager.Instance.IsSoundEnabled ()) {
			soundToggleButton.Text = "SOUND ON";
		} else {
			soundToggleButton.Text = "SOUND OFF";
		}

		if (AudioManager.Instance.IsMusicEnabled ()) {
			musicToggleButton.Text = "MUSIC ON";
		} else {
			musicToggleButton.Text = "MUSIC OFF";
		}
		
		RefreshTipsText ();
	}

	//---------------------------------------------------------------------

	public void SoundToggleClick () {
		// The setting is toggled first, and the labels are refreshed last so they show the new
		// state.
		AudioManager.Instance.ToggleSfx ();
		AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
		UpdateMenuToggles ();
	}
	
	public void MusicToggleClick () {
		AudioManager.Instance.ToggleMusic ();
		AudioManager.Instance.PlaySfx(SFX.ButtonPressed);
		UpdateMenuToggles ();
	}
}
