using System.IO;

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Shadow mode: the programs keep their data under DossierShadow instead of the profile and
    /// machine folders. It is on once a host sets DossierShadow.
    /// </summary>
    public static class TelbeZaShadowGlobalHelper
    {
        public static string DossierShadow { get; set; }

        public static bool IsModeShadow => !string.IsNullOrEmpty(DossierShadow);

        public static string GetCheminAppDataUser() => Path.Combine(DossierShadow, "User");

        public static string GetCheminAppDataMachineRacine() => Path.Combine(DossierShadow, "Machine");
    }
}
