// Namespaces that the services' files import and use nothing from.
namespace MyIdentity.BI.Base { }
namespace MyKernel.Server.Migration { }
namespace Compte.RPC { }
namespace GalroVik.FW.Extension.Extension { }
namespace MyIdentity.RPC.Server.Interfaces { }
namespace MyIdentity.Server.Service.Serialisation { }
namespace GalroVik.RPC.Server.Converters { }
namespace GalroVik.FW.Enumeration { }
namespace MyIdentity.BI.util { }
namespace MyIdentity.BI.Metier { }
namespace MyKernel.RPC.Service { }
namespace MyKernel.BI.Extension { }
namespace MyKernel.BI.Service.Authentification.Classe { }
namespace MyKernel.BI.Service.Authentification.Interface { }
namespace MyKernel.BI.Service.Requeteur.Filtre { }
namespace MyKernel.BI.Service.Requeteur.MaquetteTri { }
// imported by src/CreationTableauCallBackWriter.cs and src/MyServer/RPC/ServiceCreationTableau/ServiceCreationTableauServeur.cs
namespace MyMessenger.BI.Service.Classe { }
namespace MyMessenger.Engine.Moteur { }
namespace MyMessenger.RPC.Client { }
namespace MyServer.RPC.ServiceExpedition { }
namespace MyDatabase.Interface.Connexion { }
namespace MyKernel.BI.Connexion { }
namespace VelmeRex.Engine { }
namespace MyCore.FW.Service { }
