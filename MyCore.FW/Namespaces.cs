// Des appelants importent ces namespaces (011 Module, LuccaService) sans rien y appeler aujourd'hui:
// une classe interne suffit à ce que le namespace existe.
namespace MyCore.FW.Containeurs.Chargements.Extensions { internal static class NamespaceChargements { } }
namespace MyCore.FW.Encodages.Cryptages { internal static class NamespaceCryptages { } }
namespace MyCore.FW.Queries { internal static class NamespaceQueries { } }
namespace MyCore.FW.Services.ApiExternes.Connecteurs { internal static class NamespaceConnecteurs { } }
namespace MyCore.FW.Services.Gestionnaires { internal static class NamespaceGestionnaires { } }
namespace MyCore.FW.Services.Loggers { internal static class NamespaceLoggers { } }
namespace MyCore.FW.Extension { internal static class NamespaceExtension { } }
