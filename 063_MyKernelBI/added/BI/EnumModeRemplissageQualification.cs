namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// How a field gets its values (used by the Builder's link window): read or computed from the data,
    /// or typed in by the user.
    /// </summary>
    public enum EnumModeRemplissageQualification
    {
        Calcul,
        Saisie
    }
}
