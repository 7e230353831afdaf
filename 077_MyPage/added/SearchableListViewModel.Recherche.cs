internal sealed partial class SearchableListViewModel
{
    private string GetValeurSelected() => _valeurSelected;

    /// <summary>A value must always be chosen.</summary>
    private bool ValidationPredicate() => true;

    /// <summary>A value matches when it contains the searched text, case ignored.</summary>
    private bool CorrespondARecherche(string valeur) => valeur != null && valeur.Contains(_valeurRecherche, StringComparison.OrdinalIgnoreCase);
}
