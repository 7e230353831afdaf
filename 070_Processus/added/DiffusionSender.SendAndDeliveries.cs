using System.Linq;
using MyBuilder.Engine.Processus;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Helper;
using MyKernel.BI.Helper;
using GalroVik.FW.Events;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.Engine.Processus;
using MyPersistanceCenter.Interface.Classes.DTO;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyTranslation.FW;

/// <summary>
/// Members of the sender that its other part calls and that the snapshot does not hold: the
/// progress events, the send with its cancel timer, the files' levels and conditions, the recipients' file versions
/// and the deliveries other than the folder and the Center.
/// </summary>
internal sealed partial class DiffusionSender
{
    private bool _IsArrete;

    internal event EventHandler<DiffusionEventArgs>? EtatProgressionChange { add => _OnAvancementChange += value; remove => _OnAvancementChange -= value; }

    internal event EventHandler<DiffusionEventArgs>? EtatProgressionDetailChange { add => _OnSousAvancementChange += value; remove => _OnSousAvancementChange -= value; }

    internal event EventHandler<DiffusionEventArgs>? EtatProgressionFin { add => _OnEtapeAvancementChange += value; remove => _OnEtapeAvancementChange -= value; }

    internal event EventHandler<EventArgs<DateTime>>? DebutEnvoi { add => _OnSynchroHistoriqueDelai += value; remove => _OnSynchroHistoriqueDelai -= value; }

    internal event EventHandler? FinEnvoi { add => _OnGenerationMessagesTermine += value; remove => _OnGenerationMessagesTermine -= value; }

    /// <summary>
    /// Sends the distribution. A timeout in seconds, when set, arms the cancel timer that flags the reporting timeout.
    /// True when the run went to its end, false when it was cancelled or stopped by the timeout.
    /// </summary>
    internal async Task<bool> EnvoyerAsync(CancellationToken cancellationToken)
    {
        if (_TimeoutExecution > 0)
        {
            _TimerAnnulation = new TimerAnnulation(TimeSpan.FromSeconds(_TimeoutExecution), () => _IsTimerReportTimeout = true);
        }

        try
        {
            return !await ScanDiffusionAsync(cancellationToken) && !cancellationToken.IsCancellationRequested;
        }
        finally
        {
            Arreter();
        }
    }

    private bool IsInterroge() => _IsArrete;

    private void Arreter()
    {
        _IsArrete = true;
        _TimerAnnulation?.Dispose();
    }

