using UnityEngine;

/// <summary>
/// The answer of a popup: true for yes or a tap on the popup, false for no or cancel.
/// </summary>
public delegate void DelegatePopup(bool response);

/// <summary>
/// Modal popup, small or large, with a title, a message and optional yes / no buttons. It answers
/// once through its DelegatePopup (which may be null) and destroys itself.
/// </summary>
public class SimplePopup : MonoBehaviour
{
	private DelegatePopup del;
	private UIButton yesButton;
	private UIButton noButton;
	private UIButton background;
	private GameObject darkBackground;
	private bool closeOnTap;
	private bool cancelable;

	public SpriteText Title { get; private set; }
	public SpriteText Message { get; private set; }

	public static SimplePopup _PopupSmall()
	{
		return _Popup("Support/PopupSmall");
	}

	public static SimplePopup _PopupLarge()
	{
		return _Popup("Support/PopupLarge");
	}

	private static SimplePopup _Popup(string prefab)
	{
		GameObject popupObj = (GameObject)Instantiate(Resources.Load(prefab));
		return popupObj.GetComponent<SimplePopup>();
	}

	void Awake()
	{
		Title = transform.FindChild("Title").GetComponent<SpriteText>();
		Message = transform.FindChild("Message").GetComponent<SpriteText>();
		darkBackground = transform.FindChild("DarkBackground").gameObject;
		background = transform.FindChild("Background").GetComponent<UIButton>();
		background.AddValueChangedDelegate(BackgroundPressed);
		yesButton = transform.FindChild("YesButton").GetComponent<UIButton>();
		yesButton.AddValueChangedDelegate(YesPressed);
		noButton = transform.FindChild("NoButton").GetComponent<UIButton>();
		noButton.AddValueChangedDelegate(NoPressed);
	}

	/// <summary>
	/// An information popup that closes on a tap.
	/// </summary>
	public void Initialize(string title, string message, bool darken, float z)
	{
		Initialize(null, title, message, darken, z, false);
	}

	public void Initialize(DelegatePopup del, string title, string message, bool darken, float z, bool showYes)
	{
		Initialize(del, title, message, darken, z, showYes, false, true, true);
	}

	public void Initialize(DelegatePopup del, string title, string message, bool darken, float z, bool showYes, bool showNo, bool closeOnTap, bool cancelable)
	{
		Initialize(del, title, message, darken, z, showYes, "Yes", showNo, "No", closeOnTap, cancelable);
	}

	/// <summary>
	/// Placed at z in front of where the main camera looks.
	/// </summary>
	public void Initialize(DelegatePopup del, string title, string message, bool darken, float z, bool showYes, string yesText, bool showNo, string noText, bool closeOnTap, bool cancelable)
	{
		Vector3 cameraPosition = Camera.main.transform.position;
		Show(del, title, message, darken, new Vector3(cameraPosition.x, cameraPosition.y, z), showYes, yesText, showNo, noText, closeOnTap, cancelable);
	}

	public void Initialize(DelegatePopup del, string title, string message, bool darken, Vector3 position, bool showYes, bool showNo, bool closeOnTap, bool cancelable)
	{
		Show(del, title, message, darken, position, showYes, "Yes", showNo, "No", closeOnTap, cancelable);
	}

	/// <summary>
	/// darken shows the dark background behind the popup; closeOnTap makes a tap on the popup
	/// answer true; cancelable lets CancelAndClose (the back key) answer false.
	/// </summary>
	private void Show(DelegatePopup del, string title, string message, bool darken, Vector3 position, bool showYes, string yesText, bool showNo, string noText, bool closeOnTap, bool cancelable)
	{
		this.del = del;
		this.closeOnTap = closeOnTap;
		this.cancelable = cancelable;
		Title.Text = title;
		Message.Text = message;
		transform.position = position;
		darkBackground.active = darken;
		yesButton.gameObject.active = showYes;
		yesButton.Text = yesText;
		noButton.gameObject.active = showNo;
		noButton.Text = noText;
	}

	public void CancelAndClose()
	{
		if(cancelable)
			Close(false);
	}

	private void BackgroundPressed(IUIObject obj)
	{
		if(closeOnTap)
			Close(true);
	}

	private void YesPressed(IUIObject obj)
	{
		Close(true);
	}

	private void NoPressed(IUIObject obj)
	{
		Close(false);
	}

	/// <summary>
	/// The delegate is dropped first, so a second press before the popup is gone answers nothing.
	/// </summary>
	private void Close(bool response)
	{
		DelegatePopup answer = del;
		del = null;
		Destroy(gameObject);
		if(answer != null)
			answer(response);
	}
}
