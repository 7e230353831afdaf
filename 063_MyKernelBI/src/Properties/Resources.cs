using System.Globalization;
using MyTranslation.FW;

namespace MyKernel.BI.Properties
{
    /// <summary>
    /// The kernel's message resources (the resources of the project's Properties, which are not in the snapshot), as
    /// MyBuilder.BI's MessagesErreurs reads them: each text read by its name from the translation resources, in the
    /// current language (a name that they do not hold shows the missing-reference marker).
    /// </summary>
    public static class Resources
    {
        private static string Lire(string nom) => Traduction.GetRessource(nom, CultureInfo.CurrentUICulture);

        public static string BBIException_BBIException_SElementTypeNonTrouv => Lire(nameof(BBIException_BBIException_SElementTypeNonTrouv));
        public static string BBIException_BBIException_SDwelement => Lire(nameof(BBIException_BBIException_SDwelement));
        public static string BBIException_BBIException_Sdscelemen => Lire(nameof(BBIException_BBIException_Sdscelemen));
        public static string BBIException_BBIException_Sdwternelem => Lire(nameof(BBIException_BBIException_Sdwternelem));
        public static string BBIException_BBIException_Sdwelemend => Lire(nameof(BBIException_BBIException_Sdwelemend));
        public static string BBIException_BBIException_Sfalemente => Lire(nameof(BBIException_BBIException_Sfalemente));
        public static string BException_BException_STrdistingue => Lire(nameof(BException_BException_STrdistingue));
        public static string BException_BException_STrlgale => Lire(nameof(BException_BException_STrlgale));
        public static string BException_BException_STrelgal => Lire(nameof(BException_BException_STrelgal));
        public static string BException_BException_STelntrouv => Lire(nameof(BException_BException_STelntrouv));
        public static string BException_BException_STrstable => Lire(nameof(BException_BException_STrstable));
        public static string BException_BException_STrctable => Lire(nameof(BException_BException_STrctable));
        public static string BException_BException_STrlsion => Lire(nameof(BException_BException_STrlsion));
        public static string BException_BException_STrmtcheck => Lire(nameof(BException_BException_STrmtcheck));
        public static string BException_BException_STrnorder => Lire(nameof(BException_BException_STrnorder));
        public static string BException_BException_STeduproj => Lire(nameof(BException_BException_STeduproj));
        public static string BException_BException_STeduproj0 => Lire(nameof(BException_BException_STeduproj0));
        public static string BException_BException_STrttable => Lire(nameof(BException_BException_STrttable));
        public static string BException_BException_STlncach => Lire(nameof(BException_BException_STlncach));
        public static string BException_BException_STlnlock => Lire(nameof(BException_BException_STlnlock));
        public static string BException_BException_SElmstab => Lire(nameof(BException_BException_SElmstab));
        public static string BException_BException_STerlltb => Lire(nameof(BException_BException_STerlltb));
        public static string BException_BException_SEtatind => Lire(nameof(BException_BException_SEtatind));
        public static string BException_BException_SEtreseau => Lire(nameof(BException_BException_SEtreseau));
        public static string BException_BException_STistence => Lire(nameof(BException_BException_STistence));
        public static string BException_BException_STisterie => Lire(nameof(BException_BException_STisterie));
        public static string BException_BException_SLimangee => Lire(nameof(BException_BException_SLimangee));
        public static string BException_BException_SLlen0 => Lire(nameof(BException_BException_SLlen0));
    }
}
