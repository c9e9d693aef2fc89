/*
 * Runs the in-game shop screen: one scene instance switches between sub-states (main menu,
 * influence, boosters, decks, deck view, card shop, heroes, faction cards, playsets) and rebuilds
 * one shared scroll list for each. A sub-state that needs server data shows a loader, asks
 * MessageCreator for products and records its target in waitingToMoveToState. The reply callback
 * fills the list only if that target is still wanted, then FinishedSubstateTransition hides the
 * loader. Purchases go from a list item or the buy button to a zoom view or confirmation popup,
 * then a server request, then a finished callback that updates influence and card counts and
 * reports through LoadingStatusChanged. Card and deck product lists are cached in fields across
 * visits.
 */
using System.Collections.Generic;
using GarbeRio.GameEngine;
using GarbeRio.Extraordinaries.Server;
using System.Collections;
using System;
using System.Linq;
using UnityEngine;

public class Shop : MonoBehaviour	{
	/// <summary>
	/// Set in Awake and cleared by Release; the static ChangeSubState goes through it, so calling
	/// that after Release throws a NullReferenceException.
	/// </summary>
	public static Shop Instance { get; private set; }
	
	/// <summary>
	/// The order matters: buyDeckButtonGO must be found before its "Price" child is looked up, and
	/// the loader is created, placed one unit in front of the main camera on z, and hidden before
	/// any sub-state can enable it.
	/// </summary>
	private void Awake()	{
		Instance = this;
		CanBuy = true;
		buyDeckButtonGO = buyDeckButton.transform.parent.gameObject;
		buyDeckButtonPrice = buyDeckButtonGO.transform.FindChild("Price").GetComponent< SpriteText >();
		shopList = FindObjectOfType(typeof(ShopScrollList)) as ShopScrollList;
		listOrigPos = shopList.transform.localPosition;
		loader = LoaderIcon.Instantiate();
		loader.transform.position = Camera.main.transform.position + new Vector3(0, 0, 1);
		DisableLoader();
		CardStorage.Instance.DownloadCardsFromServer();
	}

	/// <summary>
	/// Purchase-ended events from the Android billing listener go to LoadingStatusChanged only
	/// while this component is enabled; OnDisable removes the handler again.
	/// </summary>
	private void OnEnable()	{
		IABAndroidEventListener.PurchaseEnded += LoadingStatusChanged;
	}

	/// <summary>
	/// The list's viewable area is read here rather than in Awake, after every object's Awake has
	/// run, and kept so MoveToDecksSubstate can restore it after DECK_VIEW shrinks it.
	/// </summary>
	private void Start()	{
		listOrigViewableArea = shopList.ViewableArea;
		ChangeSubState(SUB_STATE.MAIN);
	}

	
	private void OnDisable()	{
		IABAndroidEventListener.PurchaseEnded -= LoadingStatusChanged;
	}
	
	static public void Release()	{
		Instance = null;
	}

	/// <summary>
	/// Static entry point for other objects; it forwards to the instance and passes no parameter.
	/// </summary>
	public static void ChangeSubState(SUB_STATE newSubState)	{
		Instance.changeSubState(newSubState);
	}
	public	SUB_STATE				SubState		{ get; private set; }

