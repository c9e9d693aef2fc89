// Stand-in for the EZ GUI toolkit's panels (UIPanelBase, UIPanel, UIPanelManager): a panel brought in
// is active, a dismissed one inactive (no transitions are played); the manager switches between
// its child panels by name.
using UnityEngine;

/// <summary>
/// A group of controls that is brought in and dismissed as one.
/// </summary>
public class UIPanelBase : MonoBehaviour {
	public void BringIn() {
		gameObject.active = true;
	}

	public void Dismiss() {
		gameObject.active = false;
	}
}

public class UIPanel : UIPanelBase {
}

/// <summary>
/// Shows one of its child panels at a time.
/// </summary>
public class UIPanelManager : MonoBehaviour {
	public enum MENU_DIRECTION { Auto }

	private UIPanelBase current;

	/// <summary>
	/// Dismisses the panel shown (before the first BringIn, the child panels the scene shows) and
	/// brings in the child panel of that name.
	/// </summary>
	public void BringIn(string panelName) {
		UIPanelBase panel = transform.FindChild(panelName).GetComponent<UIPanel>();
		foreach (UIPanelBase shown in current == null ? GetComponentsInChildren<UIPanel>() : new UIPanelBase[] { current })
			if (shown != panel)
				shown.Dismiss();
		panel.BringIn();
		current = panel;
	}

	public void BringInImmediate(string panelName) {
		BringIn(panelName);
	}

	public void Dismiss(UIPanelManager.MENU_DIRECTION dir) {
		if (current != null)
			current.Dismiss();
		current = null;
	}
}
