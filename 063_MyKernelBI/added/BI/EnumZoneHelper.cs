namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// Le libellé d'une zone dans la description d'un filtre : son type suivi de son nom ({0}).
    /// </summary>
    public static class EnumZoneHelper
    {
        public static string GetChaineVariableZone(EnumZone zone) => zone + " {0}";
    }
}
