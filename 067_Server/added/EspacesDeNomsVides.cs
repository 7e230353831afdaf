// Namespaces that 067's files import and from which they use no type: declared empty so that their using directives
// resolve (no type is added to them here).
namespace MyException.FW.Extensions { }
namespace MyException.FW.Persistance { }
namespace MyException.FW.Persistance.Interface { }
namespace MyException.FW.Persistance.DAL { }
namespace MyKernel.BI.BI.Classe.Dictionnaire { }
namespace MyPersistance.FW.Persistance.Extension { }
namespace MyPersistance.FW.Persistance.Configuration.ConfigurationTable { }
namespace GalroVik.FW.Enum { }
namespace GalroVik.FW.Extension { }
namespace GalroVik.FW.Persistance { }
