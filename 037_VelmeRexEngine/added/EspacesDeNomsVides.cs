// Namespaces that the part imports and that no part holds.
// imported by src/CenterTableProcess.cs
namespace MyBuilder.Executor.Kpi { }
namespace MyKernel.BI.Report { }
namespace MyKernel.BI.Securite.Utilisation { }