	private void changeSubState(SUB_STATE newSubState)	{
		changeSubState(newSubState, null);
	}
	
	
	/// <summary>
	/// Each transition first empties the list, moves it back to its stored position and hides the
	/// buy-deck button, so a sub-state starts from a clean list. The states that load data
	/// asynchronously only start the request here; SubState is still set at the end, so it names
	/// the requested state while its products are loading. DECK_VIEW expects a DeckProduct and
	/// FACTION_SHOP a boxed faction in param.
	/// </summary>
	private void changeSubState(SUB_STATE newSubState, object param) {
		shopList.ClearList();
		shopList.transform.localPosition = listOrigPos;
		buyDeckButtonGO.SetActiveRecursively(false);
		
		switch (newSubState)	{
		case SUB_STATE.MAIN:
			menuSubHeader.Text = string.Empty;
			MoveToMainSubstate(param);
			
			FlurryCrossplatform.logEvent("Cabals Shop: Move To Shop Main");
			break;
		case SUB_STATE.INFLUENCE:
			menuSubHeader.Text = "Buy Influence";
			EnableLoader("Downloading products");
			loader.EnableCancelButton(LoaderBackButton);
			MessageCreator._GetInfluenceProducts(MoveToInfluenceSubstate);
			
			waitingToMoveToState = SUB_STATE.INFLUENCE;
			FlurryCrossplatform.logEvent("Cabals Shop: Move To Influence Shop");
			break;
		case SUB_STATE.BOOSTER:
			menuSubHeader.Text = "Buy Booster Packs";
			EnableLoader("Downloading products");
			loader.EnableCancelButton(LoaderBackButton);
			MessageCreator._GetBoosterProducts(MoveToBoosterSubstate);
			
			waitingToMoveToState = SUB_STATE.BOOSTER;
			FlurryCrossplatform.logEvent("Cabals Shop: Move To Booster Shop");
			break;
		case SUB_STATE.STARTER_DECKS:
			menuSubHeader.Text = "Buy Decks";
			waitingToMoveToState = SUB_STATE.STARTER_DECKS;

			// Deck products are requested from the server only while the cache is empty; after
			// that the cached list is shown at once.
			if (deckProducts.Count == 0)	{
				EnableLoader("Downloading product list...");
				loader.EnableCancelButton(LoaderBackButton);
				
				MessageCreator._GetDeckProducts(MoveToDecksSubstate);
				waitingToMoveToState = SUB_STATE.STARTER_DECKS;
			} else {
				MoveToDecksSubstate(null);
			}
			FlurryCrossplatform.logEvent("Cabals Shop: Move To Deck Shop");
			break;
		case SUB_STATE.DECK_VIEW:
			menuSubHeader.Text = string.Empty;
			MoveToDeckViewSubstate(param as DeckProduct);
			FlurryCrossplatform.logEvent("Cabals Shop: Move To View Deck: " + (param as DeckProduct).productID);
			break;
		case SUB_STATE.CARD_SHOP:
			menuSubHeader.Text = string.Empty;
			MoveToCardShopSubstate(param);
			FlurryCrossplatform.logEvent("Cabals Shop: Move To Card Shop");
			break;
		case SUB_STATE.HERO_SHOP:
			menuSubHeader.Text = "Buy Heroes";
			MoveToCardShopHeroesSubstate(param);
			FlurryCrossplatform.logEvent("Cabals Shop: Shop For Heroes");
			break;
		case SUB_STATE.FACTION_SHOP:
			menuSubHeader.Text = "Buy Cards";
			MoveToCardShopFactionSubstate(param);
			FlurryCrossplatform.logEvent("Cabals Shop: Shop For " + GameConstants.GetNameForFaction((GameConstants.Faction)(int)param, false));
			break;
		case SUB_STATE.PLAYSETS:
			menuSubHeader.Text = "Buy Playsets";
			EnableLoader("Downloading products");
			loader.EnableCancelButton(LoaderBackButton);
			MessageCreator._GetPlaysetProducts(MoveToPlaysetsSubstate);
			waitingToMoveToState = SUB_STATE.PLAYSETS;
			FlurryCrossplatform.logEvent("Cabals Shop: Shop For Playsets");
			break;
		case SUB_STATE.EXTRAS:
			menuSubHeader.Text = string.Empty;
			MoveToExtrasSubstate(param);
			break;
		default:
			Debug.LogError("Unknown substate");
			break;
		}

		SubState = newSubState;
	}

	public	PackedSprite			influenceIcon;
	public PackedSprite			boosterIconPrimal;
	public PackedSprite			boosterIconDominion;
	public PackedSprite			decksIcon;
	public PackedSprite			cardsIcon;
	public PackedSprite			extrasIcon;
	public PackedSprite			bearclawIcon;
	public PackedSprite			danannIcon;
	public PackedSprite			zahirIcon;
	public PackedSprite			vrilIcon;
	public PackedSprite			heroesIcon;
	public PackedSprite			playsetIcon;	
	
	
	
	private enum ICON	{
		INFLUENCE,
		BOOSTER_PRIMAL,
		BOOSTER_DOMINION,
		DECKS,
		CARDS,
		EXTRAS,
		BEARCLAW,
		DANANN,
		ZAHIR,
		VRIL,
		HEROES,
		PLAYSET,
	}
	
	/// <summary>
	/// Maps an icon key to the sprite assigned on this component; a key with no case logs an error
	/// and returns null.
	/// </summary>
	private PackedSprite GetSpriteFor(ICON icon)	{
		switch (icon)	{
		case ICON.INFLUENCE:
			return influenceIcon;
		case ICON.BOOSTER_PRIMAL:
			return boosterIconPrimal;
		case ICON.BOOSTER_DOMINION:
			return boosterIconDominion;
		case ICON.DECKS:
			return decksIcon;
		case ICON.CARDS:
			return cardsIcon;
		case ICON.EXTRAS:
			return extrasIcon;
		case ICON.BEARCLAW:
			return bearclawIcon;
		case ICON.DANANN:
			return danannIcon;
		case ICON.ZAHIR:
			return zahirIcon;
		case ICON.VRIL:
			return vrilIcon;
		case ICON.HEROES:
			return heroesIcon;
		case ICON.PLAYSET:
			return playsetIcon;
		default:
			Debug.LogError("No icon for " + icon);
			return null;
		}
	}

	public	ShopInfluenceCounter	influenceCounter;
	public	ZoomedCardView			zoomView;
	public	UIButton				buyButton;
	public	UIButton				buyDeckButton;
	private	GameObject				buyDeckButtonGO;
	private	SpriteText				buyDeckButtonPrice;
	public	BoosterView				boosterView;
	public	SpriteText				menuSubHeader;
	
	private ShopScrollList			shopList;
	private	Vector3					listOrigPos;
	private Vector2					listOrigViewableArea;
	
	private	LoaderIcon				loader;
	/// <summary>
	/// Set after the first EnableLoader call; from then on each enable also calls loader.Start().
	/// </summary>
	private	bool					loaderEnabledOnce;
	private	List< Card >			receivedBoosterCards;
	private BoosterProduct			activeBoosterProduct;
	private DeckProduct				activeDeckProduct;
	/// <summary>
	/// Backing field for CanBuy; its setter also pushes the change into the zoom view.
	/// </summary>
	private bool					canBuy;
	private GameConstants.Faction	factionToBuy;
	
