namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// Le libellé d'une zone dans la description d'un filtre : son type suivi de son nom ({0}).
    /// </summary>
    public static class EnumZoneHelper
    {
        public static string GetChaineVariableZone(EnumZone zone) => zone + " {0}";

        /// <summary>
        /// A list or a drop-down list stays on a dashboard's screen, where its values are chosen at any time; a zone, an
        /// invite or a free entry is asked before the run.
        /// </summary>
        public static bool IsPermanentAScreenDashboard(this EnumZone zone) => zone is EnumZone.Liste or EnumZone.ListeDeroulante;
    }
}
