/*
 * Leaf node of the importable tree: EnumererImportables yields only this instance.
 */
using MyAdministrator.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System.Collections.Generic;

internal sealed class ItemExtensionProjet : ImportableItemProjetBaseVM, IItemExtensionVM
{
    public override IEnumerable<ImportableItemProjetBaseVM> EnumererImportables()
    {
        yield return this;
    }
}
