// Namespaces that files of 027 import but that no part of the snapshot fills, and from which those files use no type:
// declared empty so that their using directives resolve (no type is added to them here).
namespace MyAdministratorService.Abstraction { }
namespace MyIdentityProvider.Service.Abstraction { }
namespace MyKernel.BI.Securite.MyEnum { }
namespace MyIdentity.BI.MyLicence.Abstraction.Interface { }
namespace MyKernel.BI.MyManager.Dto_s { }
namespace MyKernel.BI.BI.InitCopy { }
namespace MyKernel.BI.BI.Projet { }
namespace MyKernel.BI.DynamiqueObjet { }
namespace MyKernel.BI.Licence.Classe { }
namespace MyKernel.BI.MyCore { }
namespace MyKernel.BI.MyLicence { }
namespace MyKernel.BI.Performance.Enumerators { }
namespace MyKernel.BI.Projet { }
namespace MyKernel.BI.Resources.Helper { }
namespace MyPersistanceCenter.Interface.Services { }
namespace VelmeRex.BI.Enum { }
namespace MyMessenger.BI.BI.Helper { }
namespace MyKernel.BI.MyManager.MyEnum { }
namespace MyKernel.BI.Persistance.MyParam { }
