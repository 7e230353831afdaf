/*
 * Finds the report cells of a workbook through their TelbeZa comments, turns them into report
 * definitions and runs them to create or refresh tables, reporting failures through result objects
 * that gather errors and warnings. Discovery goes through
 * EpurerListFeuilleCellulesSansProprieteReport and GetReportsClasseur. Each execution path
 * (Executer, the MAJ_Classeur chain, RecupererEnregistrementZoom) opens a TableauCreationHandler
 * and stores it in _cache, clears the connections of the models involved, loads the wrapper
 * records and then hands the work to a ProcessusBuilder. The private helpers read _cache, so they
 * must run inside one of those using blocks, and AnnulerCreerTableau cancels through whichever
 * handler was stored last. Progress subscribers of this class are attached to the builder only for
 * the length of a run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.Persistance.Classe;
using MyBuilder.Engine.Events;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.MyEnum;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.SuperViseur.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.Engine.Moteur.MyEnum;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;

namespace MyBuilder.Engine.Processus
{
    /// <summary>
    /// Holds one ProcessusBuilder for its lifetime and replaces the TableauCreationHandler in
    /// _cache at the start of every run, so the state the helpers below touch belongs to whichever
    /// run started last.
    /// </summary>
    public sealed class ProcessusReporting
    {
        #region Attributs

        /// <summary>
        /// Only used when a report definition is built from a cell comment in
        /// GetReportsClasseurEtFabriquer.
        /// </summary>
        private readonly MyBuilder.BI.BI.Interface.IManagerReport _manager;
        /// <summary>
        /// May be null. The update and creation paths then each build their own Audit, while the
        /// zoom path ignores this field and always builds a zoom audit.
        /// </summary>
        private readonly Audit _audit;
        /// <summary>
        /// Passed unchanged to every TableauCreationHandler this class creates.
        /// </summary>
        private readonly int _maxAllowedMemory;
        /// <summary>
        /// Backing delegate of OnProgression. The value it holds when a run starts is what gets
        /// attached to the builder, so a handler added while a run is in progress is not forwarded
        /// until the next run.
        /// </summary>
        private EventHandler<ProgressionExecutionEventArgs> _execution;
        private readonly ProcessusBuilder _processusBuilder;
        /// <summary>
        /// Set by the using statements in Executer, the grouping MAJ_Classeur and
        /// RecupererEnregistrementZoom, and read by the connection helpers, the wrapper calls and
        /// AnnulerCreerTableau. It is null only before the first run.
        /// </summary>
        private TableauCreationHandler _cache;

        #endregion Attributs
        #region Evenements

        /// <summary>
        /// The custom accessors keep subscribers in _execution instead of on the builder, so they
        /// last between runs and are wired to ProcessusBuilder.OnProgression only while a run
        /// executes.
        /// </summary>
        public event EventHandler<ProgressionExecutionEventArgs> OnProgression
        {
            add => _execution += value;
            remove => _execution -= value;
        }

        #endregion Evenements
        #region Constructeur

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="manager"></param>
        public ProcessusReporting(MyBuilder.BI.BI.Interface.IManagerReport manager, Audit audit, int maxAllowedMemory)
        {
            _manager = manager;
            _audit = audit;
            _maxAllowedMemory = maxAllowedMemory;
            // Created once and reused. Its OnProgression subscription is added and removed around
            // every call so that subscriptions do not pile up across runs.
            _processusBuilder = new ProcessusBuilder();
        }

        #endregion Constructeur

        #region Méthodes

        /// <summary>
        /// Returns, per sheet, the cells to treat as reports, keeping the input sheet order and
        /// dropping sheets with none. A TelbeZa comment whose properties cannot be read is ignored.
        /// A cell is kept when its model-tag property reads false, and a detail cell is kept only
        /// for the first occurrence of its comment text in the whole workbook. A model-tagged cell
        /// that is not detail is never returned.
        /// </summary>
        private static IEnumerable<FeuilleCellule> EpurerListFeuilleCellulesSansProprieteReport(IEnumerable<FeuilleCellule> value, ICommentaireReader reader)
        {
            var retour = new List<FeuilleCellule>();
            // Holds the comment texts of detail cells already kept. It lives outside the sheet
            // loop, so a detail comment repeated on another sheet is skipped too. Example: the
            // same detail comment on A1 of sheet 1 and on B2 of sheet 2 keeps only A1 when sheet 1
            // comes first.
            var sourcesTraites = new List<string>();
            foreach (var feuilleItem in value)
            {
                // Collects the cells of this sheet that end up in the returned FeuilleCellule.
                var cellulesASupprimer = new List<IMyRange>();
                foreach (var cellule in feuilleItem.Cellules)
                {
                    var commentaire = cellule.Commentaire;

                    // On ne test que des commentaires de TelbeZa
                    if (!PersistanceReport.IsCommentaireTelbeZa(commentaire))
                    {
                        continue;
                    }

                    // A parse failure only skips the cell, so a malformed comment produces no
                    // error here.
                    var retourTmp = reader.CreerGroupeDicoDepuisCommentaire(cellule, true);

                    if (!retourTmp.IsOperationReussie)
                    {
                        continue;
                    }

                    // La propriété est absente de la cellule, la cellule est donc à supprimer
                    var isTaggerDepuisModele = retourTmp.Retour.Item1.GetProprieteAndRemove<bool>(MyBuilderTagConstante.CommentaireTagTypeReportModele, null, false);
                    // Reading the property also removes it from the parsed dictionary. When it is
                    // missing the default false applies, so a cell without the tag, or with the
                    // tag set to false, goes to the result.
                    if (!isTaggerDepuisModele)
                    {
                        cellulesASupprimer.Add(cellule);
                        continue;
                    }

                    // Propriété détail
                    var isDetail = retourTmp.Retour.Item1.GetProprieteAndRemove<bool>(MyBuilderTagConstante.CommentaireIsDetail, MyBuilderTagConstante.ErreurCheckDetail, true);

                    // The detail flag defaults to true when absent, so a model-tagged cell with no
                    // detail property is handled as a detail cell.
                    if (isDetail)
                    {
                        // Il est au niveau détail, on ne prend donc que le premier
                        if (sourcesTraites.Any(x => x == commentaire))
                        {
                            // A later cell with identical comment text is skipped. The comparison
                            // is exact string equality on the whole comment.
                            continue;
                        }

                        cellulesASupprimer.Add(cellule);
                        sourcesTraites.Add(commentaire);
                    }
                }

                // A sheet with no kept cell is left out of the result entirely.
                if (cellulesASupprimer.Count == 0)
                {
                    continue;
                }

                // A new FeuilleCellule on the same worksheet receives only the kept cells, so this
                // method leaves the caller's FeuilleCellule objects untouched.
                var feuille = new FeuilleCellule(feuilleItem.Worksheet);
                feuille.Cellules.AddRange(cellulesASupprimer);
                retour.Add(feuille);
            }

            return retour;
        }

        /// <summary>
        /// Récupére les tableaux en s'assuant qu'il y a des cellules qui ne sont pas en erreur sur l'ensemble du classeur
        /// On ne test pas si les tableaux peuvent s'exécuter, par contre on test les erreurs liées au projet builder
        /// sur le fichier excel qui est passé
        /// </summary>
        /// <param name="tableur"></param>
        /// <param name="feuilleNameFirst"></param>
        /// <returns></returns>
        public static RetourAvecListErreur<List<IMyRange>> GetReportsClasseur(
            TableurBase tableur,
            Func<IMyRange, RetourAvecErreur<bool>> isAMettreAJour,
            string feuilleNameFirst = null,
            ICommentaireReader reader = null)
        {
            // Transformation de la dimension pour ne ressortir que des feuilles cellules
            var cellules = tableur.GetReportClasseurEntier();

            // Cas de la sélection de la feuille à charger en premier
            // Certaines actions (zoom par exemple) nécessite de récupérer les valeurs saisies par l'utilisateur dans le divers tableaux
            // Attention, seul ce qui est chargé en mémoire sera rapatrié dans le classeur. On a donc besoin de charger les cellules
            // qui n'ont pas été affichées à l'utilisateur
            if (!string.IsNullOrWhiteSpace(feuilleNameFirst))
            {
                // Récupération de l'index de la feuille en premier
                var index = cellules.IndexOf(x => x.Worksheet.Nom.Equals(feuilleNameFirst));

                // IndexOf gives -1 when no sheet has that name; Find then returns null and the
                // order stays as it is. Index 0 means the sheet is already first. The name match
                // is case-sensitive. Example: sheets [A, B, C] with feuilleNameFirst B become [B,
                // A, C].
                if (index != 0)
                {
                    var feuilleaChanger = cellules.Find(x => x.Worksheet.Nom.Equals(feuilleNameFirst));

                    if (feuilleaChanger != null)
                    {
                        cellules.Remove(feuilleaChanger);
                        cellules.Insert(0, feuilleaChanger);
                    }
                }
            }

            // Epurration cellules
            var listFeuilleCellule = EpurerListFeuilleCellulesSansProprieteReport(cellules, reader ?? new CommentaireReader());
            // The list is handed to the result container before it is filled, so the cells added
            // in the loop are the ones the caller reads through Retour.
            var retour = new List<IMyRange>();
            var retourAvecErreurAndReport = new RetourAvecListErreur<List<IMyRange>>(retour);

            // Traitement
            foreach (var rangeItem in listFeuilleCellule.SelectMany(feuilleCelluleItem => feuilleCelluleItem.Cellules))
            {
                // The callback runs on every filtered cell in sheet order. A failed answer records
                // its error and skips the cell without stopping the loop, and a successful false
                // just leaves the cell out. Example: answers true, failure and false give one cell
                // in Retour and one error.
                var result = isAMettreAJour(rangeItem);
                if (!result.IsOperationReussie)
                {
                    retourAvecErreurAndReport.Erreurs.Add(result.ToRetourAvecErreur());
                    continue;
                }

                if (result.Retour)
                {
                    retour.Add(rangeItem);
                }
            }

            return retourAvecErreurAndReport;
        }

        /// <summary>
        /// Récupére tous les rapports MyBuilder présent dans le classeur
        /// </summary>
        /// <returns></returns>
        public RetourAvecListErreurEtWarnings<List<ReportExecutionCellule>> GetReportsClasseurEtFabriquer(
            TableurBase tableur,
            string identifiantLangueProjet,
            Func<IMyRange, RetourAvecErreur<bool>> isAMettreAJour)
        {
            // Récupération de tous les reports du classeur
            var retour = new List<ReportExecutionCellule>();
            var retourAction = new RetourAvecListErreurEtWarnings<List<ReportExecutionCellule>>(retour, false);
            // No first sheet is given here, so the default sheet order and the default
            // CommentaireReader are used.
            var actionAvecCommentaire = GetReportsClasseur(tableur, isAMettreAJour);
            // If any cell's check failed, only those errors are returned and no report is built,
            // even for the cells that passed.
            if (!actionAvecCommentaire.IsOperationReussie)
            {
                retourAction.Erreurs.AddRange(actionAvecCommentaire.Erreurs);
                return retourAction;
            }

            foreach (var rangeItem in actionAvecCommentaire.Retour)
            {
                // Each kept cell's comment becomes a report definition built with the manager and
                // the project language. A failure adds its error and the loop goes on, so both the
                // report list and the errors can be non-empty.
                var fabrique = FabriqueReport.CreerFromCommentaire(rangeItem.Commentaire, _manager, identifiantLangueProjet);
                if (!fabrique.IsOperationReussie)
                {
                    retourAction.Erreurs.Add(fabrique.ToRetourAvecErreur());
                    continue;
                }

                retour.Add(new ReportExecutionCellule(fabrique.Retour, rangeItem));
            }

            return retourAction;
        }

        /// <summary>
        /// Fonction a appelé lorsque toutes les informations nécessaires sont présentes dans les rapports
        /// (soit venant de l'utilisateur ou soit venant de la saisie des informations par l'utilisateur)
        /// </summary>
        ///  <param name="donneeUtilisateur"></param>
        ///  <param name="recuperateur"></param>
        public RetourAvecListErreurEtWarnings MAJ_Classeur(
            TableurBase tableur,
            IEnumerable<ReportExecutionCellule> reports,
            bool isViderReport,
            bool isZoom,
            bool isSupprimerCommentairesTelbeZa,
            Utilisateur donneeUtilisateur,
            GestionUtilisateurs gestionUtilisateurs,
            RecuperateurValeurs recuperateur,
            bool isActualiserTcd,
            AuditParametres parametreAudit)
        {
            // The verification always answers Continuer, so every report runs and none is stopped.
            // isMAJReport is false here.
            return MAJ_Classeur(
                tableur,
                reports,
                isViderReport,
                isZoom,
                isSupprimerCommentairesTelbeZa,
                (x, y) => EnumVerifExecutionReport.Continuer,
                donneeUtilisateur,
                gestionUtilisateurs,
                recuperateur,
                isActualiserTcd,
                parametreAudit,
                false);
        }

        /// <summary>
        /// Fonction a appelé lorsque toutes les informations nécessaires sont présentes dans les rapports
        /// (soit venant de l'utilisateur ou soit venant de la saisie des informations par l'utilisateur)
        /// </summary>
        /// <param name="utilisateur"></param>
        /// <param name="recuperateur"></param>
        public RetourAvecListErreurEtWarnings MAJ_Classeur(
            TableurBase tableur,
            IEnumerable<ReportExecutionCellule> reports,
            bool isViderReport,
            bool isZoom,
            bool isSupprimerCommentairesTelbeZa,
            Func<ReportExecutionCellule, bool, EnumVerifExecutionReport> verification,
            Utilisateur utilisateur,
            GestionUtilisateurs gestionUtilisateurs,
            RecuperateurValeurs recuperateur,
            bool isActualiserTcd,
            AuditParametres parametreAudit,
            bool isMAJReport = false)
        {
            // Gathers into one container the results of the execution and of the comment removal;
            // each step adds to it on its own.
            var retour = new RetourAvecListErreurEtWarnings(false);
            // reports is materialised with ToList before grouping. The argument list matches the
            // private overload that groups by source and handles the pivot table refresh.
            var retourExecute = MAJ_Classeur(
                tableur,
                reports.ToList(),
                isViderReport,
                isZoom,
                verification,
                utilisateur,
                gestionUtilisateurs,
                recuperateur,
                isActualiserTcd,
                parametreAudit,
                isMAJReport);

            // Errors do not stop the method: warnings are still copied and comments are still
            // removed after a failed execution.
            if (!retourExecute.IsOperationReussie)
            {
                retour.Erreurs.AddRange(retourExecute.Erreurs);
            }

            if (retourExecute.Warnings.Any())
            {
                retour.Warnings.AddRange(retourExecute.Warnings);
            }


            // Suppression des commentaires TelbeZa
            if (isSupprimerCommentairesTelbeZa)
            {
                // Runs after every report has executed, whether or not errors occurred. Its errors
                // are appended after the execution errors.
                var retourSuppCommentaire = SupprimerCommentairesTelbeZa(tableur);

                if (!retourSuppCommentaire.IsOperationReussie)
                {
                    retour.Erreurs.AddRange(retourSuppCommentaire.Erreurs);
                }
            }

            return retour;
        }

        /// <summary>
        /// Reuses the workbook scan with a check that accepts every cell, so exactly the cells the
        /// filter returns lose their comment. A model-tagged non-detail cell, and any later cell
        /// repeating a detail comment already kept, keep theirs.
        /// </summary>
        public static RetourAvecListErreur SupprimerCommentairesTelbeZa(TableurBase tableur)
        {
            var retourGetReport = GetReportsClasseur(tableur, x => new RetourAvecErreur<bool>(true));
            // If the scan reports failure, no comment is removed and the scan's result is returned
            // unchanged.
            if (!retourGetReport.IsOperationReussie)
            {
                return retourGetReport;
            }

            foreach (var rangeItem in retourGetReport.Retour)
            {
                rangeItem.SupprimerCommentaire();
            }

            return new RetourAvecListErreur();
        }

        /// <summary>
        /// Groups reports by the Source of their loaded report and runs each group under its own
        /// TableauCreationHandler, so connection clearing and wrapper loading happen once per
        /// source. The active sheet is captured before the groups run and reactivated after them,
        /// and pivot tables are refreshed once at the end, not per report.
        /// </summary>
        private RetourAvecListErreurEtWarnings MAJ_Classeur(
            TableurBase tableur,
            IEnumerable<ReportExecutionCellule> reports,
            bool isViderReport,
            bool isZoom,
            Func<ReportExecutionCellule, bool, EnumVerifExecutionReport> verification,
            Utilisateur utilisateur,
            GestionUtilisateurs gestionUtilisateurs,
            RecuperateurValeurs recuperateur,
            bool isActualiserTcd,
            AuditParametres parametreAudit,
            bool isMAJReport = false)
        {
            // Pallier au problème de remonté les propriétés s
            var tmp = reports.GroupBy(x => x.ReportCharged.Source);

            // Mise à jour du classeur ligne par ligne
            var retourAction = new RetourAvecListErreurEtWarnings(false);
            // If no audit was injected, each call builds a new audit of type BuilderUpdate.
            var retourAudit = _audit ?? new Audit(EnumExecutionTypeAudit.BuilderUpdate);
            // The sheet active before any report runs, kept so the user is brought back to it once
            // every group is done.
            var worksheet = tableur.GetFeuilleActive();
            // GroupBy keeps groups in order of the first appearance of each source, and the
            // reports inside a group keep their input order.
            foreach (var group in tmp)
            {
                // The handler is built from the group's first report and from the audit chosen
                // above, so every group of one call writes into the same Audit object. The
                // handler's use ends with the group.
                using (_cache = new TableauCreationHandler(group.First().ReportCharged, _maxAllowedMemory, retourAudit))
                {
                    // ??= assigns the parameter itself, so the user and user management taken from
                    // the first group's source are reused for every later group in the same call.
                    utilisateur ??= group.Key.GetUtilisateurLogged();
                    gestionUtilisateurs ??= group.Key.GetGestionUtilisateurs();

                    var retourActionTmp = MAJ_Classeur(
                        tableur,
                        group.ToList(),
                        isViderReport,
                        isZoom,
                        utilisateur,
                        gestionUtilisateurs,
                        verification,
                        recuperateur,
                        parametreAudit,
                        isMAJReport);

                    // Errors and warnings of each group are appended in group order, and a failed
                    // group does not stop the next one.
                    if (!retourActionTmp.IsOperationReussie)
                    {
                        foreach (var rangeItem in retourActionTmp.Erreurs)
                        {
                            retourAction.Erreurs.Add(rangeItem);
                        }
                    }

                    // Récupération des warnings
                    if (!retourActionTmp.Warnings.Any())
                    {
                        // Only skips copying warnings; the group's errors were already copied
                        // above.
                        continue;
                    }

                    foreach (var rangeItem in retourActionTmp.Warnings)
                    {
                        retourAction.Warnings.Add(rangeItem);
                    }
                }
            }

            // Pour certaine action (zoom) l'utilisateur a besoin d'une étape de plus pour sélectionner les bonnes valeurs,
            // donc on rafraichi pas les tcd et on reviens sur la feuille active
            // Rafraichissement des TCD
            if (isActualiserTcd)
            {
                // Whether the refresh happens depends only on isActualiserTcd; isZoom is not read
                // in this method.
                tableur.RafraichirTcd();
            }
            // Reactivated whether or not errors occurred, so the user ends on the sheet that was
            // active at the start.
            tableur.ActiverFeuille(worksheet);

            return retourAction;
        }

        /// <summary>
        /// Exécution de la cellule active
        /// </summary>
        /// <param name="report"></param>
        /// <param name="utilisateur"></param>
        /// <param name="recuperateurValeurs"></param>
        public RetourAvecListErreurEtWarnings ExecuterCelluleActive(
            ReportBuilder report,
            TableurBase tableur,
            bool viderReport,
            GestionUtilisateurs gestionUtilisateurs,
            Utilisateur utilisateur,
            IdentifiantConnexion identifiantConnexion,
            List<ReportBuilder> nouvelleConditions,
            AuditParametres parametreAudit,
            RecuperateurValeurs recuperateurValeurs)
        {
            // The origin cell is the workbook's active cell, read at the time of the call; every
            // other argument goes straight to Executer.
            return Executer(
                report,
                tableur,
                tableur.GetCelluleActiveAvanced(),
                viderReport,
                gestionUtilisateurs,
                utilisateur,
                identifiantConnexion,
                nouvelleConditions,
                parametreAudit,
                recuperateurValeurs);
        }

        /// <summary>
        /// Exécution d'un report
        /// </summary>
        /// <param name="report"></param>
        /// <param name="utilisateur"></param>
        /// <param name="recuperateur"></param>
        public RetourAvecListErreurEtWarnings Executer(
            ReportBuilder report,
            TableurBase tableur,
            IMyRange celluleOrigine,
            bool viderReport,
            GestionUtilisateurs gestionUtilisateurs,
            Utilisateur utilisateur,
            IdentifiantConnexion identifiantConnexion,
            List<ReportBuilder> nouvelleConditions,
            AuditParametres parametreAudit,
            RecuperateurValeurs recuperateur = null)
        {
            // If no audit was injected, this run uses a BuilderCreation audit.
            using (_cache = new TableauCreationHandler(report, _maxAllowedMemory, _audit ?? new Audit(EnumExecutionTypeAudit.BuilderCreation)))
            {
                // The try/finally removes the builder's subscription on every return path,
                // including the early error returns.
                try
                {
                    // Attaches the current subscribers of this class. If there are none,
                    // _execution is null and adding it has no effect.
                    _processusBuilder.OnProgression += _execution;

                    // Vide le cache des connexions de la base
                    var retour = GetConnexionBlocage(new List<ReportBuilder> { report });
                    // Clears connections for this single report, or for its sub-reports when it is
                    // a multi-report. Any failure ends the run before the table is created.
                    if (!retour.IsOperationReussie)
                    {
                        return new RetourAvecListErreurEtWarnings(retour);
                    }

                    // Gestion des propriétés wrapper
                    var retourWrapper = _cache.GestionDesEnregistrementsWrapper(gestionUtilisateurs, utilisateur);
                    // The preparation steps run in order: connections, then users, then DUI
                    // records for the connection identifier. The first step to fail decides the
                    // returned errors.
                    if (!retourWrapper.IsOperationReussie)
                    {
                        return new RetourAvecListErreurEtWarnings(retourWrapper, false);
                    }

                    var retourDui = _cache.GestionDesEnregistrementsDuiReport(identifiantConnexion);
                    if (!retourDui.IsOperationReussie)
                    {
                        return new RetourAvecListErreurEtWarnings(retourDui, false);
                    }

                    // Création du tableau
                    return _processusBuilder.CreerTableauDynamique(
                        report,
                        tableur,
                        celluleOrigine,
                        viderReport,
                        gestionUtilisateurs,
                        utilisateur,
                        nouvelleConditions,
                        _cache,
                        recuperateur,
                        parametreAudit);
                }
                finally
                {
                    _processusBuilder.OnProgression -= _execution;
                }
            }
        }

        /// <summary>
        /// Forwards cancellation to the handler of the latest run. Before any run _cache is null
        /// and the call does nothing.
        /// </summary>
        public void AnnulerCreerTableau(EnumEtatExecution etatExecution)
        {
            _cache?.AnnulerExecution(etatExecution);
        }

        /// <summary>
        /// Remplisser les données
        /// </summary>
        /// <param name="utilisateur"></param>
        /// <param name="recuperateur"></param>
        private RetourAvecListErreurEtWarnings MAJ_Classeur(
            TableurBase tableur,
            IReadOnlyCollection<ReportExecutionCellule> reports,
            bool isViderReport,
            bool isZoom,
            Utilisateur utilisateur,
            GestionUtilisateurs gestionUtilisateurs,
            Func<ReportExecutionCellule, bool, EnumVerifExecutionReport> verification,
            RecuperateurValeurs recuperateur,
            AuditParametres parametreAudit,
            bool isMAJReport = false)
        {
            // Vide le cache des connexions de la base
            var resultat = GetConnexionBlocage(reports.Select(x => x.ReportCharged).ToList());

            // Relies on _cache being set by the caller's using block. The connections of every
            // report in the group are cleared together, and any failure stops the group before a
            // single report runs.
            if (!resultat.IsOperationReussie)
            {
                return new RetourAvecListErreurEtWarnings(resultat);
            }

            // Gestion des propriétés wrapper
            var retourWrapper = _cache.GestionDesEnregistrementsWrapper(gestionUtilisateurs, utilisateur);
            // The same user wrapper step as in Executer, done once per group instead of once per
            // report.
            if (!retourWrapper.IsOperationReussie)
            {
                return new RetourAvecListErreurEtWarnings(retourWrapper, false);
            }

            // Gathers per-report errors and warnings. Each report's block starts with an entry
            // carrying the report label.
            var retourMultiple = new RetourAvecListErreurEtWarnings(false);
            try
            {
                _processusBuilder.OnProgression += _execution;

                foreach (var rangeItem in reports)
                {
                    // refreshData is the flag passed to CreerTableauDynamique. With isMAJReport
                    // false it is true when the caller asked to empty reports, when the report is
                    // detail, or when it generates without data; with isMAJReport true it starts
                    // false. Example: isMAJReport false, isViderReport false and IsDetail true
                    // give true before the check.
                    var refreshData = false;
                    if (!isMAJReport)
                    {
                        refreshData = isViderReport || rangeItem.ReportCharged.ProprieteGenerale.IsDetail || rangeItem.ReportCharged.ProprieteGenerale.IsGenererSansDonnees;
                    }

                    // The check sees the computed flag and can override it. Continuer keeps it and
                    // ExecuterVide forces it to true. Arret and Annule return what was gathered so
                    // far and leave the rest of this group unrun, but the calling loop still moves
                    // on to the next group. A value not listed here runs the report as Continuer
                    // would.
                    switch (verification(rangeItem, refreshData))
                    {
                        case EnumVerifExecutionReport.Continuer:
                            break;

                        case EnumVerifExecutionReport.ExecuterVide:
                            refreshData = true;
                            break;

                        case EnumVerifExecutionReport.Arret:
                        case EnumVerifExecutionReport.Annule:
                            // Returning inside the try still runs the finally below, so the
                            // progress subscription is removed.
                            return retourMultiple;
                    }

                    var retour = _processusBuilder.CreerTableauDynamique(
                        tableur,
                        rangeItem.ReportCharged,
                        rangeItem.Cellule,
                        refreshData,
                        gestionUtilisateurs,
                        utilisateur,
                        _cache,
                        recuperateur,
                        parametreAudit,
                        isMAJReport);

                    // The label entry is added only when the report produced errors, marking which
                    // report the errors that follow belong to.
                    if (retour.Erreurs.Count > 0)
                    {
                        retourMultiple.Erreurs.Add(new RetourAvecErreur(
                                                       false,
                                                       MyBuilder.BI.BI.Helper.LibelleReportHelper.GetLibelleReport(rangeItem, rangeItem.Cellule, true, true),
                                                       null,
                                                       false,
                                                       null));
                        retourMultiple.Erreurs.AddRange(retour.Erreurs);
                    }

                    // Récupération des warnings
                    if (retour.Warnings.Count <= 0)
                    {
                        continue;
                    }

                    // Warnings follow the same pattern: a label entry first, then the report's own
                    // warnings.
                    retourMultiple.Warnings.Add(new RetourAvecErreur(
                                                    false,
                                                    MyBuilder.BI.BI.Helper.LibelleReportHelper.GetLibelleReport(rangeItem, rangeItem.Cellule, true, true),
                                                    null,
                                                    false,
                                                    null));
                    retourMultiple.Warnings.AddRange(retour.Warnings);
                }
            }
            finally
            {
                _processusBuilder.OnProgression -= _execution;
            }

            return retourMultiple;
        }

        /// <summary>
        /// Walks every report, going into the sub-reports of multi-reports, and clears each
        /// distinct connection once. The two shared lists make a model or connection met a second
        /// time a no-op. Errors are collected and the walk goes on.
        /// </summary>
        private RetourAvecListErreur GetConnexionBlocage(IEnumerable<ReportBuilder> value)
        {
            var retour = new RetourAvecListErreur();
            var listeModeles = new List<Modele>();
            var listeConnexion = new List<ConnexionBase>();
            foreach (var reportExecutableBaseItem in value)
            {
                if (reportExecutableBaseItem.IsMultiReport)
                {
                    foreach (var reportExecutableBase in reportExecutableBaseItem.SousReportList)
                    {
                        // as Modele gives null when the model is of another type, and the helper
                        // then does nothing for it.
                        var retourTmp = GetConnexionBlocage(reportExecutableBase.Modele as Modele, listeConnexion, listeModeles);
                        if (!retourTmp.IsOperationReussie)
                        {
                            retour.Add(retourTmp);
                        }
                    }
                }
                else
                {
                    var retourTmp = GetConnexionBlocage(reportExecutableBaseItem.Modele as Modele, listeConnexion, listeModeles);
                    if (!retourTmp.IsOperationReussie)
                    {
                        retour.Add(retourTmp);
                    }
                }
            }

            return retour;
        }

        /// <summary>
        /// Handles one model. A database connection takes precedence, and a web service connection
        /// is used only when there is none. The chosen identifier, or an empty string when the
        /// model has neither, goes to the wrapper step. The first failure is returned at once, and
        /// since the model is already in listeModele, it is not retried later in the same call.
        /// </summary>
        private RetourAvecErreur GetConnexionBlocage(Modele modele, ICollection<ConnexionBase> listeConnexion, ICollection<Modele> listeModele)
        {
            if (modele != null && !listeModele.Contains(modele))
            {
                listeModele.Add(modele);
                var modelDbConnection = string.Empty;
                var connexionBdd = modele.GetConnexionBaseDeDonneeModele(EnumTypeExecution.Normal);
                if (connexionBdd != null)
                {
                    modelDbConnection = connexionBdd.Identifiant;
                    // Connections are tracked apart from models, so two models sharing one
                    // connection clear it only once, yet both still run the wrapper step.
                    if (!listeConnexion.Contains(connexionBdd))
                    {
                        listeConnexion.Add(connexionBdd);
                        var vider = _cache.ViderUneConnexionBaseDeDonnee(connexionBdd);
                        if (!vider.IsOperationReussie)
                        {
                            return vider;
                        }
                    }
                }
                else
                {
                    var connexionWebService = modele.GetConnexionWebServiceModele();
                    if (connexionWebService != null)
                    {
                        modelDbConnection = connexionWebService.Identifiant;
                        if (!listeConnexion.Contains(connexionWebService))
                        {
                            listeConnexion.Add(connexionWebService);
                            var vider = _cache.ViderUneConnexionWebService(connexionWebService);
                            if (!vider.IsOperationReussie)
                            {
                                return vider;
                            }
                        }
                    }
                }

                // Gestion des propriétés wrapper
                var retourWrapper = _cache.GestionDesEnregistrementsWrapper(modelDbConnection, modele);
                if (!retourWrapper.IsOperationReussie)
                {
                    return retourWrapper;
                }
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Same walk as the synchronous version, awaiting each model in turn, so models are
        /// processed one after another.
        /// </summary>
        private async Task<RetourAvecListErreur> GetConnexionBlocageAsync(IEnumerable<ReportExecutableBase> liste)
        {
            var listeModeles = new List<Modele>();
            var listeConnexion = new List<ConnexionBase>();
            var erreurs = new RetourAvecListErreur();
            foreach (var reportExecutableBaseItem in liste)
            {
                if (reportExecutableBaseItem.IsMultiReport)
                {
                    foreach (var reportExecutableBase in reportExecutableBaseItem.SousReportList)
                    {
                        var retourTmp = await GetConnexionBlocageAsync(reportExecutableBase.Modele as Modele, listeConnexion, listeModeles);
                        if (!retourTmp.IsOperationReussie)
                        {
                            erreurs.Add(retourTmp);
                        }
                    }
                }
                else
                {
                    var retourTmp = await GetConnexionBlocageAsync(reportExecutableBaseItem.Modele as Modele, listeConnexion, listeModeles);
                    if (!retourTmp.IsOperationReussie)
                    {
                        erreurs.Add(retourTmp);
                    }
                }
            }

            return erreurs;
        }

        /// <summary>
        /// Async counterpart of the model helper, with the same deduplication through listeModele
        /// and listeConnexion and the same early return on the first failure.
        /// </summary>
        private async Task<RetourAvecErreur> GetConnexionBlocageAsync(Modele modele, ICollection<ConnexionBase> listeConnexion, ICollection<Modele> listeModele)
        {
            if (modele != null && !listeModele.Contains(modele))
            {
                listeModele.Add(modele);
                var modelDbConnection = string.Empty;
                var connexionBdd = modele.GetConnexionBaseDeDonneeModele(EnumTypeExecution.Normal);
                if (connexionBdd != null)
                {
                    modelDbConnection = connexionBdd.Identifiant;
                    if (!listeConnexion.Contains(connexionBdd))
                    {
                        listeConnexion.Add(connexionBdd);
                        var vider = await _cache.ViderUneConnexionBaseDeDonneeAsync(connexionBdd);
                        if (!vider.IsOperationReussie)
                        {
                            return vider;
                        }
                    }
                }

                // Unlike the synchronous helper, the web service connection is checked even when a
                // database connection exists. A model with both gets both cleared, and the web
                // service identifier, read last, is the one passed to the wrapper step.
                var connexionWebService = modele.GetConnexionWebServiceModele();
                if (connexionWebService != null)
                {
                    modelDbConnection = connexionWebService.Identifiant;
                    if (!listeConnexion.Contains(connexionWebService))
                    {
                        listeConnexion.Add(connexionWebService);
                        var vider = await _cache.ViderUneConnexionWebServiceAsync(connexionWebService);
                        if (!vider.IsOperationReussie)
                        {
                            return vider;
                        }
                    }
                }

                // Gestion des propriétés wrapper
                var retourWrapper = await _cache.GestionDesEnregistrementsWrapperAsync(modelDbConnection, modele);
                if (!retourWrapper.IsOperationReussie)
                {
                    return retourWrapper;
                }
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Rebuilds a table at a cell from an existing StructureTableau. No TableauCreationHandler
        /// is created and _cache is not used; only progress forwarding is set up around the call.
        /// </summary>
        public void MajReportVide(TableurBase tableur, IMyRange cellule, StructureTableau retour)
        {
            try
            {
                _processusBuilder.OnProgression += _execution;
                _processusBuilder.CreerTableauDynamique(tableur, cellule, retour);
            }
            finally
            {
                _processusBuilder.OnProgression -= _execution;
            }
        }

        /// <summary>
        /// Fonction permettant de récupérer les enregistrements permettant de faire un zoom
        /// </summary>
        /// <param name="report"></param>
        /// <param name="tableur"></param>
        /// <param name="commentaire"></param>
        /// <param name="utilisateur"></param>
        /// <param name="gestionUtilisateurs"></param>
        /// <param name="identifiantConnexion"></param>
        /// <param name="coordonneeSelection"></param>
        /// <param name="ruptures"></param>
        /// <param name="recuperateur"></param>
        /// <returns></returns>
        public async Task<RetourAvecListErreurEtWarnings<IEnumerable<object[]>>> RecupererEnregistrementZoom(ReportBuilder report,
            TableurBase tableur,
            IMyRange commentaire,
            Utilisateur utilisateur,
            GestionUtilisateurs gestionUtilisateurs,
            IdentifiantConnexion identifiantConnexion,
            List<Tuple<int, int>> coordonneeSelection,
            List<string> ruptures,
            RecuperateurValeurs recuperateur)
        {
            // Zoom always uses a fresh BuilderZoom audit, even when an audit was injected. The
            // awaits stay inside the using block, so the handler is disposed only after the
            // builder's zoom query completes.
            using (_cache = new TableauCreationHandler(report, _maxAllowedMemory, new Audit(EnumExecutionTypeAudit.BuilderZoom)))
            {
                // Vide le cache des connexions de la base
                var retour = await GetConnexionBlocageAsync(new List<ReportBuilder> { report });
                if (!retour.IsOperationReussie)
                {
                    return new RetourAvecListErreurEtWarnings<IEnumerable<object[]>>(retour);
                }

                // Users and then DUI records are prepared as in Executer, but through the async
                // handler methods. Unlike Executer, no progress subscription is set up here.
                var retourUtilisateur = await _cache.GestionDesEnregistrementsWrapperAsync(utilisateur, gestionUtilisateurs);
                if (!retourUtilisateur.IsOperationReussie)
                {
                    return new RetourAvecListErreurEtWarnings<IEnumerable<object[]>>(retourUtilisateur, false);
                }

                var retourDui = await _cache.GestionDesEnregistrementsDuiReportAsync(identifiantConnexion);
                if (!retourDui.IsOperationReussie)
                {
                    return new RetourAvecListErreurEtWarnings<IEnumerable<object[]>>(retourDui, false);
                }

                // The audit parameters are built here from the workbook name, its path and the
                // absolute address of the commented cell, rather than taken from the caller.
                var parametreAudit = AuditParametres.GetAuditParametreReportBuilder(tableur.NomClasseur, tableur.CheminClasseur, commentaire.AdresseAbsolue);

                return await _processusBuilder.RecupererEnregistrementZoom(report,
                    tableur,
                    commentaire,
                    gestionUtilisateurs,
                    utilisateur,
                    coordonneeSelection,
                    ruptures,
                    _cache,
                    recuperateur,
                    parametreAudit);
            }
        }

        #endregion Méthodes
    }
}
