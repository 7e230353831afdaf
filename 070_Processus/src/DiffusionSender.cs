/*
 * Runs one distribution from start to finish. It checks the distribution, scans each requested
 * workbook, and groups the recipients. It then runs audit and condition checks at three levels:
 * files for administrators under the sender, files per recipient group, and files per individual
 * recipient. For each recipient whose combined condition state allows it, it builds the list of
 * file tuples and sends them through the channel matching the distribution type, then may send an
 * information email. The scanner, the reporting process and the audit recipient list are shared
 * across these steps. For centre distributions, the centre record built in the constructor is
 * filled during upload and saved once at the end.
 */
using System.Linq;
using MyBuilder.Engine.Processus;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Events;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Streaming;
using MyKernel.Engine.Moteur;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.Engine.Processus;
using MyPersistanceCenter.Interface;
using MyPersistanceCenter.Interface.Classes.DTO;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

internal sealed partial class DiffusionSender
{
    /// <summary>
    /// Holds the requested files, recipients, sender, type, language and email settings that drive
    /// every step of the run.
    /// </summary>
    private readonly DiffusionLocal _Diffusion;

    private readonly ManagerReportExpedition _ManagerReportExpedition;

    private readonly ConfigurationMySystemBase _ServeurPersistance;

    private readonly ProjetMessenger _Projet;

    private readonly Audit _AuditMessenger;

    private readonly AuditParametresProgrammation _AuditParametresProgrammation;

    private readonly AuditParametresDiffusion _AuditParametresDiffusion;

    /// <summary>
    /// When true, each recipient's files go through LivrerFichiersAdministrateurs synchronously;
    /// otherwise they go through the awaited per-type dispatch in
    /// LivrerLesFichiersAUnAdministrateur.
    /// </summary>
    private readonly bool _IsAttent;

    /// <summary>
    /// Passed unchanged to the ProcessusReporting created at the start of each scan run.
    /// </summary>
    private readonly int _TimeoutExecution;

    /// <summary>
    /// Built once per sender, so scan results from the first phase are still available when
    /// recipients are grouped and pending changes are checked later.
    /// </summary>
    private readonly ScanneurClasseur _Scanner;

    private readonly Dictionary<FichierDiffused, string> _Logs;

    /// <summary>
    /// Replaced by a new instance on every ScanDiffusionAsync call and handed to every audit call
    /// of that run.
    /// </summary>
    private ProcessusReporting _Processus;

    private TimerAnnulation _TimerAnnulation;

    /// <summary>
    /// Decides how errors are handled during a scan: when set, the first reported error calls
    /// Arreter and the scan returns true; when clear, errors are only reported and processing goes
    /// on.
    /// </summary>
    private bool _IsTimerReportTimeout;

    private readonly IPersistanceCenter _PersistanceCenter;

    private readonly string _UrlJalriNiaFrontOffice;

    /// <summary>
    /// Set only for CenterBE distributions, either from the persistence centre or as a new record.
    /// _EnvoyerCloud adds file and recipient entries to its executions before it is saved at the
    /// end of the scan.
    /// </summary>
    private readonly DistributionDTO _DistributionCenter;

    private readonly EspionGC _EspionGC;

    /// <summary>
    /// Not assigned in the code shown here.
    /// </summary>
    private string _Descriptif;
    #region Evénement

    private EventHandler<DiffusionEventArgs>? _OnAvancementChange;

    private EventHandler<DiffusionEventArgs>? _OnSousAvancementChange;
    
    private EventHandler<DiffusionEventArgs>? _OnEtapeAvancementChange;

    private EventHandler<EventArgs<DateTime>>? _OnSynchroHistoriqueDelai;

    private EventHandler? _OnGenerationMessagesTermine;

    #endregion

