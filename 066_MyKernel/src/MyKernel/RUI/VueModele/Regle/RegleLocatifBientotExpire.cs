/*
 * Flags a rental licence item whose state is LocationMoins7Jours, showing the item's own licence
 * error text.
 */
using MyIdentity.BI.MyEnum;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Saisie;

namespace MyKernel.RUI.VueModele.Regle
{
    public sealed class RegleLocatifBientotExpire : RegleBase
    {
        private readonly IItemLicenceLocative _ItemLicenceLocative;

        public RegleLocatifBientotExpire(IItemLicenceLocative locatif)
        {
            _ItemLicenceLocative = locatif;
        }

        protected override void InternalVerifier()
        {
            // In any other state nothing is written, so IsRespected and Description keep whatever
            // values they already had.
            if (_ItemLicenceLocative.EtatLicence == EnumErreurLicenceLocatives.LocationMoins7Jours)
            {
                IsRespected = false;

                Description = _ItemLicenceLocative.ErreurLicence;
            }
        }

    }

}
