using Xunit;

// The engine stand-in keeps one world (objects, time, scenes) per process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
