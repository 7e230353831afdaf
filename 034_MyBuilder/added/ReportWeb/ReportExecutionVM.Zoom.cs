using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyBuilder.BI.BI.Classe;
using MyKernel.Engine.Moteur.Classe;

/// <summary>
/// The master-detail zoom's run: its steps before the run and the details' update with the zoom's values.
/// </summary>
internal sealed partial class ReportExecutionVM
{
    /// <summary>
    /// A step of the zoom before the run is shown as the run's progress.
    /// </summary>
    internal void NotifierEtape(string libelle, int progressionEtape) => MettreAJourProgression(libelle, progressionEtape);

    /// <summary>
    /// Updates the given reports with the values that the zoom read; the task ends with the run.
    /// </summary>
    internal Task<bool> ExecuterAsync(IEnumerable<ReportExecutionCellule> reports, RecuperateurValeurs recuperateur)
    {
        isZoom = true;
        isViderReport = false;
        isSupprimerCommentairesTelbeZa = false;
        return Lancer(reports.ToList(), recuperateur);
    }
}
