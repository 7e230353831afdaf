using System;
using MyKernel.RUI.VueModele;

internal sealed partial class FiltreReportVM2
{
    /// <summary>
    /// A report field is offered when its name holds the searched text; whitespace alone searches nothing.
    /// </summary>
    private bool CollectionViewSource_Filter(object champ) =>
        string.IsNullOrWhiteSpace(TexteRecherche) || ((SelectedChampVM)champ).Nom.Contains(TexteRecherche.Trim(), StringComparison.CurrentCultureIgnoreCase);

    /// <summary>
    /// The search changed: the report's fields are filtered again.
    /// </summary>
    private void CollectionViewSource_Filter() => _collectionViewFiltreAChoisir.Refresh();
}
