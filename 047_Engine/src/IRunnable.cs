/// <summary>
/// Single-method contract for anything that is started through Run.
/// </summary>
internal interface IRunnable
{
    void Run();
}
