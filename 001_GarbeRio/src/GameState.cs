/// <summary>
/// Game state held by MainSupport.
/// </summary>
public class GameState
{
}

/// <summary>
/// Game options held by MainSupport.
/// </summary>
public class GameOptions
{
}
