/// <summary>
/// Empty placeholders for feedback, checkpoint and environment calls; every method returns
/// immediately.
/// </summary>
public static class TestFlightSDK
{
    public static void OpenFeedbackView()
    {
    }

    public static void PassCheckpoint(string checkpointName)
    {
    }

    public static void AddCustomEnvironmentInformation(string information, string forKey)
    {
    }
}
