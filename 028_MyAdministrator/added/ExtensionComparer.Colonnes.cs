using System;
using MyAdministrator.RUI.VueModele;

internal sealed partial class ExtensionComparer
{
    internal SortColumn Colonne => _SortColumn;

    internal bool StartAscend => _IsAscending;

    /// <summary>
    /// The two extensions' values of the sorted column, text ignoring case, in reverse order when descending.
    /// </summary>
    private int CompareExtensions(ExtensionVM x, ExtensionVM y)
    {
        int resultat = _SortColumn switch
        {
            SortColumn.Description => string.Compare(x.Description, y.Description, StringComparison.CurrentCultureIgnoreCase),
            SortColumn.VersionMachine => string.Compare(x.Version, y.Version, StringComparison.CurrentCultureIgnoreCase),
            SortColumn.CleProduit => string.Compare(x.CleProduit, y.CleProduit, StringComparison.CurrentCultureIgnoreCase),
            SortColumn.CleActivation => string.Compare(x.CleLicence, y.CleLicence, StringComparison.CurrentCultureIgnoreCase),
            SortColumn.DateFinLocation => Nullable.Compare(x.DateFinLocation, y.DateFinLocation),
            SortColumn.Statut => x.IsActif.CompareTo(y.IsActif),
            _ => string.Compare(x.Nom, y.Nom, StringComparison.CurrentCultureIgnoreCase),
        };
        return _IsAscending ? resultat : -resultat;
    }
}
