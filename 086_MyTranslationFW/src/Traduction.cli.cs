namespace MyTranslation.FW
{
    /// <summary>
    /// Texte appelé par la ligne de commande (081, Helper.ValiderMotDePasseServeur) et absent des parties de Traduction, lu comme les autres par sa clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_WrongPassword => GetRessource("rs_WrongPassword", ResourceStrings.Cult());
    }
}
