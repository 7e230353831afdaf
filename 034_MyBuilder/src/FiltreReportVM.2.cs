internal sealed partial class FiltreReportVM : MyKernel.RUI.VueModele.FiltreVM
{
    /// <summary>
    /// The report-specific rule comes first, then the rules shared by all filters.
    /// </summary>
    protected override System.Collections.Generic.IEnumerable<MyKernel.RUI.VueModele.RegleBase> ListeDesRegles()
    {
        yield return RegleFiltreReport;
        foreach (var regle in ListeDesRegleCommune())
            yield return regle;
    }
}
