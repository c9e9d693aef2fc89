// Stands in for the game's server: accounts, decks, card pools, the shop, vouchers, leaderboards,
// single-player experience and ranked matches against the AI, all kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using GenericServer;
using GarbeRio.GameEngine;

namespace GarbeRio.Extraordinaries.Server
{
	/// <summary>
	/// One account: info holds what the user-info replies report; the pool maps card class to
	/// count.
	/// </summary>
	public class Account
	{
		/// <summary>
		/// The same UserInformation object is handed to GetUserInfoAndCardsReply, and RecordResult
		/// changes its rating, deviation, wins and losses in place through ref arguments.
		/// </summary>
		public UserInformation info;
		public string email;
		/// <summary>
		/// Register and Login compare it with plain ordinal string equality.
		/// </summary>
		public string password;
		/// <summary>
		/// Set by ChooseDefaultDeck; once true, any further choice throws.
		/// </summary>
		public bool isDefaultDeckChosen;
		/// <summary>
		/// AddToPool only adds to these counts, and nothing here takes cards away; Pool turns the
		/// map into the CardCountData list the replies carry.
		/// </summary>
		public Dictionary<int, int> pool = new Dictionary<int, int>();
		/// <summary>
		/// Every deckId comes from the nextDeckId counter shared by all accounts, so no two decks
		/// anywhere share an id.
		/// </summary>
		public List<DeckData> decks = new List<DeckData>();
		/// <summary>
		/// Keyed by deckId; DeckRD reads NEW_DECK_RD for any deck without an entry, and the
		/// throwaway AI account files its deck under key 0.
		/// </summary>
		public Dictionary<int, double> deckRD = new Dictionary<int, double>();
		/// <summary>
		/// Holds codes already upper-cased and trimmed, so " welcome" and "WELCOME" count as the
		/// same voucher.
		/// </summary>
		public List<string> redeemedVouchers = new List<string>();
	}

	/// <summary>
	/// Answers each message the client sends with the reply type the client expects for it.
	/// </summary>
	public partial class GameServer
	{
		/// <summary>
		/// A new player starts at the calculator's largest deviations.
		/// </summary>
		private const double NEW_RATING = 1500d;
		/// <summary>
		/// Given to info.ratingsDeviation when an account is registered.
		/// </summary>
		private const double NEW_RD = 300d;
		/// <summary>
		/// Deviation of any deck that has no entry in deckRD yet, as read by DeckRD.
		/// </summary>
		private const double NEW_DECK_RD = 50d;
		/// <summary>
		/// The calculator's values for the AI that a ranked match falls back to.
		/// </summary>
		private const double AI_RATING = 1300d;
		/// <summary>
		/// Used with AI_RATING on a fresh account made for each finished match, so the AI's rating
		/// never carries over between matches.
		/// </summary>
		private const double AI_RD = 100d;
		/// <summary>
		/// Influence every new account starts with.
		/// </summary>
		private const int START_INFLUENCE = 2000;
		/// <summary>
		/// Applies only to SetUserName; a default name such as "Player4" is never checked against
		/// these bounds.
		/// </summary>
		private const int MIN_NAME_LENGTH = 3;
		private const int MAX_NAME_LENGTH = 16;
		/// <summary>
		/// With peopleNearMe, the page starts half this count (10) above the asker's position.
		/// </summary>
		private const int LEADERBOARD_PAGE = 20;
		private const int PLAYSET_COPIES = 3;
		private const int PLAYSET_PRICE = 1500;
		/// <summary>
		/// DECK_PRICE, BOOSTER_PRICE and PLAYSET_PRICE are charged in influence through Pay.
		/// </summary>
		private const int DECK_PRICE = 400;
		private const int BOOSTER_PRICE = 100;
		/// <summary>
		/// Card rarities as the card data numbers them.
		/// </summary>
		private const int COMMON = 1;
		/// <summary>
		/// Uncommon cards cost 60 and rare ones 150 in Price; any other rarity is priced at 20.
		/// </summary>
		private const int UNCOMMON = 2;
		private const int RARE = 3;

