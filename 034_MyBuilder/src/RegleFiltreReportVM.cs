using MyKernel.RUI.VueModele;

internal sealed partial class RegleFiltreReportVM : FiltreVM
{
    #region Règles

    /// <summary>
    /// Règles du Filtre
    /// </summary>
    private IEnumerable<RegleBase> ReglesLocales
    {
        // The filter's own rule always comes first, followed by the rules from EnumererRegle().
        get
        {
            yield return RegleFiltreReport;
            foreach (var regle in EnumererRegle())
                yield return regle;
        }
    }

    #endregion
}
