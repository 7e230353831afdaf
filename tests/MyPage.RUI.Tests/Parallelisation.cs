// The report factories (FabriqueChampReport, FabriqueReport) are static registries that each test class initialises:
// run the classes one after the other, as the program initialises them once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
