namespace MyKernel.BI.BI.Classe
{
    /// <summary>Les valeurs oui/non de l'ancien format (Gray).</summary>
    public enum EnumTexteInversionVentilation
    {
        Oui
    }

    /// <summary>La valeur qui désigne tous les utilisateurs (propriétaire d'un export).</summary>
    public enum EnumTexteTousLesUtilisateurs
    {
        TousLesUtilisateurs
    }

    /// <summary>
    /// Le texte persisté d'une valeur EnumTexte* : son nom.
    /// </summary>
    public static class EnumTexteHelper
    {
        public static string GetString(this EnumTexteInversionVentilation valeur) => valeur.ToString();

        public static string GetString(this EnumTexteTousLesUtilisateurs valeur) => valeur.ToString();
    }
}
