using System;

namespace GalroVik.FW.Diagnostics
{
    /// <summary>
    /// Diagnostic lines on the console, written only while the diagnostics mode is on.
    /// </summary>
    public static partial class ConsoleHelper
    {
        public static void WriteLine(string message)
        {
            if (Diagnostics.IsActif)
            {
                Console.WriteLine(message);
                Ajouter(message);
            }
        }
    }
}
