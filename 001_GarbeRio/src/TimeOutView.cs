using UnityEngine;

public class TimeOutView : MonoBehaviour {

	SpriteText txtTimeLeft;

	public Vector3 visiblePosition;
	public Vector3 hiddenPosition;

	public Vector3 textOrigPos;

	void Awake () {
		txtTimeLeft = transform.FindChild("TimeLeft").GetComponent<SpriteText>();
		textOrigPos = txtTimeLeft.transform.localPosition;
	}

	public void UpdateTimeLeft(float timeLeft) {
		// The counter shows only under 11 seconds, as half the remaining time, so 10.5 seconds
		// shows 5.
		if(timeLeft < 11f) {
			transform.position = visiblePosition;

			// cast to int so its divideble by two
			int newStringAsInt = (int)(timeLeft / 2f);

			// Make sure we don't get into negative numbers
			if(newStringAsInt >= 0) {
				// The text must already hold an integer, or int.Parse throws.
				int currentStringAsInt = int.Parse(txtTimeLeft.Text);

				// Update only when there is a change
				if(currentStringAsInt != newStringAsInt) {
					// Shake
					iTween.Stop(gameObject);
					// Each change shakes the text and plays the timer sound once, not on every
					// call.
					iTween.ShakePosition(txtTimeLeft.gameObject, iTween.Hash("amount", new Vector3(.25f,.25f,0)
					                                                 , "time", 1.2f));

					AudioManager._PlaySfx(GarbeRio.GameEngine.SFX.Timer);
					txtTimeLeft.Text = newStringAsInt.ToString();
				}
			}
		} else {
			Hide();
		}
	}
	
	public void Hide () {
		iTween.Stop(gameObject);
		transform.position = hiddenPosition;
		txtTimeLeft.transform.localPosition = textOrigPos;
	}
}
