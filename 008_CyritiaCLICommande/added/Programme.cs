using CommandLine;
using CyritiaCLI.Commande;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyCore.FW.Classe;
using MyData.BI.Classe;
using MyData.BI.Persistance.Classe;
using MyETL.Engine.Moteur;
using MyETL.Service.RPC.Client;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI;
using MyKernel.BI.Authentification.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Helper;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Service.Interface;
using MyKernel.BI.Service.Persistance;
using MyKernel.Engine.Fabrique;
using MyKernel.RPC.Client;
using MyTranslation.FW;

namespace CyritiaCLI;

/// <summary>
/// Start of CyritiaCLI: parses its verbs and hands each to the code that does its work. Execute signs in to the
/// project on a saved server with the server's saved "stay connected" login (as 066's ProcessusAuthentification does in
/// command-line mode) and runs the ETL of the named models through 047's LanceurETL over 048's client (as 044's
/// ExecutionETLDC does).
/// </summary>
internal static class Programme
{
    internal const int CODE_ERREUR = 1;

    private static int Main(string[] args)
    {
        using var parser = new Parser(with => { with.CaseSensitive = false; with.HelpWriter = Console.Out; with.AutoVersion = false; });
        return parser.ParseArguments(args, typeof(ExecuteCommand), typeof(VersionCommand))
            .MapResult(
                (VersionCommand _) => AfficherVersion(),
                (ExecuteCommand commande) => Executer(commande, args),
                erreurs => erreurs.All(e => e.Tag is ErrorType.HelpRequestedError or ErrorType.HelpVerbRequestedError) ? 0 : CODE_ERREUR);
    }

    private static int AfficherVersion()
    {
        Console.WriteLine(Editeur.VersionComplete);
        return 0;
    }

    /// <summary>
    /// The product's start as the Cyritia program makes it, without its windows; then the project on the saved server
    /// (the named one, else the first) signed in and its named models run by the ETL.
    /// </summary>
    private static int Executer(ExecuteCommand commande, string[] args)
    {
        InitialiserAppHelperBI.Initialiser(EnumProduit.Cyritia, args);
        InitialiserAppHelperBI.InitialiserCli();
        InjecteurDependanceMyKernel.Initialiser();
        InjecteurDependanceMyKernelServiceGRPC.Initialiser();
        InjecteurDependanceMyETLGRPC.Initialiser();
        FabriquePersistanceMySystemClient.Add(EnumProduit.Cyritia, PersistanceMySystemClientLectureEcriture.InstancierLectureEcriture);
        Fabrique<EnumProduit, Projet>.Add(EnumProduit.Cyritia, produit => new ProjetData(produit));
        FabriqueSourceProjet.Initialiser(serveur => new SourceProjetClient(EnumProduit.Cyritia, serveur), (serveur, fichier) => new SourceProjetClient(EnumProduit.Cyritia, serveur, fichier));

        // The project of a saved server is its source, or a new one when the server's saved list doesn't hold it.
        var serveur = new ManagerProjetClient(true, EnumProduit.Cyritia).ServeursProjets.FirstOrDefault(s => string.IsNullOrEmpty(commande.Server) || s.Nom == commande.Server);
        if (serveur == null)
            return Erreur(new RetourAvecErreur(false, string.Format(Traduction.rs_Projet0IntrouvableDansSource, commande.Project)));
        var source = serveur.Sources.FirstOrDefault(s => s.Nom == commande.Project) ?? FabriqueSourceProjet.CreerAvecNomProjet(serveur, commande.Project);

        // Without a saved login no window can ask for one: the sign-in fails as an incorrect login.
        if (!source.Configuration.IsResterConnected)
            return Erreur(new RetourAvecErreur(false, string.Format(Traduction.rs_ProblemeConnexionProjet0LoginIncorrect, source.Nom)));
        var authentification = source.ValiderLogin(source.Serveur.Compte.Nom, source.Configuration.Login, source.Configuration.PasswordCrypted, EnumProduit.Cyritia,
            false, (_, _) => new ServicePersistanceCallBackBouchon(false), false);
        var connexion = new RetourAvecErreurEtWarning(authentification.Resultat, authentification.Message, authentification.Detail);
        if (!connexion.IsOperationReussie)
            return Erreur(connexion);

        return LancerETL(source, commande.Items?.ToList() ?? []);
    }

