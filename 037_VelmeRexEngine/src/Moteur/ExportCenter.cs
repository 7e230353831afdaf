/*
 * Runs the report of one report cell into a spreadsheet and turns the outcome into a
 * RetourAvecErreur. The constructor stores the collaborators and builds a ProcessusReporting from
 * the report manager, the audit and the memory cap; Execute then calls Render on the spreadsheet
 * given at construction. Render adjusts the loaded report, works out an optional model connection,
 * executes the report into a fixed range, and maps failure, warnings and exceptions to return
 * values.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Manager;
using MyBuilder.Engine.MyEnum;
using MyBuilder.Engine.Processus;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Report;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.Engine.MyEnum;
using MyTableur.FW.FW.Classe;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelmeRex.Engine.Moteur
{
    public sealed class ExportCenter
    {
        private readonly TableurBase _tableur;

        private readonly ReportExecutionCellule _reportExecutionCellule;

        private readonly ProcessusReporting _processusReporting;

        private readonly GestionUtilisateurs _gestionUtilisateurs;

        private readonly Utilisateur _utilisateur;

        private readonly RecuperateurValeurs _recuperateurValeurs;

        private bool _isRender;

        private ReportExecutionCellule _premiereReportExecutionCellule;

        private readonly Audit _audit;

        private readonly AuditParametres _auditParametresDashboard;

        public ExportCenter(TableurBase tableur
                                    , ReportExecutionCellule classeur
                                    , IManagerReport manager
                                    , GestionUtilisateurs gestionUtilisateurs
                                    , Utilisateur utilisateur
                                    , RecuperateurValeurs recuperateurValeurs
                                    , Audit audit
                                    , AuditParametres auditParametresDashboard
                                    , int maxAllowedMemory)
        {
            _tableur = tableur;
            _reportExecutionCellule = classeur;
            _gestionUtilisateurs = gestionUtilisateurs;
            _utilisateur = utilisateur;
            _audit = audit;
            _auditParametresDashboard = auditParametresDashboard;

            // The reporting process is created once per instance and reused by every Execute call,
            // with the same manager, audit and memory limit.
            _processusReporting = new ProcessusReporting(manager, _audit, maxAllowedMemory);

            _recuperateurValeurs = recuperateurValeurs;
        }

        private RetourAvecErreur Render(TableurBase tableur)
        {
            // Only the cell given to the constructor is listed, so First always returns that cell;
            // it is also kept in a field that outlives the call.
            List<ReportExecutionCellule> reportExecutionCelluleDependantes = new() { _reportExecutionCellule };

            _isRender = true;

            if (_isRender)
            {
                try
                {
                    _premiereReportExecutionCellule = reportExecutionCelluleDependantes.First();

                    // For TEC and custom-universe reports, cross-table merging is switched off on
                    // the loaded report itself before execution, so the change stays on that
                    // report object after Render returns.
                    if (_premiereReportExecutionCellule.ReportCharged.TypeReport == EnumTypeReport.TEC
                        || _premiereReportExecutionCellule.ReportCharged.TypeReport == EnumTypeReport.ReportUniversePersonnalise)
                        _premiereReportExecutionCellule.ReportCharged.ProprieteTableauCroise.IsFusion = false;

                    // The sheet is generated without an index when the report is a detail report
                    // or is set to be generated without data.
                    bool isGenererTableurSansIndex = _premiereReportExecutionCellule.ReportCharged.ProprieteGenerale.IsDetail || _premiereReportExecutionCellule.ReportCharged.ProprieteGenerale.IsGenererSansDonnees;

                    IdentifiantConnexion? identifiantConnexionAModele = null;

                    // A model connection id is passed only for file models marked to skip loading,
                    // taken from the report's project; if the project is null, or for any other
                    // model, null is passed.
                    if(_premiereReportExecutionCellule.ReportCharged.Modele.IsModeleFichierSansChargement)
                    {
                        var projet = _premiereReportExecutionCellule.ReportCharged.GetProjet();

                        identifiantConnexionAModele = projet?.IdentifiantConnexion;
                    }

                    // The output range is fixed on the report cell's sheet, running from
                    // Variables.CellulePremiereCelluleTableau to
                    // Variables.CelluleDerniereCelluleTableau.
                    var retour = _processusReporting.Executer(_premiereReportExecutionCellule.ReportCharged, tableur, tableur.GetRange(_premiereReportExecutionCellule.Cellule.NomFeuille, Variables.CellulePremiereCelluleTableau + ":" + Variables.CelluleDerniereCelluleTableau), isGenererTableurSansIndex, _gestionUtilisateurs, _utilisateur,identifiantConnexionAModele,new(),_auditParametresDashboard,_recuperateurValeurs);

                    if (!retour.IsOperationReussie)
                        return retour.ToRetourAvecErreur();

                    // A successful run that has warnings does not return success: the warning
                    // message and details are returned instead.
                    if (retour.Warnings.Any())
                        return new RetourAvecErreur(false, retour.MessageWarnings, retour.DetailWarnings, false);

                }
                catch (Exception ex)
                {
                    // Any exception from the preparation or the execution is returned as a result
                    // rather than thrown.
                    return new RetourAvecErreur(ex, false);
                }
            }

            return RetourAvecErreur.OperationReussie;
        }

        public RetourAvecErreur Execute()
        {
            try
            {
                return Render(_tableur);
            }
            catch (Exception e)
            {
                // Writes the exception to the console and rethrows it with its original stack
                // trace; exceptions raised inside Render's try block never reach here because
                // Render returns them.
                Console.WriteLine(e);
                throw;
            }
        }
    }
}
