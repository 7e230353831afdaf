// Namespaces that the services' files import and use nothing from.
namespace MyIdentity.BI.Base { }
namespace MyKernel.Server.Migration { }
namespace Compte.RPC { }
namespace GalroVik.FW.Extension.Extension { }
namespace MyIdentity.RPC.Server.Interfaces { }
namespace MyIdentity.Server.Service.Serialisation { }
namespace GalroVik.RPC.Server.Converters { }
// imported by src/CreationTableauCallBackWriter.cs and src/MyServer/RPC/ServiceCreationTableau/ServiceCreationTableauServeur.cs
namespace MyMessenger.BI.Service.Classe { }
namespace MyMessenger.Engine.Moteur { }
namespace MyMessenger.RPC.Client { }
namespace MyServer.RPC.ServiceExpedition { }
namespace MyIdentity.BI.util { }
namespace MyDatabase.Interface.Connexion { }
namespace MyKernel.BI.Connexion { }
