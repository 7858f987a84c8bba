using Xunit;

// The add-in keeps its scan results in static lists, and WinForms runs on one thread: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