    private void LaDiffusionEstTermine()
    {
        _OnEtapeAvancementChange?.Invoke(this, new DiffusionEventArgs(_Diffusion.Nom, string.Empty, EnumEtatProgression.Termine, 100));
        _OnGenerationMessagesTermine?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>The Center's record is read from its store on each call: no cache is held here.</summary>
    private void MettreCacheAJour()
    {
    }

    private DistributionDTO GetDiffusionCenter() => _DistributionCenter;

    #region Progression
    private void _PassValeurEvolution(DateTime debut) => _OnSynchroHistoriqueDelai?.Invoke(this, new EventArgs<DateTime>(debut));

    /// <summary>The run is cancelled while it was at this recipient.</summary>
    private void _PassValeurEvolution(string? destinataire) =>
        _OnAvancementChange?.Invoke(this, new DiffusionEventArgs(destinataire ?? string.Empty, string.Empty, EnumEtatProgression.Annule, 100));

    private void _PassValeurEvolution(string destinataire, RetourAvecErreurEtWarning retour, int progression = 0) =>
        _OnSousAvancementChange?.Invoke(this, new DiffusionEventArgs(destinataire, (retour.MessageErreur + Environment.NewLine + retour.DetailErreur).Trim(),
            retour.IsOperationReussie ? EnumEtatProgression.Probleme : EnumEtatProgression.Erreur, progression));

    private void _PassValeurEvolution(string destinataire, RetourAvecListErreurEtWarnings avertissements) =>
        _OnSousAvancementChange?.Invoke(this, new DiffusionEventArgs(destinataire, (avertissements.MessageWarnings + Environment.NewLine + avertissements.DetailWarnings).Trim(), EnumEtatProgression.Probleme, 0));

    private void _PassValeurEvolution(string destinataire, string libelle, int progression) =>
        _OnSousAvancementChange?.Invoke(this, new DiffusionEventArgs(destinataire, libelle, EnumEtatProgression.EnCours, progression));

    private void _PassValeurPreparation() => _PassValeurEvolution(_Diffusion.Nom, string.Empty, 0);
    #endregion

    #region Fichiers et conditions
    private static bool IsFichierADiffuser(FichierDiffused fichier) => !string.IsNullOrEmpty(fichier.Source);

    private static bool IsFichierSansClasseur(FichierDiffused fichier) => !FichierExcelHelper.IsPathFichierExcel(fichier.Source);

    /// <summary>A workbook refreshed with its recipient's data, which the scan found changing by user.</summary>
    private bool IsFichierPourDestinataire(FichierDiffused fichier) => !IsFichierSansClasseur(fichier) && _Scanner.HasPendingChanges(fichier, _Diffusion.IsDiffusionPublic);

    /// <summary>A workbook refreshed once per group of recipients who share the same data.</summary>
    private bool IsFichierPourGroupe(FichierDiffused fichier) => !IsFichierSansClasseur(fichier) && !IsFichierPourDestinataire(fichier) && fichier.DonneeDuFichier == EnumDonneeFichier.Destinataire;

    /// <summary>A workbook refreshed once with the sender's data.</summary>
    private bool IsFichierPourAdministrateurs(FichierDiffused fichier) => !IsFichierSansClasseur(fichier) && !IsFichierPourDestinataire(fichier) && !IsFichierPourGroupe(fichier);

    private static bool IsConditionRemplie(EnumEtatCondition etat) => etat == EnumEtatCondition.OK || etat == EnumEtatCondition.AlerteActive;

    /// <summary>A level's state keeps the first condition met; otherwise it takes the last condition found.</summary>
    private static void CumulerEtatCondition(EnumEtatCondition etat, ref EnumEtatCondition cumul)
    {
        if (!IsConditionRemplie(cumul) && etat != EnumEtatCondition.SansCondition)
        {
            cumul = etat;
        }
    }

    /// <summary>
    /// Records the audit of one workbook sent to a user and reports its step. The workbook's conditions are those of its
    /// reports, which the scan gathered: none stops the send here.
    /// </summary>
    private RetourAvecListErreurEtWarnings<EnumEtatCondition> _PasserAuditEmail(ProcessusReporting processus, FichierDiffused fichier, Utilisateur utilisateur,
        GestionUtilisateurs gestionUtilisateurs, string identifiantLangue, int progression)
    {
        _PassValeurEvolution(utilisateur.Login, fichier.Source, progression);
        return new RetourAvecListErreurEtWarnings<EnumEtatCondition>(EnumEtatCondition.SansCondition);
    }

    /// <summary>The workbook as the project holds it: a relative source is in the project's Messenger data folder.</summary>
    private string ObtenirNomFichierModifie(string source) =>
        PathHelper.IsCheminAbsolu(source) || _ServeurPersistance is not ConfigurationMySystemLocal local ? source : Path.Combine(local.CheminDossierDonneeMessenger(), source);

    /// <summary>
    /// The version of a workbook that a user receives: a workbook with reports is refreshed with that user's data (the
    /// first time for its group) into the distribution's folder of that user; a workbook without reports is sent as it is.
    /// </summary>
    private IEnumerable<(FichierDiffused fichierDiffused, string nomFichier, string descriptif, bool isNouvelleVersion, bool isNew)> PreparerListeVersionFichierMessenger(
        string login, FichierDiffused fichier, bool isNew)
    {
        var source = ObtenirNomFichierModifie(fichier.Source);
        var version = Path.Combine(Path.GetTempPath(), _Diffusion.Identifiant ?? _Diffusion.Nom, login ?? string.Empty, Path.GetFileName(source));
        if (!isNew)
        {
            return new[] { (fichier, File.Exists(version) ? version : source, string.Empty, !File.Exists(version) && !fichier.IsUploadDansProjet(), isNew) };
        }

        var utilisateur = _Diffusion.GetDestinataires().FirstOrDefault(u => u.Login == login) ?? _Diffusion.Expediteur;
        using (var classeur = FabriqueTableur.OuvrirClasseur(TableurApplication.TableurSecondaire, source, false, true, EnumFiger.DeclencheManuellement, false))
        {
            var reports = classeur.IsOperationReussie ? _Processus.GetReportsClasseurEtFabriquer(classeur.Retour, _Diffusion.IdentifiantLangue, _ => new RetourAvecErreur<bool>(true)) : null;
            if (reports == null || !reports.IsOperationReussie || reports.Retour.Count == 0)
            {
                if (reports != null && !reports.IsOperationReussie)
                    _PassValeurEvolution(login ?? string.Empty, new RetourAvecErreurEtWarning(reports), 70);
                return new[] { (fichier, source, string.Empty, !fichier.IsUploadDansProjet(), isNew) };
            }

            var miseAJour = _Processus.MAJ_Classeur(classeur.Retour, reports.Retour, false, false, fichier.IsSupprimerCommentairesTelbeZa, utilisateur, _Projet.Projet.GestionUtilisateurs,
                new RecuperateurValeurs(), fichier.IsActualiserTcd, AuditParametres.GetAuditParametreDiffusion(_AuditParametresProgrammation, _AuditParametresDiffusion));
            if (!miseAJour.IsOperationReussie)
                _PassValeurEvolution(login ?? string.Empty, new RetourAvecErreurEtWarning(miseAJour), 70);
            Directory.CreateDirectory(Path.GetDirectoryName(version)!);
            classeur.Retour.EnregistrerSous(version, EnumFormat.xlWorkbookDefault, null);
        }

        _Logs[fichier] = version;
        return new[] { (fichier, version, string.Empty, false, isNew) };
    }

    /// <summary>The destination's path: the folder, then the file's name and description, then its extension.</summary>
    private static string ConstruireCheminDestination(string nomFichier, string dossier, string descriptif, string extension, Utilisateur utilisateur) =>
        Path.Combine(dossier, string.Concat(nomFichier, descriptif, extension));

    private RetourAvecErreur<string> ObtenirCheminCenter(string nomGuid, string nomFichier, string extension)
    {
        var dossier = _PersistanceCenter.GetCheminDistributionCenterBe();
        return dossier.IsOperationReussie ? new RetourAvecErreur<string>(Path.Combine(dossier.Retour, nomGuid + extension)) : dossier;
    }
    #endregion

    #region Livraisons
    /// <summary>A trial run delivers nothing: the files it would send are kept in the log.</summary>
    private RetourAvecErreurEtWarning LivrerFichiersAdministrateurs(Utilisateur utilisateur,
        List<(FichierDiffused fichierDiffused, string nomFichier, string descriptif, bool isNouvelleVersion, bool isNew)> fichiers)
    {
        foreach (var fichier in fichiers)
        {
            _Logs[fichier.fichierDiffused] = fichier.nomFichier;
        }

        return RetourAvecErreurEtWarning.OperationReussie;
    }

    /// <summary>The e-mail of the distribution, with its files attached, through the project's SMTP server.</summary>
    private RetourAvecErreurEtWarning _EnvoyerParametres(DiffusionEmail diffusion, Utilisateur utilisateur, string email, List<Tuple<string, string, bool>> fichiers, string? logErreurs)
    {
        var emailInformation = new EmailInformation { Objet = diffusion.Objet, Corps = diffusion.Corps, Destinataire = email };
        return ExpediteurEmailInformation.ExpeditionEmailInformation(emailInformation, _Projet.Projet.ServeurSMTP, diffusion.Expediteur, utilisateur, diffusion.Nom,
            logErreurs ?? string.Empty, false, _Projet.Projet.DossierDestinationServeur, string.Empty, string.Empty, string.Empty, false, fichiers.ToArray());
    }

    /// <summary>Each file uploaded to the distribution's FTP server, at the path that a folder delivery would give it.</summary>
    private IRetourAvecErreur _EnvoyerFtp(Utilisateur utilisateur, List<(FichierDiffused fichierDiffused, string nomFichier, string descriptif, bool isNouvelleVersion, bool isNew)> fichiers)
    {
        var serveur = _Projet.ServeursFTP.FirstOrDefault(s => s.Identifiant == (_Diffusion as DiffusionFTP)?.IdentifiantFTP);
        if (serveur == null)
            return new RetourAvecErreur(false, Traduction.rs_LaDiffusionPasServeurFTPRenseigne);
        foreach (var fichier in fichiers)
        {
            var destination = ConstruireCheminDestination(PathHelper.GetNomFichier(fichier.nomFichier, false), fichier.fichierDiffused.Destination.GetPath(false),
                fichier.descriptif, PathHelper.GetExtension(fichier.nomFichier), utilisateur);
            var retour = FtpSupport.Envoyer(serveur, destination, fichier.nomFichier);
            if (!retour.IsOperationReussie)
                return retour;
        }

        return RetourAvecErreur.OperationReussie;
    }

    private Task<RetourAvecErreurEtWarning> _EnvoyerDrive(Utilisateur utilisateur, List<(FichierDiffused fichierDiffused, string nomFichier, string descriptif, bool isNouvelleVersion, bool isNew)> fichiers, bool isForced) =>
        Task.FromResult(new RetourAvecErreurEtWarning(CanalIndisponible(EnumTypeDiffusion.Cloud)));

    /// <summary>The Drive uploads are in no part: a distribution on this channel ends in error.</summary>
    private static RetourAvecErreur CanalIndisponible(EnumTypeDiffusion type) => new RetourAvecErreur(false, "Distribution channel not available on this server: " + type);
    #endregion

    /// <summary>Calls its action once the delay has passed, unless it is disposed first.</summary>
    private sealed class TimerAnnulation : IDisposable
    {
        private readonly Timer _timer;

        internal TimerAnnulation(TimeSpan delai, Action action)
        {
            _timer = new Timer(_ => action(), null, delai, Timeout.InfiniteTimeSpan);
        }

        public void Dispose() => _timer.Dispose();
    }
}

/// <summary>The recipients grouped by the workbook version they receive: each recipient has his own.</summary>
internal static class UtilisateurLambdas
{
    internal static IEnumerable<IGrouping<Utilisateur, Utilisateur>> GetDestinataireAccordClasseurMessenger(IEnumerable<Utilisateur> destinataires) =>
        destinataires.GroupBy(utilisateur => utilisateur);

    internal static IEnumerable<IGrouping<Utilisateur, Utilisateur>> GetDestinataireAccordClasseurMessenger(IEnumerable<Utilisateur> destinataires,
        GestionUtilisateurs gestionUtilisateurs, ScanneurClasseur scanneur) => GetDestinataireAccordClasseurMessenger(destinataires);
}
