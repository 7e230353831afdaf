namespace App.Views
{
    /// <summary>
    /// The periods that a date range option counts back from today (DateRangeOption's label and
    /// start date handle each one).
    /// </summary>
    internal enum DateRangeKind
    {
        Depuis1Mois,
        Depuis3Mois,
        Depuis6Mois,
        Depuis1An,
    }
}
