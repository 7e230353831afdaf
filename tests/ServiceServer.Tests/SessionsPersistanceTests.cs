using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Classe;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The project persistence's sessions and project-wide locks (PersistanceSessionRegistry, 082).
/// </summary>
public class SessionsPersistanceTests
{
    [Fact]
    public void La_gestion_ETL_verrouillee_par_une_session_est_refusee_a_une_autre_jusqu_a_ce_qu_elle_la_rende()
    {
        var premier = new Jeton("Ventes", "alice", EnumProduit.Data);
        var second = new Jeton("Ventes", "bruno", EnumProduit.Data);

        PersistanceSessionRegistry.VerrouillerGestionETL(premier);
        PersistanceSessionRegistry.VerrouillerGestionETL(second);
        var (verrouille, detenteur) = PersistanceSessionRegistry.IsGestionETLVerrouilled();
        Assert.True(verrouille);
        Assert.Equal("alice", detenteur.NomUtilisateur);

        // Only the holder releases it; then the other session takes it.
        PersistanceSessionRegistry.DeverrouillerGestionETL(second);
        Assert.True(PersistanceSessionRegistry.IsGestionETLVerrouilled().Item1);
        PersistanceSessionRegistry.DeverrouillerGestionETL(premier);
        Assert.False(PersistanceSessionRegistry.IsGestionETLVerrouilled().Item1);
        PersistanceSessionRegistry.VerrouillerGestionETL(second);
        Assert.Equal("bruno", PersistanceSessionRegistry.IsGestionETLVerrouilled().Item2.NomUtilisateur);
        PersistanceSessionRegistry.DeverrouillerGestionETL(second);
    }

    [Fact]
    public void Une_session_non_ouverte_ne_s_abonne_ni_ne_se_maintient()
    {
        var cle = new CleSession("inconnue");
        Assert.False(PersistanceSessionRegistry.EnregistrerSession(cle, null, null, null, null).IsOperationReussie);
        Assert.False(PersistanceSessionRegistry.Ping(cle).IsOperationReussie);
        Assert.Null(PersistanceSessionRegistry.GetCallBackHandler(cle));
    }
}
