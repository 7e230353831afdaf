namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lu par son nom dans les ressources de traduction (appelé par VelmeRex.BI : le nom d'une couleur par défaut d'un
        /// nuancier, formaté avec son numéro).
        /// </summary>
        public static string rs_Color1Num => GetRessource(nameof(rs_Color1Num), string.Empty);
    }
}
