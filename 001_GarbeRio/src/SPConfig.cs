/*
 * Holds fixed single-player tuning values: the level cap, the enemy choice count, XP multipliers
 * and awards, and a table of cumulative XP per level.
 */
using UnityEngine;

public static class SPConfig
{
	/// <summary>
	/// XPRequirements has one cumulative threshold for each level from 0 to 40. Each step grows by
	/// 1000 more than the last, so level 4 needs 10000, level 5 needs 15000 and level 6 needs
	/// 21000.
	/// </summary>
	public const int SP_MAX_LEVEL = 40;
	public const int SP_MAX_SELECTABLE_ENEMIES = 4;
	public const int SP_TOTAL_EXPERIENCE_GAIN_MULTIPLIER = 2;
	public const int SP_SCENARIO_BONUS_EXPERIENCE_GAIN_MULTIPLIER = 30;
	public const int SP_XP_POINTS_FOR_DEFEAT = 50;
	public const int SP_XP_POINTS_FOR_FORFEIT = 0;
	
	//                         lvl 0  1     2     3     4     5     6     7     8     9     10    11    12    13     14   15     16   17     18   19     20
	public static int[] XPRequirements = { 0, 1000, 3000, 6000, 10000, 15000, 21000, 28000, 36000, 45000, 55000, 66000, 78000, 91000, 105000, 120000, 136000, 153000, 171000, 190000, 210000,
	// 21      22     23     24     25     26     27     28     29     30    31     32     33   34     35    36     37     38     39     40
	231000, 253000, 276000, 300000, 325000, 351000, 378000, 406000, 435000, 465000, 496000, 528000, 561000, 595000, 630000, 666000, 703000, 741000, 780000, int.MaxValue };
}