	public	BoosterProduct			ActiveBoosterProduct	{ get { return activeBoosterProduct; } }
	
	
	/// <summary>
	/// True only when the zoom view shows a Hero and the card pool holds at least one copy of its
	/// class; if the count lookup throws, the count stays 0 and the answer is false.
	/// </summary>
	public bool IsActiveProductPurchasedHero()	{
		if (zoomView.DisplayedCard != null && zoomView.DisplayedCard as Hero != null)	{
			int cardCount = 0;
			try {
				cardCount = CardStorage.Instance.GetCardCountFromPool(zoomView.DisplayedCard.CardClass);
			} catch (Exception e)  {
			}
			return cardCount > 0;
		}
		return false;
	}
	
	/// <summary>
	/// A displayed card takes priority: its price comes from cardProducts, and a class missing from
	/// that map gives -1 through the caught exception. With no card shown, the active booster's
	/// price is used, otherwise -1.
	/// </summary>
	public int ActiveProductPrice	{
		get	{
			if (zoomView.DisplayedCard != null)	{
				try {
					return cardProducts[zoomView.DisplayedCard.CardClass];
				} catch (Exception e)	{
					return -1;
				}
			}
			else if (activeBoosterProduct != null)	{
				return activeBoosterProduct.price;
			}
			return -1;
		}
	}
	
	/// <summary>
	/// Number of owned copies of the displayed card's class, or -1 when no card is shown or the
	/// pool lookup throws.
	/// </summary>
	public int ActiveProductCount	{
		get	{
			if (zoomView.DisplayedCard != null)	{
				try {
					return CardStorage.Instance.GetCardCountFromPool(zoomView.DisplayedCard.CardClass);
				} catch (Exception e)	{
					return -1;
				}
			}
			return -1;
		}
	}
	
	/// <summary>
	/// Target sub-state of a pending server request. Reply callbacks compare against it and do
	/// nothing if the user has moved on or pressed the loader's back button, which set it to null
	/// or another state.
	/// </summary>
	private	SUB_STATE?				waitingToMoveToState;
	/// <summary>
	/// Lets ReceiveWebStoreURL ignore a reply that arrives after the user cancelled.
	/// </summary>
	private	bool					waitingForURL;
	/// <summary>
	/// Blocks further influence purchase taps until LoadingStatusChanged clears it.
	/// </summary>
	private	bool					influenceCallbackActive;
	
	/// <summary>
	/// Card class to price in influence; filled by UpdateCardProducts and kept across visits, so
	/// the card shop downloads it only while it is empty. Hero and faction lists show only classes
	/// found here.
	/// </summary>
	private	Dictionary< int, int >	cardProducts = new Dictionary< int, int >();
	List< DeckProduct >				deckProducts = new List< DeckProduct >();
	
	/// <summary>
	/// Each assignment sends FixedUpdate to every component under the zoom view's object, so they
	/// run it right away instead of at the next physics step.
	/// </summary>
	public bool CanBuy	{
		get { return canBuy; }
		private set	{
			canBuy = value;
			zoomView.gameObject.BroadcastMessage("FixedUpdate");
		}
	}
	
	
	public enum SUB_STATE	{
		MAIN,
		INFLUENCE,
		BOOSTER,
		STARTER_DECKS,
		DECK_VIEW,
		CARD_SHOP,
		HERO_SHOP,
		FACTION_SHOP,
		PLAYSETS,
		EXTRAS,
	}

	/// <summary>
	/// Height removed from the list's viewable area in DECK_VIEW to make room for the buy-deck
	/// button; the list is moved down by exactly half of it, 2.2083335.
	/// </summary>
	private const float LIST_Y_OFFSET_DECKVIEW = -4.416667f;
	
	/// <summary>
	/// Each entry carries its target SUB_STATE as data, which MainCallback casts back when tapped.
	/// </summary>
	private void MoveToMainSubstate(object param)	{
		shopList.AddItem("Influence", "The Cabals currency", string.Empty, GetSpriteFor(ICON.INFLUENCE), 0, 0, MainCallback, SUB_STATE.INFLUENCE);
		shopList.AddItem("Booster packs", "Holds 10 random cards", string.Empty, GetSpriteFor(ICON.BOOSTER_PRIMAL), 0, 0, MainCallback, SUB_STATE.BOOSTER);
		shopList.AddItem("Starter decks", "Preconstructed decks for beginners", string.Empty, GetSpriteFor(ICON.DECKS), 0, 0, MainCallback, SUB_STATE.STARTER_DECKS);
		shopList.AddItem("Card shop", "Buy individual cards directly", string.Empty, GetSpriteFor(ICON.CARDS), 0, 0, MainCallback, SUB_STATE.CARD_SHOP);
		shopList.AddItem("Playsets", "Complete card collections", string.Empty, GetSpriteFor(ICON.PLAYSET), 0, 0, MainCallback, SUB_STATE.PLAYSETS);
		FinishedSubstateTransition();
	}
	
	/// <summary>
	/// The loader's cancel button is wired to CancelledOpeningWebStore, which clears waitingForURL
	/// so a late URL reply is dropped.
	/// </summary>
	private void OpenWebStore()		{
		EnableLoader("Opening website...");
		loader.EnableCancelButton(CancelledOpeningWebStore);
		MessageCreator._GetWebStoreURL(ReceiveWebStoreURL);
		waitingForURL = true;
	}
	
