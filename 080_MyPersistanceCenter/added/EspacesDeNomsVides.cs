// Namespaces that the files import and use nothing from.
namespace MyPersistanceCenter.Interface.Classes.Protocol { }
namespace GalroVik.FW.Classe.Exception { }
namespace GalroVik.FW.Enumeration { }
namespace MyException.FW.Enumeration { }
