namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// DW is 0, so it is the default destination.
    /// </summary>
    public enum EnumDestinationType
    {
        DW,
        CSV,
        // A materialised view, and a temporary table that no load keeps.
        VueMaterialisee,
        Temporaire,
    }
}
