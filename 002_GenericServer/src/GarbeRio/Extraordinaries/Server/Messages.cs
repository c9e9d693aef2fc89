/*
 * Defines the game's wire messages and the data records they carry, all turned into XML by
 * MessageSerializer and back by MessageDeserializer. Each request derives from ToServerMessage and
 * carries the sender's sessionId, and most are paired with a reply deriving from ReplyMessage,
 * whose inherited error field makes MessageDeserializer throw when set. Types deriving from
 * ToOpponentMessage are the kind a Session queues with addMessage for the other player to collect
 * with getMessage. Every class keeps a public parameterless constructor because XmlSerializer
 * creates instances through it before filling the public fields.
 */
using System;
using System.Collections.Generic;

using GenericServer;

namespace GarbeRio.Extraordinaries.Server
{
    #region Helper classes

	/// <summary>
	/// Names a card by two ints; the play messages further down send either a whole CardData or
	/// only an int id (cardId, targetCardId, sacrificeTargetId).
	/// </summary>
	[Serializable]
	public class CardData
	{
        public int id;
		public int cardClass;
		
		/// <summary>
		/// XmlSerializer builds the object through this public parameterless constructor and then
		/// assigns the fields; the same holds for every serializable class in this file, and
		/// deleting it makes deserialization of the type fail.
		/// </summary>
		public CardData ()
		{
		}
		
		public CardData (int id, int cardClass)
		{
            this.id = id;
			this.cardClass = cardClass;
		}
	}

	/// <summary>
	/// A pair of board coordinates; nothing here bounds them, and both are 0 when absent from the
	/// XML.
	/// </summary>
	[Serializable]
	public class CoordinateData
	{
		public int x;
		public int y;
		
		public CoordinateData ()
		{
		}

        public CoordinateData(int x, int y)
		{
            this.x = x;
			this.y = y;
		}
	}

	/// <summary>
	/// One entry of a card pool or deck listing: how many copies of one cardClass. Nothing here
	/// merges two entries that share a cardClass.
	/// </summary>
	[Serializable]
	public class CardCountData
	{
		public int cardClass;
		public int count;

		public CardCountData ()
		{
		}

		public CardCountData(int cardClass, int count)
		{
			this.cardClass = cardClass;
			this.count = count;
		}
	}

	/// <summary>
	/// A saved deck as exchanged by the save, synchronise and delete messages; cards is null after
	/// the parameterless constructor unless the XML supplies it.
	/// </summary>
	[Serializable]
	public class DeckData
	{
		public int deckId;
		public int saveSlot;
		public List<CardCountData> cards;
		public int heroId;
		public DateTime lastEdited;
		
		public DeckData ()
		{
		}

		/// <summary>
		/// Stores the caller's list reference itself, so later changes to that list show up in this
		/// deck.
		/// </summary>
		public DeckData(int deckId, int saveSlot, int heroId, List<CardCountData> cards, DateTime lastEdited)
		{
			this.deckId = deckId;
			this.saveSlot = saveSlot;
			this.cards = cards;
			this.heroId = heroId;
			this.lastEdited = lastEdited;
		}
	}

	[Serializable]
	public class LeaderboardPlayerData
	{
		/// <summary>
		/// One leaderboard row; rank is carried as given, nothing here derives it from rating.
		/// </summary>
		public int rank;
		public string name;
		public double rating;

		public LeaderboardPlayerData ()
		{
		}

		public LeaderboardPlayerData(int rank, string name, double rating)
		{
			this.rank = rank;
			this.name = name;
			this.rating = rating;
		}
	}

	/// <summary>
	/// Price is decimal here, while the other product types below use int prices.
	/// </summary>
	[Serializable]
	public class InfluenceProduct
	{
		public int amount;
		public decimal price;
		public string additionalInfo;
		public string productID;

		public InfluenceProduct()
		{
		}

		public InfluenceProduct(int amount, decimal price, string additionalInfo, string productID)
		{
			this.amount = amount;
			this.price = price;
			this.additionalInfo = additionalInfo;
			this.productID = productID;
		}
	}

	[Serializable]
	public class BoosterProduct
	{
		public int price;
		public int rare;
		public int uncommon;
		public int common;
		public int eliteChanceNumerator;
		public int eliteChanceDenominator;
		public string productID;
		public string name;
		public string alliance;
		
		public BoosterProduct ()
		{
		}
		
