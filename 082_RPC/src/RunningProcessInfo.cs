/*
 * Holds a started System.Diagnostics.Process together with a Jeton, an idProg string and a launch
 * time, all fixed at construction and each exposed through a read-only property.
 */
using MyKernel.BI.Classe;

internal sealed class RunningProcessInfo
{
    private readonly Jeton _jeton;
    private readonly string _idProg;
    private readonly System.Diagnostics.Process _process;
    private readonly DateTime _lancement;

    internal RunningProcessInfo(
    Jeton jeton,
    string idProg,
    System.Diagnostics.Process process,
    DateTime lancement)
    {
        _jeton = jeton;
        _idProg = idProg;
        _process = process;
        _lancement = lancement;
    }

    internal Jeton Jeton => _jeton;
    internal string IdProg => _idProg;
    internal DateTime Lancement => _lancement;
    internal System.Diagnostics.Process Process => _process;
}
