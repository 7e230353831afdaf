using System;
using GalroVik.FW.Events;

namespace GalroVik.FW.Diagnostics
{
    /// <summary>
    /// The lines written while the diagnostics mode is on, kept for the console and the diagnostics window (FormDiagnostics, DiagnosticsVM, 066).
    /// </summary>
    public static partial class ConsoleHelper
    {
        public static event EventHandler<MessageEventArgs> NouvelleLigne;

        private static void Ajouter(string message)
        {
            messages.Enqueue(message);
            NouvelleLigne?.Invoke(null, new MessageEventArgs(message));
        }
    }
}
