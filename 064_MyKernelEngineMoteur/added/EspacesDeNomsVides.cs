// A namespace that GenerateurListeEnregistrementKernel.cs imports and that no part fills (nothing is read from it).
namespace MyKernel.BI.Execution.Exceptions { }
