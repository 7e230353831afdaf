/*
 * Checks the variable selections of a filter that uses a dynamic formula with the Variable filter
 * type and an operator that takes a value. The checks run in a fixed order, and the first one that
 * fails sets its message and returns, so only one problem is reported at a time. In every other
 * case the rule passes with an empty description.
 */
namespace MyData.RUI.VueModele.Regles
{
    using MyTranslation.FW;
    using MyKernel.BI.BI.MyEnum;
    using MyKernel.RUI.VueModele;
    using MyKernel.RUI.VueModele.Regle;

    public sealed class RegleFiltreVariable : RegleFiltreBase
    {
        private readonly FiltreVariableVM _filtre;

        public RegleFiltreVariable(ProprieteFiltreBaseVM propriete, FiltreVariableVM filtreVariable) : base(propriete)
        {
            this._filtre = filtreVariable;
        }

        protected override void InternalVerifier()
        {
            // si formuleDynamique, on verifie que l'utilisateur a bien choisi la ou les variables
            if (this._Parent.IsFormuleDynamique &&
                this._Parent.SelectedTypeFiltre == EnumFiltre.Variable &&
                !this._Parent.SelectedOperateur.IsOperateurSansValeur())
            {
                // At least one item must be selected in the first list, whatever the operator.
                if (this._filtre.GetSelecteurListe1().SelectedItems.Count == 0)
                {
                    this.Description = string.Format(Traduction.rs_PasDeValeurVariableSelectionnee, 1);
                    this.IsRespected = false;
                    return;
                }

                // The second list must be filled exactly when the operator takes two operands.
                // This check requires it, and the next one forbids it otherwise.
                if (this._Parent.IsOperateur2Operandes && this._filtre.GetSelecteurListe2().SelectedItem == null)
                {
                    this.Description = string.Format(Traduction.rs_ChoisirValeurPourFiltreVariable, 2);
                    this.IsRespected = false;
                    return;
                }

                if (!this._Parent.IsOperateur2Operandes && this._filtre.GetSelecteurListe2().SelectedItem != null)
                {
                    this.Description = Traduction.rs_FiltreVariable2NeDoitPasEtreRenseigne;
                    this.IsRespected = false;
                    return;
                }

                // More than one selection in the first list is accepted only for a single-operand
                // operator that takes several values. For example, three selections pass for such
                // an operator, but two selections fail with index 1 for a two-operand operator.
                if (this._filtre.GetSelecteurListe1().SelectedItems.Count != 1)
                {
                    if (!(this._Parent.IsOperateurPlusieursValeurs && !this._Parent.IsOperateur2Operandes))
                    {
                        this.Description = string.Format(Traduction.rs_ChoisirValeurPourFiltreVariable, 1);
                        this.IsRespected = false;
                        return;
                    }
                }
            }

            this.IsRespected = true;
            this.Description = string.Empty;
        }
    }
}
