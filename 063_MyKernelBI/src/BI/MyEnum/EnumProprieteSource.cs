namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// Les clés des propriétés d'une source que le requêteur Excel écrit (le groupe de ses champs sources).
    /// </summary>
    public enum EnumProprieteSource
    {
        ChampSource
    }
}
