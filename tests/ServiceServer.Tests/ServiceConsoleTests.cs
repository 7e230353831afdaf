using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.Server;
using MyPersistance.FW.Persistance.Classe;
using MyServer.RPC;
using MyServer.RPC.ServiceConsole;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The administration console (Console, 082) through 083's client: a server setting changed by the console is saved in the
/// server's preferences; a session that opened no console is refused.
/// </summary>
[Collection(nameof(FabriqueGrpcChannel))]
public class ServiceConsoleTests
{
    private sealed class Ecouteur : IServiceConsoleCallBack
    {
        public void CallBack_Journaliser(string message) { }
        public void CallBack_AjoutProjet(GroupePersistantBinaire groupe, string nomProjet, string nomFichierPersistance) { }
        public void CallBack_SupprimerProjet(string nomProjet) { }
        public void CallBack_EtatServeurSecondaire(GroupePersistantBinaire serveurSecondaire, EnumEtatConnexion etatConnexion) { }
    }

    [Fact]
    public void Les_threads_ETL_changes_par_la_console_sont_enregistres_et_une_session_sans_console_est_refusee()
    {
        using var factory = ServeurDeTest.Creer();
        var cle = CleSession.Creer().Cle;
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory, cle));
        try
        {
            var console = new ServiceConsoleClient(new ConfigurationServeur("localhost"), new Ecouteur());
            int avant = new ManagerProjetServer(EnumProduit.Server).ConfigurationServer.NbThreadsPourETL;

            // Before Initialiser the session holds no console: the setting is refused and nothing is saved.
            Assert.False(console.SetNbThreadsPourETL(avant + 3).IsOperationReussie);
            Assert.Equal(avant, new ManagerProjetServer(EnumProduit.Server).ConfigurationServer.NbThreadsPourETL);

            console.Initialiser();
            Assert.True(console.SetNbThreadsPourETL(avant + 3).IsOperationReussie);
            Assert.Equal(avant + 3, new ManagerProjetServer(EnumProduit.Server).ConfigurationServer.NbThreadsPourETL);

            // Deconnecter closes the session's console: its settings are refused again.
            console.Deconnecter();
            Assert.False(console.SetNbThreadsPourETL(avant + 5).IsOperationReussie);
            Assert.Equal(avant + 3, new ManagerProjetServer(EnumProduit.Server).ConfigurationServer.NbThreadsPourETL);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }
}
