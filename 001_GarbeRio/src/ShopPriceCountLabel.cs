/*
 * Shows either the shop's active product price or its owned count on one label, chosen by content.
 * Both handlers recompute the text from the shop, and a negative value hides the label.
 */
using UnityEngine;

public class ShopPriceCountLabel : MonoBehaviour 
{
	public Shop shop;
	public Content content;
	private SpriteText sprite;
	
	public enum Content 
	{
		PRICE,
		COUNT
	}
	
	void Awake() 
	{
		sprite = GetComponent<SpriteText>();
	}
	
	void BecomingVisible() 
	{
		switch(content) 
		{
		case Content.PRICE:
			if(!shop.CanBuy) 
			{
				sprite.Hide(true);
				return;
			}
			
			int price = shop.ActiveProductPrice;
			// A price of 0 still shows "0 ~". Only negative prices hide the label.
			if(price >= 0) 
			{
				sprite.Text = price.ToString() + " ~";
				sprite.Hide(false);
			} else {
				sprite.Hide(true);
			}
			break;
		case Content.COUNT:
			int count = shop.ActiveProductCount;
			if(count >= 0)
			{
				sprite.Text = count.ToString() + " owned";
				sprite.Hide(false);
			} else {
				sprite.Hide(true);
			}
			break;
		}
	}
	
	void CardCountChangedHandler() 
	{
		BecomingVisible();
	}
}
