/*
 * Fades or recolours a GameObject by running an iTween value tween that passes each interpolated
 * Color to SetColor handlers on the object and, optionally, its children. GetHelper reuses or adds
 * the helper component and schedules its removal. TweenToColor stores the settings and starts
 * TweenColor, and the fade methods only pick the start and end colours first.
 */
using UnityEngine;
using System.Linq;

public partial class iTweenHelper : MonoBehaviour {
	public float fadeTime = 1.0f;
	public float delay;
	public Color fromColor;
	public Color toColor;
	public bool includeChildren;


	public static iTweenHelper GetHelper(GameObject go, float timeNeeded) {
		iTween.Stop(go);
		iTweenHelper helper = go.GetComponent<iTweenHelper>();
		if(helper == null) {
			helper = go.AddComponent<iTweenHelper>();
		}
		// Cancelling first keeps an earlier schedule from removing a helper still in use. Removal
		// comes one second after the tween should end: time 0.5 and delay 0.25 remove it at 1.75
		// s, and a time of zero or less schedules nothing.
		helper.CancelInvoke("DestroyHelper");
		if(timeNeeded > 0.0f) {
			helper.Invoke("DestroyHelper", timeNeeded + 1);
		}
		return helper;
	}

	public static void TweenToColor(GameObject go, Color fromColor, Color toColor, float time, float delay, bool includeChildren = true) {
		iTweenHelper helper = iTweenHelper.GetHelper(go, time + delay);
		helper.fadeTime = time;
		helper.delay = delay;
		helper.fromColor = fromColor;
		helper.toColor = toColor;
		helper.includeChildren = includeChildren;
		helper.TweenColor();
	}

	public static void FadeInGameObject(GameObject go, float time, float delay, float toAlpha = 1.0f, bool includeChildren = true, bool toBlack = false) {
		Color fromColor = new Color();
		Color toColor = new Color ();
		GetFromAndToColors(true, toBlack, out fromColor, out toColor, toAlpha);
		TweenToColor(go, fromColor, toColor, time, delay, includeChildren);
	}
	
	public static void FadeOutGameObject(GameObject go, float time, float delay, float toAlpha = 0.0f, bool includeChildren = true, bool toBlack = false) {
		Color fromColor = new Color();
		Color toColor = new Color ();
		GetFromAndToColors(false, toBlack, out fromColor, out toColor, toAlpha);
		TweenToColor(go, fromColor, toColor, time, delay, includeChildren);
	}

	public void UpdateColor(Color color) {
		if(includeChildren) {
			// DontRequireReceiver lets objects without a SetColor method be skipped without an
			// error.
			BroadcastMessage("SetColor", color, SendMessageOptions.DontRequireReceiver);
		}
		else {
			SendMessage("SetColor", color, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void TweenColor() {
		iTween.Stop(gameObject);
		iTween.ValueTo(gameObject, iTween.Hash("onupdate", "UpdateColor", "from", fromColor, "to", toColor, "time", fadeTime, "delay", delay, "easetype", iTween.EaseType.linear));
	}

	public void DestroyHelper() {
		Destroy(this);
	}
}
