// Namespaces that IdentityProviderEFHelper.2.cs imports but that no part of the snapshot fills, and from which it uses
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
