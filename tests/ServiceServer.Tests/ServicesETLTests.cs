using GalroVik.FW.Classe;
using MyETL.Service.RPC.Client;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service.Interface;
using MyKernel.Engine.Moteur.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// MyETL (082) mapped by ServiceServer, through 048's client: an ETL session of a project added through the console is
/// opened, its start signs in on the server (ServiceAuthentificationClient over the server's own Authentification), and
/// its run is launched and ends.
/// </summary>
[Collection(nameof(FabriqueGrpcChannel))]
public class ServicesETLTests
{
    private sealed class Ecouteur : IServiceETLCallBack
    {
        internal readonly ManualResetEventSlim Termine = new();
        public void CallBack_EtatETL(int idETL, string programId, string idModele, EnumEtatProgression etat, int nbModeleTotal, int nbModeleFini, int nbModeleEnCours, Jeton jeton, string idProgrammation, LogDetailErreur? logDetailErreur) { }
        public void CallBack_MettreAJourNombreLigne(int idETL, string programId, string idModele, MessageRessource message, int nbAjouted, int nbModified, int nbSupprimed, int nbtErreur, int nbWarning, string idProgrammation, Jeton jeton) { }
        public void CallBack_LancerETL(int idETL, string programId, Jeton jeton, string idProgrammation, DateTime lancement, string nomETL) { }
        public void CallBack_ETLTermined(int idETL, string programId, Jeton jeton, string idProgrammation, EnumEtatProgression etatProgressionEtl) => Termine.Set();
        public void CallBack_LancerModele(int idETL, string programId, string idModele, DateTime lancement, string idProgrammation, string nomModele, Jeton jeton) { }
        public void CallBack_ModeleTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, Jeton jeton) { }
        public void CallBack_LancerMiseAJourIndex(int idETL, string programId, string idModele, string idProgrammation) { }
        public void CallBack_MiseAJourIndexTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, string message, string detail) { }
    }

    [Fact]
    public void Le_run_d_un_ETL_d_un_projet_servi_se_lance_apres_l_authentification_du_serveur_et_se_termine()
    {
        using var factory = ServeurDeTest.Creer();
        var configuration = ProjetParConsole.Ajouter(factory, "ProjetETL").SourceProjet.Configuration;
        var canal = ServeurDeTest.CanalDeSession(factory);
        FabriqueGrpcChannel.Initialiser(() => canal);
        try
        {
            var ecouteur = new Ecouteur();
            var etl = new ServiceETLGRPC(new ConfigurationServeur("localhost"), ecouteur);
            etl.Initialiser(new Jeton("ProjetETL", EnumProduit.Data));
            _ = etl.AbonnerEcouteur();
            var retour = etl.InitialiserETL(-1, new RecuperateurValeurs(), EnumParallelisation.Sequentiel, "ProjetETL", configuration.Enregistrer(EnumEnregistrerArgs.IsFull), "lanceur", "Lanceur", "poste",
                "programme", "Programme", "", "", null, "", EnumProduit.Data, false, false, 0, null, false, "");
            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);

            var lancement = etl.LancerETLAsync(retour.Retour).GetAwaiter().GetResult();
            Assert.True(lancement.IsOperationReussie, lancement.MessageErreur);
            Assert.True(ecouteur.Termine.Wait(TimeSpan.FromSeconds(30)));
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }
}
