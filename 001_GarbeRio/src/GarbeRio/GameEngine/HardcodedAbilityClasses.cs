using System.Collections;

namespace GarbeRio.GameEngine {
	//-------------------------------------------------------------------------
	// The hardcoded abilities that HardcodedAbilities.GetAbilityWithID creates,
	// beside Ability_DestroyForResources. The card data gives their costs and
	// target type.
	//-------------------------------------------------------------------------

	//-------------------------------------------------------------------------
	// Spends all the owner's remaining resources and gives the target creature
	// that much strength.
	//-------------------------------------------------------------------------

	public class Ability_ResourcesToPower : Ability {
		public Ability_ResourcesToPower (Card owner) : base (owner) {
			cEffect = new CreatureEffect ();
			cEffect.type = CreatureEffect.TYPE.ADDITIVE;
			cEffect.effect = new CreatureStats ();
		}

		public Ability_ResourcesToPower (Ability_ResourcesToPower c) : base (c) {}

		public override bool ActivateCreatureAbility (ArrayList targetObjects) {
			if (targetObjects.Count != 1) {
				return false;
			}

			Creature target = targetObjects [0] as Creature;

			bool activated = base.ActivateCreatureAbility (targetObjects);

			if (activated) {
				// Read after the base activation has paid the ability's own cost.
				Player player = card.Game.PlayerWithID (card.Owner);
				int resources = (player.GetPlayerStats () as PlayerStats).resources ?? 0;
				player.ApplyPlayerEffect (Customization.CreateResourceChange (-resources, 0), card, false);

				CreatureStats power = new CreatureStats ();
				power.strength = resources;
				target.ApplyAbilityEffectAdditive (power);
			}

			return activated;
		}

		public override object Clone () {
			return new Ability_ResourcesToPower (this);
		}
	}

	//-------------------------------------------------------------------------
	// Deals 1 point of damage to the target creature.
	//-------------------------------------------------------------------------

	public class Ability_Trephination : Ability {
		public Ability_Trephination (Card owner) : base (owner) {
			cEffect = new CreatureEffect ();
			cEffect.type = CreatureEffect.TYPE.ADDITIVE;
			CreatureStats damage = new CreatureStats ();
			damage.damageTaken = 1;
			cEffect.effect = damage;
		}

		public Ability_Trephination (Ability_Trephination c) : base (c) {}

		public override object Clone () {
			return new Ability_Trephination (this);
		}
	}

	//-------------------------------------------------------------------------
	// The opponent loses resources by the ability's player effect, and the
	// owner gains what the opponent actually lost.
	//-------------------------------------------------------------------------

	public class Ability_StealResources : Ability {
		public Ability_StealResources (Card owner) : base (owner) {}

		public Ability_StealResources (Ability_StealResources c) : base (c) {}

		public override bool ActivatePlayerAbility () {
			PlayerStats opponentStats = card.Game.PlayerWithID (Game.OpponentOfPlayerID (card.Owner)).GetPlayerStats () as PlayerStats;
			int before = opponentStats.resources ?? 0;

			bool activated = base.ActivatePlayerAbility ();

			if (activated) {
				int stolen = before - (opponentStats.resources ?? 0);
				card.Game.PlayerWithID (card.Owner).ApplyPlayerEffect (Customization.CreateResourceChange (stolen, 0), card, false);
			}

			return activated;
		}

		public override object Clone () {
			return new Ability_StealResources (this);
		}
	}

	//-------------------------------------------------------------------------
	// The owner gains the resources that the opponent's resource nodes yield.
	//-------------------------------------------------------------------------

	public class Ability_RaidingParty : Ability {
		public Ability_RaidingParty (Card owner) : base (owner) {}

		public Ability_RaidingParty (Ability_RaidingParty c) : base (c) {}

		public override bool ActivatePlayerAbility () {
			int loot = card.Game.Grid.GetResourcesForPlayer (Game.OpponentOfPlayerID (card.Owner));
			this.pEffect = Customization.CreateResourceChange (loot, 0);
			return base.ActivatePlayerAbility ();
		}

		public override object Clone () {
			return new Ability_RaidingParty (this);
		}
	}

	//-------------------------------------------------------------------------
	// The owner gains resources equal to the sacrificed creature's resource
	// cost; the sacrifice is destroyed after the activation.
	//-------------------------------------------------------------------------

	public class Ability_SacrificeGetResources : Ability {
		public Ability_SacrificeGetResources (Card owner) : base (owner) {}

		public Ability_SacrificeGetResources (Ability_SacrificeGetResources c) : base (c) {}

		public override bool ActivatePlayerAbility () {
			this.pEffect = Customization.CreateResourceChange (chosenSacrifice.ResourceCost, 0);
			return base.ActivatePlayerAbility ();
		}

		public override object Clone () {
			return new Ability_SacrificeGetResources (this);
		}
	}

	//-------------------------------------------------------------------------
	// Takes the target creature off the board and puts a fresh copy of it in
	// its owner's hand.
	//-------------------------------------------------------------------------

	public class Ability_ReturnToOwnersHand : Ability {
		public Ability_ReturnToOwnersHand (Card owner) : base (owner) {
			cEffect = new CreatureEffect ();
			cEffect.type = CreatureEffect.TYPE.REPLACE;
			cEffect.effect = new CreatureStats ();
		}

		public Ability_ReturnToOwnersHand (Ability_ReturnToOwnersHand c) : base (c) {}

		public override bool ActivateCreatureAbility (ArrayList targetObjects) {
			if (targetObjects.Count != 1) {
				return false;
			}

			Creature target = targetObjects [0] as Creature;

			bool activated = base.ActivateCreatureAbility (targetObjects);

			if (activated) {
				target.Removed ();
				// The copy goes on top of the deck and is drawn at once, so the hand shows it.
				Player owner = card.Game.PlayerWithID (target.OriginalOwner);
				ArrayList returned = new ArrayList ();
				returned.Add (new Deck.CardInfo (target.CardClass, target.CardID));
				owner.AddCardsToDeck (returned);
				owner.MoveCardFromDeckToHand ();
			}

			return activated;
		}

		public override object Clone () {
			return new Ability_ReturnToOwnersHand (this);
		}
	}
}
