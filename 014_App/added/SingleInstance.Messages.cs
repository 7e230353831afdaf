using GalroVik.FW.Events;

using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;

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
    {
        Thread thread = new Thread(() =>
        {
            while (true)
            {
                List<string> arguments = new List<string>();
                using (NamedPipeServerStream pipe = new NamedPipeServerStream(_MutexName, PipeDirection.In, 1))
                {
                    pipe.WaitForConnection();
                    using StreamReader reader = new StreamReader(pipe);
                    string? ligne;
                    while ((ligne = reader.ReadLine()) is not null)
                    {
                        arguments.Add(ligne);
                    }
                }
                ReceivingCommandLineArgsFromOtherInstanceEvent?.Invoke(null, new EventArgs<List<string>>(arguments));
            }
        })
        {
            IsBackground = true,
        };
        thread.Start();
    }

    /// <summary>
    /// Hands this instance's arguments to the first instance.
    /// </summary>
    public static void ReceivingCommandLineArgsFromOtherInstance(List<string> arguments)
    {
        using NamedPipeClientStream pipe = new NamedPipeClientStream(".", _MutexName, PipeDirection.Out);
        pipe.Connect(DelaiConnexionMs);
        using StreamWriter writer = new StreamWriter(pipe);
        foreach (string argument in arguments)
        {
            writer.WriteLine(argument);
        }
    }
}
