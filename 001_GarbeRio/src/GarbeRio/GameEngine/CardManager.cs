using System;
using System.Collections;
using System.Collections.Generic;

namespace GarbeRio.GameEngine
{
	/// <summary>
	/// Creates Cards and manages references to them.
	/// </summary>
	public class CardManager
	{
		/// <summary>
		/// This class is just a static manager, so make
		/// the constructor invisible from the outside.
		/// </summary>
		private CardManager()
		{}
		
		// Variable for information about successful initialization
		private static bool initialized = false;

		// Tables containing the information about the cards
		private static Hashtable cardTable = new Hashtable();
		/// <summary>
		/// The base card data (faction, name, costs, rarity) lives in cards. The typed tables below
		/// hold the playable objects under the same card ids, and only those typed objects go into
		/// cardTable.
		/// </summary>
		private static Dictionary<int, Card> cards = new Dictionary<int, Card>();
		private static Dictionary<int, Creature> creatures = new Dictionary<int, Creature>();
		private static Dictionary<int, Hero> heros = new Dictionary<int, Hero>();
		private static Dictionary<int, Spell> spells = new Dictionary<int, Spell>();
		private static Dictionary<int, Ability> abilities = new Dictionary<int, Ability>();
		private static Dictionary<int, CreatureEffect> creatureEffects = new Dictionary<int, CreatureEffect>();
		private static Dictionary<int, PlayerEffect> playerEffects = new Dictionary<int, PlayerEffect>();
		private static Dictionary<int, NodeEffect> nodeEffects = new Dictionary<int, NodeEffect>();
		/// <summary>
		/// Map layouts are kept by id as raw definition strings and passed to NodeGrid.SetLayouts.
		/// </summary>
		private static Dictionary<int, string> maps = new Dictionary<int, string>();
		
		/// <summary>
		/// Inits the manager and reads cards from an XML file.
		/// </summary>
		/// <param name="xmlFile"></param>
		public static void Initialize(string xmlFile)
		{		
			// Clear tables
			cards.Clear();
			// Every table is cleared so Initialize can run again. The readers use Add, which
			// throws on an id already present.
			creatures.Clear();
			heros.Clear();
			spells.Clear();
			abilities.Clear();
			creatureEffects.Clear();
			nodeEffects.Clear();
			playerEffects.Clear();
			maps.Clear();
			cardTable.Clear();
			
			// Start reading
			ReadCardsFromXML(xmlFile);
			
			// Mark initialized.
			initialized = true;
		}		

		/// <summary>
		/// Reads the cards from an XML file.
		/// </summary>
		/// <param name="xmlFile"></param>
		public static void ReadCardsFromXML(string xmlFile)
		{
			// Do three passes to read all the custom classes.
			// The first pass reads most of the classes and their main data
			// (excluding their "static" data).  The second pass reads the
			// connections between the rest of the classes and the third pass
			// reads the connections for Cards.  The second pass is needed
			// in order to have all the Abilities created because the NodeEffects
			// are connected to Abilities.
			ReadClasses(xmlFile, true);
			// The second pass resolves links by id through the dictionary indexers, so every
			// object it names must already exist from the first pass. A dangling id throws
			// KeyNotFoundException.
			ReadClasses(xmlFile, false);
			// This third pass must follow the second. Triggered abilities added to the base cards
			// in pass two are then on the base card when CopyAbilitiesFrom reads it. The typed
			// sub-cards it fills all come from pass one.
			CombineCardSubclasses(xmlFile);
			
			// This must run after the third pass, because the creatures, spells and heroes only
			// receive name, faction, costs and rarity there. Hashtable.Add throws on a duplicate
			// key, so an id present in more than one of the three tables fails here.
			GatherResultsToCardTable();
		}
		
		/// <summary>
		/// Reads one type classes (pass) from an XML file.
		/// </summary>
		/// <param name="xmlFile">The file name to read from.</param>
		/// <param name="firstPhase">If true, read the first phase, otherwise
		/// read the second phase. </param>
		public static void ReadClasses(string xmlFile, bool firstPhase)
		{
			// Each pass opens a new reader, so the file is parsed three times per initialization.
			TinyXmlReader reader = new TinyXmlReader(xmlFile);
			while (reader.Read())
			{
				// Each Read helper keeps reading with reader.Read(name) through its own element's
				// tags, so those inner tags are not dispatched by this loop.
				if (reader.isOpeningTag)
				{
					// Select the right class to read
					if (reader.tagName.Equals("card")) {
						// Cards are read only in the first phase. Their links are resolved by the
						// separate third pass, not by the second phase.
						if (firstPhase) ReadCard(reader);
					}
					else if (reader.tagName.Equals("creature")) {
						if (firstPhase) ReadCreature(reader);
						else			 ReadCreatureConnections(reader);
					}
					else if (reader.tagName.Equals("spell")) {
						if (firstPhase) ReadSpell(reader);
						else		 ReadSpellConnections(reader);
					}	
					else if (reader.tagName.Equals("hero")) {
						if (firstPhase) ReadHero(reader);
						else		 ReadHeroConnections(reader);
					}	
					else if (reader.tagName.Equals("ability")) {
						if (firstPhase) ReadAbility(reader);
						else		 ReadAbilityConnections(reader);
					}
					else if (reader.tagName.Equals("creatureeffect")) {
						if (firstPhase) ReadCreatureEffect(reader);
						else			 ReadCreatureEffectConnections(reader);
					}
					else if (reader.tagName.Equals("nodeeffect")) {
						if (firstPhase) ReadNodeEffect(reader);
						else		 ReadNodeEffectConnections(reader);
					}
					else if (reader.tagName.Equals("playereffect")) {
						if (firstPhase) ReadPlayerEffect(reader);
						else		 	 ReadPlayerEffectConnections(reader);
					}
					else if (reader.tagName.Equals("creature_has_nodeeffect")) {
						// Link elements are read only in the second phase, because both ends they
						// join must already exist.
						if (!firstPhase) ReadCreatureHasNodeEffectConnections(reader);
					}
					else if (reader.tagName.Equals("card_has_passiveability")) {
						if (!firstPhase) ReadCardHasPassiveAbility(reader);
					}
					else if (reader.tagName.Equals("maps") && firstPhase) {
						// The phase test sits in the condition, so in the second phase a maps tag
						// matches no branch and is skipped.
						ReadMaps(reader);
					}				
				}
			}
		}
		
