using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Events;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Interface;

namespace MyBuilder.Engine.Processus;

/// <summary>
/// A report's run into a workbook, as ProcessusReporting calls it: the table is created through
/// the run's handler (which already holds the user, models and connections) and written at the
/// report's cell; the zoom reads the records behind a selection through the same handler.
/// </summary>
public sealed partial class ProcessusBuilder
{
    public event EventHandler<ProgressionExecutionEventArgs> OnProgression;

    internal RetourAvecListErreurEtWarnings CreerTableauDynamique(ReportBuilder report, TableurBase tableur, IMyRange celluleOrigine, bool viderReport,
        GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur, List<ReportBuilder> nouvelleConditions, TableauCreationHandler handler,
        RecuperateurValeurs recuperateur, AuditParametres parametreAudit)
        => CreerTableauDynamique(tableur, report, celluleOrigine, viderReport, gestionUtilisateurs, utilisateur, handler, recuperateur, parametreAudit, false);

    internal RetourAvecListErreurEtWarnings CreerTableauDynamique(TableurBase tableur, ReportBuilder report, IMyRange cellule, bool refreshData,
        GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur, TableauCreationHandler handler, RecuperateurValeurs recuperateur,
        AuditParametres parametreAudit, bool isMAJReport)
    {
        EventHandler<ProgressionExecutionEventArgs> relais = (sender, e) => OnProgression?.Invoke(this, e);
        handler.OnProgression += relais;
        try
        {
            var creation = handler.CreerTableauAsync(report, tableur.TypeTableur, refreshData, recuperateur ?? new RecuperateurValeurs(), parametreAudit).GetAwaiter().GetResult();
            if (!creation.IsOperationReussie)
            {
                return new RetourAvecListErreurEtWarnings(creation);
            }
            var retour = new RetourAvecListErreurEtWarnings(false);
            retour.Warnings.AddRange(creation.Warnings);

            // The first table is the report's own; the others are its breaks.
            var tableau = creation.Retour.GetTableaux().FirstOrDefault();
            if (tableau != null)
            {
                tableur.Ecrire(cellule, tableau, true, true, false, null, tableau.DecallageHauteur, false, false, false, null,
                    false, false, false, false, false, null);
            }
            return retour;
        }
        finally
        {
            handler.OnProgression -= relais;
        }
    }

    /// <summary>A report left without data: its former table, as the structure sizes it, is emptied.</summary>
    internal void CreerTableauDynamique(TableurBase tableur, IMyRange cellule, StructureTableau structure)
    {
        tableur.ViderContenu(cellule.GetRange(structure.DecalageLigne, structure.DecalageColonne,
            Math.Max(1, structure.NombreLigne), Math.Max(1, structure.NombreColonne)));
    }

    internal Task<RetourAvecListErreurEtWarnings<IEnumerable<object[]>>> RecupererEnregistrementZoom(ReportBuilder report, TableurBase tableur,
        IMyRange commentaire, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateur, List<Tuple<int, int>> coordonneeSelection,
        List<string> ruptures, TableauCreationHandler handler, RecuperateurValeurs recuperateur, AuditParametres parametreAudit)
        => handler.GetEnregistrementListAsync(report, tableur.TypeTableur, recuperateur ?? new RecuperateurValeurs(), coordonneeSelection, ruptures, parametreAudit);
}
