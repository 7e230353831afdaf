// Namespaces that the views' imports (src/Views/_ViewImports.cshtml, src/Main/Views/_ViewImports.cshtml) name and from
// which no view uses a type: declared empty so that the imports resolve.
namespace RPCServices.Services { }
namespace RPCServices.Services.SessionManager { }
namespace ServerIdentity.Middleware.Attributes { }
namespace ServerIdentity.Middleware.TagHelpers { }
namespace ServerIdentity.Middleware.Utils { }
namespace ServerIdentity.Middleware.Filter { }
namespace ServerIdentity.Pages { }
namespace ServerIdentity.ProviderServices { }
namespace ServerIdentity.Views.Shared { }
namespace ServerIdentity.Enum { }
// Namespaces that the code imports and from which it uses no type.
namespace ServerIdentity.CustomUsers.Models { }
namespace ServerIdentity.CustomUsers.Security { }
namespace ServerIdentity.MyConfig { }
namespace ServerIdentity.GestionException { }
namespace MyIdentity.Server.Appli { }
namespace MyIdentity.BI.BI.Classe { }
