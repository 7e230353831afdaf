// Namespaces that the persistence cluster's files import and that no part holds (nothing of them is used).
namespace MyKernel.BI.Interface { }
namespace MyKernel.BI.BI.Service { }
namespace MyKernel.BI.BI.Classe.ETL { }
namespace MyKernel.BI.BI.Classe.Securite { }