		/// <summary>
		/// The four heroes a new account may start with, and the shop's starter decks.
		/// </summary>
		private static readonly int[] STARTER_HEROES = { 13, 62, 47, 65 };
		/// <summary>
		/// Each key is a booster's alliance and also the start of its productID, so "primal" gives
		/// the productID "primalBooster", the name "Primal booster", and draws from the mystics and
		/// covenant factions.
		/// </summary>
		private static readonly Dictionary<string, GameConstants.Faction[]> ALLIANCES = new Dictionary<string, GameConstants.Faction[]> {
			{ "primal", new GameConstants.Faction[] { GameConstants.Faction.MYSTICS, GameConstants.Faction.COVENANT } },
			{ "dominion", new GameConstants.Faction[] { GameConstants.Faction.ALCHEMISTS, GameConstants.Faction.UBERMEN } } };
		/// <summary>
		/// Listed in the shop as they stand; buying one never adds influence, because
		/// PurchasedInfluenceMessage always answers RECEIPT_INVALID.
		/// </summary>
		private static readonly InfluenceProduct[] INFLUENCE_PRODUCTS = {
			new InfluenceProduct(500, 0.99m, string.Empty, "influence500"),
			new InfluenceProduct(3000, 4.99m, "20 % extra", "influence3000") };
		/// <summary>
		/// Keys must be upper case, since RedeemVoucher upper-cases the code before the lookup.
		/// </summary>
		private static readonly Dictionary<string, int> VOUCHERS = new Dictionary<string, int> { { "WELCOME", 500 } };

		/// <summary>
		/// One generator serves both experience rewards and booster draws.
		/// </summary>
		private Random random = new Random();
		/// <summary>
		/// Uses the default string comparer, so emails differing only in case are separate
		/// accounts.
		/// </summary>
		private Dictionary<string, Account> accountsByEmail = new Dictionary<string, Account>();
		/// <summary>
		/// Register numbers users Count + 1, and nothing here removes an account, so ids run 1, 2,
		/// 3 and so on.
		/// </summary>
		private Dictionary<int, Account> accounts = new Dictionary<int, Account>();
		/// <summary>
		/// Sessions are never removed: logout only marks them, and Handle rejects marked or
		/// timed-out ones.
		/// </summary>
		private Dictionary<int, Session> sessions = new Dictionary<int, Session>();
		/// <summary>
		/// Each Login makes a new session without ending earlier ones.
		/// </summary>
		private int nextSessionId = 1;
		/// <summary>
		/// Shared by ChooseDefaultDeck and StoreDeck.
		/// </summary>
		private int nextDeckId = 1;

		/// <summary>
		/// Loads the card data as the client does, for the shop, boosters, decks and board layouts.
		/// </summary>
		public GameServer(string cardsFile)
		{
			// The card data must be loaded before any handler that asks CardManager for cards; a
			// missing file makes the constructor throw.
			CardManager.Initialize(File.ReadAllText(cardsFile));
		}

		/// <summary>
		/// Decodes one request; any failure comes back as the expected reply type with its error
		/// set. Null only when the text names no message type.
		/// </summary>
		public Message Answer(string data)
		{
			// The text before the first '&' is taken before deserialising, so a request that fails
			// to parse can still get its matching reply type; "LoginMessage&..." gives
			// "LoginMessage".
			string typeName = data.Split('&')[0];
			try {
				// Anything that is not a ToServerMessage becomes null and is reported as
				// unreadable.
				ToServerMessage msg = MessageDeserializer.deserialize(data) as ToServerMessage;
				if (msg == null) {
					throw new InvalidOperationException("Unreadable message");
				}
				Message reply = Handle(msg);
				// PollMessage requests are left out of the console log.
				if (!(msg is PollMessage)) {
					Console.WriteLine(msg.GetType().Name + " -> " + reply.GetType().Name);
				}
				return reply;
			} catch (Exception e) {
				Console.WriteLine(typeName + ": " + e.Message);
				// When no reply type matches the name, the error is lost and null is returned.
				ReplyMessage reply = ReplyFor(typeName);
				if (reply != null) {
					reply.error = e.Message;
				}
				return reply;
			}
		}

