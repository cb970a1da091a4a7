// the tests share the user's settings in the registry, so they run one at a time
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
