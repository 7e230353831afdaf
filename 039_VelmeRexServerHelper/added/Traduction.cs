using System.Globalization;

namespace VelmeRex.Server.Traduction
{
    /// <summary>
    /// Textes du serveur Center, lus par leur clé dans les ressources de traduction
    /// </summary>
    public static class Traduction
    {
        public static string rs_Dashboard_Embedded_Projet_inconnu => MyTranslation.FW.Traduction.GetRessource(nameof(rs_Dashboard_Embedded_Projet_inconnu), CultureInfo.CurrentUICulture);
    }
}
