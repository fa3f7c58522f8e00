using Xunit;

// the tests share CTIConfiguration's file and the current directory
[assembly: CollectionBehavior(DisableTestParallelization = true)]