		/// <summary>
		/// Reads the card subclasses to combine them into the main Card class used in the game engine.
		/// This might not be the optimal way, but to avoid the need of filling different fields at
		/// different phases at the class reading stage, this approach was taken.
		/// </summary>
		public static void CombineCardSubclasses(string xmlFile)
		{
			TinyXmlReader reader = new TinyXmlReader(xmlFile);
			while (reader.Read())
			{
				if (reader.isOpeningTag)
				{
					if (reader.tagName.Equals("card")) {
						ReadCardConnections(reader);
					}					
				}
			}
		}
		
		/// <summary>
		/// Creates the Card Table - that will be used to look up cards by their ID.
		/// </summary>
		private static void GatherResultsToCardTable()
		{
			// Gather the results to the Card Table
			// Creatures
			foreach(KeyValuePair<int, Creature> entry in creatures)
			{
                // Keys are boxed ints, which Hashtable compares by value, so lookups with another
                // boxed int of the same number succeed.
                cardTable.Add(entry.Key, entry.Value);
			}
			
			// Spells
			foreach(KeyValuePair<int, Spell> entry in spells)
			{
                cardTable.Add(entry.Key, entry.Value);
			}
			
			// Heroes
			foreach(KeyValuePair<int, Hero> entry in heros)
			{
                cardTable.Add(entry.Key, entry.Value);
			}
			
			// Map the maps
			NodeGrid.SetLayouts(maps);
		}		

		/// <summary>
		/// Gets a copy of a card.
		/// </summary>
		/// <param name="cardClass">Card ID</param>
		/// <returns>A new copy of the card</returns>
		public static Card GetCopyOfCard(int cardClass)
		{
			// Every copy path goes through this overload, so all of them throw until Initialize
			// has completed.
			if(!initialized)
				throw new Exception("CardManager not initialized.");
			
			// The Hashtable indexer returns null for an unknown key, so an unknown cardClass fails
			// at Clone with NullReferenceException rather than a lookup error.
			Card card = cardTable[cardClass] as Card;
			
			// Callers get the result of Clone, never the catalogue instance itself.
			return card.Clone() as Card;
		}
		
		/// <summary>
		/// Gets the copy of card, and also sets its CardGame.
		/// </summary>
		/// <param name="game"></param>
		/// <param name="cardClass"></param>
		/// <returns></returns>
		public static Card GetCopyOfCard(Game game, int cardClass)
		{
			Card card = GetCopyOfCard (cardClass);
			// The game is set before any owner change, and the five-argument overload depends on
			// this.
			card.Game = game;
			
			return card;
		}
		
		/// <summary>
		/// Returns a copy of the card with an owner and id.
		/// </summary>
		/// <param name="game"></param>
		/// <param name="cardClass"></param>
		/// <param name="cardID"></param>
		/// <param name="playerID"></param>
		/// <returns></returns>
		
		public static Card GetCopyOfCard(Game game, int cardClass, 
			int cardID, Player.PLAYER_ID playerID)
		{
			// By default, the card is not used in an AI copy
			// Note! If improving the overkill code (including minions
			// that are no longer on the field), then this need to be changed accordingly.
			// Maybe discard pile could be reset to be empty after battle resolution,
			// too.
			return GetCopyOfCard(game, cardClass, cardID, playerID, false);
		}
		
		/// <summary>
		/// Returns a copy of the card with an owner and id.
		/// </summary>
		/// <param name="game"></param>
		/// <param name="cardClass"></param>
		/// <param name="cardID"></param>
		/// <param name="AI_copy">indicating whether this copy is for an AI simulation</param>
		/// <param name="playerID"></param>
		/// <returns></returns>		
		public static Card GetCopyOfCard(Game game, int cardClass, 
			int cardID, Player.PLAYER_ID playerID, bool AI_copy)
		{
			// It needs to be gotten with the game, since ownership
			// does not actually set the game
			Card card = GetCopyOfCard(game, cardClass);
			
			// NewOwner calls ownerHasChanged, which sets CardGame
			// Game is not set automatically -> too much setting and getting
			card.NewOwner(playerID);
			card.OriginalOwner = playerID;
			card.CardID = cardID;
			card.AI_COPY = AI_copy;
			
			return card;
		}
		
