using System;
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

        /// <summary>Version that the shadow programs report.</summary>
        public static Version VersionShadow { get; set; }

        /// <summary>Port of the shadow server.</summary>
        public static int PortShadow { get; set; }

        public static string GetCheminAppDataUser() => Path.Combine(DossierShadow, "User");

        public static string GetCheminAppDataMachineRacine() => Path.Combine(DossierShadow, "Machine");

        /// <summary>The shadow copy of a project: the folder of its name under the shadow's projects.</summary>
        public static string GetCheminProjetProjetShadow(string nomProjet) => Path.Combine(DossierShadow, "Projects", nomProjet);

        /// <summary>A project has a shadow copy when that folder exists.</summary>
        public static bool IsProjetShadow(string cheminProjet) => Directory.Exists(cheminProjet);
    }
}