		/// <summary>
		/// The reply type is named after the request: "Message" dropped, "Reply" added.
		/// </summary>
		private static ReplyMessage ReplyFor(string requestTypeName)
		{
			// "LoginMessage" becomes "Login" and then "LoginReply"; a name with no such ending,
			// such as "GetUserInformation", becomes "GetUserInformationReply".
			if (requestTypeName.EndsWith("Message")) {
				requestTypeName = requestTypeName.Substring(0, requestTypeName.Length - "Message".Length);
			}
			// Assembly.GetType looks the name up in Message's assembly and gives null when no type
			// there has that full name; Activator.CreateInstance then needs a public parameterless
			// constructor.
			Type type = typeof(Message).Assembly.GetType(requestTypeName + "Reply");
			return type == null ? null : Activator.CreateInstance(type) as ReplyMessage;
		}

		private Message Handle(ToServerMessage msg)
		{
			// These three requests are answered before the session check, so they need no session.
			switch (msg) {
			case RegisterMessage m:
				return Register(m);
			case LoginMessage m:
				return Login(m);
			case LogMessage m:
				Console.WriteLine("Client log: " + m.message);
				return new LogReply();
			}

			Session session;
			// An unknown id, a logged-out session and a timed-out session all fail alike with
			// "Invalid session".
			if (!sessions.TryGetValue(msg.sessionId, out session) || session.isLoggedOut() || session.isTimedOut()) {
				throw new InvalidOperationException("Invalid session");
			}
			// The session is marked active before the request is handled, so a request that later
			// throws still counts.
			session.updateLastMessageTime();
			// Login builds every session from an existing account's userId, so this lookup finds
			// it.
			Account account = accounts[session.userId];
			UserInformation info = account.info;

			switch (msg) {
			// The session stays in the map, but the check above turns away every later request on
			// it.
			case LogoutMessage _:
				session.setLoggedOut(true);
				return new LogoutReply();
			case GetUserInfoAndCardsMessage _:
				return new GetUserInfoAndCardsReply { userInfo = info, cardPool = Pool(account), deckList = account.decks, isDefaultDeckChosen = account.isDefaultDeckChosen };
			case GetUserInformation _:
				return new GetUserInformationReply { idUser = info.userId, username = info.username, rating = info.rating, ratingsDeviation = info.ratingsDeviation,
					wins = info.wins, losses = info.losses, influence = info.influence, SPexperience = info.SPexperience };
			case GetUserIDMessage _:
				return new GetUserIDReply { userId = info.userId };
			case GetUserNameMessage _:
				return new GetUserNameReply { username = info.username };
			case SetUserNameMessage m:
				return SetUserName(account, m.newUserName);
			case ChooseDefaultDeckMessage m:
				return ChooseDefaultDeck(account, m.heroId);
			case SynchroniseDeckMessage m:
				// The client's modified flag decides whether its deck replaces the stored one or
				// the stored one is sent back.
				return new SynchroniseDeckReply { deck = StoreDeck(account, m.deck, m.modified) };
			case SaveDeckMessage m:
				return new SaveDeckReply { deck = StoreDeck(account, m.deck, true) };
			case DeleteDeckMessage m:
				// When no deck matches, nothing is removed and the reply is the same.
				account.decks.Remove(FindDeck(account, m.deck));
				return new DeleteDeckReply { deck = m.deck };
			case GetDecksAndCardPoolMessage _:
				return new GetDecksAndCardPoolReply { cardPool = Pool(account), decks = account.decks };
			case GetLeaderboardsMessage m:
				return Leaderboards(account, m);
			case GetNewsItemsMessage _:
				// The news list is always empty.
				return new GetNewsItemsReply { news = new List<NewsItem>() };
			case RedeemVoucherMessage m:
				return RedeemVoucher(account, m.voucher);
			case SetPlayerExperience m:
				return SetExperience(account, m.newExperience);
			case StartedAIMatchMessage _:
				// The cast truncates, so a rating of 1512.8 is reported as 1512.
				return new StartedAIMatchReply { nick = info.username, rating = (int)info.rating };
			case FinishedAIMatchMessage m:
				// The deck whose deviation moves is the session's chosenDeck.
				return FinishedAIMatch(account, session.chosenDeck, m.winner);
			}
			// HandleShop gives null for anything that is not a shop request, so the ?? passes it
			// on to HandleMatch.
			return HandleShop(account, msg) ?? HandleMatch(session, account, msg);
		}

		#region Accounts