		/// <summary>
		/// Gets a list of cards by rarity.
		/// </summary>
		/// <param name="rarity"></param>
		/// <returns></returns>
		public static List<Card> GetCardsByRarity(int rarity)
		{
			// A null faction list means cards of any faction are returned.
			return CardManager.GetCardsByRarity(rarity, null);
		}
		
		/// <summary>
		/// Gets a list of cards by rarity.
		/// </summary>
		/// <param name="rarity"></param>
		/// <param name="ofFactions"></param>
		/// <returns></returns>
		public static List<Card> GetCardsByRarity(int rarity, List<GameConstants.Faction> ofFactions)
		{
			// 32 is only the starting capacity; the list grows as needed.
			List<Card> result = new List<Card>(32);
			
			// The list holds the catalogue instances themselves, not copies. Changing them changes
			// what later calls to GetCopyOfCard clone.
			foreach(int key in cardTable.Keys)
			{
				// Hashtable enumeration order is unspecified, so the result order is too.
				Card c = cardTable[key] as Card;
				if(c.Rarity == rarity) {
					// && binds tighter than ||, so this reads as "factions given and containing
					// the card's faction, or no factions given". An empty list matches nothing.
					if(ofFactions != null && ofFactions.Contains(c.Faction) ||
						ofFactions == null) {
						result.Add(c);	
					}
				}
			}					
			
			return result;
		}
		
		/// <summary>
		/// Gets a list of cards using a predicate.
		/// </summary>
		/// <param name="pred"></param>
		/// <returns></returns>
		public static List<Card> GetCardsMatching(System.Predicate<Card> pred)
		{
			List<Card> result = new List<Card>();
			
			// The predicate sees the catalogue instances themselves, and any exception it throws
			// propagates to the caller.
			foreach(Card c in cardTable.Values)
			{
				if(pred (c)) {
					result.Add(c);
				}
			}
			
			return result;
		}
		
		/// <summary>
		/// Gets all Heroes, specifically without copying.
		/// </summary>
		/// <returns></returns>
		public static List<Hero> GetAllHeroes()
		{
			// The list is new, but the heroes in it are the stored catalogue objects.
			return new List<Hero>(heros.Values);
		}