    /// <summary>
    /// The named models loaded with their connection and run, on demand, into the project's warehouse; the end of the
    /// run that the server reports gives the exit code.
    /// </summary>
    private static int LancerETL(SourceProjetClient source, List<string> items)
    {
        var projet = source.PersistanceProjet.Projet;
        var modeles = ItemProjetHelper.EnumererArbreModele(projet).Where(modele => items.Contains(modele.Nom)).ToList();
        foreach (var modele in modeles)
        {
            var chargement = source.ChargerModeleEtConnexion(modele);
            if (!chargement.IsOperationReussie)
                return Erreur(chargement);
        }

        var utilisateur = source.UtilisateurLogged;
        var jeton = new Jeton(source.Nom, GestionUtilisateursHelper.GetNomAffiched(utilisateur), EnumProduit.Cyritia);
        var ecouteur = new EcouteurETL();
        var etl = FabriqueETLSimple.Fabriquer(source.Configuration, ecouteur);
        etl.Initialiser(jeton);
        etl.AbonnerEcouteur();
        var preparation = LanceurETL.Preparer(projet, modeles, source, etl, false, -1, EnumParallelisation.Sequentiel, projet.GetDatawarehouse(), utilisateur.Identifiant,
            string.Empty, Traduction.rs_ETLSurOrdre, string.Empty, string.Empty, null, string.Empty, jeton, () => default, false);
        if (!preparation.TryGetRetour(out var resultat))
            return Erreur(preparation);

        // Runs ahead in the queue are printed instead of the queue's window; the run starts when its turn comes.
        if (resultat.Item2.Any())
        {
            Prompt.ShowInformation(Traduction.rs_EtlEnAttente);
            foreach (var enAttente in resultat.Item2)
                Prompt.ShowInformation(enAttente.Jeton.NomProjet);
        }

        var lancement = LanceurETL.LancerAsync(etl, resultat.Item1).GetAwaiter().GetResult();
        if (!lancement.IsOperationReussie)
            return Erreur(lancement);
        var fin = ecouteur.Fin.Task.GetAwaiter().GetResult();
        etl.Desabonner();
        return fin == EnumEtatProgression.Termine ? 0 : CODE_ERREUR;
    }

    private static int Erreur(IRetourAvecErreur retour)
    {
        Prompt.ShowRetourAvecErreur(retour);
        return CODE_ERREUR;
    }

    /// <summary>
    /// What the server tells of the run: each model's start and end written, and the run's end handed on.
    /// </summary>
    private sealed class EcouteurETL : IServiceETLCallBack
    {
        internal TaskCompletionSource<EnumEtatProgression> Fin { get; } = new();

        public void CallBack_EtatETL(int idETL, string programId, string idModele, EnumEtatProgression etat, int nbModeleTotal, int nbModeleFini, int nbModeleEnCours, Jeton jeton, string idProgrammation, LogDetailErreur? logDetailErreur) { }

        public void CallBack_MettreAJourNombreLigne(int idETL, string programId, string idModele, MessageRessource message, int nbAjouted, int nbModified, int nbSupprimed, int nbtErreur, int nbWarning, string idProgrammation, Jeton jeton) { }

        public void CallBack_LancerETL(int idETL, string programId, Jeton jeton, string idProgrammation, DateTime lancement, string nomETL) { }

        public void CallBack_ETLTermined(int idETL, string programId, Jeton jeton, string idProgrammation, EnumEtatProgression etatProgressionEtl) => Fin.TrySetResult(etatProgressionEtl);

        public void CallBack_LancerModele(int idETL, string programId, string idModele, DateTime lancement, string idProgrammation, string nomModele, Jeton jeton) => Prompt.ShowInformation(nomModele);

        public void CallBack_ModeleTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, Jeton jeton) => Prompt.ShowInformation($"{idModele}: {etat}");

        public void CallBack_LancerMiseAJourIndex(int idETL, string programId, string idModele, string idProgrammation) { }

        public void CallBack_MiseAJourIndexTermined(int idETL, string programId, string idModele, EnumEtatProgression etat, string idProgrammation, string message, string detail) { }
    }
}
