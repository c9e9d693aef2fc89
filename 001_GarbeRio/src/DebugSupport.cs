using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Debug output helpers.
/// </summary>
public class DebugSupport
{
	public static void Print(string message) {
		Debug.Log(message);
	}

	public static void PrintMoves(List<AIMove> moves) {
		AIGameCopy.PrintMoveList(moves);
	}

	/// <summary>
	/// Reports a case that is not expected to happen; the caller goes on.
	/// </summary>
	public static void TNE(string message) {
		Debug.LogError(message);
	}
}

/// <summary>
/// Debug switches that leave out visual parts; all off in a normal build.
/// </summary>
public class CHEATS
{
	public static bool DisableHandCardShadows = false;
	public static bool DisableHandCardDisabledOverlay = false;
	public static bool DisableNodeGridShadows = false;
	public static bool DisableOpponentsCards = false;
}
