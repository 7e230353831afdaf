// Namespaces that the server's files import and use nothing from.
namespace MyMessenger.BI.Classe { }
namespace MyServer.Service.Peripherique.DTO { }
