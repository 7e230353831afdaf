/*
 * Validation rule requiring the titles of a report's visible used fields to be unique. It flags
 * each field in a clashing group through its field rule, then re-checks the report's rules.
 */
using System.Linq;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.VueModele;

internal sealed class UniqueNamesRule : RegleBase
{
    private readonly ReportVM reportVM;

    /// <summary>
    /// The description is set once, and the rule is checked immediately on construction.
    /// </summary>
    internal UniqueNamesRule(ReportVM reportVM)
    {
        this.Description = MyTranslation.FW.Traduction.rs_NomDoiventEtreUniques;

        this.reportVM = reportVM;
        this.Verifier();
    }



    protected override void InternalVerifier()
    {
        var groupe = this.reportVM.GetChampsUtilised().GroupBy(p => p.Titre);
        this.IsRespected = true;
        foreach (var item in groupe)
        {
            // Only visible fields count, but a clash flags every field with that title, hidden
            // ones included. Example: two visible fields and one hidden field titled alike are all
            // set not OK; one visible and one hidden field are both set OK.
            if (item.Count(p => p.IsVisible) > 1)
            {
                foreach (ChampReportVM item2 in item)
                {
                    item2.GetRegleChamp().SetIsNomOk(false);
                }
                this.IsRespected = false;
            }
            else
            {
                foreach (ChampReportVM item2 in item)
                {
                    item2.GetRegleChamp().SetIsNomOk(true);
                }
            }
        }
        this.reportVM.GetReportKiRules().Verifier();
    }
}
