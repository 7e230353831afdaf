using GalroVik.FW.Classe;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Mvc.Testing;
using MyETL.Service.RPC.Client;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service.Interface;
using MyKernel.Engine.Moteur.Classe;
using MyServer.Service;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// MyETL (082) mapped by ServiceServer, through 048's client: an ETL session is opened, then its run is asked for.
/// </summary>
public class ServicesETLTests
{
    private sealed class Ecouteur : IServiceETLCallBack
    {
        public void CallBack_EtatETL(int idETL, string programId, string idModele, EnumEtatProgression etat, int nbModeleTotal, int nbModeleFini, int nbModeleEnCours, Jeton jeton, string idProgrammation, LogDetailErreur? logDetailErreur) { }
        public void CallBack_MettreAJourNombreLigne(int idETL, string programId, string idModele, MessageRessource message, int nbAjouted, int nbModified, int nbSupprimed, int nbtErreur, int nbWarning, string idProgrammation, Jeton jeton) { }
        public void CallBack_LancerETL(int idETL, string programId, Jeton jeton, string idProgrammation, DateTime lancement, string nomETL) { }
        public void CallBack_ETLTermined(int idETL, string programId, Jeton jeton, string idProgrammation, EnumEtatProgression etatProgressionEtl) { }
        public void CallBack_LancerModele(int idETL, string programId, string idModele, DateTime lancement, string idProgrammation, string nomModele, Jeton jeton) { }
        public void CallBack_ModeleTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, Jeton jeton) { }
        public void CallBack_LancerMiseAJourIndex(int idETL, string programId, string idModele, string idProgrammation) { }
        public void CallBack_MiseAJourIndexTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, string message, string detail) { }
    }

    [Fact]
    public void Un_ETL_dont_l_authentification_n_aboutit_pas_n_est_pas_initialise_et_aucun_run_n_est_lance()
    {
        using var factory = ServeurDeTest.Creer();
        var canal = ServeurDeTest.CanalDeSession(factory);
        FabriqueGrpcChannel.Initialiser(() => canal);
        var configuration = new ConfigurationMySystemLocal(Directory.CreateDirectory(Path.Combine(ServeurDeTest.DossierDonnees, "ProjetETL")).FullName, "ProjetETL", EnumProduit.Server);
        ServiceProjetsServeur.Singleton.Configurations.Add(configuration);

        var etl = new ServiceETLGRPC(new ConfigurationServeur("localhost"), new Ecouteur());
        etl.Initialiser(new Jeton("ProjetETL", EnumProduit.Data));
        var retour = etl.InitialiserETL(-1, new RecuperateurValeurs(), EnumParallelisation.Sequentiel, "ProjetETL", default, "lanceur", "Lanceur", "poste",
            "programme", "Programme", "", "", null, "", EnumProduit.Data, false, false, 0, null, false, "");

        // The session and the run are registered, then the ETL's start signs in (ServiceAuthentificationClient) before it
        // takes a model: this server sets up no sign-in for it, so no ETL id, and nothing to launch.
        Assert.False(retour.IsOperationReussie);
        Assert.False(etl.LancerETLAsync(1).GetAwaiter().GetResult()?.IsOperationReussie ?? false);
    }
}
