/*
 * Checks that a dynamic zone filter has its first zone selected and, for two-operand operators,
 * its second one. Either failure uses the same generic message.
 */
using MyKernel.RUI.VueModele.Services;
using MyTranslation.FW;

namespace MyKernel.RUI.VueModele.Regle
{
    public class RegleFiltreZone : RegleFiltreBase
    {
        private readonly FiltreZoneVM _FiltreVM;

        public RegleFiltreZone(ProprieteFiltreBaseVM filtre, FiltreZoneVM zone) :
            base(filtre)
        {
            _FiltreVM = zone;
        }

        protected override void InternalVerifier()
        {
            IsRespected = true;

            if (_Parent.IsFormuleDynamique && _Parent.SelectedTypeFiltre.Equals(MyKernel.BI.BI.MyEnum.EnumFiltre.Zone))
            {
                if(_FiltreVM.SelecteurZone1.SelectedItem == null)
                {
                    IsRespected = false;
                }

                // The second selector is checked only if the first passed, so at most one failure
                // is recorded.
                if (IsRespected && _Parent.IsOperateur2Operandes && _FiltreVM.SelecteurZone2.SelectedItem == null)
                {
                    IsRespected = false;
                }
            }

            // Description is derived last from IsRespected, so a passing or non-applicable rule
            // clears earlier text.
            Description = IsRespected ?
                string.Empty
                : Traduction.rs_ErreurFiltreZone;
        }
    }
}
