/// <summary>
/// Single-method contract for objects that can be told to Refresh.
/// </summary>
internal interface IRefreshable
{
    void Refresh();
}
