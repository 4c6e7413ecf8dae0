using Xunit;

// The settings test changes an environment variable, which other threads must not read meanwhile.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