		/// <summary>
		/// A repeat with the same password is taken as a resend and succeeds again.
		/// </summary>
		private Message Register(RegisterMessage m)
		{
			Account known;
			if (accountsByEmail.TryGetValue(m.email, out known)) {
				if (known.password != m.password) {
					throw new InvalidOperationException("Account already exists");
				}
				return new RegisterReply();
			}
			// For example, the fourth account gets id 4 and the name "Player4", starting at rating
			// 1500, deviation 300 and 2000 influence.
			int userId = accounts.Count + 1;
			Account account = new Account { email = m.email, password = m.password, info = new UserInformation {
				userId = userId, username = "Player" + userId, rating = NEW_RATING, ratingsDeviation = NEW_RD, influence = START_INFLUENCE } };
			accounts.Add(userId, account);
			accountsByEmail.Add(m.email, account);
			return new RegisterReply();
		}

		private Message Login(LoginMessage m)
		{
			Account account;
			if (!accountsByEmail.TryGetValue(m.email, out account)) {
				throw new InvalidOperationException("Unknown account");
			}
			if (account.password != m.password) {
				throw new InvalidOperationException("Wrong password");
			}
			// The session keeps a copy of the rating as it was at login.
			Session session = new Session(nextSessionId++, account.info.userId);
			session.rating = account.info.rating;
			sessions.Add(session.id, session);
			return new LoginReply { newSessionId = session.id };
		}

		private Message SetUserName(Account account, string name)
		{
			// Length counts UTF-16 characters, with both bounds inclusive: "Bob" passes and "Al"
			// fails.
			if (name == null || name.Length < MIN_NAME_LENGTH) {
				throw new InvalidOperationException("Username too short");
			}
			if (name.Length > MAX_NAME_LENGTH) {
				throw new InvalidOperationException("Username too long");
			}
			// The comparison is case-sensitive and skips the asker's own account, so setting one's
			// current name again succeeds.
			if (accounts.Values.Any(a => a != account && a.info.username == name)) {
				throw new InvalidOperationException("Username already in use");
			}
			account.info.username = name;
			return new SetUserNameReply();
		}

		/// <summary>
		/// The asker's own row always comes last, after one page of the ranking.
		/// </summary>
		private Message Leaderboards(Account account, GetLeaderboardsMessage m)
		{
			// OrderByDescending is stable, so players with equal ratings keep the order the
			// dictionary gives them.
			List<Account> ranked = accounts.Values.OrderByDescending(a => a.info.rating).ToList();
			int own = ranked.IndexOf(account);
			// At index 25 with peopleNearMe, the page starts at index 15 and shows ranks 16 to 35.
			// Otherwise the rank is 1-based, and 0 or less is clamped to the top.
			int start = m.peopleNearMe ? Math.Max(0, own - LEADERBOARD_PAGE / 2) : Math.Max(0, m.startingFromRank - 1);
			List<LeaderboardPlayerData> rows = new List<LeaderboardPlayerData>();
			// The loop stops at the end of the ranking, so the last page can be short, or empty
			// when the start lies beyond it.
			for (int i = start; i < ranked.Count && i < start + LEADERBOARD_PAGE; i++) {
				rows.Add(new LeaderboardPlayerData(i + 1, ranked[i].info.username, ranked[i].info.rating));
			}
			// The asker's row is added even when it already appears in the page.
			rows.Add(new LeaderboardPlayerData(own + 1, account.info.username, account.info.rating));
			return new GetLeaderboardsReply { leaderboards = rows };
		}

		private Message RedeemVoucher(Account account, string voucher)
		{
			// Null becomes empty, then the code is trimmed and upper-cased, so " welcome" looks up
			// "WELCOME".
			string code = (voucher ?? string.Empty).Trim().ToUpperInvariant();
			int influence;
			if (!VOUCHERS.TryGetValue(code, out influence)) {
				// Voucher problems come back in error_description, not as thrown errors, so the
				// reply's error field stays unset.
				return new RedeemVoucherReply { error_description = "Please check your voucher code" };
			}
			if (account.redeemedVouchers.Contains(code)) {
				return new RedeemVoucherReply { error_description = "Voucher already redeemed" };
			}
			account.redeemedVouchers.Add(code);
			account.info.influence += influence;
			return new RedeemVoucherReply { description = influence + " influence added to your account" };
		}