		/// <summary>
		/// The parameter order differs from the field order: name and alliance come before the two
		/// elite-chance ints and productID comes last, so positional callers must follow this list.
		/// Nothing checks eliteChanceDenominator, so a zero is stored as given.
		/// </summary>
		public BoosterProduct(int price, int rare, int uncommon, int common, string name, string alliance, 
		                      int eliteChanceNumerator, int eliteChanceDenominator, string productID)
		{
			this.price = price;
			this.rare = rare;
			this.name = name;
			this.alliance = alliance;
			this.uncommon = uncommon;
			this.common = common;
			this.eliteChanceNumerator = eliteChanceNumerator;
			this.eliteChanceDenominator = eliteChanceDenominator;
			this.productID = productID;
		}
	}

	[Serializable]
	public class DeckProduct
	{
		public int price;
		public string productID;
		public string description;
		public int hero;
		public List<int> cards;
		/// <summary>
		/// The constructor never sets this field, so it stays 0 unless assigned directly, and any
		/// code touching it gets a compiler obsolete warning.
		/// </summary>
		[Obsolete]
		public int deckId;

		public DeckProduct()
		{
		}

		/// <summary>
		/// The heroClass argument is stored in hero, and the cards list is kept by reference.
		/// </summary>
		public DeckProduct(int price, string productID, string description, int heroClass, List<int> cards)
		{
			this.price = price;
			this.productID = productID;
			this.description = description;
			this.cards = cards;
			this.hero = heroClass;
		}
	}

	[Serializable]
	public class CardProduct
	{
		public int cardClass;
		public int price;

		public CardProduct()
		{
		}

		/// <summary>
		/// Arguments come as price then cardClass, the reverse of the field order.
		/// </summary>
		public CardProduct(int price, int cardClass)
		{
			this.price = price;
			this.cardClass = cardClass;
		}
	}

	[Serializable]
	public class PlaysetProduct
	{
		public int cabal;
		public int price;

		public PlaysetProduct()
		{
		}

		public PlaysetProduct(int cabal, int price)
		{
			this.cabal = cabal;
			this.price = price;
		}
	}
    #endregion

    #region Messages
	/// <summary>
	/// Carries nothing beyond the inherited sessionId.
	/// </summary>
	[Serializable]
	public class InitPlayerMessage : ToServerMessage
	{
		public InitPlayerMessage ()
		{
		}

		public InitPlayerMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}

	/// <summary>
	/// Describes a match from the receiver's side: each own field has an opponent twin. Ratings are
	/// int here, unlike the double rating in UserInformation.
	/// </summary>
	[Serializable]
	public class InitPlayerReply : ReplyMessage
	{
		public int playerId;

		public string ownName;
		public int ownRating;
		public int ownHeroClass;
		public int ownDeckSize;

		public string opponentName;
		public int opponentRating;
		public int opponentHeroClass;
		public int opponentDeckSize;
	
		public int randomSeed;
		
		public string boardLayout;
		
		/// <summary>
		/// Both possible rating changes are sent up front, one for each outcome.
		/// </summary>
		public int rankChangeIfLost;
		public int rankChangeIfWon;

		public InitPlayerReply ()
		{
		}
	}

	[Serializable]
	public class GetUserInfoAndCardsMessage : ToServerMessage
	{
        /// <summary>
        /// Neither constructor sets clientVersion; the sender assigns it after construction, and it
        /// is null otherwise.
        /// </summary>
        public string clientVersion;

        public GetUserInfoAndCardsMessage() : base() {}
        
        public GetUserInfoAndCardsMessage(int sessionIdP) : base(sessionIdP) {}
    }
	
	[Serializable]
	public class GetUserInfoAndCardsReply : ReplyMessage
	{
		/// <summary>
		/// UserInformation is a struct, so this field is never null and defaults to zeros and a
		/// null username; the two lists can be null.
		/// </summary>
		public UserInformation userInfo;
		public List<CardCountData> cardPool;
		public List<DeckData> deckList;
		public bool isDefaultDeckChosen;
		
		public GetUserInfoAndCardsReply () {}
	}

	[Serializable]
	public class CurrentHandMessage : ToServerMessage
	{
		public CurrentHandMessage ()
		{
		}
		
		public CurrentHandMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}
	
	[Serializable]
	public class CurrentHandReply : ReplyMessage
	{
		/// <summary>
		/// An array, unlike the List fields elsewhere; it stays null when the XML has no element
		/// for it.
		/// </summary>
		public CardData[] cards;
		
