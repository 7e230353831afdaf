namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés de propriétés persistées communes.
    /// </summary>
    public static class ConstantePropriete
    {
        public const string TABLEAU_TAG_VERSION = "TABLEAU_TAG_VERSION";
    }
}
