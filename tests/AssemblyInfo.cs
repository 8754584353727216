using Xunit;

// The code under test keeps process-wide state (Instances, the CATIA session, Logger).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