	private void CancelledOpeningWebStore()		{
		waitingForURL = false;
		changeSubState(SUB_STATE.MAIN);
	}
	
	/// <summary>
	/// A null URL is reported as "Failed" on the loader. On success the loader shows "Completed",
	/// the URL opens outside the app and the shop returns to its main list.
	/// </summary>
	private void ReceiveWebStoreURL(string url)		{
		if (!waitingForURL)
			return;
		
		if (url == null)	{
			LoadingStatusChanged("Failed");
			return;
		}
		Debug.Log("Received URL: " + url);
		LoadingStatusChanged(null);
		Application.OpenURL(url);
		changeSubState(SUB_STATE.MAIN);
	}
	
	
	/// <summary>
	/// Builds a "Free Influence" entry first, then one priced entry per store product.
	/// </summary>
	private void MoveToInfluenceSubstate(InfluenceProduct[] products)		{
		if (waitingToMoveToState != SUB_STATE.INFLUENCE)
			return;
				
		shopList.AddItem("Free Influence", "Earn free influence", string.Empty, GetSpriteFor(ICON.INFLUENCE), 0, 0, TabJoyInfluenceCallback);
		
		foreach (InfluenceProduct product in products)	{
			string influence;
			// Amounts above 9999 get space-separated digit groups, and Trim removes padding left
			// by unused placeholders: 25000 becomes "25 000", while 5000 stays "5000".
			if (product.amount > 9999)
				influence = product.amount.ToString("### ### ###").Trim();
			else
				influence = product.amount.ToString();
			shopList.AddItem(influence + " Influence", product.additionalInfo, "$" + product.price, GetSpriteFor(ICON.INFLUENCE), 0, 0, InfluenceCallback, product);
		}
		
		FinishedSubstateTransition();
	}
	
	
	/// <summary>
	/// Any alliance other than "primal" or "dominion" keeps the primal icon.
	/// </summary>
	private void MoveToBoosterSubstate(BoosterProduct[] products)		{
		if (waitingToMoveToState != SUB_STATE.BOOSTER)
			return;
		
		foreach (BoosterProduct product in products)		{
			ICON icon = ICON.BOOSTER_PRIMAL;
			if (product.alliance == "primal")
				icon = ICON.BOOSTER_PRIMAL;
			else if (product.alliance == "dominion")
				icon = ICON.BOOSTER_DOMINION;
	
			shopList.AddItem(product.name, string.Empty, product.price + " ~", GetSpriteFor(icon), 0, 0, BoosterCallback, product);
		}
		FinishedSubstateTransition();
	}
	
	
	/// <summary>
	/// The reply fills the deck cache before the state check, so a response that arrives after the
	/// user left is still kept for the next visit. Restoring the viewable area undoes the shrink
	/// applied by DECK_VIEW.
	/// </summary>
	private void MoveToDecksSubstate(List< DeckProduct > products)		{
		if (deckProducts.Count == 0)	deckProducts = products;
		if (waitingToMoveToState != SUB_STATE.STARTER_DECKS)
			return;
		
		shopList.ViewableArea = listOrigViewableArea;
		
		foreach (DeckProduct product in deckProducts)	{
			Card card = CardManager.GetCopyOfCard(product.hero);
			GameObject instance = CardToPrefab.GetMiniCardInstanceForMenus(card, false, true);
			shopList.AddItem(product.productID, product.description, product.price + " ~", instance, 0, 0, DeckCallback, product, card);
		}
		FinishedSubstateTransition();
	}
	
	
	/// <summary>
	/// Shrinks and shifts the list to make room for the buy-deck button, then lists the hero
	/// followed by the deck's cards grouped by class. activeDeckProduct is stored because the
	/// purchase confirmation only receives a bool.
	/// </summary>
	private void MoveToDeckViewSubstate(DeckProduct deckProduct)	{
		if (deckProduct == null)	return;
		shopList.transform.localPosition += new Vector3(0.0f, -2.2083335f, 0.0f);
		shopList.ViewableArea += new Vector2(0.0f, LIST_Y_OFFSET_DECKVIEW);
		activeDeckProduct = deckProduct;
		
		buyDeckButtonGO.SetActiveRecursively(true);
		// If the player cannot afford the deck, the button is greyed and disabled and the price is
		// prefixed with the cannot-afford colour code.
		if (this.influenceCounter.GetInfluence() < deckProduct.price)	{
			buyDeckButton.spriteText.SetColor(new Color(0.5f, 0.5f, 0.5f, 0.8f));
			buyDeckButton.controlIsEnabled = false;
			buyDeckButtonPrice.Text = GameConstants.SHOP_CANT_AFFORD_COLOR + deckProduct.price.ToString() + Color.white + " ~";
		} else {
			buyDeckButton.spriteText.SetColor(Color.white);
			buyDeckButton.controlIsEnabled = true;
			buyDeckButtonPrice.Text = deckProduct.price + " ~";
		}

		Card hero = CardManager.GetCopyOfCard(deckProduct.hero);
		GameObject heroInstance = CardToPrefab.GetMiniCardInstanceForMenus(hero, false, true);
		int count = 0;
		try {
			count = CardStorage.Instance.GetCardCountFromPool(hero.CardClass);
		} catch {
		}
		shopList.AddItem(hero.Name, string.Empty, string.Empty, heroInstance, 0, count, CardShopViewCardCallback, hero, hero);
		
		
		List< Card > sorted = new List< Card >();
		foreach (int cardClass in deckProduct.cards)	{
			Card card = CardManager.GetCopyOfCard(cardClass);
			sorted.Add(card);
		}
		// Cards of the hero's faction come first, then creatures before other cards, then by name.
		// Copies of one class compare equal, so they end up next to each other, which the counting
		// loop below relies on.
		Comparison<Card> comparison = delegate(Card first, Card second) {
			if (first.Faction == hero.Faction && second.Faction != hero.Faction)	return -1;
			if (second.Faction == hero.Faction && first.Faction != hero.Faction)	return 1;
			if (first is Creature && !(second is Creature))	return -1;
			if (second is Creature && !(first is Creature))	return 1;
			return first.Name.CompareTo(second.Name);
		};
		sorted.Sort(comparison);
		
		
		// Counts runs of equal card classes and adds one entry at the end of each run: a sorted
		// list [A, A, B] gives "A x2" and "B x1". counter resets to 1 after each entry.
		int counter = 1;
		for (int i = 0; i < sorted.Count; i++)	{
			Card card = sorted[i];
			Card nextCard = null;
			if (i + 1 < sorted.Count)	nextCard = sorted[i + 1];
			
			if (nextCard != null && card.CardClass == nextCard.CardClass)	{
				counter++;
			} else {
				int cardCount = 0;
				try {
					cardCount = CardStorage.Instance.GetCardCountFromPool(card.CardClass);
				} catch {
				}
				GameObject instance = CardToPrefab.GetMiniCardInstanceForMenus(card, false, true);
				shopList.AddItem(card.Name, string.Empty, "x" + counter, instance, 0, cardCount, CardShopViewCardCallback, card, card);
				counter = 1;
			}
		}

		FinishedSubstateTransition();
	}
	
	
	
