/*
 * Returns the chosen licence values lazily, so the selector is read only when the result is
 * enumerated. In multiple mode it yields each selected item's Valeur. Otherwise it yields exactly
 * one, the single selector's SelectedItem.Valeur.
 */
using MyIdentity.BI.DTO;
using MyKernel.RUI.VueModele;
using System.Collections.Generic;

internal sealed partial class SelecteurLicencesVM : GalroVik.RUI.VueModele.VueModeleBase
{
    internal IEnumerable<UserLicenceDTO> GetSelectedLicences()
    {
        if (IsSelectionMultiple())
        {
            foreach (var item in ((SelecteurMultiple<NommableValeurVM<UserLicenceDTO>>)GetSelecteur()).SelectedItems)
            {
                yield return item.Valeur;
            }

            yield break;
        }

        yield return ((SelecteurUnique<NommableValeurVM<UserLicenceDTO>>)GetSelecteur()).SelectedItem.Valeur;
    }
}
