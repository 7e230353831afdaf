using App.Views;

internal sealed partial class AdvancedAlerteVM
{
    /// <summary>
    /// The icon's threshold takes the range or zone chosen in the workbook.
    /// </summary>
    private void ExecuteSelectionnerPlage(EnumIcone icone)
    {
        string reference = PlageExcelHelper.ChoisirReference();
        if (reference == null)
            return;
        switch (icone)
        {
            case EnumIcone.Icone1: ValeurIcone1 = reference; break;
            case EnumIcone.Icone2: ValeurIcone2 = reference; break;
            case EnumIcone.Icone3: ValeurIcone3 = reference; break;
            case EnumIcone.Icone4: ValeurIcone4 = reference; break;
        }
    }
}