		public CurrentHandReply ()
		{
		}
	}

	[Serializable]
	public class GetDecksAndCardPoolMessage : ToServerMessage
	{
		public GetDecksAndCardPoolMessage()
		{
		}

		public GetDecksAndCardPoolMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}

	[Serializable]
	public class GetDecksAndCardPoolReply : ReplyMessage
	{
		/// <summary>
		/// The same two lists as GetUserInfoAndCardsReply, without userInfo or isDefaultDeckChosen.
		/// </summary>
		public List<CardCountData> cardPool;
		public List<DeckData> decks;

		public GetDecksAndCardPoolReply()
		{
		}
	}

	[Serializable]
	public class StartedAIMatchMessage : ToServerMessage
	{
		public StartedAIMatchMessage()
		{
		}
		
		public StartedAIMatchMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}

	[Serializable]
	public class StartedAIMatchReply : ReplyMessage
	{
		public string nick;
		public int rating;

		public StartedAIMatchReply()
		{
		}
	}

	[Serializable]
	public class FinishedAIMatchMessage : ToServerMessage
	{
		/// <summary>
		/// Defaults to WinnerInfo.Unknown when the sender leaves it unset, since that is the enum's
		/// zero member.
		/// </summary>
		public WinnerInfo winner;

		public FinishedAIMatchMessage()
		{
		}

		public FinishedAIMatchMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}

	[Serializable]
	public class FinishedAIMatchReply : ReplyMessage
	{
		public int ratingsChange;

		public FinishedAIMatchReply()
		{
		}
	}

	[Serializable]
	public class RedeemVoucherMessage : ToServerMessage
	{
		public string voucher;

		public RedeemVoucherMessage()
		{
		}

		public RedeemVoucherMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}

	[Serializable]
	public class RedeemVoucherReply : ReplyMessage
	{
		/// <summary>
		/// error_description is a plain field of this class; unlike the inherited error, filling it
		/// does not make MessageDeserializer throw, so the reply still reaches the caller as a
		/// normal object.
		/// </summary>
		public string description;
		public string error_description;

		public RedeemVoucherReply()
		{
		}
	}

	[Serializable]
	public class ChooseDefaultDeckMessage : ToServerMessage
	{
		public int heroId;

		public ChooseDefaultDeckMessage()
		{
		}

		public ChooseDefaultDeckMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}

	[Serializable]
		public class ChooseDefaultDeckReply : ReplyMessage
	{
		public DeckData deck;
		public List<CardCountData> cardPool;

		public ChooseDefaultDeckReply()
		{
		}
	}
	
	[Serializable]
		public class ConvertToEliteMessage : ToServerMessage
	{
		/// <summary>
		/// Names one card by its int id; ConvertToEliteReply has no fields, so only the inherited
		/// error can report a failure.
		/// </summary>
		public int cardId;
		
		public ConvertToEliteMessage ()
		{
		}
		
		public ConvertToEliteMessage (int sessionIdP) : base(sessionIdP)
		{
		}
	}
	
	[Serializable]
		public class ConvertToEliteReply : ReplyMessage
	{		
		public ConvertToEliteReply ()
		{
		}
	}

	[Serializable]
	public class GetWebStoreUrlMessage : ToServerMessage
	{
		public GetWebStoreUrlMessage()
		{
		}
		
		public GetWebStoreUrlMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}
	
	[Serializable]
	public class GetWebStoreUrlReply : ReplyMessage
	{
		public string url;

		public GetWebStoreUrlReply()
		{
		}
	}

	[Serializable]
	public class GetInfluenceProductsMessage : ToServerMessage
	{
		/// <summary>
		/// Sent as a plain int rather than the PLATFORM enum, so XmlSerializer writes a number
		/// instead of a member name.
		/// </summary>
		public int platform;

		public GetInfluenceProductsMessage()
		{
		}
		
		public GetInfluenceProductsMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}
	
	[Serializable]
	public class GetInfluenceProductsReply : ReplyMessage
	{
		public InfluenceProduct[] products;

		public GetInfluenceProductsReply()
		{
		}
	}

	[Serializable]
	public class GetBoosterProductsMessage : ToServerMessage
	{
		public GetBoosterProductsMessage()
		{
		}
		
		public GetBoosterProductsMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}
	
	[Serializable]
	public class GetBoosterProductsReply : ReplyMessage
	{
		public BoosterProduct[] products;

		public GetBoosterProductsReply()
		{
		}
	}