		/// <summary>
		/// Each SPConfig level crossed since the stored experience gives one random card.
		/// </summary>
		private Message SetExperience(Account account, int experience)
		{
			// A level is the count of thresholds at or below the experience. With thresholds {0,
			// 100, 300}, going from 50 XP (level 1) to 350 XP (level 3) grants two cards. A lower
			// value grants nothing but is still stored.
			int oldLevel = SPConfig.XPRequirements.Count(xp => xp <= account.info.SPexperience);
			int newLevel = SPConfig.XPRequirements.Count(xp => xp <= experience);
			account.info.SPexperience = experience;
			string rewardCards = string.Empty;
			// Each level draws from all non-hero cards, so the same card can come twice.
			List<Card> cards = CardManager.GetCardsMatching(c => !(c is Hero));
			for (int level = oldLevel; level < newLevel; level++) {
				int cardClass = cards[random.Next(cards.Count)].CardClass;
				AddToPool(account, cardClass, 1);
				// The result reads like "12;40;" and is empty when no level was crossed.
				rewardCards += cardClass + ";";
			}
			return new SetPlayerExperienceReply { rewardCards = rewardCards };
		}

		private Message FinishedAIMatch(Account account, int deckId, WinnerInfo winner)
		{
			Account ai = new Account { info = new UserInformation { rating = AI_RATING, ratingsDeviation = AI_RD } };
			double before = account.info.rating;
			// Any value other than WinnerInfo.Self is recorded as a loss.
			if (winner == WinnerInfo.Self) {
				RecordResult(account, deckId, ai, 0);
			} else {
				RecordResult(ai, 0, account, deckId);
			}
			// Math.Round rounds halves to even: a change of +12.6 reports 13, and +12.5 reports
			// 12.
			return new FinishedAIMatchReply { ratingsChange = (int)Math.Round(account.info.rating - before) };
		}

		/// <summary>
		/// Moves both players' ratings and deviations, and their decks' deviations, through the
		/// project's rating calculator.
		/// </summary>
		private static void RecordResult(Account winner, int winnerDeck, Account loser, int loserDeck)
		{
			// Deck deviations are read before the update; a deck with no entry yet starts at 50.
			double winnerDeckRD = DeckRD(winner, winnerDeck);
			double loserDeckRD = DeckRD(loser, loserDeck);
			// All six values go in by ref, and whatever the calculator writes back lands in the
			// accounts' fields and the two locals.
			RatingCalculatorTest.UpdateRatings(ref winner.info.rating, ref winner.info.ratingsDeviation, ref winnerDeckRD,
				ref loser.info.rating, ref loser.info.ratingsDeviation, ref loserDeckRD);
			// The AI account's entry under deck 0 is thrown away with that account.
			winner.deckRD[winnerDeck] = winnerDeckRD;
			loser.deckRD[loserDeck] = loserDeckRD;
			winner.info.wins++;
			loser.info.losses++;
		}

		private static double DeckRD(Account account, int deckId)
		{
			double rd;
			return account.deckRD.TryGetValue(deckId, out rd) ? rd : NEW_DECK_RD;
		}

		#endregion

		#region Decks and pool

		private static List<CardCountData> Pool(Account account)
		{
			// The list follows the dictionary's enumeration order.
			return account.pool.Select(p => new CardCountData(p.Key, p.Value)).ToList();
		}

		private static void AddToPool(Account account, int cardClass, int count)
		{
			int have;
			// When the class is missing, TryGetValue leaves have at 0, so the first add stores
			// count itself.
			account.pool.TryGetValue(cardClass, out have);
			account.pool[cardClass] = have + count;
		}

		/// <summary>
		/// By the server's deckId, else by the save slot the deck fills on the device.
		/// </summary>
		private static DeckData FindDeck(Account account, DeckData deck)
		{
			// The id is tried first, so a known deck matches even after its slot changed; a deck
			// with no known id replaces whatever deck fills its slot.
			return account.decks.Find(d => d.deckId == deck.deckId) ?? account.decks.Find(d => d.saveSlot == deck.saveSlot);
		}

