// Windows Forms under Mono is not safe to drive from several test threads at once: the test classes
// run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
