/*
 * Validates the attribute operands of a dynamic filter when the attribute filter type is chosen
 * with an operator that takes a value. It checks which attribute combo boxes hold a selection and
 * gathers every problem into one multi-line description through GenererErreur.
 */
using MyException.FW.Interface;
using GalroVik.RUI.VueModele.Params;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.RUI.VueModele.Services;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class RegleFiltreAttribut : RegleFiltreBase
    {
        /// <summary>
        /// Holds the two combo boxes whose selections are checked; the filter state (type,
        /// operator, operand count) is read from _Parent.
        /// </summary>
        private readonly FiltreAttributVM _FiltreAttributVM;

        public RegleFiltreAttribut(ProprieteFiltreBaseVM filtre, FiltreAttributVM filtreAttribut) :
            base(filtre)
        {
            _FiltreAttributVM = filtreAttribut;
        }

        protected override void InternalVerifier()
        {
            // Starts as respected with no text, so a rule that does not apply, or that finds
            // nothing wrong, clears any earlier error.
            IsRespected = true;
            Description = string.Empty;

            if (_Parent.IsFormuleDynamique
                && _Parent.SelectedTypeFiltre.Equals(EnumFiltre.Attribut)
                && !OperateurHelper.IsOperateurSansValeur(_Parent.SelectedOperateur))
            {
                if (_FiltreAttributVM.CboItems1.SelectedItem == null)
                {
                    Description = GenererErreur(string.Format(Traduction.rs_PasDeValeurAttributSelectionnee, 1), Description);
                }

                if (_Parent.IsOperateur2Operandes)
                {
                    if (_FiltreAttributVM.CboItems2.SelectedItem == null)
                    {
                        Description = GenererErreur(string.Format(Traduction.rs_ChoisirValeurPourFiltreAttribut, 2), Description);
                    }
                }
                else if (_FiltreAttributVM.CboItems2.SelectedItem != null &&
                         !string.IsNullOrEmpty(_FiltreAttributVM.CboItems2.SelectedItem.Nom))
                {
                    // With a one-operand operator, a second selection whose Nom is non-empty is an
                    // error; a selection with an empty Nom is accepted.
                    Description = GenererErreur(Traduction.rs_FiltreAttribut2NeDoitPasEtreRenseigne, Description);
                }
            }
        }
    }
}
