// Namespaces that the services' files import and use nothing from.
namespace MyIdentity.BI.Base { }
namespace MyKernel.Server.Migration { }
namespace Compte.RPC { }
namespace GalroVik.FW.Extension.Extension { }
namespace MyIdentity.RPC.Server.Interfaces { }
namespace MyIdentity.Server.Service.Serialisation { }
namespace GalroVik.RPC.Server.Converters { }
namespace MyKernel.BI.Extension { }
namespace MyKernel.BI.Service.Authentification.Classe { }
namespace MyKernel.BI.Service.Authentification.Interface { }
namespace MyKernel.BI.Service.Requeteur.Filtre { }
namespace MyKernel.BI.Service.Requeteur.MaquetteTri { }
