using Xunit;

// The tests share one site and one database: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
