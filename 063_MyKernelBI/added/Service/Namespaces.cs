// Namespaces whose only files stay out of the build (README "Out of the build"); other files still import them.
namespace MyKernel.BI.Persistance.Classe { }
namespace MyKernel.BI.Authentification.Helper { }
namespace MyKernel.BI.MyManager.Classe { }
