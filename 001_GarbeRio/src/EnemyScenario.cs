/*
 * Describes one enemy encounter as a scenario kind, a hero, a level, a star rating and a hero
 * index, held in public fields. Static helpers pick a random scenario allowed by the player's
 * level, read each scenario's XP bonus and map each scenario to a fixed layout string. A single
 * table drives both the level unlock and the bonus, so its entries must stay in the enum's order.
 */
using UnityEngine;
using System;
using GarbeRio.GameEngine;

public class EnemyScenario
{
	public enum ScenarioType { Mountain_Pass, Plantation, Treasure_Hunt, A_Long_Route, Crossroads, 
		Territory, Scarce_Land, Caverns, Advantageous, Crater, 
		Two_Paths, Enemy_Camp, Suicide_Mission, Overkill, };
	
	public ScenarioType scenarioType;
	public Hero hero;
	public int level;
	public int starRating;
	public int heroIndex;
	
	public EnemyScenario(ScenarioType scenarioType, Hero hero, int level, int starRating, int heroIndex)
	{
		this.scenarioType = scenarioType;
		this.hero = hero;
		this.level = level;
		this.starRating = starRating;
		this.heroIndex = heroIndex;
	}
	
	/// <summary>
	/// Holds one entry per scenario, in enum order. Each value is that scenario's XP bonus and,
	/// from index 7 on, the minimum level that unlocks it. From index 7 the values must not
	/// decrease, because the unlock loop stops at the first level it misses.
	/// </summary>
	static int[] scenarioXPBonuses = {0, 0, 0, 0, 0, 0, 3, 3, 5, 5, 5, 8, 10, 13};
	
	/// <summary>
	/// The first seven scenarios are always possible; each later one unlocks once level reaches its
	/// entry, stopping at the first it does not reach. Level 5 unlocks indices 0 to 10.
	/// </summary>
	public static ScenarioType GetRandomScenario(int level)
	{
		// Starting at 7 keeps indices 0 to 6 available even at level 0.
		int maxIndex = 7;
		for(int i = 7; i < scenarioXPBonuses.Length; ++i)
		{
			if(level >= scenarioXPBonuses[i])
			{
				maxIndex = i + 1;
			}
			else
			{
				break;
			}
		}
		
		// The integer overload of Random.Range excludes its upper bound, so maxIndex acts as a
		// count. At level 13 or higher it reaches 14, which covers every scenario.
		int randNum = UnityEngine.Random.Range(0, maxIndex);
		// This cast only works while the enum order matches scenarioXPBonuses.
		return (ScenarioType)randNum;
	}
	
	/// <summary>
	/// There is no bounds check, so an index outside 0 to 13 throws IndexOutOfRangeException.
	/// </summary>
	public static int GetScenarioBonus(int scenarioIndex)
	{
		return scenarioXPBonuses[scenarioIndex];
	}
	
	private static bool isDoneScenario(int index)
	{
		return true;
	}
	
	
	public static string GetLayout(ScenarioType scenario)
	{
		switch(scenario)
		{
		case ScenarioType.Mountain_Pass: return "N0N0S2N0N0E0R1N0R1E0E0E0N0E0E0E0R1N0R1E0N0N0S1N0N0";
		case ScenarioType.Plantation: return "N0N0S2N0N0N0R1R1R1N0N0R1R1R1N0N0R1R1R1N0N0N0S1N0N0";
		case ScenarioType.Treasure_Hunt: return "S2N0D0N0E0N0R1N0N0N0N0N0N0N0R2N0R1N0N0N0S1N0D0N0E0";
		case ScenarioType.Advantageous: return "E0N0S2N0E0E0R2N0R2E0R1N0N0N0R1E0R1N0R1E0E0N0S1N0E0";
		case ScenarioType.Scarce_Land: return "E0R1S2R1E0N0N0N0N0N0N0N0N0N0N0N0N0N0N0N0R1N0S1N0R1";
		case ScenarioType.Enemy_Camp: return "E0R2S2R2E0N0D0D0D0N0N0N0N0N0N0N0R1N0R1N0E0N0S1N0E0";
		case ScenarioType.Crater: return "E0E0R1E0E0E0S2N0N0E0R1N0N0N0R1E0N0N0S1E0E0E0R1E0E0";
		case ScenarioType.A_Long_Route: return "E0E0N0N0S2E0D0N0R1N0N0N0R2N0N0N0R1N0D0E0S1N0N0E0E0";
		case ScenarioType.Two_Paths: return "E0N0S2R2E0N0R1N0N0N0D0N0N0N0D0N0N0N0R2N0E0R1S1N0E0";
		case ScenarioType.Crossroads: return "E0N0S2N0E0N0N0R1N0N0R1R1D0R1R1N0N0R1N0N0E0N0S1N0E0";
		case ScenarioType.Territory: return "E0N0N0S2E0R1D0N0N0R1R1N0N0N0R1R1N0N0D0R1E0S1N0N0E0";
		case ScenarioType.Suicide_Mission: return "E0N0S2N0E0R2R1R1R1R2D0N0N0N0D0R1N0N0N0R1E0R1S1R1E0";
		case ScenarioType.Overkill: return "E0R2S2R2E0R1D0N0D0R1N0N0N0N0N0N0N0N0N0N0E0N0S1N0E0";
		case ScenarioType.Caverns: return "E0N0S2R2E0R1N0N0N0R1E0N0N0N0E0R1N0N0N0R1E0R1S1N0E0";
		
		default:
			{
				// Reached only for values outside the declared enum, such as an integer cast to
				// ScenarioType.
				throw new Exception("Invalid level layout requested!");
			}
		}
	}
}
