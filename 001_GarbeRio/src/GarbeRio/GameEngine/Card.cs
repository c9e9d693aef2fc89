/*
 * Defines the shared base for every card: identity, costs, rarity, faction, owner and the
 * abilities the card carries. A card holds at most one main Ability plus a list of triggered
 * abilities, and both are cloned and re-pointed at the new card whenever a card is copied.
 * Changing the owner passes the change on to every ability, and Trigger fires only the triggered
 * abilities whose trigger matches. Destruction happens once: it sends the card to its original
 * owner's graveyard and raises a static event. Two cards are equal when their CardID is the same.
 */
using System.Collections;
using GameConstants = GarbeRio.GameEngine.GameConstants;

namespace GarbeRio.GameEngine
{
    public abstract class Card : System.ICloneable
    {
        /// <summary>
        /// Set by the copy constructor; when true, the cloned main ability gets the same flag and
        /// the usage counters of the source ability.
        /// </summary>
        public bool AI_COPY = false;
        private int cardClass;
        private int cardID;
        private int resourceCost;
        private int loyaltyCost;
        protected int rarity;
        protected int abilityEstimate;

        /// <summary>
        /// Current controller, which starts as P1 until set; NewOwner changes it, while
        /// originalOwner stays fixed and decides which graveyard the card goes to.
        /// </summary>
        protected Player.PLAYER_ID owner = Player.PLAYER_ID.P1;
        protected Player.PLAYER_ID originalOwner;

        private string name, description;
        protected Game game;
        protected bool destroyed;
        private Ability ability;
        /// <summary>
        /// Abilities that run from Trigger when their trigger value matches; filled by
        /// AddTriggeredAbility and CopyAbilitiesFrom.
        /// </summary>
        private readonly ArrayList triggeredAbilities = new ArrayList();
        private GameConstants.Faction faction;

        public Card()
        {
        }

        public Card(Card c) : this(c, false) { }

        /// <summary>
        /// Copies stats, costs, name and owners field by field, and clones the abilities through
        /// CopyAbilitiesFrom. The game reference and the destroyed flag are not copied, so a copy
        /// starts not destroyed and with no game until Game is set.
        /// </summary>
        public Card(Card c, bool AI_copy)
        {
            AI_COPY = AI_copy;
            cardClass = c.cardClass;
            cardID = c.cardID;
            this.faction = c.faction;
            description = c.description;
            this.resourceCost = c.resourceCost;
            this.loyaltyCost = c.loyaltyCost;
            this.rarity = c.rarity;
            this.abilityEstimate = c.abilityEstimate;
            name = c.name;
            CopyAbilitiesFrom(c);

            // For AI copies the usedThisGame and usedThisTurn values are copied straight from the
            // source ability, so the copy keeps the same limits on how often it can be used.
            if (AI_copy && ability != null)
            {
                ability.AI_COPY = AI_copy;
                ability.usedThisGame = c.ability.usedThisGame;
                ability.usedThisTurn = c.ability.usedThisTurn;
            }

            owner = c.owner;
            originalOwner = c.originalOwner;
        }

        /// <summary>
        /// Static and shared by all cards; it starts as an empty delegate, so raising it with no
        /// subscribers does not throw.
        /// </summary>
        public static event System.Action<Card> CardDestroyedEvent = delegate { };

        /// <summary>
        /// Each ability is cloned and its card field is pointed at this card, so later activations
        /// act on the copy and not on the source. Triggered abilities are appended to the list and
        /// the existing ones stay, so calling this twice doubles them.
        /// </summary>
        public void CopyAbilitiesFrom(Card card)
        {
            if (card.ability != null)
            {
                ability = card.Ability.Clone() as Ability;
                ability.card = this;
            }
            
            foreach(Ability ta in card.triggeredAbilities)
            {
                Ability newAbility = ta.Clone() as Ability;
                newAbility.card = this;
                AddTriggeredAbility(newAbility);
            }
        }

        public void AddTriggeredAbility(Ability ability)
        {
            triggeredAbilities.Add(ability);
        }

        public Game Game
        {
            get { return game; }
            set { game = value; }
        }

        public Player.PLAYER_ID Owner => owner;

