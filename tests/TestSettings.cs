using Xunit;

// The program keeps its state in statics (GlobalGalviren): test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
