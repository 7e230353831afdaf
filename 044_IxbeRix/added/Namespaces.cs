// Namespaces that the ETL run screens import but that no part fills, and from which they use no type:
// declared empty so that their using directives resolve (no type is added here).
namespace MyKernel.BI.BI.Jeton { }
namespace MyKernel.BI.BI.Utils { }
namespace MyKernel.RUI.Interface { }
namespace MyKernel.RUI.VueModele.References { }
namespace MyData.BI.Persistance.MyRequest { }
namespace MyData.BI.Persistance.Interface { }
namespace IxbeRix.RUI.Vue { }
namespace MyKernel.BI.Localisation { }
namespace MyKernel.FW.Classe.MyLocale { }
namespace MyKernel.FW.MyTranslation { }
namespace MyIdentity.BI.Persistance.Classe { }
namespace MyKernel.BI.Persistance.MyRequest { }
namespace MyKernel.RUI.Service.Interface { }
namespace IxbeRix.RUI.VueModele.Visitor { }
namespace MyKernel.RUI.VueModele.GestionEtl { }
namespace MyKernel.BI.Localisation.MyLocale { }
