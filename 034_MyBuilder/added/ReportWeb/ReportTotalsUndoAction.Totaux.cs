using System.Collections.Generic;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;

internal sealed partial class ReportTotalsUndoAction
{
    /// <summary>
    /// Replaces the model's totals by those that the totals window edited, as new totals, so that the
    /// snapshot which undo puts back keeps the former ones unchanged.
    /// </summary>
    private static void SetTotal(List<Total> totaux, List<TotalVM> totauxVM)
    {
        totaux.Clear();
        foreach (TotalVM totalVM in totauxVM)
        {
            totaux.Add(new Total(totalVM.AgregationGenerale.Valeur, totalVM.total.IsAffecteNomDimension, totalVM.BaseSurSource)
            {
                Libelle = totalVM.GetLibelleCalcule(),
                RegroupementSur = totalVM.RegroupementSur?.Valeur
            });
        }
    }
}