	[Serializable]
	public class GetDeckProductsMessage : ToServerMessage
	{
		public GetDeckProductsMessage()
		{
		}
		
		public GetDeckProductsMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}
	
	[Serializable]
	public class GetDeckProductsReply : ReplyMessage
	{
		public List<DeckProduct> products;

		public GetDeckProductsReply()
		{
		}
	}

	[Serializable]
	public class GetCardProductsMessage : ToServerMessage
	{
		public GetCardProductsMessage()
		{
		}
		
		public GetCardProductsMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}
	
	[Serializable]
	public class GetCardProductsReply : ReplyMessage
	{
		public CardProduct[] products;

		public GetCardProductsReply()
		{
		}
	}

	[Serializable]
	public class GetPlaysetProductsMessage : ToServerMessage
	{
		public GetPlaysetProductsMessage()
		{
		}
		
		public GetPlaysetProductsMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}
	
	[Serializable]
	public class GetPlaysetProductsReply : ReplyMessage
	{
		public List<PlaysetProduct> products;

		public GetPlaysetProductsReply()
		{
		}
	}

	[Serializable]
	public class PurchasedInfluenceMessage : ToServerMessage
	{
		public string receipt;
		public string signature;
		public int platform;
		
		public PurchasedInfluenceMessage ()
		{
		}
		
		public PurchasedInfluenceMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}

	[Serializable]
	public class PurchasedInfluenceReply : ReplyMessage
	{
		public List<string> transactionIds;
		/// <summary>
		/// StoreError.OK is the zero member, so a reply whose errorCode was never assigned reads as
		/// success.
		/// </summary>
		public StoreError errorCode;

		public PurchasedInfluenceReply()
		{
		}
	}

	[Serializable]
	public class GetInfluenceMessage : ToServerMessage
	{
		public GetInfluenceMessage()
		{
		}
		
		public GetInfluenceMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}
	
	[Serializable]
	public class GetInfluenceReply : ReplyMessage
	{
		public int influence;

		public GetInfluenceReply()
		{
		}
	}

	[Serializable]
	public class PurchaseCardMessage : ToServerMessage
	{
		public int cardClass;
		
		public PurchaseCardMessage()
		{
		}
		
		public PurchaseCardMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}

	[Serializable]
	public class PurchaseCardReply : ReplyMessage
	{
		public int newInfluence;

		public PurchaseCardReply()
		{
		}
	}

	[Serializable]
	public class PurchaseBoosterMessage : ToServerMessage
	{
		/// <summary>
		/// Booster and deck purchases name a product by a productID string, the same field name the
		/// product records carry, while card and playset purchases send an int.
		/// </summary>
		public string productID;

		public PurchaseBoosterMessage()
		{
		}

		public PurchaseBoosterMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}

	[Serializable]
	public class PurchaseBoosterReply : ReplyMessage
	{
		public int newInfluence;
		public CardData[] cards;

		public PurchaseBoosterReply()
		{
		}
	}

	[Serializable]
	public class PurchaseDeckMessage : ToServerMessage
	{
		public string productID;

		public PurchaseDeckMessage()
		{
		}
		
		public PurchaseDeckMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}
	
	[Serializable]
	public class PurchaseDeckReply : ReplyMessage
	{
		public int newInfluence;

		public PurchaseDeckReply()
		{
		}
	}

	[Serializable]
	public class PurchasePlaysetMessage : ToServerMessage
	{
		public int faction;

		public PurchasePlaysetMessage()
		{
		}
		
		public PurchasePlaysetMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}

	[Serializable]
	public class PurchasePlaysetReply : ReplyMessage
	{
		public int newInfluence;

		public PurchasePlaysetReply()
		{
		}
	}

    /// <summary>
    /// Splits decks into two lists, decks and failed, so one reply can report partial success.
    /// </summary>
    [Serializable]
    public class SaveDecksReply : ReplyMessage
    {
        public List<DeckData> decks;
        public List<DeckData> failed;

        public SaveDecksReply()
        {
        }
    }

	[Serializable]
	public class SaveDeckMessage : ToServerMessage
	{
		public DeckData deck;
		
		public SaveDeckMessage()
		{
		}

		public SaveDeckMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}

	[Serializable]
	public class SaveDeckReply : ReplyMessage
	{
		public DeckData deck;

		public SaveDeckReply()
		{
		}
	}

	[Serializable]
	public class SynchroniseDeckMessage : ToServerMessage
	{
		public DeckData deck;
		public bool modified;

