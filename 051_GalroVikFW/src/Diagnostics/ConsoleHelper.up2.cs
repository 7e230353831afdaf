namespace GalroVik.FW.Diagnostics
{
    public static partial class ConsoleHelper
    {
        /// <summary>
        /// Echoes a query before it runs (ConnecteurSimpleBase.CreerDbCommand, 043), like WriteLine.
        /// </summary>
        public static void WriteRequete(string requete)
        {
            WriteLine(requete);
        }
    }
}
