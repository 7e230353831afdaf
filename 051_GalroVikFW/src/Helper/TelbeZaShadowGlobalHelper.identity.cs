namespace GalroVik.FW.Helper
{
    public static partial class TelbeZaShadowGlobalHelper
    {
        /// <summary>
        /// Version annoncée par les programmes en mode shadow, donnée par l'hôte avec DossierShadow (appelé par Editeur, 054)
        /// </summary>
        public static Version VersionShadow { get; set; }
    }
}
