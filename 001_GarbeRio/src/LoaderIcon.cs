/*
 * Shows a three-frame loading animation with a feedback label and an optional cancel button. Awake
 * finds the named children, and Start begins a coroutine that restarts itself and lights one icon
 * at a time. Callers attach a cancel callback with EnableCancelButton, and both the button and
 * TriggerCancel invoke it.
 */
using UnityEngine;
using System.Collections;

public delegate void DelegateLoaderCancel();

public class LoaderIcon : MonoBehaviour
{
	private UIButton cancelButton;
	private GameObject loader1;
	private GameObject loader2;
	private GameObject loader3;
	private GameObject[] loaderIcons = new GameObject[3];
	private GameObject bg;
	private int index = 0;
	
	private DelegateLoaderCancel del;
    private SpriteText feedbackLabel;
	/// <summary>
	/// Holds whether the cancel button should show, so Enable can restore it after activating every
	/// child.
	/// </summary>
	private bool cancelVisible = false;

	void Awake()
	{
		feedbackLabel = transform.FindChild("FeedbackText").GetComponent<SpriteText>();
		loaderIcons[0] = transform.FindChild("LoaderIcon1").gameObject;
		loaderIcons[1] = transform.FindChild("LoaderIcon2").gameObject;
		loaderIcons[2] = transform.FindChild("LoaderIcon3").gameObject;
		cancelButton = transform.FindChild("BackButton").GetComponent<UIButton>();
		cancelButton.AddValueChangedDelegate(CancelButtonDelegate);
		cancelButton.gameObject.active = false;
	}

	public void Start()
	{
		StartCoroutine(loader());
	}

	IEnumerator loader()
	{
		for (int i = 0; i < loaderIcons.Length; i++)
		{
			// The condition is true only when i equals index, so exactly one icon is active.
			if (i <= index && i >= index)
			{
				loaderIcons[i].active = true;
			}
			else 
			{
				loaderIcons[i].active = false;
			}
		} 
		yield return new WaitForSeconds(.3f);
		// index counts down and wraps: starting from 0, the frames go 0, 2, 1, 0, 2, each lasting
		// 0.3 seconds.
		index--;
		if (index < 0)
		{
			index = loaderIcons.Length - 1;
		}
		// Each pass starts a fresh coroutine instead of looping, so the animation continues until
		// the object is deactivated or destroyed.
		StartCoroutine(loader());
	}
    
	public void EnableCancelButton(DelegateLoaderCancel del)
	{
		cancelButton.gameObject.active = true;
		this.del = del;
		this.cancelVisible = true;
	}
    
	public void DisableCancelButton()
	{
		cancelButton.gameObject.active = false;
		del = null;
		this.cancelVisible = false;
	}

	public void Enable()
	{
		gameObject.SetActiveRecursively(true);
		// SetActiveRecursively(true) also activates the cancel button, so its visibility is reset
		// from cancelVisible.
		cancelButton.gameObject.active = cancelVisible;
	}

	public void Disable()
	{
		gameObject.SetActiveRecursively(false);
	}

	public void CancelButtonDelegate(IUIObject uiObject)
	{
		del();
	}
    
    public void SetFeedbackText(string text)
    {
        feedbackLabel.Text = text;
    }
    
	public bool UseSystemFont
	{
		set
		{
			// Passes value straight to Hide, so true hides the feedback label.
			feedbackLabel.Hide(value);
		}
	}
	
	public void TriggerCancel()
	{
		if (cancelVisible)
		{
			del();
		}
	}

	public static LoaderIcon Instantiate()
	{
		GameObject loaderObj = (GameObject)GameObject.Instantiate(Resources.Load("Support/Loader"));
		loaderObj.transform.localPosition = new Vector3(0, 0, -49);
		return loaderObj.GetComponent<LoaderIcon>();
	}
}
