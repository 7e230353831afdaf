namespace GalroVik.FW.Diagnostics
{
    public static partial class ConsoleHelper
    {
        private static readonly System.Collections.Concurrent.ConcurrentQueue<string> messages = new System.Collections.Concurrent.ConcurrentQueue<string>();

        public static string Export() => string.Join(System.Environment.NewLine, messages);

        public static void ReInitialiser() => messages.Clear();

        /// <summary>
        /// Echoes a query before it runs (ConnecteurSimpleBase.CreerDbCommand, 043), like WriteLine.
        /// </summary>
        public static void WriteRequete(string requete)
        {
            WriteLine(requete);
        }
    }
}