    /// <summary>
    /// Stores the collaborators and builds the per-distribution helpers (audit parameters, scanner,
    /// persistence centre). For centre distributions it also loads or creates the centre record.
    /// </summary>
    internal DiffusionSender(DiffusionLocal diffusion, ManagerReportExpedition managerReportExpedition,
        ConfigurationMySystemBase serveurPersistance, ProjetMessenger projet, Audit auditMessenger,
        AuditParametresProgrammation auditParametresProgrammation, bool isAttent, int timeoutExecution, string urlJalriNiaFrontOffice)
    {
        // Created first, with activation taken from whether the matching diagnostic journal entry
        // is enabled.
        _EspionGC = EspionGC.Creer(this,
            EnumLogHelper.IsActived(EnumJournalDiagnostic.MessengerDiffusionLocalClassOneFinalisation));
        _Diffusion = diffusion;
        _ManagerReportExpedition = managerReportExpedition;
        _ServeurPersistance = serveurPersistance;
        _Projet = projet;
        _AuditMessenger = auditMessenger;
        _AuditParametresProgrammation = auditParametresProgrammation;
        // Audit parameters are keyed by the distribution's identifier and name and later merged
        // with the programming parameters when the audit is recorded.
        _AuditParametresDiffusion = new AuditParametresDiffusion(diffusion.Identifiant, diffusion.Nom);
        _IsAttent = isAttent;
        _TimeoutExecution = timeoutExecution;
        _Logs = new Dictionary<FichierDiffused, string>();
        // The scanner receives ObtenirNomFichierModifie as a callback, so it resolves file names
        // the same way the delivery step does later.
        _Scanner = new ScanneurClasseur(ObtenirNomFichierModifie, _ManagerReportExpedition,
            EnumEtatScanneur.ScanneurMessenger);
        _PersistanceCenter = FabriquePersistanceCenter.Fabriquer(_ServeurPersistance, projet.Projet.Nom);
        _UrlJalriNiaFrontOffice = urlJalriNiaFrontOffice;
        // Only CenterBE distributions touch the centre record; for other types _DistributionCenter
        // stays unassigned.
        if (diffusion.Type == EnumTypeDiffusion.CenterBE)
        {
            var result= _PersistanceCenter.GetDiffusionCenterById(diffusion.Identifiant);
            if (result.TryGetRetour(out var diffusionCenter))
            {
                _DistributionCenter = diffusionCenter;
                // Keeps the loaded record's description in line with the local distribution, so
                // the save at the end of the scan carries the current description.
                if (this.GetDiffusionCenter().Description != _Diffusion.Description)
                {
                    this.GetDiffusionCenter().Description = _Diffusion.Description;
                }
            }
            else
            {
                // When the lookup fails, a fresh record is built from the local name, description
                // and identifier instead.
                _DistributionCenter = new DistributionDTO(_Diffusion.Nom,_Diffusion.Description, _Diffusion.Identifiant);
                return;
            }
        }
    }

    #region Diffusion dossier
    /// <summary>
    /// Sends each tuple's file to a network folder through one streaming client, one file at a
    /// time. The tuple's second item is the source path, the third is the descriptive text used in
    /// the destination path, and the fourth is the new-version flag that decides impersonation. Any
    /// exception becomes an error result.
    /// </summary>
    private async Task<IRetourAvecErreur> _EnvoyerDossier(Utilisateur utilisateur,
        List<(FichierDiffused fichierDiffused, string nomFichier, string descriptif, bool isNouvelleVersion, bool isNew)> valueTuples)
    {
        try
        {
            // The principal secondary-server configuration takes precedence when set; otherwise
            // the configured persistence server is used.
            var serveurPersistance = ControleurServeurSecondaire.ServeurPrincipal ?? _ServeurPersistance;
            using var streamingClient = new StreamingClient(serveurPersistance, _Projet.Projet.Nom);
            foreach (var fileTuple in valueTuples)
            {
                var fichierDiffused = fileTuple.Item1;
                var sourcePath = fileTuple.Item2;
                Func<Task<IRetourAvecErreur>> envoi = async () =>
                {
                    var nomFichier = PathHelper.GetNomFichier(sourcePath, false);
                    var extension = PathHelper.GetExtension(sourcePath);
                    var destination = ConstruireCheminDestination(nomFichier, fichierDiffused.Destination.GetPath(false),
                        fileTuple.Item3, extension, utilisateur);
                    string? ancienFichier = null;
                    // With the Deplacer policy, a second path built the same way under
                    // PathAncienFichier is passed as the old-file argument. For other policies
                    // that argument stays null.
                    if (fichierDiffused.GestionFichierExistant == EnumFichierExistant.Deplacer)
                    {
                        ancienFichier = ConstruireCheminDestination(nomFichier, fichierDiffused.PathAncienFichier.GetPath(false),
                            fileTuple.Item3, extension, utilisateur);
                    }

                    // The source stream stays open only for the length of one DiffuserFichier call
                    // and is disposed before the next file.
                    await using (var stream = FileHelper.OuvrirFichierLecture(sourcePath))
                    {
                        var infoFichier = new InfoFichierDiffused(stream, destination, ancienFichier,
                            _Projet.Projet.IdentifiantConnexion);
                        var retour = await streamingClient.DiffuserFichier(infoFichier);
                        if (!retour.IsOperationReussie)
                        {
                            return new RetourAvecErreur(retour.IsOperationReussie, retour.MessageErreur, retour.DetailErreur, false, null);
                        }
                    }

                    return RetourAvecErreur.OperationReussie;
                };
                // New-version files are those read from their raw source path (see the non-Excel
                // branch in ScanDiffusionAsync). Their send runs wrapped by the impersonator under
                // the project's connection identifier.
                if (fileTuple.Item4)
                {
                    envoi = Impersonator.Impersonner(envoi, _Projet.Projet.IdentifiantConnexion);
                }

                // The first failing file ends the loop and its result is returned. Files already
                // sent stay sent, and later files are not attempted.
                var result = await envoi();
                if (!result.IsOperationReussie)
                {
                    return result;
                }
            }

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur(ex, true);
        }
    }
    #endregion

