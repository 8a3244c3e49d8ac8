using Xunit;

// One game window at a time: the game tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
