namespace App.Views
{
    /// <summary>
    /// The answer of the format reset window: Yes resets every format from scratch, No resets them from
    /// the preferences.
    /// </summary>
    internal enum ChoiceResult
    {
        Yes,
        No,
        BaterTout = Yes,
        BasedSurPreference = No
    }
}
