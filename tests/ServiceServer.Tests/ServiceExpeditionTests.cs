using GalroVik.FW.Classe;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Mvc.Testing;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Service.Interface;
using MyMessenger.RPC.Client;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using MyServer.Service;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// Expedition (082) mapped by ServiceServer, through 071's client: a distribution session is opened, an expedition
/// prepared with its distributions, then controlled.
/// </summary>
public class ServiceExpeditionTests
{
    private sealed class Ecouteur : IServiceExpeditionCallBack
    {
        public void CallBack_EtatExpedition(int idExpedition, string idDiffusion, EnumEtatProgression etat, int nbDiffusionTotal, int nbDiffusionFini, int nbDiffusionEnCours, string destinataires, string erreur, int? progression, string idProgrammation, Jeton jeton) { }
        public void CallBack_LancerExpedition(int idExpedition, string idProgrammation, Jeton jeton, DateTime lancement, string nomExpedition) { }
        public void CallBack_ExpeditionTermined(int idExpedition, string idProgrammation, Jeton jeton) { }
        public void CallBack_LancerDiffusion(int idExpedition, string idDiffusion, DateTime lancement, string idProgrammation, Jeton jeton, string nomDiffusion) { }
        public void CallBack_DiffusionTermined(int idExpedition, string idDiffusion, EnumEtatProgression etat, string idProgrammation, Jeton jeton) => DiffusionTerminee.TrySetResult(etat);

        /// <summary>The end state of the first distribution sent.</summary>
        internal readonly TaskCompletionSource<EnumEtatProgression> DiffusionTerminee = new(TaskCreationOptions.RunContinuationsAsynchronously);
    }

    private static ServiceExpeditionGRPC Client(WebApplicationFactory<Program> factory, string projet, Ecouteur? ecouteur = null)
    {
        var canal = ServeurDeTest.CanalDeSession(factory);
        FabriqueGrpcChannel.Initialiser(() => canal);
        ProjetParConsole.Ajouter(factory, projet);
        var client = new ServiceExpeditionGRPC(new ConfigurationServeur("localhost"), ecouteur ?? new Ecouteur());
        client.Initialiser(new Jeton(projet, EnumProduit.Messenger), true);
        if (ecouteur != null)
            client.AbonnerEcouteur();
        return client;
    }

    private static MyException.FW.Classe.RetourAvecErreur<int> Preparer(ServiceExpeditionGRPC client, string projet) =>
        client.InitialiserExpedition(-1, EnumParallelisation.Sequentiel, default, default, default, default, "", "lanceur", "", "", null, "", false, new Jeton(projet, EnumProduit.Messenger), Guid.NewGuid());

    [Fact]
    public void Une_expedition_preparee_recoit_ses_diffusions_et_n_annule_que_celles_qu_elle_connait()
    {
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory, "ProjetExpedition");

        var preparation = Preparer(client, "ProjetExpedition");
        Assert.True(preparation.IsOperationReussie, preparation.MessageErreur + preparation.DetailErreur);
        int id = preparation.Retour;
        Assert.True(client.AjouterDiffusion("Ventes", default, new List<string>(), false).IsOperationReussie);