        public Player.PLAYER_ID OriginalOwner
        {
            get { return originalOwner; }
            set { originalOwner = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Joins the main ability's description and each triggered ability's description, each
        /// followed by a space. The result is empty when the card has no abilities.
        /// </summary>
        public virtual string GetAbilityDescriptions()
        {
            string desc = string.Empty;
            if (ability != null) desc = ability.description + " ";
            foreach (Ability ta in triggeredAbilities)
            {
                desc += ta.description + " ";
            }

            // A fixed marker is added whenever the main ability has a positive dominationGain,
            // whatever its size.
            if (Ability != null && Ability.dominationGain > 0)
            {
                desc += "+2@ ";
            }

            return desc;
        }

        public int LoyaltyCost
        {
            get { return loyaltyCost; }
            set { loyaltyCost = value; }
        }

        public int ResourceCost
        {
            get { return resourceCost; }
            set { resourceCost = value; }
        }

        public int Rarity
        {
            get { return rarity; }
            set { rarity = value; }
        }

        public int AI_AbilityEstimate
        {
            get { return abilityEstimate; }
            set { abilityEstimate = value; }
        }

        /// <summary>
        /// The base getter throws, so anything that reads Rating, ToString included, needs a
        /// subclass that overrides it.
        /// </summary>
        public virtual int Rating
        {
            get {
                throw new System.NotImplementedException("must use overridden methods in Spell and Creature class instead.");
            }
        }

        public bool IsDestroyed
        {
            get { return destroyed; }
        }

        /// <summary>
        /// Does nothing when the owner is unchanged. Otherwise it calls SwapOwner once on each
        /// ability, so the abilities follow the card's new side.
        /// </summary>
        public virtual void NewOwner(Player.PLAYER_ID newOwner)
        {
            if (owner != newOwner)
            {
                owner = newOwner;
                if (ability != null)
                {
                    ability.SwapOwner();
                }
                foreach (Ability ta in triggeredAbilities)
                {
                    ta.SwapOwner();
                }
            }
        }

        /// <summary>
        /// A destroyed card reacts only to the DESTROYED trigger, so its death effects can still
        /// run while every other trigger is ignored.
        /// </summary>
        public void Trigger(GameConstants.Trigger trigger)
        {
            if (destroyed && trigger != GameConstants.Trigger.DESTROYED)
            {
                return;
            }
            foreach (Ability ta in triggeredAbilities)
            {
                if (ta.trigger != null && ta.trigger == trigger)
                {
                    ta.Activate();
                }
            }
        }

        /// <summary>
        /// The destroyed flag makes this run once; a second call returns before the card is added
        /// to the graveyard again or the event is raised again.
        /// </summary>
        public virtual void Destroyed()
        {
            if (destroyed)
            {
                return;
            }
            destroyed = true;
            // Goes to the original owner's graveyard even after control has changed, and needs
            // game to be set.
            game.PlayerWithID(originalOwner).AddToGraveyard(this);
            if (MainSupport.AllowEvents())
            {
                CardDestroyedEvent(this);
            }
        }

        /// <summary>
        /// The base version always allows activation; subclasses may override it to prepare or
        /// refuse.
        /// </summary>
        public virtual bool PrepareForAbilityActivation()
        {
            return true;
        }

        public int CardID
        {
            get { return cardID; }
            set { cardID = value; }
        }

        public int CardClass
        {
            get { return cardClass; }
            set { cardClass = value; }
        }

        public Ability Ability
        {
            get { return ability; }
            set { ability = value; }
        }

        public GameConstants.Faction Faction
        {
            get { return faction; }
            set { faction = value; }
        }

        /// <summary>
        /// Equality and hashing use only cardID, so separate copies of one card count as equal in
        /// collections.
        /// </summary>
        public override bool Equals(object obj)
        {
            Card other = obj as Card;
            return other != null && cardID == other.cardID;
        }

        public override int GetHashCode()
        {
            return cardID;
        }

        public override string ToString()
        {
            string text;

            text = "CardID: " + cardID + "\n";
            text += "CardClass: " + cardClass + " ";
            text += "Rating: " + Rating;
            return text;
        }

        /// <summary>
        /// The base Clone throws, so callers must use a subclass override or a copy constructor.
        /// </summary>
        public virtual object Clone()
        {
            throw new System.Exception("Should not be called!");
        }
    }
}
