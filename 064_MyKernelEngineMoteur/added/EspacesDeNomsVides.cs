// Namespaces that the generators import and that no part fills (nothing is read from them).
namespace MyKernel.BI.Execution.Exceptions { }
namespace MyKernel.BI.BI.Enum { }
namespace MyKernel.Engine.Moteur.ServeurTransfert.Tache { }
namespace MyKernel.Engine.Moteur.Tache.Classe { }
