namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// The values describe whether a filter runs in SQL, in TelbeZa, in both, or in either one.
    /// </summary>
    public enum EnumCompatibiliteExecutionFiltre
    {
        Aucun, // pas de filtre 
        ExecutableUniquementSQL,
        ExecutableUniquementTelbeZa,
        ExecutedMoitieSQLMoitieTelbeZa,
        ExecutableSoitSQLSoitTelbeZa,
        ErreurFormule,
    }
}
