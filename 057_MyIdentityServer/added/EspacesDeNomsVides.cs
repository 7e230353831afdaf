// Namespaces that IdentityProviderEFHelper.GetParametreEF.cs imports but that no part fills, and from which it uses
// no type: declared empty so that its using directives resolve (no type is added to them here).
namespace MyIdentity.Server.Implementation { }
namespace MyIdentityProvider.Service.Implementation { }
namespace MyIdentityProvider.Service.Abstraction { }
namespace MyTranslation.Traduction.Abstraction { }
namespace MyIdentityProvider.Implementation { }
namespace MyException.Error.Implementation { }
namespace MyException.Error.Containt { }
namespace MyIdentityProviderSystem.Server.Helper { }
namespace MyIdentity.EntityFramework.Helper { }
namespace MyFile.Data.Export.Abstraction { }
namespace MyPersistance.Implementation { }
// Namespaces that the licence store's helpers (ServicePersistanceLicence/SQLiteLicenceHelper*.cs) import and from which
// they use no type.
namespace GalroVik.FW.Http.MyException { }
namespace GalroVik.FW.Http.MyIdentity { }
namespace GalroVik.FW.Http.MyLicence { }
namespace GalroVik.FW.Service { }
namespace GalroVik.FW.Converter { }
namespace MyIdentity.BI.Entree { }
namespace MyIdentityProvider.Service.Abstraction.Http.MyIdentity.BI.Entree { }
namespace MyIdentityProvider.Service.Abstraction.Http.MyIdentity.BI.Sortie { }
namespace MyIdentityProvider.Service.Abstraction.Http.MyIdentity.BI.Sortie.BI { }
namespace MyIdentityProvider.Service.Abstraction.Http.MyIdentity.BI.Sortie.BI.DTO { }
namespace MyTranslation.FW.Web.Interface { }
namespace MyIdentity.Server.ServicePersistanceTable { }
namespace MyIdentityProvider.Abstraction.Helper { }
namespace MyIdentityProvider.BI.Service.Identity.Message { }
// Namespaces that Serialisation.cs imports and from which it uses no type.
namespace MyException.FW.Enum { }
namespace MyIdentity.BI.Static.Interface { }
namespace GalroVik.FW.Service.Interface { }
namespace MyIdentity.BI.Interceptor { }
namespace MyIdentity.BI.Menu { }
namespace MyIdentity.BI.Enum { }
