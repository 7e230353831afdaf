/// <summary>
/// Contract whose single method, ObtenirHandler, returns an IAwaitState.
/// </summary>
internal interface IStateMachine
{
    IAwaitState ObtenirHandler();
}
