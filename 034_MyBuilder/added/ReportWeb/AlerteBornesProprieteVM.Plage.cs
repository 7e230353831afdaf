using App.Views;

internal sealed partial class AlerteBornesProprieteVM
{
    /// <summary>
    /// The upper or lower bound takes the range or zone chosen in the workbook; only the Builder reaches the workbook.
    /// </summary>
    private void SelectionnerPlage(EnumOrdreValeur ordre)
    {
        string reference = PlageExcelHelper.ChoisirReference();
        if (reference == null)
            return;
        if (ordre == EnumOrdreValeur.ValeurSuperieure)
            ValeurSuperieure = reference;
        else
            ValeurInferieure = reference;
    }

    private bool CanSelectionnerPlage(EnumOrdreValeur ordre) => _IsBuilder;
}
