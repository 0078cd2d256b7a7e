using Xunit;

// The library keeps one core, one AI manager and one port list for the whole process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
