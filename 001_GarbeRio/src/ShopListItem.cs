using UnityEngine;
using GarbeRio.GameEngine;

/// <summary>
/// A shop list item was clicked; the argument is the data attached to the item.
/// </summary>
public delegate void ShopClickCallback(object data);

public class ShopListItem : MonoBehaviour 
{
	// Private references to our children
	private SpriteText txtTitle;
	private SpriteText txtSubtitle;
	private SpriteText txtRightSide;
	private PackedSprite spriteImage;
	private GameObject goImage;
	
	// Extra prefabs
	public GameObject btnDiamondCountPrefab;
	public GameObject btnGoldCountPrefab;
	public GameObject ring;
	
	// Private references to our extra widgets
	private UIButton btnDiamondCount;
	private UIButton btnGoldCount;
	
	// The delegate that will handle our clicked events
	private ShopClickCallback callback;
	
	// Data that was attached to us
	private object data;
	private Card card = null;
	private int? price = null;
	
	void Awake() 
	{
		// Grab our sprite text children
		txtTitle = transform.FindChild("Title").GetComponent<SpriteText>();
		txtSubtitle = transform.FindChild("Subtitle").GetComponent<SpriteText>();
		txtRightSide = transform.FindChild("RightSide").GetComponent<SpriteText>();
		
		// Grab our image
		spriteImage = transform.FindChild("Image").GetComponent<PackedSprite>();
		TextureManager.Instance.LoadTextureForGameObject(spriteImage.gameObject);
	}	
		
	/**
	 * Sets the info that will display on this list item
	 */
	public void SetInfo(string title, string subtitle, string rightSide, SpriteRoot aImage, int diamondCount, int goldCount, ShopClickCallback aCallback, 
		object aData, Card aCard)
	{
		txtTitle.Text = title;
		txtSubtitle.Text = subtitle;
		txtRightSide.Text = rightSide;
		callback = aCallback;
		data = aData;
		card = aCard;
		
		// A right-side text ending in "~" marks a price, e.g. "250~" stores 250; any other text
		// leaves the previous price in place, and a non-numeric prefix makes int.Parse throw.
		if(rightSide.EndsWith("~")) 
		{
			price = int.Parse(rightSide.Substring(0, rightSide.Length - 1));
		}
		
		if(aImage != null) 
		{
			spriteImage.Copy(aImage);
			spriteImage.Hide(false);
		} else {
			spriteImage.Hide(true);
		}
		// Set our image. We only have one per list item right now
		if(goImage != null) 
		{
			Destroy(goImage);
			goImage = null;
		}

		// Items without a card get a ring child placed slightly in front of the image (z -0.1).
		if(aCard == null) 
		{
			GameObject ringInstance = Instantiate(ring) as GameObject;
			ringInstance.transform.parent = spriteImage.transform;
			ringInstance.transform.localPosition = new Vector3(0, 0, -0.1f);
		}
 
		// Set up our count widgets
		UpdateCounts(diamondCount, goldCount);
	}
	
	public void SetInfo(string title, string subtitle, string rightSide, GameObject aImage, int diamondCount, int goldCount, ShopClickCallback aCallback, 
		object aData, Card aCard) 
	{
		// Passes a null sprite so the packed image is hidden and the given object is shown in its
		// place instead.
		SetInfo(title, subtitle, rightSide, (SpriteRoot)null, diamondCount, goldCount, aCallback, aData, aCard);
		goImage = aImage;
		goImage.transform.parent = gameObject.transform;
		goImage.transform.localPosition = spriteImage.transform.localPosition;
	}
	
	/// <summary>
	/// When both counts are zero the subtitle passed to SetInfo stays as it was.
	/// </summary>
	public void UpdateCounts(int diamondCount, int goldCount) 
	{
		if(goldCount > 0 && diamondCount > 0) 
		{
			txtSubtitle.Text = goldCount + " owned, " + diamondCount + " elite";
		} else if(goldCount > 0) 
		{
			txtSubtitle.Text = goldCount + " owned";
		} else if(diamondCount > 0) 
		{
			txtSubtitle.Text = diamondCount + " elite";
		}
		
		// An owned hero shows just "Owned", overriding any count text set above.
		if(card is Hero && goldCount > 0) 
		{
			txtSubtitle.Text = "Owned";
		}
	}
	
	/// <summary>
	/// Prices above the available influence are drawn in red; rows with no parsed price are left
	/// unchanged.
	/// </summary>
	public void UpdatePrices(int availableInfluence) 
	{
		if(price == null) 
		{
			return;
		} else if (price <= availableInfluence) 
		{
			txtRightSide.Text = "" + price + " ~";
		} else {
			txtRightSide.Text = GameConstants.SHOP_CANT_AFFORD_COLOR + price.ToString() + Color.white + " ~";
		}
	}
	
	public Card Card 
	{
		get 
		{
			return card;
		}
	}
	
	// Called when our button is clicked
	public void Pressed() 
	{
		callback(data);
	}
}
