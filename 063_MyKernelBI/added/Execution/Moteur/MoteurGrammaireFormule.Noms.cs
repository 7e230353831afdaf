namespace MyKernel.BI.Moteur
{
    public static partial class MoteurGrammaireFormule
    {
        /// <summary>
        /// Noms des termes de <see cref="Execution.Classe.GrammaireFormule"/> qui portent le nom d'une fonction
        /// en premier enfant : l'appel de fonction.
        /// </summary>
        private static class Nom
        {
            internal const string MeTrimFormule = "FunctionCall";

            internal const string MeNormalizePrintableFormule = "FunctionCall";
        }

        /// <summary>
        /// Messages du moteur de grammaire.
        /// </summary>
        private enum MessageId
        {
            ErreurMoteurGrammaireFormule,
        }

        /// <summary>
        /// Texte d'un message : son identifiant, aucun texte traduit n'étant fourni.
        /// </summary>
        private static class TranslationHelper
        {
            internal static string GetMessage(MessageId id) => id.ToString() + " ";
        }
    }
}
