// Every test is a launch of its own (see Isolated); two at a time fit the machine.
[assembly: Xunit.CollectionBehavior(MaxParallelThreads = 2)]