    #region Préparation et scan version fichiers
    /// <summary>
    /// Drives the whole run in phases: validation, workbook scan, recipient grouping, administrator
    /// audits, group audits, and then per-user audits followed by delivery. It returns true only
    /// when an error stops the run because _IsTimerReportTimeout is set. Cancellation, or
    /// IsInterroge returning true, reports progress and returns false, as does normal completion.
    /// </summary>
    private async Task<bool> ScanDiffusionAsync(CancellationToken cancellationToken)
    {
        // Progress starts with the current time before any check, so the start is recorded even if
        // validation fails.
        _PassValeurEvolution(DateTime.Now);
        var iRetourAvecErreur = _Diffusion.IsValide();
        if (!iRetourAvecErreur.IsOperationReussie)
        {
            // A validation failure is reported at 100 but does not stop the run unless the timeout
            // flag is set. The same result is later passed to the audit as its error flag.
            _PassValeurEvolution(string.Empty, new RetourAvecErreurEtWarning(iRetourAvecErreur), 100);
            if (_IsTimerReportTimeout)
            {
                Arreter();
                return true;
            }
        }

        _PassValeurPreparation();
        // Only files accepted by IsFichierADiffuser take part in scanning, auditing and grouping;
        // the delivery loop further down iterates the full list.
        var listeFichiersDemandes = _Diffusion.ListeFichierDiffused.Where(IsFichierADiffuser).ToList();
        foreach (var fichierAScanner in listeFichiersDemandes)
        {
            if (IsInterroge() || cancellationToken.IsCancellationRequested)
            {
                _PassValeurEvolution(null);
                return false;
            }

            // A file counts as failed either when the scan itself fails or when its workbook
            // information holds errors. In the second case, only the first error is reported.
            var retourScan = _Scanner.ScannerClasseur(fichierAScanner, _Diffusion.IdentifiantLangue,
                _Projet.Projet.IdentifiantConnexion, null);
            var isEnErreur = false;
            if (!retourScan.IsOperationReussie)
            {
                isEnErreur = true;
                _PassValeurEvolution(string.Empty, new RetourAvecErreurEtWarning(retourScan), 100);
            }

            if (!isEnErreur)
            {
                var informationsClasseur = _Scanner.GetInformationsClasseur(fichierAScanner);
                if (informationsClasseur.GetListeErreurs().Count > 0)
                {
                    isEnErreur = true;
                    _PassValeurEvolution(string.Empty,
                        new RetourAvecErreurEtWarning(informationsClasseur.GetListeErreurs().First()), 100);
                }
            }

            if (isEnErreur && _IsTimerReportTimeout)
            {
                Arreter();
                return true;
            }
        }

        var destin = _Diffusion.GetDestinataires().ToList();
        List<IGrouping<Utilisateur, Utilisateur>> groupByDestinataire;
        // A public distribution, or one with no recipients, is reduced to one synthetic user in a
        // one-element grouping, so the group and user loops run exactly once.
        if (_Diffusion.IsDiffusionPublic || destin.Count == 0)
        {
            var globalisation = new List<Utilisateur>
                { new Utilisateur(_Projet.Projet, _Projet.Projet.GestionUtilisateurs, TextResources.rc(-1519980875)) };
            groupByDestinataire =
                globalisation.GroupBy(x => x).ToList();
        }
        else if (listeFichiersDemandes.All(IsFichierSansClasseur))
        {
            groupByDestinataire = UtilisateurLambdas.GetDestinataireAccordClasseurMessenger(destin).ToList();
        }
        else
        {
            groupByDestinataire =
                UtilisateurLambdas.GetDestinataireAccordClasseurMessenger(destin, _Projet.Projet.GestionUtilisateurs, _Scanner).ToList();
        }

        _Processus = new ProcessusReporting(_ManagerReportExpedition, _AuditMessenger, _TimeoutExecution);
        // Condition states start at SansCondition and are combined through CumulerEtatCondition.
        // This one covers the administrator-level files and is shared by every recipient.
        var etatRemplissageAllFichier = EnumEtatCondition.SansCondition;
        // The filter is lazy and is evaluated as the loop below runs.
        var filesEnvoyeAuxAdministrateurs = listeFichiersDemandes.Where(IsFichierPourAdministrateurs);

        foreach (var fichierDemandeADiffuser in filesEnvoyeAuxAdministrateurs)
        {
            if (IsInterroge() || cancellationToken.IsCancellationRequested)
            {
                _PassValeurEvolution(null);
                return false;
            }

            var descriptif = string.Concat(Traduction.Espace, _Diffusion.Expediteur.Prenom, Traduction.Espace, _Diffusion.Expediteur.NomUtilisateur, Traduction.PointFinSansRC);
            
            // The audit recipient list is reset before every audit call: all recipients here, the
            // group (plus sender when copied) below, then the single user.
            _AuditMessenger.SetDestinataire(destin);
            // Administrator-level audits run under the sender, with progress step 20; groups use
            // 40 and individual users 60.
            var retour = _PasserAuditEmail(_Processus, fichierDemandeADiffuser, _Diffusion.Expediteur, _Projet.Projet.GestionUtilisateurs, _Diffusion.IdentifiantLangue, 20);
            if (!retour.IsOperationReussie)
            {
                _PassValeurEvolution(descriptif, new RetourAvecErreurEtWarning(retour), 20);
                if (_IsTimerReportTimeout)
                {
                    Arreter();
                    return true;
                }
            }

            // Warnings are reported even when the audit succeeded, in addition to any error report
            // above.
            if (retour.Warnings.Any())
            {
                _PassValeurEvolution(descriptif, retour);
            }

            CumulerEtatCondition(retour.Retour, ref etatRemplissageAllFichier);
        }

        // True only until the first user of the whole run has been processed. It is passed as the
        // forced flag to the per-type dispatch, which uses it for the cloud drive channel.
        var isPremierEnvoi = true;

        foreach (var groupeDestinataire in groupByDestinataire)
        {
            // Reset for each group, so one group's condition results never affect another group.
            var etatRemplissageGroupe = EnumEtatCondition.SansCondition;

            foreach (var file in listeFichiersDemandes.Where(IsFichierPourGroupe))
            {
                var destinationGroupe = string.Join(TextResources.rc(-1519980845), groupeDestinataire.Select(x => x.Login));
                if (IsInterroge() || cancellationToken.IsCancellationRequested)
                {
                    _PassValeurEvolution(destinationGroupe);
                    return false;
                }

                var destinatairesGroupe = groupeDestinataire.ToList();
                // A file flagged for a copy to the sender adds the sender only to this audit's
                // recipient list, not to the group itself.
                if (file.IsEnvoiCopieExpediteur)
                {
                    destinatairesGroupe.Add(_Diffusion.Expediteur);
                }
                _AuditMessenger.SetDestinataire(destinatairesGroupe);
                var result = _PasserAuditEmail(_Processus, file, groupeDestinataire.Key, _Projet.Projet.GestionUtilisateurs, _Diffusion.IdentifiantLangue, 40);
                if (!result.IsOperationReussie)
                {
                    _PassValeurEvolution(destinationGroupe, new RetourAvecErreurEtWarning(result), 40);
                    if (_IsTimerReportTimeout)
                    {
                        Arreter();
                        return true;
                    }
                }

                if (result.Warnings.Any())
                {
                    _PassValeurEvolution(destinationGroupe, result);
                }

                CumulerEtatCondition(result.Retour, ref etatRemplissageGroupe);
            }

            // Marks the first user in the group that actually gets a delivery; the non-Excel and
            // non-pending tuples built for that user carry IsNew true.
            var isPremierDuGroupe = true;
            foreach (var utilisateur in groupeDestinataire)
            {
                var etatRemplissageUtilisateur = EnumEtatCondition.SansCondition;
                // Public distributions label progress with the login; others use first name and
                // name.
                var destination =_Diffusion.IsDiffusionPublic ? string.Concat(Traduction.Espace, utilisateur.Login, Traduction.Espace) : string.Concat(Traduction.Espace,
                    utilisateur.Prenom, Traduction.Espace,
                    utilisateur.NomUtilisateur, Traduction.PointFinSansRC);

                foreach (var fichierDiffusedBase in listeFichiersDemandes.Where(IsFichierPourDestinataire))
                {
                    if (IsInterroge() || cancellationToken.IsCancellationRequested)
                    {
                        _PassValeurEvolution(destination);
                        return false;
                    }

                    _AuditMessenger.SetDestinataire(utilisateur);
                    var retourUtilisateur = _PasserAuditEmail(_Processus, fichierDiffusedBase, utilisateur, _Projet.Projet.GestionUtilisateurs, _Diffusion.IdentifiantLangue, 60);
                    if (!retourUtilisateur.IsOperationReussie)
                    {
                        _PassValeurEvolution(destination, new RetourAvecErreurEtWarning(retourUtilisateur), 60);
                        if (_IsTimerReportTimeout)
                        {
                            Arreter();
                            return true;
                        }
                    }

                    if (retourUtilisateur.Warnings.Any())
                    {
                        _PassValeurEvolution(destination, retourUtilisateur);
                    }

                    CumulerEtatCondition(retourUtilisateur.Retour, ref etatRemplissageUtilisateur);
                }

                // Delivery happens when all three levels stayed SansCondition, or when
                // IsConditionRemplie holds for at least one level. Example: administrator and
                // group states are SansCondition and the user state is one where
                // IsConditionRemplie is false. Not all three are SansCondition and none is met, so
                // this user is skipped.
                var etatsCondition = new List<EnumEtatCondition>
                    { etatRemplissageAllFichier, etatRemplissageGroupe, etatRemplissageUtilisateur };
                if (etatsCondition.All(x => x == EnumEtatCondition.SansCondition) || etatsCondition.Any(IsConditionRemplie))
                {
                    var fichierParaValue = new List<(FichierDiffused fichierDiffused, string nomFichier, string descriptif, bool isNouvelleVersion, bool isNew)>();
                    // Builds the tuples from every file of the distribution, not only the filtered
                    // requested list.
                    foreach (var file in _Diffusion.ListeFichierDiffused)
                    {
                        // Non-Excel files not yet uploaded to the project are sent from their
                        // source path as a new version. Uploaded ones go through
                        // ObtenirNomFichierModifie and are flagged as not a new version.
                        if (!FichierExcelHelper.IsPathFichierExcel(file.Source))
                        {
                            var isNouvelleVersion = !file.IsUploadDansProjet();
                            string path;
                            if (isNouvelleVersion)
                            {
                                path = file.Source;
                            }
                            else
                            {
                                path = ObtenirNomFichierModifie(file.Source);
                            }

                            var valeur = (FichierDiffused: file, nomFichier: path, descriptif: string.Empty, isNouvelleVersion, IsNew: isPremierDuGroupe);
                            fichierParaValue.Add(valeur);
                        }
                        else if (_Scanner.HasPendingChanges(file, _Diffusion.IsDiffusionPublic))
                        {
                            fichierParaValue.AddRange(PreparerListeVersionFichierMessenger(utilisateur.Login, file, true));
                        }
                        else if (file.DonneeDuFichier == EnumDonneeFichier.Destinataire)
                        {
                            fichierParaValue.AddRange(PreparerListeVersionFichierMessenger(groupeDestinataire.Key.Login, file, isPremierDuGroupe));
                        }
                        else
                        {
                            fichierParaValue.AddRange(PreparerListeVersionFichierMessenger(_Diffusion.Expediteur.Login, file, isPremierDuGroupe));
                        }
                    }

                    // Cleared after the first qualifying user. Later users in the same group reuse
                    // the group-level files with IsNew false, which makes _EnvoyerCloud skip the
                    // upload for them.
                    isPremierDuGroupe = false;
                    _PassValeurEvolution(destination, Traduction.rs_EnvoiDeLaDiffusion, 80);
                    if (IsInterroge() || cancellationToken.IsCancellationRequested)
                    {
                        _PassValeurEvolution(utilisateur.Login);
                        return false;
                    }

                    // Only a result other than OperationReussie is reported at step 80, so
                    // warnings from delivery are reported too.
                    RetourAvecErreurEtWarning resultLivraison;
                    if (_IsAttent)
                    {
                        resultLivraison = LivrerFichiersAdministrateurs(utilisateur, fichierParaValue);
                    }
                    else
                    {
                        resultLivraison = await LivrerLesFichiersAUnAdministrateur(utilisateur, fichierParaValue, isPremierEnvoi,
                            cancellationToken);
                    }

                    if (resultLivraison.Resultat != EnumRetour.OperationReussie)
                    {
                        _PassValeurEvolution(destination, resultLivraison, 80);
                        if (_IsTimerReportTimeout)
                        {
                            Arreter();
                            return true;
                        }
                    }
                }

                // Cleared after every user, whether or not that user received files.
                isPremierEnvoi = false;
            }
        }

        // After all groups, the audit recipient list is set back to all recipients, and one audit
        // is recorded for the run. Its error flag is the earlier validation failure.
        _AuditMessenger.SetDestinataire(destin);
        _AuditMessenger.EnregistrerAuditDiffusionProgrammation(!iRetourAvecErreur.IsOperationReussie, AuditParametres.GetAuditParametreDiffusion(_AuditParametresProgrammation, _AuditParametresDiffusion));
        LaDiffusionEstTermine();
        Arreter();
        // For centre distributions, the record filled during uploads is saved. The cache is
        // refreshed only when that save succeeds.
        if (_Diffusion.Type == EnumTypeDiffusion.CenterBE && _PersistanceCenter.EnregistrerDiffusionCenter(GetDiffusionCenter()).IsOperationReussie)
        {
            MettreCacheAJour();
        }

        return false;
    }
    #endregion

