// Namespaces that 070's files import and that no part fills (nothing is read from them).
namespace MyBuilder.Engine.Persistance.Classe { }
namespace MyBuilder.Engine.Persistance.Fabrique { }
namespace MyKernel.BI.Data.Classe { }
namespace MyKernel.BI.Data.MyEnum { }
namespace MyMessenger.Engine.Serialisation { }
namespace MyMessenger.Engine.Configuration { }
namespace MyMessenger.BI.Log { }

namespace MyMessenger.BI.BI.Helper { }
namespace MyMessenger.BI.BI.Interface { }
namespace MyMessenger.BI.BI.DTO.DataContractSerialization { }
namespace MyKernel.BI.Execution.Contexte { }
namespace MyPersistance.FW.Builder { }
namespace MyIdentity.BI.BI.Helper { }
