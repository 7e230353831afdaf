/// <summary>
/// Marks a type that can be asked to refresh itself through one parameterless call.
/// </summary>
internal interface IRefreshable
{
    void Refresh();
}