	/// <summary>
	/// Data for a card-shop menu entry: which sub-state to open and, for faction shops, which
	/// faction.
	/// </summary>
	private struct StateAndFaction	{
		public	SUB_STATE					state;
		public	GameConstants.Faction		faction;
	}
	
	
	/// <summary>
	/// sf is a struct, so each AddItem receives a boxed copy and later changes to sf do not alter
	/// entries already added. The hero entry's faction is not used by HERO_SHOP.
	/// </summary>
	private void MoveToCardShopSubstate(object param)		{
		StateAndFaction sf = new StateAndFaction();

		sf.state = SUB_STATE.HERO_SHOP;
		sf.faction = GameConstants.Faction.ALCHEMISTS;
		shopList.AddItem("Heroes", "New heroes for all cabals", string.Empty, GetSpriteFor(ICON.HEROES), 0, 0, CardShopMainCallback, sf);

		sf.state = SUB_STATE.FACTION_SHOP;
		sf.faction = GameConstants.Faction.MYSTICS;
		shopList.AddItem("Bearclaw Brotherhood", "Get specific cards", string.Empty, GetSpriteFor(ICON.BEARCLAW), 0, 0, CardShopMainCallback, sf);
		sf.faction = GameConstants.Faction.COVENANT;
		shopList.AddItem("Danann Covenant", "Get specific cards", string.Empty, GetSpriteFor(ICON.DANANN), 0, 0, CardShopMainCallback, sf);
		sf.faction = GameConstants.Faction.ALCHEMISTS;
		shopList.AddItem("Order of Zahir", "Get specific cards", string.Empty, GetSpriteFor(ICON.ZAHIR), 0, 0, CardShopMainCallback, sf);
		sf.faction = GameConstants.Faction.UBERMEN;
		shopList.AddItem("Vril Society", "Get specific cards", string.Empty, GetSpriteFor(ICON.VRIL), 0, 0, CardShopMainCallback, sf);

		// The menu is finished before the product download starts, because
		// FinishedSubstateTransition clears waitingToMoveToState; setting it again afterwards
		// keeps the loader up until UpdateCardProducts arrives.
		FinishedSubstateTransition();
		
		if (cardProducts.Count == 0)	{
			EnableLoader("Downloading product list...");
			waitingToMoveToState = SUB_STATE.CARD_SHOP;
			MessageCreator._GetCardProducts(UpdateCardProducts);
			loader.EnableCancelButton(LoaderBackButton);
		}
	}
	
	/// <summary>
	/// The price map is refreshed from the reply even if the user has left the card shop; only the
	/// loader handling depends on the wait state.
	/// </summary>
	private void UpdateCardProducts(CardProduct[] products)		{
		cardProducts.Clear();
		foreach (CardProduct product in products)	{
			cardProducts.Add(product.cardClass, product.price);
		}
		
		if (waitingToMoveToState != SUB_STATE.CARD_SHOP)
			return;
		
		DisableLoader();
		waitingToMoveToState = null;
	}
	