		/// <summary>
		/// Get a predefined deck identifier.
		/// </summary>
		/// <param name="deckId"></param>
		/// <returns></returns>
		public static ArrayList GetDeck(int deckId, out int heroId)
		{
			// Each CardInfo is one card in the deck, so a repeated id adds another copy. Deck 1
			// holds 25 entries, deck 2 24, deck 3 26 and deck 4 27. Neither the card ids nor
			// heroId are checked against the loaded catalogue here.
			ArrayList deck = new ArrayList();
			if(deckId == 1) {
				// hero
				heroId = 62;
				
				// cards
				deck.Add (new Deck.CardInfo (11));
				deck.Add (new Deck.CardInfo (11));
				deck.Add (new Deck.CardInfo (15));
				deck.Add (new Deck.CardInfo (15));
				deck.Add (new Deck.CardInfo (16));
				deck.Add (new Deck.CardInfo (16));
				deck.Add (new Deck.CardInfo (32));
				deck.Add (new Deck.CardInfo (32));
				deck.Add (new Deck.CardInfo (33));
				deck.Add (new Deck.CardInfo (34));
				deck.Add (new Deck.CardInfo (34));
				deck.Add (new Deck.CardInfo (34));
				deck.Add (new Deck.CardInfo (35));
				deck.Add (new Deck.CardInfo (36));
				deck.Add (new Deck.CardInfo (36));
				deck.Add (new Deck.CardInfo (37));
				deck.Add (new Deck.CardInfo (46));
				deck.Add (new Deck.CardInfo (48));
				deck.Add (new Deck.CardInfo (51));
				deck.Add (new Deck.CardInfo (51));
				deck.Add (new Deck.CardInfo (55));
				deck.Add (new Deck.CardInfo (58));
				deck.Add (new Deck.CardInfo (58));
				deck.Add (new Deck.CardInfo (59));
				deck.Add (new Deck.CardInfo (63));
			}
			else if(deckId == 2) {
				// hero
				heroId = 13;
				
				// cards
				deck.Add (new Deck.CardInfo (7));
				deck.Add (new Deck.CardInfo (7));
				deck.Add (new Deck.CardInfo (9));
				deck.Add (new Deck.CardInfo (11));
				deck.Add (new Deck.CardInfo (11));
				deck.Add (new Deck.CardInfo (12));
				deck.Add (new Deck.CardInfo (12));
				deck.Add (new Deck.CardInfo (15));
				deck.Add (new Deck.CardInfo (15));
				deck.Add (new Deck.CardInfo (16));
				deck.Add (new Deck.CardInfo (16));
				deck.Add (new Deck.CardInfo (31));
				deck.Add (new Deck.CardInfo (31));
				deck.Add (new Deck.CardInfo (32));
				deck.Add (new Deck.CardInfo (34));
				deck.Add (new Deck.CardInfo (34));
				deck.Add (new Deck.CardInfo (36));
				deck.Add (new Deck.CardInfo (46));
				deck.Add (new Deck.CardInfo (46));
				deck.Add (new Deck.CardInfo (51));
				deck.Add (new Deck.CardInfo (55));
				deck.Add (new Deck.CardInfo (58));
				deck.Add (new Deck.CardInfo (59));
				deck.Add (new Deck.CardInfo (63));
			}
			else if(deckId == 3) {
				// hero
				heroId = 50;
				
				// cards
				deck.Add (new Deck.CardInfo (19));
				deck.Add (new Deck.CardInfo (19));
				deck.Add (new Deck.CardInfo (19));
				deck.Add (new Deck.CardInfo (20));
				deck.Add (new Deck.CardInfo (22));
				deck.Add (new Deck.CardInfo (25));
				deck.Add (new Deck.CardInfo (25));
				deck.Add (new Deck.CardInfo (26));
				deck.Add (new Deck.CardInfo (27));
				deck.Add (new Deck.CardInfo (38));
				deck.Add (new Deck.CardInfo (39));
				deck.Add (new Deck.CardInfo (39));
				deck.Add (new Deck.CardInfo (40));
				deck.Add (new Deck.CardInfo (40));
				deck.Add (new Deck.CardInfo (42));
				deck.Add (new Deck.CardInfo (42));
				deck.Add (new Deck.CardInfo (42));
				deck.Add (new Deck.CardInfo (43));
				deck.Add (new Deck.CardInfo (45));
				deck.Add (new Deck.CardInfo (49));
				deck.Add (new Deck.CardInfo (49));
				deck.Add (new Deck.CardInfo (53));
				deck.Add (new Deck.CardInfo (53));
				deck.Add (new Deck.CardInfo (57));
				deck.Add (new Deck.CardInfo (60));
				deck.Add (new Deck.CardInfo (61));
			}
			else if(deckId == 4) {
				// hero
				heroId = 47;
				
				// cards
				deck.Add (new Deck.CardInfo (19));
				deck.Add (new Deck.CardInfo (19));
				deck.Add (new Deck.CardInfo (22));
				deck.Add (new Deck.CardInfo (22));
				deck.Add (new Deck.CardInfo (25));
				deck.Add (new Deck.CardInfo (26));
				deck.Add (new Deck.CardInfo (27));
				deck.Add (new Deck.CardInfo (38));
				deck.Add (new Deck.CardInfo (39));
				deck.Add (new Deck.CardInfo (39));
				deck.Add (new Deck.CardInfo (39));
				deck.Add (new Deck.CardInfo (40));
				deck.Add (new Deck.CardInfo (41));
				deck.Add (new Deck.CardInfo (41));
				deck.Add (new Deck.CardInfo (42));
				deck.Add (new Deck.CardInfo (43));
				deck.Add (new Deck.CardInfo (44));
				deck.Add (new Deck.CardInfo (44));
				deck.Add (new Deck.CardInfo (45));
				deck.Add (new Deck.CardInfo (49));
				deck.Add (new Deck.CardInfo (52));
				deck.Add (new Deck.CardInfo (52));
				deck.Add (new Deck.CardInfo (53));
				deck.Add (new Deck.CardInfo (57));
				deck.Add (new Deck.CardInfo (60));
				deck.Add (new Deck.CardInfo (61));
				deck.Add (new Deck.CardInfo (61));
			}
			else if(deckId == 99998) {
				// AI testing mode deck, can't win.
				
				// hero
				heroId = 13;
				
				// cards
				deck.Add (new Deck.CardInfo (1));
				deck.Add (new Deck.CardInfo (14));
				deck.Add (new Deck.CardInfo (30));
				deck.Add (new Deck.CardInfo (83));
				deck.Add (new Deck.CardInfo (84));
				deck.Add (new Deck.CardInfo (85));
				deck.Add (new Deck.CardInfo (86));
			}
			else if(deckId == 99999) {
				// AI testing mode deck, can't win.
				
				// hero
				heroId = 13;
				
				// cards
				deck.Add (new Deck.CardInfo (1));
				deck.Add (new Deck.CardInfo (14));
				deck.Add (new Deck.CardInfo (30));
				deck.Add (new Deck.CardInfo (83));
				deck.Add (new Deck.CardInfo (84));
				deck.Add (new Deck.CardInfo (85));
				deck.Add (new Deck.CardInfo (86));
				deck.Add (new Deck.CardInfo (87));
				deck.Add (new Deck.CardInfo (87));
			}
			else {
				// Any id other than 1 to 4, 99998 and 99999 ends here. The out parameter does not
				// need a value on this path because the method throws.
				throw new NotImplementedException("Decks 1-4 are in use, tried to get " + deckId);
			}
			
			return deck;
		}
		
		/// <summary>
		/// Gets the single-player adventure map AI deck, according to the star rating of the battle.
		/// </summary>
		/// <param name="deckId"></param>
		/// <param name="starRating"></param>
		/// <returns></returns>
		public static ArrayList GetSingleplayerAIDeck(int deckId, int starRating)
		{
			// No initialization check is made here.
			return SinglePlayerDecks.GetSingleplayerAIDeck(deckId, starRating);
		}
		