    #region Diffusion
    /// <summary>
    /// Uploads files to the distribution centre and records them on the recipient's execution. A
    /// new file gets a unique name made from the distribution name, the file name and a GUID, plus
    /// the extension. A file that is not new reuses the GUID of the entry with the same centre path
    /// and version already on the recipient's execution.
    /// </summary>
    private async Task<IRetourAvecErreur> _EnvoyerCloud(Utilisateur utilisateur,
        List<(FichierDiffused fichierDiffused, string nomFichier, string descriptif, bool isNouvelleVersion, bool isNew)> valueTuples)
    {
        try
        {
            // Same server choice as the folder channel: principal secondary server if set,
            // otherwise the configured one.
            var serveurPersistance = ControleurServeurSecondaire.ServeurPrincipal ?? _ServeurPersistance;
            using var streamingClient = new StreamingClient(serveurPersistance, _Projet.Projet.Nom);
            foreach (var valueTuple in valueTuples)
            {
                var fichierDiffused = valueTuple.Item1;
                var sourcePath = valueTuple.Item2;
                var fileName = valueTuple.Item3;
                var isNew = valueTuple.Item5;
                // The cast assumes every file of a centre distribution is a
                // FichierDiffusedCenterBE.
                var centerFile = (FichierDiffusedCenterBE)fichierDiffused;
                // The user's execution is matched on creator identifier. When none exists, a new
                // file is still uploaded, but no file or recipient entry is recorded.
                var executionDto = GetDiffusionCenter().Executions.FirstOrDefault(x =>
                    x.CreateurId == utilisateur.Identifiant);
                var extension = PathHelper.GetExtension(sourcePath);
                string? fileGuid;
                // A file that is not new is matched on both centre path and version number. If
                // nothing matches, fileGuid stays null.
                if (!isNew)
                {
                    fileGuid = executionDto?.Files.FirstOrDefault(x =>
                        x.PathCenter == centerFile.Destination.GetPath(false) && x.Version == centerFile.NumeroVersion)?.FileGuid;
                }
                else
                {
                    fileGuid = string.Concat(
                        $"{_Diffusion.Nom}{Traduction.Underscore}{PathHelper.GetNomFichier(sourcePath, false)}{Traduction.Underscore}{Guid.NewGuid()}",
                        extension);
                }

                // The upload and file-record step runs only for new files. For reused files, only
                // the recipient entry below is added.
                Func<Task<RetourAvecErreur>> envoi = async () =>
                {
                    // The centre path is derived from the GUID name without its extension, the
                    // descriptive text and the extension. A failure is returned before any stream
                    // is opened.
                    var cheminCenter = ObtenirCheminCenter(PathHelper.GetNomFichier(fileGuid, false), fileName, extension);
                    if (!cheminCenter.IsOperationReussie)
                    {
                        return new RetourAvecErreur(cheminCenter.IsOperationReussie, cheminCenter.MessageErreur, cheminCenter.DetailErreur, false, null);
                    }

                    await using (var stream = FileHelper.OuvrirFichierLecture(sourcePath))
                    {
                        var infoFichier = new InfoFichierDiffused(stream, cheminCenter.Retour, null,
                            _Projet.Projet.IdentifiantConnexion);
                        var retour = await streamingClient.DiffuserFichier(infoFichier);
                        if (!retour.IsOperationReussie)
                        {
                            return new RetourAvecErreur(retour.IsOperationReussie, retour.MessageErreur, retour.DetailErreur, false, null);
                        }
                    }

                    if (executionDto != null)
                    {
                        // The displayed file name is built from the file's name template, with
                        // Date and Time given as the variable list, and the original extension
                        // appended.
                        var nomFichierCenter = EnumVariablesHelper.TraiterChaineAvecVariables(
                            fichierDiffused.NomDuFichier, utilisateur, _Diffusion.Nom, PathHelper.GetNomFichier(sourcePath, false),
                            string.Empty, DateTime.Now, true, _Projet.Projet.DossierDestinationServeur, null,
                            centerFile.NumeroVersion, string.Empty,
                            new List<EnumVariables> { EnumVariables.Date, EnumVariables.Time });

                        var fileDto = new FileDTO()
                        {
                            FileGuid = fileGuid,
                            FileName = string.Concat(nomFichierCenter, extension),
                            PathCenter = centerFile.Destination.GetPath(false),
                            Description = centerFile.DescriptionVersion,
                            Version = centerFile.NumeroVersion
                        };
                        executionDto.Files.Add(fileDto);
                    }

                    return RetourAvecErreur.OperationReussie;
                };

                if (isNew)
                {
                    var sendFileResult = await envoi();
                    if (!sendFileResult.IsOperationReussie)
                    {
                        return sendFileResult;
                    }
                }

                if (executionDto != null)
                {
                    // The file entry is looked up again by GUID, so both a just-uploaded file and
                    // an earlier reused one get the recipient entry.
                    var fileDto = executionDto.Files.FirstOrDefault(x => x.FileGuid == fileGuid);
                    // Public distributions record no per-recipient entries; for others each
                    // recipient is added with IsNew set to true.
                    if (fileDto is not null && !_Diffusion.IsDiffusionPublic)
                    {
                        var recipientFileDto = new RecipientFileDTO
                        {
                            Login = utilisateur.Login, UserId = utilisateur.Identifiant
                            , IsNew = true
                        };
                        fileDto.RecipientFiles.Add(recipientFileDto);
                    }
                }
            }

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// Sends one recipient's files through the channel matching the distribution type, then may
    /// send an information email. Delivery errors return at once. Warnings do not stop the email
    /// step, but when an email is sent, its result is returned in place of the delivery result.
    /// </summary>
    private async Task<RetourAvecErreurEtWarning> LivrerLesFichiersAUnAdministrateur(Utilisateur userLocal,
        List<(FichierDiffused fichierDiffused, string nomFichier, string descriptif, bool isNouvelleVersion, bool IsNew)> listeFichierAssocie,
        bool isForced, CancellationToken cancellationToken)
    {
        RetourAvecErreurEtWarning retourAvecErreurEtWarning;
        switch (_Diffusion.Type)
        {
            case EnumTypeDiffusion.CenterBE:
                retourAvecErreurEtWarning = new RetourAvecErreurEtWarning(await _EnvoyerCloud(userLocal, listeFichierAssocie));
                break;
            case EnumTypeDiffusion.ReseauLocal:
                retourAvecErreurEtWarning = new RetourAvecErreurEtWarning(await _EnvoyerDossier(userLocal, listeFichierAssocie));
                break;
            case EnumTypeDiffusion.Email:
                // For email distributions, each entry holds the file path, a display name built
                // from the name template plus the extension, and the tuple's fourth item (its
                // new-version flag).
                var destin = new List<Tuple<string, string, bool>>();
                foreach (var valueTuple in listeFichierAssocie)
                {
                    var fichierDiffused = valueTuple.Item1;
                    var nomFichier = valueTuple.Item2;
                    var isNew = valueTuple.Item4;
                    var extension = PathHelper.GetExtension(nomFichier);
                    var description = string.Concat(EnumVariablesHelper.TraiterChaineAvecVariables(fichierDiffused.NomDuFichier, userLocal,
                        _Diffusion.Nom, PathHelper.GetNomFichier(nomFichier, false), string.Empty, DateTime.Now, true,
                        _Projet.Projet.DossierDestinationServeur, null, string.Empty, string.Empty, new List<EnumVariables>()), extension);
                    destin.Add(Tuple.Create(nomFichier, description, isNew));
                }

                // Goes through an object cast so the local distribution can be treated as a
                // DiffusionEmail.
                retourAvecErreurEtWarning = _EnvoyerParametres((DiffusionEmail)(object)_Diffusion, userLocal, userLocal.Email, destin, null);
                break;
            case EnumTypeDiffusion.ServeurFTP:
                retourAvecErreurEtWarning = new RetourAvecErreurEtWarning(_EnvoyerFtp(userLocal, listeFichierAssocie));
                break;
            case EnumTypeDiffusion.Cloud:
                // The drive upload is awaited by blocking through AsyncHelper, and it receives the
                // first-send flag from the scan loop.
                retourAvecErreurEtWarning = AsyncHelper.CallAndWait(() => _EnvoyerDrive(userLocal, listeFichierAssocie, isForced));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        // Cancellation after delivery reports progress and returns success without sending any
        // information email.
        if (IsInterroge() || cancellationToken.IsCancellationRequested)
        {
            _PassValeurEvolution(null);
            return RetourAvecErreurEtWarning.OperationReussie;
        }

        // Only an Erreur result stops here; a result with warnings still goes on to the email
        // step.
        if (retourAvecErreurEtWarning != null && retourAvecErreurEtWarning.Resultat == EnumRetour.Erreur)
        {
            return retourAvecErreurEtWarning;
        }

        // Without a configured SMTP server, the delivery result is returned as is and no
        // information email is attempted.
        if (!_Projet.Projet.ServeurSMTP.IsRenseigned())
        {
            return retourAvecErreurEtWarning;
        }

        // Information emails go only to named recipients of non-public distributions that request
        // them.
        if (!_Diffusion.IsDiffusionPublic && _Diffusion.EmailInformation.IsEmailAEnvoyer)
        {
            Tuple<string, string, bool>[]? pieceJointes = null;
            // When attached, each file is given as its source path, the delivered name and its
            // new-version flag.
            if (_Diffusion.IsJoindreFichiersDiffused)
            {
                pieceJointes = listeFichierAssocie.Select(x => new Tuple<string, string, bool>(x.fichierDiffused.Source, x.nomFichier, x.isNouvelleVersion)).ToArray();
            }

            var numeroVersion = string.Empty;
            var urlDiffusionCenter = string.Empty;
            var nomFichier = string.Empty;
            var isEnvoiCopieExpediteur = false;

            // Version, link, copy flag and file name are filled only for centre distributions, all
            // taken from the first file of the distribution. The name comes from the first
            // delivered tuple, without its extension.
            if (_Diffusion.ListeFichierDiffused.Any() && _Diffusion is DiffusionCenterBE)
            {
                var fichierDiffused = (FichierDiffusedCenterBE?)_Diffusion.ListeFichierDiffused.FirstOrDefault();
                if (fichierDiffused != null)
                {
                    numeroVersion = fichierDiffused.NumeroVersion;
                    urlDiffusionCenter = DiffusionCenterHelper.CreerLienDiffusion(_UrlJalriNiaFrontOffice, _Projet.Projet.Nom,
                        _Diffusion.Identifiant);
                    isEnvoiCopieExpediteur = fichierDiffused.IsEnvoiCopieExpediteur;
                    nomFichier = PathHelper.GetNomFichier(listeFichierAssocie.First().nomFichier , false);
                }
            }

            return ExpediteurEmailInformation.ExpeditionEmailInformation(_Diffusion.EmailInformation, _Projet.Projet.ServeurSMTP,
                _Diffusion.Expediteur, userLocal, _Diffusion.Nom, string.Empty, false,
                _Projet.Projet.DossierDestinationServeur, nomFichier, numeroVersion, urlDiffusionCenter,isEnvoiCopieExpediteur, pieceJointes);
        }

        return retourAvecErreurEtWarning;
    }
    #endregion
}
