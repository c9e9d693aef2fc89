/// <summary>
/// Const values are copied into calling code at compile time, so changing one needs the callers
/// rebuilt.
/// </summary>
public static class AIConfig
{
	// debug and test configurations
	public const bool AI_DEBUG_MODE = false;
	public const bool AI_USE_SIMPLE_AI = false;
	// threading and game tree configurations
	public const bool AI_USE_THREAD = true;
	public const bool AI_BUILD_GAME_TREE = false;
	public const bool AI_WRITE_GAMETREE_TO_FILE = false;
	// heuristics configurations
	public const int AI_MAX_SEARCH_DEPTH = 1; // the maximum depth to search. starts from 1.	
	/// <summary>
	/// TimeSpan cannot be const, so this is a static field; the arguments are hours, minutes and
	/// seconds, giving ten seconds.
	/// </summary>
	public static System.TimeSpan AI_TIMELIMIT = new System.TimeSpan(0, 0, 10);
	// ai testing scores
	public const int AI_SCORE_FOR_WINNING_MOVE = 100000;
	public const int AI_DISTANCE_FROM_STRONGHOLD_COEFFICIENT = 6;
	// BoardState modifiers
	public const int AI_CREATURE_TOTAL_MULTIPLIER = 3;
	public const int AI_CREATURE_HP_LEFT_MULTIPLIER = 2;
	public const int AI_CREATURE_AI_ESTIMATE_MULTIPLIER = 1;
	public const int AI_CREATURE_STRENGTH_MULTIPLIER = 1;
	public const int AI_CREATURE_STAMINA_MULTIPLIER = 1;
	public const int AI_CREATURE_TOUGHNESS_MULTIPLIER = 2;
	public const int AI_HANDCARD_COUNT_MULTIPLIER = 2;
	public const int AI_PLAYERSTATS_RESOURCE_MULTIPLIER = 4;
	public const int AI_PLAYERSTATS_DOMINATION_MULTIPLIER = 1;

	// point given if ability is not used
	public const int AI_HERO_ABILITY_NOT_USED_SCORE = 2;
}
