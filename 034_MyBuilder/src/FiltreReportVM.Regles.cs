internal sealed partial class FiltreReportVM : MyKernel.RUI.VueModele.FiltreVM
{
    public override System.Collections.Generic.IEnumerable<MyKernel.RUI.VueModele.RegleBase> EnumererRegle()
    {
        // RegleFiltreReport is yielded first, then each base rule, lazily as the caller
        // enumerates.
        yield return RegleFiltreReport;
        foreach (var regle in base.EnumererRegle())
            yield return regle;
    }
}
