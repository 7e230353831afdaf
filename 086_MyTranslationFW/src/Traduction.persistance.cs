namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appelés par la persistance des projets du serveur (082) et absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_ExecutionSurLeServeur => GetRessource("rs_ExecutionSurLeServeur", ResourceStrings.Cult());
    }
}
