namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// The values are set explicitly, so they stay the same if the members are reordered.
    /// </summary>
    public enum EnumActionDeMiseAJour
    {
        Ajout = 0,
        Suppression = 1,
        Modification = 2
    }
}
