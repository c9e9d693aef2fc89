/*
 * Holds the game's shared constants: the version string, faction and trigger enums, faction
 * display names and descriptions, and deck, hand, win and timing limits. IsVersionOK compares a
 * received dotted version against VERSION_NUMBER part by part. GetNameForFaction maps a Faction
 * value to its full or short display name and throws for any value outside the four defined
 * factions.
 */
using System;

namespace GarbeRio.GameEngine {

	public class GameConstants {
		public const string     VERSION_NUMBER                          = "1.0.7";

		/// <summary>
		/// Values start at 1, so the default value 0 of a Faction variable matches no member and
		/// makes GetNameForFaction throw.
		/// </summary>
		public enum Faction {
			ALCHEMISTS							= 0x01,
			MYSTICS								= 0x02,
			COVENANT							= 0x03,
			UBERMEN								= 0x04
		}

		public enum AI_NAMES {
			Player25486847						= 0x00,
			Player48876321						= 0x01,
			Player48762211						= 0x02,
			Player92487562						= 0x03,
			Player82254755						= 0x04,
			Player33211548						= 0x05,
			Player10048652						= 0x06,
			Player02154788						= 0x07,
			Player30004477						= 0x08,
			Player73194851						= 0x09,
			
			/// <summary>
			/// Takes the next implicit value, 10, so it equals the number of entries above it; a
			/// name added before it keeps the count correct.
			/// </summary>
			NAME_COUNT
		}

		public const string     WEB_SHOP_URL					= "https://www.gameshop.example/SRPoints/buypoints.php";

		public const string		NameAlchemists					= "Order of Zahir";
		public const string		NameCovenant					= "Danann Covenant";
		public const string		NameMystics						= "Bearclaw Brotherhood";
		public const string		NameUbermen						= "The Vril Society";

		public const string		NameAlchemistsShort				= "Zahir";
		public const string		NameCovenantShort				= "Danann";
		public const string		NameMysticsShort				= "Bearclaw";
		public const string		NameUbermenShort				= "Vril";

		public const string		DescriptionAlchemists			= "Men learned in esoteric lore and trained in scientific rigor in quest for eternal life. Will they succeed in the Great Work of Alchemy and attain total mastery over matter?";
		public const string		DescriptionCovenant				= "Aristocratic witches about to release the vengeful faerie people of old into the 20th century. Under the ancient burial mounds an inhuman army is biding its time.";
		public const string		DescriptionMystics				= "Shamans of the north, unleashing the forces of arctic nature and the hatred of the dead. Command over human minds and the realms of the spirits will bring all opposition to its knees.";
		public const string		DescriptionUbermen				= "Combining ancient Hyperborean energies of the underworld with brutal modern technology. Their ruthless will to power is fueled by total readiness for self-sacrifice.";

		/// <summary>
		/// Unlike the const fields around them, these two are static fields, so code can change
		/// them at run time and readers see the current value rather than one compiled into their
		/// assembly.
		/// </summary>
		public static int		MIN_NUMBER_OF_CARDS_IN_DECK			= 4;
		public static int		MAX_NUMBER_OF_CARDS_IN_DECK			= 6;
		public const int		CARDS_FOR_ELITE						= 10;

		public const int		DOMINATION_POINTS_TO_WIN			= 60;
		public const int		MAX_HAND_SIZE						= 8;
		public const float      TURN_TIME_LIMIT						= 220.0f;
		public const float      TURN_TIME_LIMIT_WARNING_START		= 15.0f;
		public const float      IDLE_TIME_LIMIT						= 60.0f;
		public const float      IDLE_TIME_LIMIT_WARNING_START		= 11.0f;
		public const int        AI_MATCH_WAIT_TIME					= 30;
		public const bool       USE_AI_IN_MULTIPLAYER				= true;
		
		public const float		DOUBLE_CLICK_TIME					= 0.3f;

		/// <summary>
		/// Evaluated at compile time to 3.5.
		/// </summary>
		public const float		MINI_CARD_SIDE_LENGTH				= 0.35f * 10.0f;
		
		public const float		TABLE_CARD_DRAG_LIMIT_TOP			= 15.25f;
		public const float		TABLE_CARD_DRAG_LIMIT_BOTTOM		= -7.25f;

		public const string		SHOP_CANT_AFFORD_COLOR				= "[#dc3a29]";
		
		/// <summary>
		/// Start of turn is split by player, as are unit deployment and unit loss, so each player's
		/// event has its own value.
		/// </summary>
		public enum Trigger {
			DEPLOYED					= 0x01,
			DESTROYED					= 0x02,
			ATTACKED					= 0x03,
			ATTACKS						= 0x04,
			MOVED						= 0x05,
			START_OF_TURN_P1			= 0x06,
			START_OF_TURN_P2			= 0x07,
			TOOK_1PT_OF_DAMAGE			= 0x08,
			KILLED_ENEMY				= 0x09,
			FIGHT_OVER					= 0x0a,
			P1_DEPLOYED_UNIT			= 0x0b,
			P2_DEPLOYED_UNIT			= 0x0c,
			P1_LOST_UNIT				= 0x0d,
			P2_LOST_UNIT				= 0x0e,
			CONQUERED					= 0x0f,
			PRIMARY_ABILITY_USED		= 0x10
		}

		/// <summary>
		/// Returns true when the received version is equal to or newer than VERSION_NUMBER. Each
		/// dot-separated part is parsed as an integer and compared from the left, and the first
		/// differing part decides. With "1.0.7" current, "1.1.0" returns true at the second part,
		/// "1.0.6" returns false at the third, and "1.0" returns false because its part count
		/// differs.
		/// </summary>
		public static bool	IsVersionOK						(string version)						{
			if (version == null) {
				return false;
			}
			var currentVersion		= VERSION_NUMBER.Split(new string[] {"."}, StringSplitOptions.None);
			var receivedVersion		= version.Split(new string[] {"."}, StringSplitOptions.None);

			if (receivedVersion.Length != currentVersion.Length) {
				return false;
			}

			for (var i = 0; i < currentVersion.Length; ++i) {
				// int.Parse throws FormatException on a non-numeric part such as "1.0.x", so
				// callers get an exception rather than false.
				var received		= int.Parse(receivedVersion[i]);
				var current			= int.Parse(currentVersion[i]);
				if (received < current) {
					return false;
				} else if (received == current) {
					continue;
				} else {
					return true;
				}
			}

			return true;
		}

		public static string	GetNameForFaction				(Faction faction, bool shortName)		{
			if (shortName) {
				switch (faction) {
					case Faction.ALCHEMISTS:
						return NameAlchemistsShort;
					case Faction.COVENANT:
						return NameCovenantShort;
					case Faction.MYSTICS:
						return NameMysticsShort;
					case Faction.UBERMEN:
						return NameUbermenShort;
				}
			} else {
				switch (faction) {
					case Faction.ALCHEMISTS:
						return NameAlchemists;
					case Faction.COVENANT:
						return NameCovenant;
					case Faction.MYSTICS:
						return NameMystics;
					case Faction.UBERMEN:
						return NameUbermen;
				}
			}
			// Reached only for a value outside the four cases in either switch, such as a Faction
			// cast from 0.
			throw new NotSupportedException("Unknown faction");
		}
	}
}
