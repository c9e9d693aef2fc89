/*
 * Builds the game objects that display cards: hand cards, table mini cards, full-size cards and
 * zoomed cards. Each comes from a prefab under Resources chosen by card class. Shared decoration
 * prefabs are loaded on first use into static fields and reused, and ReleaseCaches drops them so
 * unused assets can be unloaded. Decorations are parented under the new card at set local z
 * offsets that layer them. The stat overlay and disabled layers read the card from their parent in
 * Start, which Unity runs later, so the wrapper methods attach the card component right after
 * building the object.
 */
using GarbeRio.GameEngine;
using UnityEngine;

public class CardToPrefab
{
	/// <summary>
	/// Static caches, each filled by Resources.Load the first time it is null and cleared only by
	/// ReleaseCaches.
	/// </summary>
	private static GameObject cardRingHandPrefab;
	private static GameObject cardRingTablePrefab;
	private static GameObject cardStatIndicatorTablePrefab;
	private static GameObject cardStatIndicatorHandPrefab;
	private static GameObject cardStatIndicatorSmallMenuPrefab;
	private static GameObject cardDisabledHandPrefab;
	private static GameObject cardDisabledTablePrefab;
	private static GameObject cardShadowHandPrefab;
	private static GameObject zoomedCardPrefab;

	public static GameObject getPrefabFor(Card card)
	{
		if(card.CardClass == 0)
		{
			// Class 0 asks the editor to pause; the method still goes on to build the card.
			Debug.Break();
		}
		if(cardRingHandPrefab == null)
		{
			cardRingHandPrefab = Resources.Load("CardStuff/CardRingHand", typeof(GameObject)) as GameObject;
		}
		if(cardStatIndicatorHandPrefab == null)
		{
			cardStatIndicatorHandPrefab = Resources.Load("CardStuff/CardStatIndicatorHand", typeof(GameObject)) as GameObject;
		}
		if(cardDisabledHandPrefab == null)
		{
			cardDisabledHandPrefab = Resources.Load("CardStuff/CardDisabledHand", typeof(GameObject)) as GameObject;
		}
		if(cardShadowHandPrefab == null)
		{
			cardShadowHandPrefab = Resources.Load("CardStuff/CardShadowHand", typeof(GameObject)) as GameObject;
		}
		// The card body is loaded uncached on every call, e.g. class 12 loads "HandCards/Card12".
		var newCard = GameObject.Instantiate(Resources.Load("HandCards/Card" + card.CardClass, typeof(GameObject))) as GameObject;
		GameObject newRing = GameObject.Instantiate(cardRingHandPrefab) as GameObject;
		newRing.transform.parent = newCard.transform;
		newRing.transform.localPosition = new Vector3(0.0f, 0.0f, -0.05f);
		GameObject newStatIndicator = GameObject.Instantiate(cardStatIndicatorHandPrefab) as GameObject;
		newStatIndicator.transform.parent = newCard.transform;
		newStatIndicator.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
		if(!CHEATS.DisableHandCardShadows)
		{
			var newShadow = GameObject.Instantiate(cardShadowHandPrefab) as GameObject;
			newShadow.transform.parent = newCard.transform;
			// Scales a 7-unit offset by the orthographic size relative to 320, e.g. size 640
			// shifts the shadow 14 units down and left.
			float offsetFromShrink = ((Camera.main.orthographicSize / 320.0f) * 7.0f);
			newShadow.transform.localPosition = new Vector3(-offsetFromShrink, -offsetFromShrink, 0.05f);
		}
		if(!CHEATS.DisableHandCardDisabledOverlay)
		{
			GameObject newDisabledOverlay = GameObject.Instantiate(cardDisabledHandPrefab) as GameObject;
			newDisabledOverlay.transform.parent = newCard.transform;
			newDisabledOverlay.transform.localPosition = new Vector3(0.0f, 0.0f, -0.15f);
		}
		return newCard;
	}

	public static GameObject GetUIButtonInstance(Card card)
	{
		var cardInstance = getPrefabFor(card);
		// The card is attached in the same frame, before the children's Start reads it.
		cardInstance.AddComponent<IfMainGameCard>().Card = card;
		return cardInstance;
	}

	public static GameObject GetUIListButtonInstance(Card card)
	{
		GameObject cardInstance = CardToPrefab.getPrefabFor(card);
		var uiButton = cardInstance.GetComponent<UIButton>();
		var uiListButton = cardInstance.AddComponent<UIListButton>();
		// UIListButton takes over every setting of the prefab's UIButton, which is then removed so
		// only the list button remains.
		uiListButton.Copy(uiButton, ControlCopyFlags.All);
		GameObject.Destroy(uiButton);
		cardInstance.AddComponent<IfCard>().Card = card;
		return cardInstance;
	}

	public static GameObject GetSimpleUIButtonInstance(Card card)
	{
		var cardInstance = getPrefabFor(card);
		cardInstance.AddComponent<IfCard>().Card = card;
		return cardInstance;
	}

