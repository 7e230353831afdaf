/*
 * Importable group node: it lazily yields itself first, then every importable below it in
 * pre-order, recursing through each child's own EnumererImportables override.
 */
using MyAdministrator.RUI.VueModele;
using GalroVik.FW.Interface;
using GalroVik.RUI.VueModele.Interface;
using System.Collections.Generic;
using System.Linq;

internal partial class ImportableGroupeProjetVM : ImportableItemProjetBaseVM, IMyGroupeVM, IMyCompositeVM, IMyComposite, IOuvrable, IMyGroupe
{
    public override IEnumerable<ImportableItemProjetBaseVM> EnumererImportables()
    {
        yield return this;

        // Virtual dispatch lets subgroups recurse further while leaves stop at themselves.
        foreach (var item in Liste.SelectMany(x => x.EnumererImportables()))
        {
            yield return item;
        }
    }
}
