/*
 * Checks the field operands of a dynamic field-type filter whose operator takes a value. Each
 * required selector must hold a field item that is not a group; otherwise the rule fails with a
 * single message.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele.Services;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class RegleFiltreChamp : RegleFiltreBase
    {
        private readonly FiltreChampBaseVM _FiltreChampVM;

        internal RegleFiltreChamp(ProprieteFiltreBaseVM propriete, FiltreChampBaseVM champVM) : 
            base(propriete)
        {
            _FiltreChampVM = champVM;
        }

        protected override void InternalVerifier()
        {
            if (_Parent.IsFormuleDynamique
                && _Parent.SelectedTypeFiltre.Equals(EnumFiltre.Champ)
                && !OperateurHelper.IsOperateurSansValeur(_Parent.SelectedOperateur))
            {
                // Fails when the selection is null, is not a SelectedBaseVM<ChampBase>, or wraps a
                // group. The early return keeps only the first error, and both operands use the
                // same text.
                if (!(_FiltreChampVM.SelecteurChamp1.SelectedItem is SelectedBaseVM<ChampBase> champ1) || champ1.ObjetBinded.IsGroupe)
                {
                    IsRespected = false;
                    Description = Traduction.rs_AucunChampSelectionned;
                    return;
                }

                if (_Parent.IsOperateur2Operandes)
                {
                    if (!(_FiltreChampVM.SelecteurChamp2.SelectedItem is SelectedBaseVM<ChampBase> champ2) || champ2.ObjetBinded.IsGroupe)
                    {
                        IsRespected = false;
                        Description = Traduction.rs_AucunChampSelectionned;
                        return;
                    }
                }
            }

            // Reached only when no check failed or the rule does not apply, so any earlier error
            // is reset.
            IsRespected = true;
            Description = string.Empty;
        }

    }
}