		#region Reading And Inserting Stuff From XML
		/// <summary>
		/// Reads a creature class from the XML document reader.
		/// Note!  Must use method reader.Read() to advance the reader before coming
		/// into this method with tagName "creature"! 
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadCreature(TinyXmlReader reader)
		{			
			// This local hides the static nodeEffects table. The list starts empty, and node
			// effects are attached in the second pass through AddOrigNodeEffect.
			System.Collections.ArrayList nodeEffects = new System.Collections.ArrayList();
			CreatureStats stats = new CreatureStats();
			// Defaults comes first so that any tag missing from the element leaves that stat at
			// its default value.
			stats.Defaults();
			
			// If Card_idCard is absent, the creature is stored under -1. A second such element
			// then makes Add throw.
			int cardClass = -1;
			string specialFeatureDescription = null;
			Creature.DEPLOYMENT_STYLE deployment = Creature.DEPLOYMENT_STYLE.NORMAL;
			while(reader.Read("creature"))
			{
				if(reader.isOpeningTag) {
					if(reader.tagName.Equals ("Card_idCard") ) {
						cardClass = int.Parse (reader.content);
					}					
					
					// Okay, looks ugly, but might be quicker, since this is done
					// only at the game start.
					if(reader.tagName.Equals ("MovementPoints") ) {
						stats.movementPoints = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals ("Strength") ) {
						stats.strength = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals ("Stamina") ) {
						stats.stamina = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals ("Toughness") ) {
						stats.toughness = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals ("AttackBonus") ) {
						stats.attackBonus = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals ("DefenseBonus") ) {
						stats.defenseBonus = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals ("CanConquer") ) {
						// Flags are stored as integers: 0 reads as false and any other number as
						// true, so "2" gives true. Content such as "true" makes int.Parse throw
						// FormatException.
						stats.canConquer = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals("DeploymentStyle")) {
						// Casting an int to an enum does not check its range, so an unknown number
						// is stored as is.
						deployment = (Creature.DEPLOYMENT_STYLE)int.Parse(reader.content);
					}
					else if(reader.tagName.Equals ("AlwaysDestroys") ) {
						stats.alwaysDestroys = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals ("QuickStrikeWhenAttacking") ) {
						stats.actsFirstWhenAttacking = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals ("SlowStrikeWhenAttacking") ) {
						stats.actsLastWhenAttacking = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals ("QuickStrikeWhenDefending") ) {
						stats.actsFirstWhenDefending = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals ("SlowStrikeWhenDefending") ) {
						stats.actsLastWhenDefending = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals ("LocationBonus") ) {
						stats.locationBonus = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals ("CanMoveWhileDamaged") ) {
						stats.canMoveWhileDamaged = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals ("CanBeTargeted") ) {
						stats.canBeTargeted = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals ("CanReceiveEffects") ) {
						stats.canReceiveEffects = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals ("CanAttack") ) {
						stats.canAttack = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals ("SpecialFeatureDescription") ) {
						specialFeatureDescription = reader.content;
					}
				}
			}
			
			// Create new creature and insert the stats
			Creature c = new Creature(stats, nodeEffects);
			c.CardClass = cardClass;
			c.SpecialFeatureDescription = specialFeatureDescription;
			c.deployment = deployment;
			
			// Creature stats need creature reference
			stats.SetCreature(c);
			
			// Save
			creatures.Add(cardClass, c);
		}
		
		/// <summary>
		/// Reads the spell.  Must advance the reader with read() before calling this!
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadSpell(TinyXmlReader reader)
		{
			Spell s = new Spell();
			int cardClass = -1;
			while(reader.Read("spell"))
			{
				if(reader.isOpeningTag) {
					if(reader.tagName.Equals ("Card_idCard") ) {
						cardClass = int.Parse (reader.content);
					}					
				}
			}
			
			// Save
			s.CardClass = cardClass;
			spells.Add(cardClass, s);
		}
		
		/// <summary>
		/// Reads the card main class.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadCard(TinyXmlReader reader)
		{
			// The base card is only a Spell-typed holder for the fields shared by every card. It
			// never enters cardTable. ReadCardConnections copies its fields and abilities onto the
			// creature, spell or hero with the same id.
			Card card = new Spell();
			
			int id = -1;
			while(reader.Read ("card")) {
				if(reader.isOpeningTag) {
					if(reader.tagName.Equals ("idCard") ) {
						id = int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("Faction_idFaction") ) {
						card.Faction = (GameConstants.Faction) int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("Description") ) {
						card.Description = reader.content;
					}
					
					if(reader.tagName.Equals ("Name") ) {
						card.Name = reader.content;
					}
					
					if(reader.tagName.Equals ("ResourceCost") ) {
						card.ResourceCost = int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("LoyaltyCost") ) {
						card.LoyaltyCost = int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("Rarity") ) {
						card.Rarity = int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("AI_AbilityEstimate") ) {
						card.AI_AbilityEstimate = int.Parse (reader.content);
					}
				}
			}
			
			cards.Add (id, card);
		}	

		/// <summary>
		/// Reads the hero from the file.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadHero(TinyXmlReader reader)
		{
			Hero h = new Hero();
			int cardClass = -1;
			while(reader.Read("hero"))
			{
				if(reader.isOpeningTag) {
					if(reader.tagName.Equals ("Card_idCard") ) {
						cardClass = int.Parse (reader.content);
					}					
				}
			}
			
			// Save
			h.CardClass = cardClass;
			heros.Add(cardClass, h);
		}
		
