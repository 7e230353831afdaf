namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lu par son nom (appelé par l'échelle de couleurs d'une carte de MyPage : le libellé d'un palier).
        /// </summary>
        public static string rs_Palier => GetRessource(nameof(rs_Palier), ResourceStrings.Cult());
    }
}