		public SynchroniseDeckMessage()
		{
		}
		
		public SynchroniseDeckMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}

	[Serializable]
	public class SynchroniseDeckReply : ReplyMessage
	{
		public DeckData deck;

		public SynchroniseDeckReply()
		{
		}
	}

	[Serializable]
	public class DeleteDeckMessage : ToServerMessage
	{
		/// <summary>
		/// Sends the whole DeckData, not just its deckId.
		/// </summary>
		public DeckData deck;
		
		public DeleteDeckMessage()
		{
		}

		public DeleteDeckMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}

	[Serializable]
	public class DeleteDeckReply : ReplyMessage
	{
		public DeckData deck;

		public DeleteDeckReply()
		{
		}
	}
    
    [Serializable]
    public class GetUserNameMessage : ToServerMessage
    {
        public GetUserNameMessage()
        {
        }

        public GetUserNameMessage(int sessionIdP)
            : base(sessionIdP)
        {        
        }
    }

    [Serializable]
    public class GetUserNameReply : ReplyMessage
    {
        public string username;

        public GetUserNameReply()
        {
        }
    }

	[Serializable]
	public class GetUserInformation : ToServerMessage
	{
		public GetUserInformation()
		{
		}

		public GetUserInformation(int sessionIdP) : base(sessionIdP)
		{
		}
	}

	[Serializable]
	public class GetUserInformationReply : ReplyMessage
	{
		/// <summary>
		/// The same statistics as UserInformation but as separate fields, with the user id named
		/// idUser instead of userId.
		/// </summary>
		public int idUser;
		public string username;
		public double rating;
		public double ratingsDeviation;
		public int wins;
		public int losses;
		public int influence;
		public int SPexperience;

		public GetUserInformationReply()
		{
		}
	}

	[Serializable]
	public class SetPlayerExperience : ToServerMessage
	{
		public int oldExperience;
		public int newExperience;

		public SetPlayerExperience()
		{
		}

		/// <summary>
		/// Both the previous and the new experience values are sent, not their difference.
		/// </summary>
		public SetPlayerExperience(int sessionIdP, int oldXP, int newXP) : base(sessionIdP)
		{
			oldExperience = oldXP;
			newExperience = newXP;
		}
	}

	[Serializable]
	public class SetPlayerExperienceReply : ReplyMessage
	{
		/// <summary>
		/// rewardCards is a single string rather than a list of CardData.
		/// </summary>
		public string rewardCards;

		public SetPlayerExperienceReply()
		{
		}
	}

	[Serializable]
	public class GetLeaderboardsMessage : ToServerMessage
	{
		public bool peopleNearMe;
		public int startingFromRank;

		public GetLeaderboardsMessage()
		{
		}

		public GetLeaderboardsMessage(int sessionIdP, bool peopleNearMeP,
		                              int startingFromRankP) : base(sessionIdP)
		{
			peopleNearMe = peopleNearMeP;
			startingFromRank = startingFromRankP;
		}
	}

	[Serializable]
	public class GetLeaderboardsReply : ReplyMessage
	{
		public List<LeaderboardPlayerData> leaderboards;

		public GetLeaderboardsReply()
		{
		}
	}

	/// <summary>
	/// A struct, so each entry of a List&lt;NewsItem&gt; is returned as a copy; an item must be
	/// replaced whole to change it inside the list.
	/// </summary>
	[Serializable]
	public struct NewsItem
	{
		public int id;
		public string headline;
		public string text;
	}

	[Serializable]
	public class GetNewsItemsMessage : ToServerMessage
	{
		/// <summary>
		/// XmlSerializer handles only public fields and properties, so this private field never
		/// appears in the XML.
		/// </summary>
		private int latestNewsItemReceived; // unused

		public GetNewsItemsMessage()
		{
		}

		public GetNewsItemsMessage(int sessionIdP) : base(sessionIdP)
		{
		}
	}

	[Serializable]
	public class GetNewsItemsReply : ReplyMessage
	{
		public List<NewsItem> news;

		public GetNewsItemsReply()
		{
		}
	}

	/// <summary>
	/// Has no fields of its own; only the inherited error field carries data.
	/// </summary>
	[Serializable]
	public class IllegalActionReply : ReplyMessage
	{
		public IllegalActionReply ()
		{
		}
	}

