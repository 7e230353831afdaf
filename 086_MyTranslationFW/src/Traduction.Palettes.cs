namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lu par son nom (appelé par MyPage : le nom du sélecteur des palettes de la fenêtre de choix de palette).
        /// </summary>
        public static string rs_MPV_VM_Pal => GetRessource(nameof(rs_MPV_VM_Pal), ResourceStrings.Cult());
    }
}
