namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appelés par l'exécution des ETL de 044 (ExecutionETLDC, ModeleETLVM) et absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_EtlEnFileAttente => GetRessource("rs_EtlEnFileAttente", ResourceStrings.Cult());

        public static string rs_S_Secondes => GetRessource("rs_S_Secondes", ResourceStrings.Cult());

        public static string rs_AucunErreurDisponible => GetRessource("rs_AucunErreurDisponible", ResourceStrings.Cult());

        public static string rs_AssurezVousQueLeLogDeSauvegardeEstBienActif => GetRessource("rs_AssurezVousQueLeLogDeSauvegardeEstBienActif", ResourceStrings.Cult());

        public static string rs_ModeAdmin => GetRessource("rs_ModeAdmin", ResourceStrings.Cult());
    }
}