		/// <summary>
		/// Reads the ability.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadAbility(TinyXmlReader reader)
		{
			// The Ability constructor needs a Spell, so a new empty one is supplied.
			Ability ability = new Ability(new Spell());			
			
			int id = -1;
			HardcodedAbilities.idHardcodedAbility hardcodedAbility =
				HardcodedAbilities.idHardcodedAbility.None;
			while(reader.Read("ability"))
			{
				if(reader.isOpeningTag) {
					if(reader.tagName.Equals ("idAbility") ) {
						id = int.Parse (reader.content);
					}
					if(reader.tagName.Equals ("idHardcodedAbility") ) {
						hardcodedAbility = (HardcodedAbilities.idHardcodedAbility) int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("Description") ) {
						ability.description = reader.content;
					}
					
					if(reader.tagName.Equals ("ResourceCost") ) {
						ability.resourceCost = int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("DominationCost") ) {
						ability.dominationCost = int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("Exhausts") ) {
						ability.exhausts = Convert.ToBoolean (int.Parse (reader.content));
					}
					
					if(reader.tagName.Equals ("Discards") ) {
						ability.discards = Convert.ToBoolean (int.Parse (reader.content));
					}
					
					if(reader.tagName.Equals ("OncePerTurn") ) {
						ability.oncePerTurn = Convert.ToBoolean (int.Parse (reader.content));
					}
					
					if(reader.tagName.Equals ("OncePerGame") ) {
						ability.oncePerGame = Convert.ToBoolean (int.Parse (reader.content));
					}
					
					if(reader.tagName.Equals ("RequiresSacrifice") ) {
						ability.requiresSacrifice = Convert.ToBoolean (int.Parse (reader.content));
					}
					
					if(reader.tagName.Equals ("TargetType_idTargetType") ) {
						ability.targetType = (Ability.TARGET) int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("Trigger_idTrigger") ) {
						ability.trigger = (GameConstants.Trigger) int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("DominationGain") ) {
						ability.dominationGain = int.Parse (reader.content);
					}
				}
			}
			
			// If hardcoded, or a custom code, get the hardcoded information to ability.
			// Hybrid are those hardcoded abilities that also have data.
			if(hardcodedAbility != HardcodedAbilities.idHardcodedAbility.None) {
				Ability hardCoded = HardcodedAbilities.GetAbilityWithID(hardcodedAbility);
				// null means the hardcoded id is unknown, and loading then stops with an
				// exception.
				if(hardCoded == null)
					throw new Exception("Invalid hardcoded ability id.");
				
				// Use the data from the Ability_HardcodedAbility class, data for polymorphism
				hardCoded.description = ability.description;
				hardCoded.resourceCost = ability.resourceCost;
				hardCoded.dominationCost = ability.dominationCost;
				hardCoded.exhausts = ability.exhausts;
				hardCoded.discards = ability.discards;
				hardCoded.oncePerTurn = ability.oncePerTurn;
				hardCoded.oncePerGame = ability.oncePerGame;
				hardCoded.requiresSacrifice = ability.requiresSacrifice;
				hardCoded.targetType = ability.targetType;
				hardCoded.trigger = ability.trigger;
				hardCoded.dominationGain = ability.dominationGain;
				ability = hardCoded;
			}
			
			// Save
			abilities.Add(id, ability);
		}
		
		/// <summary>
		/// Reads the player effect.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadPlayerEffect(TinyXmlReader reader)
		{
			PlayerEffect pEffect = new PlayerEffect();
			PlayerStats stats = new PlayerStats();
			
			int id = -1;
			while(reader.Read("playereffect")) {
				if(reader.isOpeningTag) {
					if(reader.tagName.Equals("idPlayerEffect") ) {
						id = int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals("EffectType_idEffectType") ) {
						pEffect.type = (PlayerEffect.TYPE) int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals("DrawCards") ) {
						pEffect.drawCards = int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals("DiscardCards") ) {
						pEffect.discardCards = int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals("Domination") ) {
						stats.domination = int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals("Resources") ) {
						stats.resources = int.Parse (reader.content);
					}
				}
			}
			// The stats object is attached after the loop, so it holds every value read.
			pEffect.pEffect = stats;
			
			// Save
			playerEffects.Add(id, pEffect);
		}
		
		/// <summary>
		/// Reads the node effect.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadNodeEffect(TinyXmlReader reader)
		{
			NodeEffect nEffect = new NodeEffect();
			NodeStats nodeStats = new NodeStats();
				
			// Start reading
			int id = -1;
			while(reader.Read("nodeeffect")) {
				if(reader.isOpeningTag) {
					if(reader.tagName.Equals ("idNodeEffect") ) {
						id = int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("EffectType_idEffectType") ) {
						nEffect.type = (NodeEffect.NODE_EFFECT_TYPE) int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("LimitedToFriendliesOrEnemies_idFriendliesEnemies") ) {
						nEffect.neLimitedTo = (NodeEffect.TARGET) int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("CreatureEffectLimitedTo_idFriendliesEnemies") ) {
						nEffect.ceLimitedTo = (NodeEffect.TARGET) int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("NodeEffectArea_idNodeEffectArea") ) {
						nEffect.area = (NodeEffect.AREA) int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("LimitedToFaction") ) {
						nEffect.limitedToFaction = (GameConstants.Faction) int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("DeployableForP1") ) {
						nodeStats.deployableForP1 = Convert.ToBoolean (int.Parse (reader.content));
					}
					
					if(reader.tagName.Equals ("DeployableForP2") ) {
						nodeStats.deployableForP2 = Convert.ToBoolean (int.Parse (reader.content));
					}
					
					if(reader.tagName.Equals ("DeployableForOwner") ) {
						nodeStats.deployableForOwner = Convert.ToBoolean (int.Parse (reader.content));
					}
					
					if(reader.tagName.Equals ("OnlyEmpty") ) {
						nEffect.onlyEmptyNodes = Convert.ToBoolean (int.Parse (reader.content));
					}
					
					if(reader.tagName.Equals ("CanTarget") ) {
						nodeStats.canTarget = Convert.ToBoolean (int.Parse (reader.content));
					}
					
					if(reader.tagName.Equals ("ControlledBy") ) {
						nodeStats.controlledBy = (Node.NodeOwner) int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("DeployableForOwner") ) {
						nodeStats.deployableForOwner = Convert.ToBoolean (int.Parse (reader.content));
					}
				}
			}
			nEffect.nodeEffect = nodeStats;
				
			// Save
			nodeEffects.Add(id, nEffect);
		}
		
