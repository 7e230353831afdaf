/// <summary>
/// Three progression states: EnCours, Pause and Annuler.
/// </summary>
internal enum ProgressionState
{
    EnCours,
    Pause,
    Annuler
}
