/*
 * Validation rule that, while active, allows a sub-total property at most one total, and picks a
 * row or column message from enLigne when the limit is broken.
 */
using MyKernel.RUI.VueModele;
using MyBuilder.RUI.VueModele;

internal sealed class SingleTotalRule : RegleBase
{
    private readonly ProprieteSousTotalVM proprieteSousTotalVM;
    private readonly bool actif;
    private readonly bool enLigne;

    internal SingleTotalRule(ProprieteSousTotalVM proprieteSousTotalVM, bool actif, bool enLigne)
    {
        this.proprieteSousTotalVM = proprieteSousTotalVM;
        this.actif = actif;
        this.enLigne = enLigne;
    }

    /// <summary>
    /// Each check starts from respected with no description, so an inactive rule or a passing count
    /// clears an earlier failure. Example: two totals while active give not respected; zero or one
    /// pass.
    /// </summary>
    protected override void InternalVerifier()
    {
        this.IsRespected = true;
        this.Description = null;

        if (this.actif)
        {
            this.IsRespected = this.proprieteSousTotalVM.Totaux.Count <= 1;
            if (!this.IsRespected)
            {
                if (this.enLigne)
                {
                    this.Description = MyTranslation.FW.Traduction.rs_UnSeulTotalEnLigneTCD;
                }
                else
                {
                    this.Description = MyTranslation.FW.Traduction.rs_UnSeulTotalEnColonneTCD;
                }
            }
        }
    }

}
