using Xunit;

// The Unity stand-in holds one engine's state (scenes, objects, frames, PlayerPrefs) in static
// members, as Unity has one player, so the tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]