	public static GameObject GetFullCardSprite(Card card)
	{
		// Not cached, so each call loads and instantiates afresh.
		var cardPrefab = Resources.Load("FullCards/FullSizeCard" + card.CardClass, typeof(GameObject)) as GameObject;
		return GameObject.Instantiate(cardPrefab) as GameObject;
	}
	
	public static GameObject GetZoomedCard(Card card)
	{
		if(zoomedCardPrefab == null)
		{
			zoomedCardPrefab = Resources.Load("CardStuff/zoomedCardPrefab", typeof(GameObject)) as GameObject;
		}
		GameObject cardInstance = GameObject.Instantiate(zoomedCardPrefab) as GameObject;
		IfZoomedCard ifcard = cardInstance.GetComponent<IfZoomedCard>();
		ifcard.Card = card;
		return cardInstance;
	}

	public static GameObject GetMiniCardInstance(Card card, bool ring, bool stats, bool disabledOverlay, bool forMenus)
	{
		if(cardRingTablePrefab == null)
		{
			cardRingTablePrefab = Resources.Load("CardStuff/CardRingTable", typeof(GameObject)) as GameObject;
		}
		if(cardStatIndicatorTablePrefab == null)
		{
			cardStatIndicatorTablePrefab = Resources.Load("CardStuff/CardStatIndicatorTable", typeof(GameObject)) as GameObject;
		}
		if(cardDisabledTablePrefab == null)
		{
			cardDisabledTablePrefab = Resources.Load("CardStuff/CardDisabledTable", typeof(GameObject)) as GameObject;
		}
		if(cardStatIndicatorSmallMenuPrefab == null)
		{
			cardStatIndicatorSmallMenuPrefab = Resources.Load("CardStuff/cardStatIndicatorSmallMenu", typeof(GameObject)) as GameObject;
		}
		// The flags choose the children: a ring, a stat overlay (menu or table variant) and a
		// disabled overlay, each at its own local z.
		var miniCardPrefab = Resources.Load("TableCards/miniCard" + card.CardClass, typeof(GameObject)) as GameObject;
		var cardInstance = GameObject.Instantiate(miniCardPrefab) as GameObject;
		var ifMiniCard = cardInstance.GetComponent<IfMiniCard>();
		ifMiniCard.Card = card;
		if(ring)
		{
			GameObject newRing = GameObject.Instantiate(cardRingTablePrefab) as GameObject;
			newRing.transform.parent = cardInstance.transform;
			newRing.transform.localPosition = new Vector3(0.0f, 0.0f, -0.2f);
		}
		if(stats)
		{
			GameObject newStatIndicator = null;
			if(forMenus)
			{
				newStatIndicator = GameObject.Instantiate(cardStatIndicatorSmallMenuPrefab) as GameObject;
			}
			else
			{
				newStatIndicator = GameObject.Instantiate(cardStatIndicatorTablePrefab) as GameObject;
			}
			ifMiniCard.StatIndicator = newStatIndicator.GetComponent<CardStatIndicatorCommon>();
			newStatIndicator.transform.parent = cardInstance.transform;
			newStatIndicator.transform.localPosition = new Vector3(0.0f, 0.0f, -0.5f);
		}
		if(disabledOverlay)
		{
			GameObject newDisabledOverlay = GameObject.Instantiate(cardDisabledTablePrefab) as GameObject;
			newDisabledOverlay.transform.parent = cardInstance.transform;
			newDisabledOverlay.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f);
		}
		return cardInstance;
	}

	public static GameObject GetMiniCardInstanceForMenus(Card card, bool asButton, bool withStats)
	{
		// Menu cards always get a ring and never a disabled overlay, and they use the small menu
		// overlay when stats are requested.
		var cardInstance = CardToPrefab.GetMiniCardInstance(card, true, withStats, false, true);
		var ifMiniCard = cardInstance.GetComponent<IfMiniCard>();
		// Menu cards carry a plain IfCard instead of IfMiniCard; the card is copied across before
		// the old component is destroyed.
		cardInstance.AddComponent<IfCard>().Card = ifMiniCard.Card;
		GameObject.Destroy(ifMiniCard);
		var button = cardInstance.GetComponent<UIButton>();
		button.IsDraggable = false;
		if (!asButton) {
			// A zero-size BoxCollider flagged through customCollider gives a non-button card no
			// area to be clicked.
			var boxCollider = cardInstance.AddComponent<BoxCollider>();
			boxCollider.size = Vector3.zero;
			button.customCollider = true;
		}
		

		return cardInstance;
	}

	public static void ReleaseCaches()
	{
		cardRingHandPrefab = null;
		cardRingTablePrefab = null;
		cardStatIndicatorTablePrefab = null;
		cardStatIndicatorHandPrefab = null;
		cardStatIndicatorSmallMenuPrefab = null;
		cardDisabledHandPrefab = null;
		cardDisabledTablePrefab = null;
		cardShadowHandPrefab = null;
		zoomedCardPrefab = null;
		// With the static references cleared, the prefabs become unused and can be freed; later
		// calls reload them lazily.
		Resources.UnloadUnusedAssets();
	}
}