		/// <summary>
		/// A new deck gets a deckId; a known one is replaced when modified, else the stored copy
		/// is what the device takes back.
		/// </summary>
		private DeckData StoreDeck(Account account, DeckData deck, bool modified)
		{
			DeckData stored = FindDeck(account, deck);
			// An unmodified known deck is answered with the stored copy, and the client's copy is
			// ignored.
			if (stored != null && !modified) {
				return stored;
			}
			// The client's deckId is always overwritten: the matched deck's id is kept, or the
			// next id is taken.
			deck.deckId = stored != null ? stored.deckId : nextDeckId++;
			// When no deck matched, Remove(null) changes nothing; either way the deck moves to the
			// end of the list.
			account.decks.Remove(stored);
			account.decks.Add(deck);
			return deck;
		}

		/// <summary>
		/// The starter deck of a hero is its one-star list from the single-player decks.
		/// </summary>
		private static List<CardCountData> StarterCards(int heroId)
		{
			List<CardCountData> cards = new List<CardCountData>();
			// Each entry counts as one copy, so three entries of class 40 become (40, 3).
			foreach (Deck.CardInfo info in CardManager.GetSingleplayerAIDeck(heroId, 1)) {
				CardCountData entry = cards.Find(c => c.cardClass == info.CardClass);
				if (entry == null) {
					entry = new CardCountData(info.CardClass, 0);
					cards.Add(entry);
				}
				entry.count++;
			}
			return cards;
		}

		private Message ChooseDefaultDeck(Account account, int heroId)
		{
			if (account.isDefaultDeckChosen) {
				throw new InvalidOperationException("Default deck already chosen");
			}
			if (!STARTER_HEROES.Contains(heroId)) {
				throw new InvalidOperationException("Unknown hero " + heroId);
			}
			// The starter deck takes the next deckId, and the current time is passed as
			// DateTime.Now.
			DeckData deck = new DeckData(nextDeckId++, 0, heroId, StarterCards(heroId), DateTime.Now);
			account.decks.Add(deck);
			// The hero and every starter copy go into the pool, so the account owns exactly its
			// starter deck.
			AddToPool(account, heroId, 1);
			deck.cards.ForEach(c => AddToPool(account, c.cardClass, c.count));
			account.isDefaultDeckChosen = true;
			return new ChooseDefaultDeckReply { deck = deck, cardPool = Pool(account) };
		}

		#endregion

		#region Shop

		/// <summary>
		/// Every card in the card data is for sale, priced by kind and rarity.
		/// </summary>
		private static int Price(Card card)
		{
			// A hero costs 400 whatever its rarity.
			if (card is Hero) {
				return 400;
			}
			if (card.Rarity == RARE) {
				return 150;
			}
			return card.Rarity == UNCOMMON ? 60 : 20;
		}

		private static BoosterProduct[] BoosterProducts()
		{
			// The list is rebuilt on every call, and so are the deck and card product lists.
			return ALLIANCES.Keys.Select(a => new BoosterProduct(BOOSTER_PRICE, 1, 3, 6, char.ToUpper(a[0]) + a.Substring(1) + " booster", a, 0, 1, a + "Booster")).ToArray();
		}

		private static List<DeckProduct> DeckProducts()
		{
			// The product is named from the hero's faction plus " starter", and its card list
			// repeats each class by its count, so (40, 3) becomes 40, 40, 40.
			return STARTER_HEROES.Select(h => new DeckProduct(DECK_PRICE, GameConstants.GetNameForFaction(CardManager.GetCopyOfCard(h).Faction, true) + " starter",
				"Starter deck", h, StarterCards(h).SelectMany(c => Enumerable.Repeat(c.cardClass, c.count)).ToList())).ToList();
		}

		private static void Pay(Account account, int price)
		{
			// The balance is checked before anything is taken, so a failed payment charges nothing
			// and influence never drops below zero here.
			if (account.info.influence < price) {
				throw new InvalidOperationException("Not enough influence");
			}
			account.info.influence -= price;
		}