	/// <summary>
	/// The three ActivateAbility messages differ only in target: none, a board coordinate, or
	/// another card's id; all carry the acting card and a sacrificeTargetId.
	/// </summary>
	[Serializable]
	public class ActivateAbilityMessage : ToOpponentMessage
	{
		public CardData card;
		public int sacrificeTargetId;
		
		public ActivateAbilityMessage ()
		{
		}
		
		public ActivateAbilityMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}
	
	[Serializable]
	public class ActivateAbilityReply : ReplyMessage
	{
		public ActivateAbilityReply ()
		{
		}
	}

	[Serializable]
	public class ActivateAbilityTargetNodeMessage : ToOpponentMessage
	{
		public CardData card;
		public CoordinateData coordinate;
		public int sacrificeTargetId;
		
		public ActivateAbilityTargetNodeMessage ()
		{
		}
		
		public ActivateAbilityTargetNodeMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}
	
	[Serializable]
	public class ActivateAbilityTargetNodeReply : ReplyMessage
	{
		public ActivateAbilityTargetNodeReply ()
		{
		}
	}

	[Serializable]
	public class ActivateAbilityTargetCreatureMessage : ToOpponentMessage
	{
		public CardData card;
		public int targetCardId;
		public int sacrificeTargetId;
		
		public ActivateAbilityTargetCreatureMessage ()
		{
		}
		
		public ActivateAbilityTargetCreatureMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}
	
	[Serializable]
	public class ActivateAbilityTargetCreatureReply : ReplyMessage
	{
		public ActivateAbilityTargetCreatureReply ()
		{
		}
	}
	
	/// <summary>
	/// Deploying sends a full CardData, while MoveCreatureMessage sends only the card's int id.
	/// </summary>
	[Serializable]
	public class DeployCreatureMessage : ToOpponentMessage
	{
		public CardData card;
		public CoordinateData coordinate;
		
		public DeployCreatureMessage ()
		{
		}
		
		public DeployCreatureMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}

	[Serializable]
	public class DeployCreatureReply : ReplyMessage
	{
		public DeployCreatureReply ()
		{
		}
	}

	[Serializable]
	public class MoveCreatureMessage : ToOpponentMessage
	{
		public int cardId;
		public CoordinateData coordinate;
		
		public MoveCreatureMessage ()
		{
		}
		
		public MoveCreatureMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}
	
	[Serializable]
	public class MoveCreatureReply : ReplyMessage
	{
		public MoveCreatureReply ()
		{
		}
	}

	/// <summary>
	/// EndTurn, StillAlive and Forfeit hold no fields; the type name and sessionId are their whole
	/// content.
	/// </summary>
	[Serializable]
	public class EndTurnMessage : ToOpponentMessage
	{
		public EndTurnMessage ()
		{
		}
		
		public EndTurnMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}

	[Serializable]
	public class EndTurnReply : ReplyMessage
	{
		public EndTurnReply ()
		{
		}
	}

	[Serializable]
	public class StillAliveMessage : ToOpponentMessage
	{
		public StillAliveMessage ()
		{
		}

		public StillAliveMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}

	[Serializable]
	public class StillAliveReply : ReplyMessage
	{
		public StillAliveReply ()
		{
		}
	}

	/// <summary>
	/// Derives from ReplyMessage rather than ToOpponentMessage, so Session.addMessage cannot queue
	/// it.
	/// </summary>
	[Serializable]
	public class NoGameMessage : ReplyMessage
	{
		public bool notExists;
		public bool expired;
		public WinnerInfo winnerInfo;

		public NoGameMessage ()
		{
		}
		
		/// <summary>
		/// new NoGameMessage() with no arguments binds to the parameterless constructor and leaves
		/// notExists false; these defaults (notExists true, expired false, Unknown winner) apply
		/// only when at least one argument is given.
		/// </summary>
		public NoGameMessage (bool notExistsP = true, bool expiredP = false, WinnerInfo winnerInfoP = WinnerInfo.Unknown)
		{
			notExists = notExistsP;
			expired = expiredP;
			winnerInfo = winnerInfoP;
		}
	}

	/// <summary>
	/// A ToOpponentMessage like the moves, so it can be queued on a Session with addMessage.
	/// </summary>
	[Serializable]
	public class ForfeitMessage : ToOpponentMessage
	{
		public ForfeitMessage ()
		{
		}
		
		public ForfeitMessage (int sessionIdP) : base (sessionIdP)
		{
		}
	}

	[Serializable]
	public class ForfeitReply : ReplyMessage
	{
		public ForfeitReply ()
		{
		}
	}
    #endregion
}
