// Stand-in for the EZ GUI toolkit's scroll list (UIScrollList, UIListItemContainer): the list keeps
// its items under its mover, its scroll position, viewable area and enabled flag; nothing is drawn or
// clipped.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of items (GameObjects) that scrolls.
/// </summary>
public class UIScrollList : MonoBehaviour {
	public Vector2 viewableArea;
	/// <summary>While false, the controls of the list's items take no input.</summary>
	public bool controlIsEnabled = true;
	/// <summary>0 at the start of the list, 1 at its end.</summary>
	public float scrollPosition;

	private readonly List<GameObject> items = new List<GameObject>();

	/// <summary>
	/// Adds the item at the end of the list: it becomes a child of the list's mover, and an item
	/// container takes its controls.
	/// </summary>
	public void AddItem(GameObject go) {
		items.Add(go);
		go.transform.parent = Mover();
		UIListItemContainer container = go.GetComponent<UIListItemContainer>();
		if (container != null)
			container.ScanChildren();
		SetList(go, this);
	}

	/// <summary>Empties the list; its items are destroyed, or else only taken out of the list.</summary>
	public void ClearList(bool destroy) {
		foreach (GameObject go in items) {
			if (go == null)
				continue;
			SetList(go, null);
			if (destroy)
				Destroy(go);
			else
				go.transform.parent = null;
		}
		items.Clear();
	}

	public void ScrollWheel(float amt) {
		scrollPosition = System.Math.Max(0f, System.Math.Min(1f, scrollPosition + amt));
	}

	/// <summary>Fits the list to its camera and viewable area; with nothing drawn there is nothing to fit.</summary>
	public void SetupCameraAndSizes() {
	}

	/// <summary>The mover, which holds the items: the list's first child, made when the list has none.</summary>
	private Transform Mover() {
		if (transform.childCount == 0)
			new GameObject("Mover").transform.parent = transform;
		return transform.GetChild(0);
	}

	private static void SetList(GameObject go, UIScrollList list) {
		foreach (AutoSpriteControlBase control in go.GetComponentsInChildren<AutoSpriteControlBase>())
			control.list = list;
	}
}

/// <summary>
/// A list item holding controls; they name it as their Container.
/// </summary>
public class UIListItemContainer : MonoBehaviour, IUIContainer {
	/// <summary>Makes this the container of every control under it.</summary>
	public void ScanChildren() {
		foreach (AutoSpriteControlBase control in GetComponentsInChildren<AutoSpriteControlBase>())
			control.Container = this;
	}
}