		/// <summary>
		/// Reads the <see cref="CreatureEffect"/>.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadCreatureEffect(TinyXmlReader reader)
		{
			CreatureEffect cEffect = new CreatureEffect();
			CreatureStats cStats = new CreatureStats();
				
			// Start Reading
			int id = -1;
			while(reader.Read("creatureeffect")) { 
				if(reader.isOpeningTag) {
					if(reader.tagName.Equals ("idCreatureEffect") ) {
						id = int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("EffectType_idEffectType") ) {
						cEffect.type = (CreatureEffect.TYPE) int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("MovementPoints") ) {
						cStats.movementPoints = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals("Strength") ) {
						cStats.strength = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals("Stamina") ) {
						cStats.stamina = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals("Toughness") ) {
						cStats.toughness = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals("AttackBonus") ) {
						cStats.attackBonus = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals("DefenseBonus") ) {
						cStats.defenseBonus = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals("CanConquer") ) {
						cStats.canConquer = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals("Exhausted") ) {
						cStats.exhausted = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals("DamageTaken") ) {
						cStats.damageTaken = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals("IsDestroyed") ) {
						cEffect.destroysTarget = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals("okIfInStronghold") ) {
						cEffect.okIfInStronghold = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals("MinimumStrength") ) {
						cEffect.minimumStrength = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals("LengthInTurns") ) {
						cEffect.lengthInTurns = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals("CanBeTargeted") ) {
						cStats.canBeTargeted = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals("CanAttack") ) {
						cStats.canAttack = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals("CanUseAbility") ) {
						cStats.canUseAbility = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals("QuickStrikeWhenAttacking") ) {
						cStats.actsFirstWhenAttacking = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals("QuickStrikeWhenDefending") ) {
						cStats.actsFirstWhenDefending = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals("SlowStrikeWhenAttacking") ) {
						cStats.actsLastWhenAttacking = Convert.ToBoolean (int.Parse (reader.content));
					}
					else if(reader.tagName.Equals("SlowStrikeWhenDefending") ) {
						cStats.actsLastWhenDefending = Convert.ToBoolean (int.Parse (reader.content));
					}
				}
			}
			cEffect.effect = cStats;
				
			// Save
			creatureEffects.Add(id, cEffect);
		}
		
		/// <summary>
		/// Reads the maps.
		/// </summary>
		/// <param name="reader">Reader.</param>
		public static void ReadMaps(TinyXmlReader reader)
		{
			int id = -1;
			string definition = null;
			while(reader.Read("maps")) {
				if(reader.isOpeningTag) {
					if(reader.tagName.Equals ("idMap") ) {
						id = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals ("Definition") ) {
						definition = reader.content;
					}
				}
			}
			
			// Each maps element adds one layout. The definition stays null when its tag is absent.
			maps.Add(id, definition);
		}
		
		#region Reading And Connecting Things Together
		/// <summary>
		/// Reads the card connections (those secondary classes that are missing from Card itself).
		/// Must be read after the card.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadCardConnections(TinyXmlReader reader)
		{
			int cardId = -1, abilityId = -1;
			while(reader.Read("card")) {
				if(reader.isOpeningTag) {
					if(reader.tagName.Equals ("idCard") ) {
						cardId = int.Parse (reader.content);
					}
					
					if(reader.tagName.Equals ("Ability_idAbility") ) {
						abilityId = int.Parse (reader.content);
					}
				}
			}
			
			// Get the ability
			Ability a = null;
			// -1 means the card has no ability. An unknown id is rethrown with the id in the
			// message.
			try {
				if(abilityId != -1)
					a = abilities[abilityId];
			} catch(Exception) {
				throw new Exception("Ability not found: " + abilityId);
			}
			
			// Insert to the card
			try{
				// The card lookup only happens when there is an ability. Otherwise a card missing
				// from the base table surfaces at CopyAbilitiesFrom as KeyNotFoundException.
				if(a != null)
					cards[cardId].Ability = a;
			} catch(Exception) {
				throw new Exception("Card not found: " + cardId);
			}
			
			// Insert all card properties to the sub-Card (Creature, Spell, Hero)
			Card target;
			// An id found in creatures is used before spells, and spells before heroes. An id in
			// none of them throws.
			if(creatures.ContainsKey(cardId)) {
				target = creatures[cardId];
			}
			else if(spells.ContainsKey(cardId)) {
				target = spells[cardId];
			}
			else if(heros.ContainsKey(cardId)) {
				target = heros[cardId];
			}
			else
				throw new Exception("Encountered unknown card id");
			
			// Copy all abilities except effects
			target.CopyAbilitiesFrom(cards[cardId]);
				
			// Fields are copied one at a time. A field newly read in ReadCard must also be copied
			// here, or the cards handed out keep that field's default.
			target.Description = cards[cardId].Description;
			target.Faction = cards[cardId].Faction;
			target.Name = cards[cardId].Name;
			target.ResourceCost = cards[cardId].ResourceCost;
			target.LoyaltyCost = cards[cardId].LoyaltyCost;	
			target.Rarity = cards[cardId].Rarity;
			target.AI_AbilityEstimate = cards[cardId].AI_AbilityEstimate;
		}

