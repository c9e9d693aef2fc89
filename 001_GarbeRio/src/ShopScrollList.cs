using UnityEngine;
using System.Collections.Generic;
using GarbeRio.GameEngine;

public class ShopScrollList : MonoBehaviour 
{
	// Private references
	private UIScrollList scrollList;
	
	// Public references to quickly customize
	public GameObject shopListItemPrefab;
	public GameObject listEndPrefab;
	
	// private references
	private GameObject listEndItem;
	private List<ShopListItem> itemsInUse = new List<ShopListItem>();
	
	void Awake() 
	{
		scrollList = GetComponent<UIScrollList>();
		
		// A single end-of-list marker is created once and reused by every AddEndLine call; it
		// starts inactive.
		listEndItem = Instantiate(listEndPrefab) as GameObject;
		listEndItem.SetActiveRecursively(false);
	}
	
	/**
	* Adds an item to this list.
	*
	* @method AddItem
	* @param title The title of the item to add
	* @param subtitle The subtitle of the item to add
	* @param rightSide The text to the right hand side of the item
	* @param image The image that will be displayed on the left hand side of this item
	* @param diamondCount The amount of diamonds to display, if any
	* @param goldCount The number of gold to display, if any
	* @param callback The method that will get called when this item is clicked
	* @return void
	*/ 
	public void AddItem(string title, string subtitle, string rightSide, SpriteRoot image, int diamondCount, int goldCount, ShopClickCallback callback, 
		object data = null, Card card = null) 
	{
		// Create our list item and set it up
		ShopListItem currentItem = CreateShopListItem(title, subtitle, rightSide, callback, data);
		currentItem.SetInfo(title, subtitle, rightSide, image, diamondCount, goldCount, callback, data, card);
		
		// Add it to the list
		scrollList.AddItem(currentItem.gameObject);
	}
	
	public void AddItem(string title, string subtitle, string rightSide, GameObject image, int diamondCount, int goldCount, ShopClickCallback callback, 
		object data, Card card) 
	{
		// Create our list item and set it up
		ShopListItem currentItem = CreateShopListItem(title, subtitle, rightSide, callback, data);
		currentItem.SetInfo(title, subtitle, rightSide, image, diamondCount, goldCount, callback, data, card);
		
		// Add it to the list
		scrollList.AddItem(currentItem.gameObject);
	} 
	
	/// <summary>
	/// Adds the shared marker, so calling this more than once per fill adds the same object again.
	/// </summary>
	public void AddEndLine() 
	{
		scrollList.AddItem(listEndItem);
	}
	
	/// <summary>
	/// Items are destroyed after a one second delay rather than at once; the end marker is not
	/// destroyed because it is reused.
	/// </summary>
	public void ClearList() 
	{
		scrollList.ClearList(false);
		
		// Destroy our created list items
		foreach(ShopListItem item in itemsInUse) 
		{
			Destroy(item.gameObject, 1);
		}
		itemsInUse.Clear();
	}
	
	/// <summary>
	/// Every created item is tracked in itemsInUse so ClearList can destroy it; the title and other
	/// arguments are not used here, SetInfo applies them afterwards.
	/// </summary>
	private ShopListItem CreateShopListItem(string title, string subtitle, string rightSide, ShopClickCallback callback, object data) 
	{
		GameObject go;
		go = Instantiate(shopListItemPrefab) as GameObject;
		ShopListItem listItem = go.GetComponent<ShopListItem>();
		
		// Get the button so we can attach our callback
		listItem.GetComponentInChildren<UIButton>().AddValueChangedDelegate(ListItemPressed);
		
		// Put this into the "active items" list
		itemsInUse.Add(listItem);
		return listItem;
	}
	
	/// <summary>
	/// The pressed button's container holds the ShopListItem whose stored data is handed to its
	/// callback.
	/// </summary>
	private void ListItemPressed(IUIObject uiObject) 
	{
		ShopListItem listItem = uiObject.Container.gameObject.GetComponent<ShopListItem>();
		listItem.Pressed();
	}
	
	/**
	* Size of the area that is viewable
	*/
	public Vector2 ViewableArea 
	{
		get 
		{
			return scrollList.viewableArea;
		}
		
		// After resizing, a tiny scroll and size setup refresh the list layout, and the scroll is
		// repeated shortly after through an Invoke on the next moment.
		set 
		{
			scrollList.viewableArea = value;
			scrollList.ScrollWheel(0.01f);
			scrollList.SetupCameraAndSizes();
			
			// The wrath of a hack
			Invoke("HACK", 0.001f);
		}
	}
	
	private void HACK() 
	{
		scrollList.ScrollWheel(0.01f);
	}
}
