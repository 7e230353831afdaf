/*
 * Decides whether a client version may work with this server and turns the outcome into a
 * localized warning or error. The oldest accepted client version is set to 6.1.0 in the static
 * constructor. ValiderCompatibiliteVersion compares the client version with the server version,
 * then maps each of the four outcomes to a return value. Any other outcome throws.
 */
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;

namespace MyServer.Service;

public static partial class CompatibiliteVersion
{
    private static readonly Version AncienneVersionAcceptee;

    static CompatibiliteVersion()
    {
        AncienneVersionAcceptee = new(6, 1, 0);
    }

    public static RetourAvecErreurEtWarning ValiderCompatibiliteVersion(Version versionClient, EnumProduit produitClient, string nomServeur)
    {
        var nomProduitServeur = Editeur.GetNomProduit(EnumProduit.Server, false);
        var nomProduitClient = Editeur.GetNomProduit(produitClient, false);

        var resultat = GetResultatComparaison(AncienneVersionAcceptee, versionClient, Editeur.Version);
        return resultat switch
        {
            CompatibilityResult.Ok => RetourAvecErreurEtWarning.OperationReussie,
            CompatibilityResult.Warning => new(EnumRetour.Warning, string.Format(MyTranslation.FW.Traduction.rs_ClientAncien, nomProduitClient, nomProduitServeur, nomServeur, Editeur.VersionComplete), string.Empty),
            CompatibilityResult.ErreurClient => new(EnumRetour.Erreur, string.Format(MyTranslation.FW.Traduction.rs_ClientTropAncien, nomProduitClient, nomProduitServeur, nomServeur, Editeur.VersionComplete), string.Empty),
            CompatibilityResult.ErreurServeur => new(EnumRetour.Erreur, string.Format(MyTranslation.FW.Traduction.rs_ServeurTropAncien, nomProduitServeur, nomServeur, Editeur.VersionComplete), string.Empty),
            _ => throw new ArgumentOutOfRangeException(),
        };
    }

    private static CompatibilityResult GetResultatComparaison(Version versionServeurAcceptee, Version versionClient, Version versionServeur)
    {
        var versionClientReecrite = new Version(versionClient.Major, versionClient.Minor, versionClient.Build);
        if (versionClientReecrite == versionServeur)
            return CompatibilityResult.Ok;

        // Catches equal three-part versions when the server version carries a revision, which
        // makes the equality test above false.
        if (versionClientReecrite.Major == versionServeur.Major && versionClientReecrite.Minor == versionServeur.Minor && versionClientReecrite.Build == versionServeur.Build)
            return CompatibilityResult.Ok;

        // A client newer than the server is reported as the server being too old.
        if (versionServeur < versionClientReecrite)
            return CompatibilityResult.ErreurServeur;

        // An older client at or above 6.1.0 only gets a warning. With the server at 6.3.0, a
        // client at 6.1.5 gives Warning and a client at 6.0.9 gives ErreurClient.
        if (versionClientReecrite >= versionServeurAcceptee)
        {
            return CompatibilityResult.Warning;
        }

        return CompatibilityResult.ErreurClient;
    }
}
