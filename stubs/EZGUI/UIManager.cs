// Stand-in for the EZ GUI toolkit's UIManager: the one object that passes the user's pointer events
// on, to the listeners the code registers, and that can lock input.
using UnityEngine;

/// <summary>
/// The UI's input hub. There is one: made on first use, and again after a scene load destroyed it.
/// </summary>
public class UIManager : MonoBehaviour {
	private static UIManager s_instance;

	private PointerInfoDelegate mouseTouchListeners;
	/// <summary>While locked, no control takes input.</summary>
	internal bool inputLocked;

	public static UIManager instance {
		get {
			if (s_instance == null)
				new GameObject("UIManager").AddComponent<UIManager>();
			return s_instance;
		}
	}

	private void Awake() {
		if (s_instance == null)
			s_instance = this;
	}

	public void LockInput() {
		inputLocked = true;
	}

	public void UnlockInput() {
		inputLocked = false;
	}

	public void AddMouseTouchPtrListener(PointerInfoDelegate del) {
		mouseTouchListeners += del;
	}

	public void RemoveMouseTouchPtrListener(PointerInfoDelegate del) {
		mouseTouchListeners -= del;
	}

	/// <summary>Tells the listeners of a pointer event on a control.</summary>
	internal void PointerEvent(POINTER_INFO ptr) {
		if (mouseTouchListeners != null)
			mouseTouchListeners(ptr);
	}
}