	/// <summary>
	/// Heroes with no price in cardProducts are skipped; a count lookup that throws shows 0 owned.
	/// </summary>
	private void MoveToCardShopHeroesSubstate(object param)		{
		List< Hero > heroes = CardManager.GetAllHeroes();
		foreach (Hero card in heroes)	{
			if(!cardProducts.ContainsKey(card.CardClass)){
				continue;
			}
			
			string warning = string.Empty;

			int count;
			try {
				count = CardStorage.Instance.GetCardCountFromPool(card.CardClass);
			} catch {
				count = 0;
			}
			
			GameObject instance = CardToPrefab.GetMiniCardInstanceForMenus(card, false, true);
			shopList.AddItem(card.Name, warning, cardProducts[card.CardClass] + " ~", instance, 0, count, CardShopShowCardCallback, card, card);
		}

		FinishedSubstateTransition();
	}
	
	/// <summary>
	/// Lists the priced non-hero cards of one faction, cheapest first and by name at equal price:
	/// prices 30, 10, 10 for cards C, B, A give A, B, C.
	/// </summary>
	private void MoveToCardShopFactionSubstate(object param)		{
		GameConstants.Faction faction = (GameConstants.Faction)(int)param;
		
		System.Predicate< Card > matchPredicate = delegate(Card card) {
			if (card.Faction == faction && !(card is Hero) && cardProducts.ContainsKey(card.CardClass))
				return true;
			return false;
		};
		
		List< Card > cards = CardManager.GetCardsMatching(matchPredicate);
		Comparison<Card> comparison = delegate(Card first, Card second) {
			if (cardProducts[first.CardClass] == cardProducts[second.CardClass])
				return first.Name.CompareTo(second.Name);
			return cardProducts[first.CardClass] - cardProducts[second.CardClass];
		};
		cards.Sort(comparison);
		
		foreach (Card card in cards)	{
			int count;
			try {
				count = CardStorage.Instance.GetCardCountFromPool(card.CardClass);
			} catch {
				count = 0;
			}

			GameObject instance = CardToPrefab.GetMiniCardInstanceForMenus(card, false, true);
			shopList.AddItem(card.Name, string.Empty, cardProducts[card.CardClass] + " ~", instance, 0, count, CardShopShowCardCallback, card, card);
		}
		
		FinishedSubstateTransition();
	}
	
	
	/// <summary>
	/// Playsets are sorted case-insensitively by the faction's display name; each entry carries its
	/// faction for PurchasePlayset.
	/// </summary>
	private void MoveToPlaysetsSubstate(List< PlaysetProduct > products)		{
		if (waitingToMoveToState != SUB_STATE.PLAYSETS)
			return;
		
		products.Sort(delegate(PlaysetProduct a, PlaysetProduct b) {
			return string.Compare(GameConstants.GetNameForFaction((GameConstants.Faction)a.cabal, false), GameConstants.GetNameForFaction((GameConstants.Faction)b.cabal, false), true);
		});

		
		foreach (PlaysetProduct product in products)		{
			GameConstants.Faction faction = (GameConstants.Faction)product.cabal;
			string cabal = GameConstants.GetNameForFaction(faction, false);
			
			shopList.AddItem(cabal + " playset", "3 of each " + cabal + " card", product.price + " ~", GetSpriteFor(ICON.PLAYSET), 0, 0, PurchasePlayset, faction);
		}

		FinishedSubstateTransition();
	}
	
	private void MoveToExtrasSubstate(object param)		{
	}
	
	/// <summary>
	/// Every list-building sub-state ends here: it closes the list, hides the loader and its cancel
	/// button, clears the pending state and refreshes the influence display.
	/// </summary>
	private void FinishedSubstateTransition()		{
		shopList.AddEndLine();
		DisableLoader();
		loader.DisableCancelButton();
		waitingToMoveToState = null;
		influenceCounter.RefreshInfluence();
	}
	
	
	/// <summary>
	/// data is the boxed SUB_STATE stored on the main menu entry; an entry with no data throws.
	/// </summary>
	private void MainCallback(object data)		{
		Debug.Log("MainCallback");
		if (data == null)
			throw new System.Exception("No transition set");
		ChangeSubState((SUB_STATE)(int)data);
	}
	
	
	/// <summary>
	/// Starts a store billing purchase for an influence package. If the device cannot make
	/// payments, a popup says so and nothing is bought; otherwise the loader stays up until
	/// LoadingStatusChanged, driven by the PurchaseEnded event, clears it.
	/// </summary>
	private void InfluenceCallback(object data)		{
		Debug.Log("InfluenceCallback");
		if (data == null || influenceCallbackActive)
			return;
		
		InfluenceProduct product = data as InfluenceProduct;
		Debug.Log("Purchase request: " + product.productID);
		IABAndroid.startCheckBillingAvailableRequest();
		if (!MainSupport.canMakePayments){
			//Popup that says in app payment is not available
			SimplePopup SP = SimplePopup._PopupSmall();
			SP.Initialize((X) => {return;}, "*In app purchase not available*", "This device is not setup for in app purchasing", true, -45.0f, false);
			return;
		}
		EnableLoader("Processing...");
		IABAndroid.purchaseProduct(product.productID);
		influenceCallbackActive = true;
		FlurryCrossplatform.logEvent("Cabals Shop: Press Influence Package: " + product.productID);
	}
	
	
	private void TabJoyInfluenceCallback(object data)	{
		TabJoy.OpenOfferWall();
	}
	
