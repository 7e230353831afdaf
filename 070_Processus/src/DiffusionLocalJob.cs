/*
 * Sends one local diffusion as a detached run that reports only through progress states and a
 * completion result. It checks that the environment is open, gathers user ids (recipients plus the
 * sender) and group ids, and loads those users and groups through the project persistence. It then
 * hands the diffusion to a DiffusionSender whose progress and send events feed this job, and
 * awaits the send. Each failing step writes error states and returns early, writing the end of
 * progression only outside trial runs. The finally block stops timing, logs memory and elapsed
 * time, and completes _fin with the system-recipient state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyCore.FW.Interface;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Events;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Data.Classe;
using MyKernel.BI.Data.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.DTO.DataContractSerialization;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.Engine.Configuration;
using MyMessenger.Engine.Processus;
using MyMessenger.Engine.Serialisation;
using MyPersistance.FW.Builder;
using MyPersistance.FW.Persistance.Interface;

/// <summary>
/// Classe assurant le processus d'expédition d'une diffusion locale.
/// </summary>
internal sealed partial class DiffusionLocalJob : IMyKeyedItem<DiffusionLocal>
{
    /// <summary>
    /// Expédition appelante.
    /// </summary>
    private readonly Expedition _expedition;

    /// <summary>
    /// Indique d'une diffusion d'essai.
    /// </summary>
    private readonly bool _isEssai;

    /// <summary>
    /// Audit.
    /// </summary>
    private readonly Audit _audit;

    /// <summary>
    /// Informations d'audit pour la programmation appelante.
    /// </summary>
    private readonly AuditParametresProgrammation _auditParametresProgrammation;

    /// <summary>
    /// Agent assurant l'envoi du contenu à expédier.
    /// </summary>
    private DiffusionSender _generateurContenu;

    /// <summary>
    /// Projet.
    /// </summary>
    private PersistanceProjetBase _projet;

    /// <summary>
    /// Agent de manipulation du temps.
    /// </summary>
    private readonly Chronometre _chronometre;

    /// <summary>
    /// Espion GC.
    /// </summary>
    private readonly EspionGC _espionGc;

    /// <summary>
    /// Expéditeur local.
    /// </summary>
    private readonly DiffusionLocal _expediteur;

    /// <summary>
    /// Etat de progression pour le destinataire utilisateur.
    /// </summary>
    private EnumEtatProgression _etatProgressionDestinataireUtilisateur;

    /// <summary>
    /// Etat de progression pour le destinataire système.
    /// </summary>
    private EnumEtatProgression _etatProgressionDestinataireSysteme;

    #region Constructeur

    /// <summary>
    /// Constructeur.
    /// </summary>
    internal DiffusionLocalJob(Expedition expedition, DiffusionLocal expediteur, bool isEssai, Guid auditIdGuidSystem, string auditIdGuidProgrammation, string auditNomProgrammation)
    {
        // The GC watch is switched on by the same diagnostic journal that receives the memory and
        // time line written in the finally block.
        _espionGc = EspionGC.Creer(this, EnumLogHelper.IsActived(EnumJournalDiagnostic.AuditArchivageGlobalDiffusion));
        _expedition = expedition;
        _isEssai = isEssai;
        _expediteur = expediteur;
        _chronometre = new Chronometre(false);
        // The audit starts without persistence; it gets one at the SetPersistanceMySystem call,
        // once the project has been initialised.
        _audit = new Audit(EnumExecutionTypeAudit.Messenger, auditIdGuidSystem);
        // With an empty programmation id this field stays null, and null is what DiffusionSender
        // receives.
        if (!StringHelper.IsStringNullOrEmpty(auditIdGuidProgrammation))
        {
            _auditParametresProgrammation = new AuditParametresProgrammation(auditIdGuidProgrammation, auditNomProgrammation);
        }
    }

    #endregion

    /// <summary>
    /// Retourne la clé de l'élément.
    /// </summary>
    public DiffusionLocal GetKey()
    {
        // Keyed collections of jobs index each job by its diffusion.
        return Diffusion;
    }

    #region Méthodes privées

    /// <summary>
    /// Expédie le message.
    /// </summary>
    /// <param name="persistanceProjet">Persistance du projet.</param>
    /// <param name="projetMessenger">Projet Messenger.</param>
    /// <param name="managerReport">Gestionnaire des report d'expédition en cours.</param>
    /// <param name="priority">Priorité de l'envoi.</param>
    /// <param name="label">Libellé de l'envoi.</param>
    /// <param name="cancellationToken">Jeton d'annulation pour la tâche détachée.</param>
    internal async void ExpedierDetache(PersistanceProjetBase persistanceProjet, ProjetMessenger projetMessenger, ManagerReportExpedition managerReport, int priority, string label, CancellationToken cancellationToken)
    {
        // Passing true forces a full collection before measuring, so the baseline excludes
        // garbage; the same is done after the run and the difference is logged.
        long bytesBeforeRecrutement = GC.GetTotalMemory(true);
        // The stopwatch covers the whole run, early returns included, because it is only stopped
        // in the finally block.
        Stopwatch swGlobal = Stopwatch.StartNew();
        _chronometre.Start();
        // Stored before anything else because InitialiserProjet, the audit persistence and the
        // sender configuration all read _projet.
        _projet = persistanceProjet;

        try
        {
            {
                // Vérification de l'ouverture de l'environnement
                RetourAvecErreur erreurVerificationOuvertureEnvironnement = VerifierOuvertureEnvironnement();
                if (!erreurVerificationOuvertureEnvironnement.IsOperationReussie)
                {
                    // Message and detail are joined by the line separator, then trimmed of
                    // surrounding whitespace.
                    var description = (erreurVerificationOuvertureEnvironnement.MessageErreur + FonctionsEx.DernierSautDeLigne + erreurVerificationOuvertureEnvironnement.DetailErreur).Trim();
                    // Here the cancelled state is written before the remaining states are
                    // cancelled; the loading-failure branch cancels first, then writes its error.
                    EcrireEtatProgression(EnumEtatProgression.Annule, null, description, 100);
                    AnnulerEtatProgressions();
                    EcrireEtatProgression(string.Empty, description, EnumEtatProgression.Erreur);

                    // Trial runs never write the end of progression, on this path or on any other.
                    if (!_isEssai)
                    {
                        EcrireFinProgression(projetMessenger);
                    }

                    // Returning still runs the finally block, so _fin is completed on this path
                    // too.
                    return;
                }
            }

            // Constitution des identifiants des utilisateurs destinataires, expéditeur compris
            var idsUtilisateurs = new List<string>();
            // The sender id is appended to the recipient users, and Distinct drops repeated id
            // objects before they are turned into strings.
            foreach (IdDestinataireBase idDestinataire in EnumerableHelper.AjouterEnFin<IdDestinataireBase>(Diffusion.IdDestinatairesUtilisateurs, Diffusion.IdExpediteur).Distinct())
            {
                string idUtilisateur = string.Empty;
                if (idDestinataire is IdDestinataireProjet idDestinataireProjet)
                {
                    idUtilisateur = idDestinataireProjet.Id;
                }

                if (idDestinataire is IdDestinataireLicence idDestinataireLicence)
                {
                    // A licence id prefers its Sid and falls back to the numeric licence user id;
                    // for an empty Sid and an IdUserLicence of 42 the string is "42".
                    idUtilisateur = !string.IsNullOrEmpty(idDestinataireLicence.Sid) ? idDestinataireLicence.Sid : idDestinataireLicence.IdUserLicence.ToString();
                }

                // Distinct objects can map to the same string, so duplicates are also removed
                // here; an id of any other type leaves the string empty and is skipped.
                if (!string.IsNullOrEmpty(idUtilisateur) && !idsUtilisateurs.Contains(idUtilisateur))
                {
                    idsUtilisateurs.Add(idUtilisateur);
                }
            }

            List<string> idsGroupes = Diffusion.IdDestinatairesGroupes.Select(idGroupe => idGroupe.IdGroupe).Distinct().ToList();

            RetourAvecListErreurEtWarnings retourChargement = persistanceProjet.ChargerUtilisateursAvecGroupes(idsUtilisateurs, idsGroupes, true, true, true, EnumEnregistrerArgs.SansSauvegarde, true);
            if (!retourChargement.IsOperationReussie)
            {
                AnnulerEtatProgressions();
                var description = (retourChargement.MessageErreur + FonctionsEx.DernierSautDeLigne + retourChargement.DetailErreur).Trim();
                EcrireEtatProgression(string.Empty, description, EnumEtatProgression.Erreur);
                EcrireEtatProgression(EnumEtatProgression.Erreur, null, description, 100);

                if (!_isEssai)
                {
                    EcrireFinProgression(projetMessenger);
                }

                return;
            }

            // Warnings do not stop the send: they are reported as a problem without a progress
            // value and the run continues.
            if (retourChargement.Warnings.Count > 0)
            {
                var avertissement = (retourChargement.MessageWarnings + FonctionsEx.DernierSautDeLigne + retourChargement.DetailWarnings).Trim();
                EcrireEtatProgression(string.Empty, avertissement, EnumEtatProgression.Probleme);
                EcrireEtatProgression(EnumEtatProgression.Probleme, null, avertissement, null);
            }

            // This must precede the two following steps, which take their persistence and
            // configuration from the initialised project.
            InitialiserProjet(projetMessenger.Projet, _projet);
            _audit.SetPersistanceMySystem(_projet.GetPersistance());

            _generateurContenu = new DiffusionSender(Diffusion, managerReport, _projet.GetConfiguration(), projetMessenger, _audit, _auditParametresProgrammation, _isEssai, priority, label);
            // Handlers are attached before sending so that no progress or send event raised during
            // EnvoyerAsync is missed.
            _generateurContenu.EtatProgressionDetailChange += OnEtatProgressionDetailChange;
            _generateurContenu.EtatProgressionChange += OnEtatProgressionChange;
            _generateurContenu.EtatProgressionFin += OnEtatProgressionFin;
            _generateurContenu.DebutEnvoi += OnDebutEnvoi;
            _generateurContenu.FinEnvoi += OnFinEnvoi;

            // The method is async void, so the caller cannot await it; an exception thrown after
            // this await still lands in the catch below, and completion is signalled through _fin.
            bool isEnvoye = await _generateurContenu.EnvoyerAsync(cancellationToken);

            // Remaining progress states are cancelled whatever the send returned.
            AnnulerEtatProgressions();

            // On cancellation no end of progression is written; the finally block still completes
            // _fin.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // En cas de diffusion lancé depuis le débogueur on n'écrit pas dans le journal système.
            if (isEnvoye && !_isEssai)
            {
                // A send that returns false writes no end of progression.
                EcrireFinProgression(projetMessenger);
            }
        }
        catch (Exception ex)
        {
            // Ecriture de l'erreur dans le journal technique
            Journal.EcrireException(ex, null);

            // Mirrors the environment-failure branch: the cancelled state with 100, then
            // cancellation of the other states, then the error state.
            EcrireEtatProgression(EnumEtatProgression.Annule, null, ExceptionHelper.GetMessage(ex, false), 100);
            AnnulerEtatProgressions();
            EcrireEtatProgression(string.Empty, ExceptionHelper.GetMessage(ex, false), EnumEtatProgression.Erreur);

            // Ecriture de l'erreur dans le journal technique
            Journal.EcrireException(ex, Diffusion.Nom);

            if (!_isEssai)
            {
                EcrireFinProgression(projetMessenger);
            }
        }
        finally
        {
            _chronometre.Stop();

            long bytesAfterRecrutement = GC.GetTotalMemory(true);
            // The delta can be negative when the run frees more than it keeps; a baseline of
            // 50,000,000 bytes and a final 48,000,000 give -2,000,000.
            long memoryUsedRecrutement = bytesAfterRecrutement - bytesBeforeRecrutement;
            swGlobal.Stop();

            // The line has tab-separated quoted fields: diffusion name, baseline bytes, memory
            // delta and a dash.
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.AuditArchivageGlobalDiffusion, swGlobal, () => "\"Archivage global diffusion\"\t\"" + Diffusion.Nom + "\"\t\"" + bytesBeforeRecrutement + "\"\t\"" + memoryUsedRecrutement + "\"\t\"" + "-" + "\"");
            // TrySetResult does not throw if the task is already completed; the result is the
            // system-recipient state field as it stands when the run ends.
            _fin.TrySetResult(_etatProgressionDestinataireSysteme);
        }
    }

    #endregion
}
