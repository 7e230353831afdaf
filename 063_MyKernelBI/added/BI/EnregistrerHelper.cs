namespace MyKernel.BI.BI.Helper
{
    /// <summary>
    /// Chaînes masquées (Global_SD_F_*) que les DTO du Center (078) lisent comme clés de persistance.
    /// Absentes de l'instantané : signature appelée seule, chaque valeur est vide (voir README, chaînes illisibles).
    /// </summary>
    public static partial class EnregistrerHelper
    {
        public static readonly string Global_SD_F_1 = string.Empty;
        public static readonly string Global_SD_F_3 = string.Empty;
        public static readonly string Global_SD_F_8 = string.Empty;
        public static readonly string Global_SD_F_AB = string.Empty;
        public static readonly string Global_SD_F_148550266 = string.Empty;
        public static readonly string Global_SD_F_149194753 = string.Empty;
        public static readonly string Global_SD_F_209674763 = string.Empty;
        public static readonly string Global_SD_F_521567865 = string.Empty;
        public static readonly string Global_SD_F_685138046 = string.Empty;
        public static readonly string Global_SD_F_749529079 = string.Empty;
        public static readonly string Global_SD_F_1131374881 = string.Empty;
        public static readonly string Global_SD_F_1253236916 = string.Empty;
        public static readonly string Global_SD_F_1427564210 = string.Empty;
        public static readonly string Global_SD_F_1662750134 = string.Empty;
        public static readonly string Global_SD_F_1916461006 = string.Empty;
        public static readonly string Global_SD_F_1934236954 = string.Empty;
        public static readonly string Global_SD_F_2015084506 = string.Empty;
        public static readonly string Global_SD_F_2094371138 = string.Empty;
        public static readonly string Global_SD_F_2342124146 = string.Empty;
        public static readonly string Global_SD_F_2433363304 = string.Empty;
    }
}