		/// <summary>
		/// Reads the creature connections.  Call after reading the base class.
		/// No need for this class in this particular case.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadCreatureConnections(TinyXmlReader reader)
		{
			
		}		

		/// <summary>
		/// Reads the spell connections.
		/// No need for this class in this particular case.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadSpellConnections(TinyXmlReader reader)
		{

		}
		
		/// <summary>
		/// Reads the hero connections.
		/// No need for this class in this particular case.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadHeroConnections(TinyXmlReader reader)
		{

		}
		/// <summary>
		/// Reads the ability connections.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadAbilityConnections(TinyXmlReader reader)
		{
			int abilityId = -1, nEffectId = -1, cEffectId = -1, pEffectId = -1;
			while(reader.Read("ability")) {
				if(reader.isOpeningTag) {
					if(reader.tagName.Equals ("idAbility") ) {
						abilityId = int.Parse (reader.content);
					}
					if(reader.tagName.Equals ("NodeEffect_idNodeEffect") ) {
						nEffectId = int.Parse (reader.content);
					}
					if(reader.tagName.Equals ("CreatureEffect_idCreatureEffect" )) {
						cEffectId = int.Parse (reader.content);
					}
					if(reader.tagName.Equals ("PlayerEffect_idPlayerEffect" )) {
						pEffectId = int.Parse (reader.content);
					}
				}
			}
			
			// abilityId must name an ability from the first pass. Each effect id stays -1 when its
			// tag is absent, and then no link is made.
			Ability a = abilities[abilityId];
			if(nEffectId != -1) {
				a.nEffect = nodeEffects[nEffectId];
			}
			
			if(cEffectId != -1) {
				a.cEffect = creatureEffects[cEffectId];
			}
			
			if(pEffectId != -1) {
				a.pEffect = playerEffects[pEffectId];
			}
		}
		
		/// <summary>
		/// Reads the player effect connections.
		/// No need for this class in this particular case.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadPlayerEffectConnections(TinyXmlReader reader)
		{

		}
		
		/// <summary>
		/// Reads the node effect connections.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadNodeEffectConnections(TinyXmlReader reader)
		{
			int nEffectId = -1, cEffectId = -1;
			while(reader.Read("nodeeffect"))
			{
				if(reader.isOpeningTag) {
					if(reader.tagName.Equals ("idNodeEffect") ) {
						nEffectId = int.Parse (reader.content);
					}
						
					if(reader.tagName.Equals ("CreatureEffect_idCreatureEffect") ) {
						cEffectId = int.Parse (reader.content);
					}						
				}
			}
			
			// The node effect id is looked up only when a creature effect is linked. That lookup
			// throws if the id is unknown.
			if(cEffectId != -1) {
				NodeEffect nEffect = nodeEffects[nEffectId];
				CreatureEffect cEffect = creatureEffects[cEffectId];
				
				// ReadCreatureEffect always stores a CreatureStats in effect, so this cast yields
				// that same object. The node effect and the creature effect then share one stats
				// instance.
				CreatureStats stats = cEffect.effect as CreatureStats;
				nEffect.creatureEffect = stats;
			}
		}
		
		public static void ReadCreatureEffectConnections(TinyXmlReader reader)
		{
			// No stuff.
		}
		
		/// <summary>
		/// Reads the creature has node effect connections.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadCreatureHasNodeEffectConnections(TinyXmlReader reader)
		{
			int cId = -1, nEffectId = -1;
			while(reader.Read("creature_has_nodeeffect"))
			{
				if(reader.isOpeningTag) {
					if(reader.tagName.Equals ("Creature_Card_idCard") ) {
						cId = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals ("NodeEffect_idNodeEffect") ) {
						nEffectId = int.Parse (reader.content);
					}
				}
			}
			
			// The id must be a creature card and the node effect must exist, or the indexers throw
			// KeyNotFoundException.
			Creature c = creatures[cId];
			c.AddOrigNodeEffect (nodeEffects[nEffectId]);
		}
		
		/// <summary>
		/// Reads the card has passive ability connections.
		/// </summary>
		/// <param name="reader"></param>
		public static void ReadCardHasPassiveAbility(TinyXmlReader reader)
		{
			int cardId = -1, abilityId = -1;
			while(reader.Read("card_has_passiveability"))
			{
				if(reader.isOpeningTag) {
					// The tag says creature, but the lookup goes through the base cards table. Any
					// card id read in the first pass is accepted. The ability reaches the typed
					// card through CopyAbilitiesFrom in the third pass.
					if(reader.tagName.Equals ("Creature_Card_idCard") ) {
						cardId = int.Parse (reader.content);
					}
					else if(reader.tagName.Equals ("Ability_idAbility") ) {
						abilityId = int.Parse (reader.content);
					}
				}
			}	
			
			Card c = cards[cardId];
			Ability a = abilities[abilityId];
			// Each link element adds one ability, so the same pair listed twice is added twice.
			c.AddTriggeredAbility (a);
		}

		#endregion
		#endregion
	}
}
