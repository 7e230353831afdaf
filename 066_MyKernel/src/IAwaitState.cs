/// <summary>
/// Contract with three members: Verifier returns a boolean, Obtenir returns an object, and Executer
/// runs with no result.
/// </summary>
internal interface IAwaitState
{
    bool Verifier();

    object Obtenir();

    void Executer();
}
