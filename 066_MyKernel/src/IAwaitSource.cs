/// <summary>
/// Contract with one parameterless method, Reinitialiser, that implementers provide.
/// </summary>
internal interface IAwaitSource
{
    void Reinitialiser();
}
