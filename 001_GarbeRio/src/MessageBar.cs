/*
 * Queues text messages and shows them one at a time on a bar that slides between its starting
 * position and a mostly off-screen position. DisplayMessage only appends to the buffer, and
 * FixedUpdate drains it and decides when to hide the bar. Two text sprites take turns: the active
 * one slides out to the left while the other brings the new message in from the right edge. Start
 * fills the sprite fields and moves the bar to its hidden place, so it must run before any message
 * is shown.
 */
using UnityEngine;
using System.Collections;

public class MessageBar : MonoBehaviour
{
	private class BufferItem {
		public string message;
		public bool dontAutohide;
	}

	public enum HideDirection {
		UP = 0,
		DOWN = 1, 
	}

	/// <summary>
	/// Start offsets the hidden position by the bar height minus this margin. With a height of 2
	/// the bar moves 1.6 units, and a 0.4-unit strip stays in view.
	/// </summary>
	private const float HIDE_MARGIN = 0.4f;
	
	private PackedSprite spriteBar;
	private SpriteText spriteText1;
	private SpriteText spriteText2;	
	private SpriteText activeText;
	private SpriteText inactiveText;
	private bool barShowing = false;
	private Vector3 origPosition;
	private Vector3 hiddenPosition;
	
	// direction in which the bar hides
	public HideDirection hideDirection;
	private Vector3 textOrigPosition;

	public float timeToAutoHideBar;
	private float lastMessageTime;

	private bool dontAutohide = false;

	public float minTimeToShowMessage;

	private ArrayList buffer = new ArrayList();
	
	void Start() {
		spriteBar = gameObject.GetComponent<PackedSprite>();
		spriteText1 = transform.GetChild(0).gameObject.GetComponent<SpriteText>();
		spriteText2 = transform.GetChild(1).gameObject.GetComponent<SpriteText>();
		
		SetActiveText(spriteText1);

		origPosition = gameObject.transform.position;
		textOrigPosition = gameObject.transform.GetChild(0).localPosition;
		
		if (hideDirection == HideDirection.DOWN) {
			hiddenPosition = origPosition - new Vector3(0f, spriteBar.height - HIDE_MARGIN, 0f);
		} else if (hideDirection == HideDirection.UP) {
			hiddenPosition = origPosition - new Vector3(0f, -spriteBar.height + HIDE_MARGIN, 0f);
		}
		
		gameObject.transform.position = hiddenPosition;
	}

	void FixedUpdate() {
		// A hidden bar shows the next queued message at once. A showing bar moves to the next one
		// only after minTimeToShowMessage has passed since the last message.
		if(barShowing == false && buffer.Count > 0) {
			nextMessage();
		} else {


			
			if (Time.fixedTime > lastMessageTime + minTimeToShowMessage) {
				if(buffer.Count > 0) {
					nextMessage();
				} else {
					// Hiding needs an empty queue, and both minTimeToShowMessage and
					// timeToAutoHideBar must have passed since the last message.
					if(barShowing && dontAutohide == false && Time.fixedTime > lastMessageTime + timeToAutoHideBar) {
						// hide bar
						hideBar();
					}
				}
			}
		}
	}

	private void nextMessage() {
		if(buffer.Count > 0) {
			string message = (buffer[0] as BufferItem).message;
			// Each shown message overwrites the autohide flag, so a value set through Autohide
			// lasts only until the next message.
			dontAutohide = (buffer[0] as BufferItem).dontAutohide;

			if (barShowing == true) {

				// move active one more left
				iTween.MoveBy(activeText.gameObject, new Vector3(-2 * Camera.main.orthographicSize, 0f, 0f), 1f);
				
				// move inactive to the right edge of the screen
				inactiveText.gameObject.transform.localPosition = new Vector3(2 * Camera.main.orthographicSize, textOrigPosition.y, textOrigPosition.z);
				
				inactiveText.Text = message;
				
				iTween.MoveTo(inactiveText.gameObject, iTween.Hash("position", new Vector3(0f, textOrigPosition.y, textOrigPosition.z), "islocal", true));
				
				SetActiveText(inactiveText);
				
			} else {
				displayBar();
				activeText.Text = message;
			}
			lastMessageTime = Time.fixedTime;
			buffer.RemoveAt(0);
		}
	}

	
	public void HideMessageBar() {
		hideBar();
		barShowing = false;
	}
	
	public void DisplayMessage(string message) {
		DisplayMessage(message, false);
	}
	
	public void DisplayMessage(string message, bool dontAutohide) {
		// Duplicates are checked only against messages still waiting in the queue, so text already
		// shown can be queued again.
		foreach (BufferItem item in buffer) {
			if(item.message == message) {
				// don't display duplicates
				return;
			}
		}

		BufferItem bi = new BufferItem();
		bi.message = message;
		bi.dontAutohide = dontAutohide;
		buffer.Add(bi);
	}

	public bool Autohide {
		get {
			return !dontAutohide;
		}
		set {
			dontAutohide = !value;
		}
	}
	
	/// <summary>
	/// Any argument other than spriteText1 makes spriteText2 the active text.
	/// </summary>
	private void SetActiveText(SpriteText newActive) {
		if(newActive == spriteText1) {
			activeText = spriteText1;
			inactiveText = spriteText2;
		} else {
			activeText = spriteText2;
			inactiveText = spriteText1;
		}
	}
	
	
	private void displayBar() {
		iTween.MoveTo(gameObject, iTween.Hash("position", origPosition, "islocal", true));
		barShowing = true;
	}
	
	private void hideBar() {
		iTween.MoveTo(gameObject, iTween.Hash("position", hiddenPosition, "islocal", true));
		barShowing = false;
	}

}