		/// <summary>
		/// Adds count random cards of one rarity from the given factions, heroes left out.
		/// </summary>
		private void Draw(Account account, List<CardData> cards, int rarity, int count, GameConstants.Faction[] factions)
		{
			// When no card fits, the loop does not run and the pack comes out shorter.
			List<Card> choices = CardManager.GetCardsByRarity(rarity, factions.ToList()).FindAll(c => !(c is Hero));
			for (int i = 0; i < count && choices.Count > 0; i++) {
				int cardClass = choices[random.Next(choices.Count)].CardClass;
				AddToPool(account, cardClass, 1);
				// Cards are numbered 1, 2, 3 in draw order across all three Draw calls for one
				// pack.
				cards.Add(new CardData(cards.Count + 1, cardClass));
			}
		}

		/// <summary>
		/// Null for a message that is not about the shop.
		/// </summary>
		private Message HandleShop(Account account, ToServerMessage msg)
		{
			switch (msg) {
			case GetWebStoreUrlMessage _:
				return new GetWebStoreUrlReply { url = GameConstants.WEB_SHOP_URL };
			case GetInfluenceProductsMessage _:
				return new GetInfluenceProductsReply { products = INFLUENCE_PRODUCTS };
			case GetBoosterProductsMessage _:
				return new GetBoosterProductsReply { products = BoosterProducts() };
			case GetDeckProductsMessage _:
				return new GetDeckProductsReply { products = DeckProducts() };
			case GetCardProductsMessage _:
				return new GetCardProductsReply { products = CardManager.GetCardsMatching(c => true).Select(c => new CardProduct(Price(c), c.CardClass)).ToArray() };
			case GetPlaysetProductsMessage _:
				// There is one playset per Faction value, identified by the enum's int.
				return new GetPlaysetProductsReply { products = Enum.GetValues<GameConstants.Faction>().Select(f => new PlaysetProduct((int)f, PLAYSET_PRICE)).ToList() };
			case GetInfluenceMessage _:
				return new GetInfluenceReply { influence = account.info.influence };
			case PurchasedInfluenceMessage _:
				// No store can be asked here, so no receipt is ever taken as paid.
				return new PurchasedInfluenceReply { errorCode = StoreError.RECEIPT_INVALID, transactionIds = new List<string>() };
			case PurchaseCardMessage m:
				Card card = CardManager.GetCardsMatching(c => c.CardClass == m.cardClass).FirstOrDefault();
				if (card == null) {
					throw new InvalidOperationException("Unknown card " + m.cardClass);
				}
				// Payment comes first, so a failed payment adds no card.
				Pay(account, Price(card));
				AddToPool(account, card.CardClass, 1);
				return new PurchaseCardReply { newInfluence = account.info.influence };
			case PurchaseBoosterMessage m:
				BoosterProduct booster = BoosterProducts().FirstOrDefault(p => p.productID == m.productID);
				if (booster == null) {
					throw new InvalidOperationException("Unknown product " + m.productID);
				}
				// Payment is taken first, then rare, uncommon and common cards are drawn in that
				// order.
				Pay(account, booster.price);
				List<CardData> cards = new List<CardData>();
				Draw(account, cards, RARE, booster.rare, ALLIANCES[booster.alliance]);
				Draw(account, cards, UNCOMMON, booster.uncommon, ALLIANCES[booster.alliance]);
				Draw(account, cards, COMMON, booster.common, ALLIANCES[booster.alliance]);
				return new PurchaseBoosterReply { newInfluence = account.info.influence, cards = cards.ToArray() };
			case PurchaseDeckMessage m:
				DeckProduct deck = DeckProducts().FirstOrDefault(p => p.productID == m.productID);
				if (deck == null) {
					throw new InvalidOperationException("Unknown product " + m.productID);
				}
				Pay(account, deck.price);
				AddToPool(account, deck.hero, 1);
				// The product lists every copy separately, so each entry adds one.
				deck.cards.ForEach(c => AddToPool(account, c, 1));
				return new PurchaseDeckReply { newInfluence = account.info.influence };
			case PurchasePlaysetMessage m:
				Pay(account, PLAYSET_PRICE);
				// Three copies are added of every non-hero card whose faction number equals the
				// requested one.
				CardManager.GetCardsMatching(c => (int)c.Faction == m.faction && !(c is Hero)).ForEach(c => AddToPool(account, c.CardClass, PLAYSET_COPIES));
				return new PurchasePlaysetReply { newInfluence = account.info.influence };
			}
			// The null lets Handle try HandleMatch next.
			return null;
		}

		#endregion
	}
}
