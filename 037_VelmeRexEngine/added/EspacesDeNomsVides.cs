// Namespaces that the part imports and that no part holds.
// imported by src/CenterTableProcess.cs
namespace MyBuilder.Executor.Kpi { }
namespace MyKernel.BI.Report { }
namespace MyKernel.BI.Securite.Utilisation { }
// imported by src/Moteur/MoteurDashboard.cs and src/Moteur/ExportCenter.cs
namespace VelmeRex.Engine.MyEnum { }
namespace MyKernel.Engine.MyEnum { }
namespace MyBuilder.BI.BI.Classe.Moteurs { }
namespace MyBuilder.Engine.Manager { }
namespace MyBuilder.Engine.Moteur.Formules { }
namespace MyBuilder.Engine.Execution.Comparateur { }
