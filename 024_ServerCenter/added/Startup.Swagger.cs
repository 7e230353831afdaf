using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;

namespace ServerCenter
{
    /// <summary>The texts of the API document.</summary>
    public sealed partial class Startup
    {
        private static string GetVersion() => Editeur.Version.ToString(3);

        private static string GetLibelleSwagger() => Editeur.GetNomProduit(EnumProduit.Center, true) + " API";

        private static string GetDescriptionSwagger() => Editeur.Company + " " + Editeur.VersionComplete;

        private static string GetNameVersion() => GetLibelleSwagger() + " " + GetVersion();
    }
}
