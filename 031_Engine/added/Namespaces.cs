// Namespaces that the part imports and that no part holds.
namespace MyKernel.FW { }
namespace MyBuilder.Engine.Moteur.Execution { }
