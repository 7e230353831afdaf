using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyServer.Service;
using Xunit;

namespace MyServer.Service.Tests;

/// <summary>
/// The client-version check that the server runs for each client (023 CompatibiliteVersion).
/// </summary>
public class CompatibiliteVersionTests
{
    [Fact]
    public void Un_client_a_la_version_du_serveur_passe_quelle_que_soit_sa_revision_et_un_client_plus_recent_est_refuse()
    {
        var serveur = Editeur.Version;

        var memeVersion = CompatibiliteVersion.ValiderCompatibiliteVersion(new Version(serveur.Major, serveur.Minor, Math.Max(serveur.Build, 0), 42), EnumProduit.Administrator, "serveur");
        Assert.Equal(EnumRetour.OperationReussie, memeVersion.Resultat);

        // A client newer than the server: the server is the one too old.
        var plusRecent = CompatibiliteVersion.ValiderCompatibiliteVersion(new Version(serveur.Major + 1, 0, 0), EnumProduit.Administrator, "serveur");
        Assert.Equal(EnumRetour.Erreur, plusRecent.Resultat);
        Assert.False(plusRecent.IsOperationReussie);
    }
}
