/*
 * Orders extension view models for a sorted view by casting both arguments to ExtensionVM and
 * passing them to CompareExtensions, using the column and direction fixed at construction.
 */
using System.Collections;
using MyAdministrator.RUI.VueModele;

internal sealed partial class ExtensionComparer : IComparer
{
    private readonly SortColumn _SortColumn;
    private readonly bool _IsAscending;

    internal ExtensionComparer(SortColumn sortColumn, bool isAscending)
    {
        _SortColumn = sortColumn;
        _IsAscending = isAscending;
    }

    public int Compare(object? x, object? y)
    {
        ExtensionVM extensionX = (ExtensionVM)x!;
        ExtensionVM extensionY = (ExtensionVM)y!;
        return CompareExtensions(extensionX, extensionY);
    }
}
