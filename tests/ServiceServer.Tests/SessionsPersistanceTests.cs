using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Classe;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The project persistence's sessions and project-wide locks (SessionRegistry3, 082).
/// </summary>
public class SessionsPersistanceTests
{
    [Fact]
    public void La_gestion_ETL_verrouillee_par_une_session_est_refusee_a_une_autre_jusqu_a_ce_qu_elle_la_rende()
    {
        var premier = new Jeton("Ventes", "alice", EnumProduit.Data);
        var second = new Jeton("Ventes", "bruno", EnumProduit.Data);

        SessionRegistry3.VerrouillerGestionETL(premier);
        SessionRegistry3.VerrouillerGestionETL(second);
        var (verrouille, detenteur) = SessionRegistry3.IsGestionETLVerrouilled();
        Assert.True(verrouille);
        Assert.Equal("alice", detenteur.NomUtilisateur);

        // Only the holder releases it; then the other session takes it.
        SessionRegistry3.DeverrouillerGestionETL(second);
        Assert.True(SessionRegistry3.IsGestionETLVerrouilled().Item1);
        SessionRegistry3.DeverrouillerGestionETL(premier);
        Assert.False(SessionRegistry3.IsGestionETLVerrouilled().Item1);
        SessionRegistry3.VerrouillerGestionETL(second);
        Assert.Equal("bruno", SessionRegistry3.IsGestionETLVerrouilled().Item2.NomUtilisateur);
        SessionRegistry3.DeverrouillerGestionETL(second);
    }

    [Fact]
    public void Une_session_non_ouverte_ne_s_abonne_ni_ne_se_maintient()
    {
        var cle = new CleSession("inconnue");
        Assert.False(SessionRegistry3.EnregistrerSession(cle, null, null, null, null).IsOperationReussie);
        Assert.False(SessionRegistry3.Ping(cle).IsOperationReussie);
        Assert.Null(SessionRegistry3.GetCallBackHandler(cle));
    }
}
