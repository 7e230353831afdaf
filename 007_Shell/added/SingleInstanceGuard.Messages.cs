using GalroVik.FW.Win;

using System.Collections.Generic;

/// <summary>
/// The message passing between instances: the first instance listens on a named pipe called after
/// the mutex, a later one writes its arguments to it, one a line.
/// </summary>
internal static partial class SingleInstanceGuard
{
    private const int DelaiConnexionMs = 2000;

    /// <summary>
    /// Listens on a background thread; each connection's lines are handed to FichierOuvert as one
    /// list.
    /// </summary>
    public static void StartListening()
        => InstanceApplication.GererLancementApplication(MaitreOpportunNomPipeServeur, (sender, e) => FichierOuvert?.Invoke(sender, e));

    /// <summary>
    /// Hands the arguments to the first instance.
    /// </summary>
    public static void SendMessage(List<string> arguments)
        => InstanceApplication.EnvoyerArguments(MaitreOpportunNomPipeServeur, arguments, DelaiConnexionMs);
}
