// The licence store's namespace, named by TestController through its last segment only.
global using ServicePersistanceLicence = MyIdentity.Server.ServicePersistanceLicence;

namespace MyKernel.BI
{
    /// <summary>Product names that the server's informations give; the text is in no part, so the name is the key.</summary>
    public static class Constantes
    {
        public const string NameProduitAdministrationSantePoint = nameof(NameProduitAdministrationSantePoint);
    }
}
