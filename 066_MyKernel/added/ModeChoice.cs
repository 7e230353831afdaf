namespace App.Views
{
    /// <summary>
    /// The answer of the mode choice window (its three buttons) and the data mode that the Excel
    /// source configuration reads from it.
    /// </summary>
    internal enum ModeChoice
    {
        Yes,
        No,
        Cancel,
        Automatique,
        TableauCroise,
        Listing,
    }
}
