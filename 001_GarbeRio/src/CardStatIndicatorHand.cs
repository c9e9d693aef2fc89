/// <summary>
/// Adds nothing; hand-card stat overlays run the shared base behaviour unchanged.
/// </summary>
public class CardStatIndicatorHand : CardStatIndicatorCommon
{}