	/// <summary>
	/// Passes the boxed faction on to changeSubState, which FACTION_SHOP casts back.
	/// </summary>
	private void CardShopMainCallback(object data)		{
		Debug.Log("CardShopMainCallback");
		if (data != null)	{
			StateAndFaction param = (StateAndFaction)data;
			changeSubState(param.state, param.faction);
		}
	}
	
	/// <summary>
	/// Used for cards inside a deck view: buying is turned off while the card is zoomed and turned
	/// back on when the zoom view's close callback runs.
	/// </summary>
	private void CardShopViewCardCallback(object data)		{
		Debug.Log("CardShopViewCardCallback");
		if (data != null)	{
			Card card = (Card)data;
			CanBuy = false;
			zoomView.BringIn(card, (X) => ReEnableBuying());
		}
	}
	
	/// <summary>
	/// Used for purchasable cards: buying stays on and the buy button is pointed at
	/// CardShopPurchaseCard by method name, so renaming that method needs this string updated.
	/// </summary>
	private void CardShopShowCardCallback(object data)		{
		Debug.Log("CardShopShowCardCallback");
		if (data != null)	{
			Card card = (Card)data;
			CanBuy = true;
			buyButton.methodToInvoke = "CardShopPurchaseCard";
			zoomView.BringIn(card);
		}
	}
	
	/// <summary>
	/// Ignored while the zoom view is closing. Dismissal is locked until the reply, because
	/// PurchaseCardFinished reads the still-displayed card to update its count.
	/// </summary>
	public void CardShopPurchaseCard()	{
		if(zoomView.IsDismissInProgress()){
			return;
		}
		Card card = zoomView.DisplayedCard;
		Debug.Log("Buy card: " + card.Name);
		
		MessageCreator._PurchaseCard(PurchaseCardFinished, card.CardClass);
		EnableLoader("Buying card...");
		
		zoomView.SetDismissAllowed(false);
		FlurryCrossplatform.logEvent("Cabals Shop: Buy Card: " + card.Name);
	}
	
	/// <summary>
	/// Dismissal is allowed again before the error check, so a failed purchase does not leave the
	/// zoom view stuck open.
	/// </summary>
	private void PurchaseCardFinished(string error, int newInfluence)		{
		zoomView.SetDismissAllowed(true);
		if (error != null)	{
			LoadingStatusChanged(error);
			Debug.LogError(error);
			return;
		}
		CardStorage.Instance.IncrementCountInPoolFor(zoomView.DisplayedCard.CardClass);
		LoadingStatusChanged(null);
		influenceCounter.ReceivedInfluence(newInfluence);
		CardCountsChanged();
		Debug.Log("Card bought");
	}
	
	/// <summary>
	/// Remembers the booster for ActiveProductPrice and points the buy button at PurchaseBooster by
	/// method name.
	/// </summary>
	private void BoosterCallback(object data)		{
		Debug.Log("BoosterCallback");
		if (data != null)	{
			BoosterProduct product = data as BoosterProduct;
			buyButton.methodToInvoke = "PurchaseBooster";
			activeBoosterProduct = product;
			zoomView.BringIn(product);
			FlurryCrossplatform.logEvent("Cabals Shop: Zoom Booster: " + product.productID);
		}
	}
	
	private void PurchaseBooster()		{
		string product = zoomView.DisplayedProduct;
		MessageCreator._PurchaseBooster(PurchaseBoosterFinished, product);
		EnableLoader("Buying booster...");
		FlurryCrossplatform.logEvent("Cabals Shop: Buy Booster: " + product);
	}
	
	/// <summary>
	/// A null card array adds nothing to the pool here; DisplayReceivedCards then reports it as a
	/// network error.
	/// </summary>
	private void PurchaseBoosterFinished(string error, CardData[] cards, int newInfluence)	{
		if (error != null)	{
			LoadingStatusChanged(error);
			Debug.LogError(error);
			return;
		}

		foreach (CardData card in cards ?? new CardData[0])	{
			CardStorage.Instance.AddCardToPool(card.cardClass);
		}

		LoadingStatusChanged(null);
		influenceCounter.ReceivedInfluence(newInfluence);
		
		DisplayReceivedCards(cards);
		Debug.Log("Booster bought");
	}
	
	private void DeckCallback(object data)		{
		Debug.Log("DeckCallback");
		changeSubState(SUB_STATE.DECK_VIEW, data);
	}
	
	/// <summary>
	/// The actual purchase runs only if the popup returns true to PurchaseDeckConfirmationDelegate.
	/// </summary>
	private void PurchaseDeck()		{
		SimplePopup SP = SimplePopup._PopupSmall();
		SP.Initialize(PurchaseDeckConfirmationDelegate, "*Buy Deck*", "Confirm purchase?", true, 
		              -45.0f, true, "Buy", true, "Cancel", false, true);
	}
	
	private void PurchaseDeckConfirmationDelegate(bool purchase)	{
		if(purchase)	{
			MessageCreator._PurchaseDeck(PurchaseDeckFinished, activeDeckProduct.productID);
			EnableLoader("Buying deck...");
			FlurryCrossplatform.logEvent("Cabals Shop: Buy Deck: " + activeDeckProduct.productID);
		}
	}
	