        Assert.False(client.Annuler(id, "Inconnue").GetAwaiter().GetResult().IsOperationReussie);
        Assert.True(client.Annuler(id, "Ventes").GetAwaiter().GetResult().IsOperationReussie);
        client.Fermer();
    }

    [Fact]
    public void Une_expedition_lancee_se_termine_et_rejoint_les_expeditions_precedentes()
    {
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory, "ProjetExpeditionLancee");
        int id = Preparer(client, "ProjetExpeditionLancee").Retour;
        client.AjouterDiffusion("Essai", default, new List<string>(), true);

        Assert.True(client.LancerAsync(id).GetAwaiter().GetResult().IsOperationReussie);
        Assert.Contains(id, client.ExpeditionIdPrecedentes().Retour);
        Assert.False(client.Annuler(id, "Essai").GetAwaiter().GetResult().IsOperationReussie);
    }

    [Fact]
    public void Une_diffusion_sans_expedition_preparee_et_une_expedition_inconnue_sont_refusees()
    {
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory, "ProjetExpeditionRefus");

        Assert.False(client.AjouterDiffusion("Ventes", default, new List<string>(), false).IsOperationReussie);
        Assert.False(client.LancerAsync(9999).GetAwaiter().GetResult().IsOperationReussie);
        Assert.False(client.Pause(9999, "").GetAwaiter().GetResult().IsOperationReussie);
    }

    [Fact]
    public void Un_classeur_du_dossier_de_diffusion_est_analyse_et_ses_graphes_comptes_par_le_serveur_et_un_classeur_absent_est_une_erreur()
    {
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory, "ProjetExpeditionAnalyse");
        Preparer(client, "ProjetExpeditionAnalyse");
        string dossier = Directory.CreateTempSubdirectory().FullName;
        using (var classeur = FabriqueTableur.SeConnecter(EnumTableur.DevExpress_Spreadsheet, EnumFiger.NeRienFaire, false, false).Retour)
            classeur.EnregistrerSous(Path.Combine(dossier, "Ventes.xlsx"), EnumFormat.xlWorkbookDefault, null);
        MyException.FW.Classe.RetourAvecListErreur<ScanInfoClasseur> Analyser(string fichier) =>
            client.LancerAnalyseContenuFichier(dossier, new FichierDiffused { Source = fichier }.Enregistrer(), "fr", false, default,
                new Jeton("ProjetExpeditionAnalyse", EnumProduit.Messenger), default, true, CancellationToken.None).GetAwaiter().GetResult();

        var analyse = Analyser("Ventes.xlsx");
        var absent = Analyser("Absent.xlsx");
        var graphes = client.CompterNombreGrapheAvecProblemeDiffusion(dossier, "Ventes.xlsx", "fr", default, new Jeton("ProjetExpeditionAnalyse", EnumProduit.Messenger));

        Assert.True(analyse.IsOperationReussie, analyse.MessageErreur + analyse.DetailErreur);
        Assert.Equal(0, analyse.Retour.NombreElementsObsoletes);
        Assert.Empty(analyse.Retour.ModelesEtChampsUtilised);
        Assert.False(absent.IsOperationReussie);
        Assert.True(graphes.IsOperationReussie, graphes.MessageErreur);
        Assert.Equal(0, graphes.Retour);
        client.Fermer();
    }

    /// <summary>A saved workbook distributed publicly through the expedition service, with the file's settings given.</summary>
    private static void Diffuser(string projet, Action<FichierDiffused> reglages, DiffusionLocal? diffusion = null, Action<ServiceExpeditionGRPC>? preparer = null, Ecouteur? ecouteur = null)
    {
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory, projet, ecouteur);
        int id = Preparer(client, projet).Retour;
        string source = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Ventes.xlsx");
        using (var classeur = FabriqueTableur.SeConnecter(EnumTableur.DevExpress_Spreadsheet, EnumFiger.NeRienFaire, false, false).Retour)
            classeur.EnregistrerSous(source, EnumFormat.xlWorkbookDefault, null);
        var fichier = new FichierDiffused { Source = source, DonneeDuFichier = EnumDonneeFichier.Destinataire };
        reglages(fichier);
        diffusion ??= new DiffusionLocal("Ventes", null);
        diffusion.IsDiffusionPublic = true;
        diffusion.ListeFichierDiffused.Add(fichier);
        preparer?.Invoke(client);

        Assert.True(client.AjouterDiffusion("Ventes", diffusion.Enregistrer(), new List<string>(), false).IsOperationReussie);
        Assert.True(client.LancerAsync(id).GetAwaiter().GetResult().IsOperationReussie);
        Assert.True(ecouteur?.DiffusionTerminee.Task.Wait(TimeSpan.FromSeconds(20)) ?? true);
        client.Fermer();
    }

    [Fact]
    public void Une_diffusion_vers_un_dossier_du_reseau_local_y_depose_le_classeur()
    {
        string destination = Directory.CreateTempSubdirectory().FullName;
        var ecouteur = new Ecouteur();
        Diffuser("ProjetExpeditionDossier", fichier => fichier.Destination = new MyPath(destination), ecouteur: ecouteur);
        Assert.True(File.Exists(Path.Combine(destination, "Ventes.xlsx")));
        Assert.Equal(EnumEtatProgression.Termine, ecouteur.DiffusionTerminee.Task.Result);
    }

    [Fact]
    public void Une_diffusion_d_un_classeur_absent_se_termine_en_erreur_sans_rien_deposer()
    {
        string destination = Directory.CreateTempSubdirectory().FullName;
        var ecouteur = new Ecouteur();
        Diffuser("ProjetExpeditionAbsent", fichier =>
        {
            fichier.Source = Path.Combine(destination, "Absent.xlsx");
            fichier.Destination = new MyPath(destination);
        }, ecouteur: ecouteur);
        Assert.Equal(EnumEtatProgression.TermineAvecErreur, ecouteur.DiffusionTerminee.Task.Result);
        Assert.Empty(Directory.GetFiles(destination));
    }

    [Fact]
    public void Un_classeur_deja_depose_est_deplace_vers_son_archive_avant_d_etre_remplace()
    {
        string destination = Directory.CreateTempSubdirectory().FullName, archive = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(destination, "Ventes.xlsx"), "ancien");
        Diffuser("ProjetExpeditionArchive", fichier =>
        {
            fichier.Destination = new MyPath(destination);
            fichier.GestionFichierExistant = EnumFichierExistant.Deplacer;
            fichier.PathAncienFichier = new MyPath(archive);
        });
        Assert.Equal("ancien", File.ReadAllText(Path.Combine(archive, "Ventes.xlsx")));
        Assert.NotEqual("ancien", File.ReadAllText(Path.Combine(destination, "Ventes.xlsx")));
    }

    private static GroupePersistantBinaire Ftp(ServeurFTP serveur) => serveur.Enregistrer(EnumEnregistrerArgs.Service);

    [Fact]
    public void Un_serveur_FTP_est_teste_et_son_dossier_liste_par_le_serveur_et_un_serveur_injoignable_est_en_echec()
    {
        using var ftp = new ServeurFtpDeTest();
        ftp.Fichiers["/depot/Ventes.xlsx"] = [1];
        using var factory = ServeurDeTest.Creer();
        var client = Client(factory, "ProjetExpeditionFtp");

        var test = client.TesterConnexionFTP(Ftp(new ServeurFTP("Depot") { Hote = "127.0.0.1" }));
        var liste = client.ListDirectoryFTP(Ftp(new ServeurFTP("Depot") { Hote = "127.0.0.1" }), "/depot/");
        var injoignable = client.TesterConnexionFTP(Ftp(new ServeurFTP("Absent") { Hote = "127.0.0.2" }));

        Assert.Equal(EnumConnexionFTP.Reussie, test.Result);
        Assert.Contains("Connecte", test.Message);
        Assert.True(liste.IsOperationReussie, liste.MessageErreur + liste.DetailErreur);
        Assert.Equal(["Ventes.xlsx"], liste.Retour);
        Assert.Equal(EnumConnexionFTP.Echoued, injoignable.Result);
        client.Fermer();
    }

    [Fact]
    public void Une_diffusion_FTP_depose_le_classeur_sur_le_serveur_FTP_que_l_expedition_a_recu()
    {
        using var ftp = new ServeurFtpDeTest();
        var serveur = new ServeurFTP("Depot") { Hote = "127.0.0.1" };
        Diffuser("ProjetExpeditionFtpDiffusion", fichier => fichier.Destination = new MyPath("/depot"),
            new DiffusionFTP("Ventes", null) { IdentifiantFTP = serveur.Identifiant }, client => client.AjouterServeurFTP(Ftp(serveur)));
        Assert.True(ftp.Fichiers.ContainsKey("/depot/Ventes.xlsx"), string.Join(", ", ftp.Fichiers.Keys));
    }
}
