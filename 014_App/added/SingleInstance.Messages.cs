using GalroVik.FW.Win;

using System.Collections.Generic;

/// <summary>
/// The message passing between instances: the first instance listens on a named pipe called after
/// the mutex, a later one writes its arguments to it, one a line.
/// </summary>
internal static partial class SingleInstance
{
    private const int DelaiConnexionMs = 2000;

    /// <summary>
    /// Listens on a background thread; each connection's lines are raised as one list.
    /// </summary>
    public static void StartListening()
        => InstanceApplication.GererLancementApplication(_MutexName, (sender, e) => ReceivingCommandLineArgsFromOtherInstanceEvent?.Invoke(sender, e));

    /// <summary>
    /// Hands this instance's arguments to the first instance.
    /// </summary>
    public static void ReceivingCommandLineArgsFromOtherInstance(List<string> arguments)
        => InstanceApplication.EnvoyerArguments(_MutexName, arguments, DelaiConnexionMs);
}