	/// <summary>
	/// After a deck purchase the whole card collection is downloaded again and the state machine
	/// goes back one screen.
	/// </summary>
	private void PurchaseDeckFinished(string error, int newInfluence)		{
		if (error != null)	{
			LoadingStatusChanged(error);
			Debug.LogError(error);
			return;
		}
		LoadingStatusChanged(null);
		influenceCounter.ReceivedInfluence(newInfluence);
		Debug.Log("Deck bought");
		
		CardStorage.Instance.DownloadCardsFromServer();
		StateMachine.Trigger(SM_EVENTS.Back);
	}
	
	/// <summary>
	/// The faction is stored in a field because the confirmation delegate only receives a bool.
	/// </summary>
	private void PurchasePlayset(object data)		{
		factionToBuy = (GameConstants.Faction)(int)data;
		Debug.Log("Purchasing playset for faction: " + factionToBuy.ToString());
		string name = GameConstants.GetNameForFaction(factionToBuy, false);
		SimplePopup SP = SimplePopup._PopupSmall();
		SP.Initialize(PurchasePlaysetConfirmationDelegate, "*Buy " + name + " Playset*", "Confirm purchase?", true, 
		              -45.0f, true, "Buy", true, "Cancel", false, true);
	}
	
	private void PurchasePlaysetConfirmationDelegate(bool purchase)	{
		if(purchase)	{
			MessageCreator._PurchasePlayset(PurchasePlaysetFinished, factionToBuy);
			EnableLoader("Buying playset...");
		}
	}
	
	private void PurchasePlaysetFinished(string error, int newInfluence)		{
		if (error != null)	{
			LoadingStatusChanged(error);
			Debug.LogError(error);
			return;
		}
		LoadingStatusChanged(null);
		influenceCounter.ReceivedInfluence(newInfluence);
		Debug.Log("Playset bought");
		
		// Card counts in the list are refreshed only after the new collection has finished
		// downloading.
		CardStorage.Instance.DownloadCardsFromServer(X => CardCountsChanged());
	}
	
	/// <summary>
	/// Copies the received cards, blocks buying, closes the zoom view and starts DelayedViewSwap by
	/// name; the booster view later calls ReEnableBuying when it closes.
	/// </summary>
	private	void DisplayReceivedCards(CardData[] cards)	{
		if (cards == null)	{
			Debug.LogError("Did not receive booster cards.");
			LoadingStatusChanged("Network error");
			return;
		}
			
		receivedBoosterCards = new List< Card >(cards.Length);
		foreach (CardData cardInfo in cards)
			receivedBoosterCards.Add(CardManager.GetCopyOfCard(cardInfo.cardClass));
		CanBuy = false;
		zoomView.Dismiss();
		StartCoroutine("DelayedViewSwap");
	}

	/// <summary>
	/// Input stays locked for one second while the zoom view closes; the finally block unlocks it
	/// even if showing the booster view throws.
	/// </summary>
	private	IEnumerator DelayedViewSwap()		{
		UIManager.instance.LockInput();
		yield return new WaitForSeconds(1.0f);

		try {
			influenceCounter.Hide();
			boosterView.Show(receivedBoosterCards, ReEnableBuying);
		} finally {
			UIManager.instance.UnlockInput();
		}
	}

	private void ReEnableBuying()		{
		influenceCounter.Show();
		CanBuy = true;
	}


	/// <summary>
	/// Shared end of every purchase or download: clears the influence tap guard, asks the server
	/// for the current influence and shows "Completed" for one second or the error text for three
	/// before hiding the loader.
	/// </summary>
	private void LoadingStatusChanged(string error)		{
		influenceCallbackActive = false;
		influenceCounter.PollServerForInfluenceOnce();
		if (error == null)	{
			loader.SetFeedbackText("Completed");
			Invoke("DisableLoader", 1.0f);
		} else	{
			loader.SetFeedbackText(error);
			Invoke("DisableLoader", 3.0f);
		}
	}
	
	/// <summary>
	/// Tells the zoom view, then updates the owned count on each list item under the list's first
	/// child; items whose count lookup throws show 0.
	/// </summary>
	private void CardCountsChanged()	{
		zoomView.BroadcastMessage("CardCountChangedHandler", SendMessageOptions.DontRequireReceiver);
		
		foreach (Transform child in shopList.transform.GetChild(0).transform)	{
			ShopListItem listItem = child.GetComponent< ShopListItem >();
			if (listItem != null)	{
				int cardCount;
				try {
					cardCount = CardStorage.Instance.GetCardCountFromPool(listItem.Card.CardClass);
				} catch {
					cardCount = 0;
				}
				listItem.UpdateCounts(0, cardCount);
			}
		}
	}
	
	private void EnableLoader(string message)		{
		loader.SetFeedbackText(message);
		loader.Enable();
		if (loaderEnabledOnce)		{
			loader.Start();
		}
		loaderEnabledOnce = true;
	}
	
	private void DisableLoader()	{
		loader.Disable();
	}
	
	/// <summary>
	/// Leaves the shop screen and clears the pending state so the request's late reply does not
	/// rebuild the list.
	/// </summary>
	private void LoaderBackButton()			{
		StateMachine.Trigger(SM_EVENTS.Back);
		waitingToMoveToState = null;
	}
}
