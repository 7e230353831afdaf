/*
 * Validation rule that fails when the insertion mode is MiseAJourLigneInsertion and either no
 * filter exists or the filter's source formula text is blank or whitespace. Filter and mode are
 * read through delegates on each check, so the rule sees their current values rather than the
 * values at construction.
 */
namespace MyData.RUI
{
    using System;

    using MyKernel.BI;
    using MyKernel.BI.BI.MyEnum;
    using MyKernel.RUI.VueModele;

    internal sealed class InsertionModeFormulaRule : RegleBase
    {
        private readonly Func<global::MyKernel.BI.BI.Classe.Filtre> _GetFiltre;
        private readonly Func<EnumModeInsertion?> _GetModeInsertion;
        private readonly string description;

        internal InsertionModeFormulaRule(Func<global::MyKernel.BI.BI.Classe.Filtre> getFiltre, Func<EnumModeInsertion?> getModeInsertion, string description)
        {
            this._GetFiltre = getFiltre;
            this._GetModeInsertion = getModeInsertion;
            this.description = description;
        }

        protected override void InternalVerifier()
        {
            if (this._GetModeInsertion.Invoke() == EnumModeInsertion.MiseAJourLigneInsertion)
            {
                // Short-circuit evaluation stops the second getter call from dereferencing a null
                // filter; the getter runs twice, once for the null test and once for the text.
                if (this._GetFiltre.Invoke() == null || string.IsNullOrWhiteSpace(this._GetFiltre.Invoke().TexteFormuleTelbeZa.TexteOrigine))
                {
                    // On failure the description given at construction becomes the rule's
                    // Description; on success Description is left unchanged.
                    this.IsRespected = false;
                    this.Description = this.description;
                    return;
                }
            }

            this.IsRespected = true;
        }
    }
}
