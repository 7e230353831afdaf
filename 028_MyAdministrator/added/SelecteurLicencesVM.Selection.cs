using System;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.DTO;
using MyKernel.RUI.VueModele;

/// <summary>
/// The licence users' selector and the search that filters them.
/// </summary>
internal sealed partial class SelecteurLicencesVM
{
    public ISelecteur<NommableValeurVM<UserLicenceDTO>> Selecteur => _Selecteur;

    internal ISelecteur<NommableValeurVM<UserLicenceDTO>> GetSelecteur() => _Selecteur;

    internal bool IsSelectionMultiple() => _IsMultiple;

    /// <summary>
    /// Every user while the search is blank, else those whose name contains it, case ignored.
    /// </summary>
    private bool EstUserEligible(object item)
        => string.IsNullOrWhiteSpace(_Recherche)
           || (item is NommableValeurVM<UserLicenceDTO> user && user.Nom?.Contains(_Recherche.Trim(), StringComparison.CurrentCultureIgnoreCase) == true);
}
