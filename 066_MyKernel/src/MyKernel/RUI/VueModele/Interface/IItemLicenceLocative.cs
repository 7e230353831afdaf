/*
 * Item contract for rental-licence state: an expired flag, an EnumErreurLicenceLocatives value, an
 * error text and a near-expiry rule, all read-write.
 */
using MyIdentity.BI.MyEnum;
using MyKernel.RUI.VueModele.Regle;

namespace MyKernel.RUI.VueModele.Interface;

public interface IItemLicenceLocative
{
    bool IsLicenceLocativeExpired { get; set; }

    EnumErreurLicenceLocatives EtatLicence { get; set; }

    string ErreurLicence { get; set; }

    RegleLocatifBientotExpire RegleModeleBientotExpire { get; set; }
}
