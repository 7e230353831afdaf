/*
 * Flattens a tree of extension items lazily, depth first, with each parent placed before its own
 * children.
 */
using System.Collections.Generic;
using MyAdministrator.RUI.VueModele;

internal static class ExtensionItemIterators
{
    public static IEnumerable<IExtensionItemBaseVM> SelectAvecEnfants(IEnumerable<IExtensionItemBaseVM> sourceItems)
    {
        foreach (IExtensionItemBaseVM item in sourceItems)
        {
            yield return item;
            // The recursion adds one nested iterator per tree level, and every Enfants collection
            // must be non-null.
            foreach (IExtensionItemBaseVM itemEnfant in ExtensionItemIterators.SelectAvecEnfants(item.Enfants))
            {
                yield return itemEnfant;
            }
        }
    }
}
