using System;
using System.Text;
using GalroVik.FW.Events;

namespace GalroVik.FW.Diagnostics
{
    /// <summary>
    /// The lines written while the diagnostics mode is on, kept for the diagnostics window (FormDiagnostics, DiagnosticsVM, 066).
    /// </summary>
    public static partial class ConsoleHelper
    {
        private static readonly StringBuilder _lignes = new StringBuilder();

        public static event EventHandler<MessageEventArgs> NouvelleLigne;

        private static void Ajouter(string message)
        {
            lock (_lignes)
            {
                _lignes.AppendLine(message);
            }
            NouvelleLigne?.Invoke(null, new MessageEventArgs(message));
        }

        public static string Export()
        {
            lock (_lignes)
            {
                return _lignes.ToString();
            }
        }

        public static void ReInitialiser()
        {
            lock (_lignes)
            {
                _lignes.Clear();
            }
        }
    }
}
