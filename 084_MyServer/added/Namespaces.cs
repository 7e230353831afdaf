// Namespaces that the part imports and that no part holds.
namespace GalroVik.RUI.Convertisseur { }
namespace MyIdentity.BI.MyEditeur.Attribut { }
namespace MyIdentity.BI.Telechargement { }
namespace MyIdentity.Server.Embedded.Service { }
