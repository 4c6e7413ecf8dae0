using Xunit;

// Mono loads some assemblies wrongly when test classes start on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
