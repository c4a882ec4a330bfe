using Xunit;

// The engine's input manager and application are process-wide, as in the engine: tests run one
// at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
