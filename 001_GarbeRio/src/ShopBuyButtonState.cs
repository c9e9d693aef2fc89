/*
 * Each physics step, hides the buy button when the shop cannot sell. Otherwise it shows the button
 * greyed and disabled if the price exceeds the player's influence or the hero is already bought,
 * and white and enabled if not.
 */
using UnityEngine;

public class ShopBuyButtonState : MonoBehaviour 
{
	private UIButton button;
	public Shop shop;
	
	void Awake() 
	{
		button = GetComponent<UIButton>();	
	}
	
	void FixedUpdate() 
	{
		if(!shop.CanBuy) 
		{
			button.Hide(true);
			return;
		}
		
		if(shop.ActiveProductPrice > shop.influenceCounter.GetInfluence() || shop.IsActiveProductPurchasedHero())
		{
			button.GetComponentInChildren<SpriteText>().SetColor(Color.gray);
			button.controlIsEnabled = false;
			button.Hide(false);
		}
		else
		{
			button.GetComponentInChildren<SpriteText>().SetColor(Color.white);
			button.controlIsEnabled = true;
			button.Hide(false);
		}
	}
}
