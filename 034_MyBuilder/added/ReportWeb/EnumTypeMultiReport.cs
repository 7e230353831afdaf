namespace MyBuilder.RUI.VueModele.MyEnum
{
    /// <summary>
    /// What a multi-report's sub-report is: a plain report or a multi-report of its own.
    /// </summary>
    public enum EnumTypeMultiReport
    {
        Report,
        MultiReport
    }
}
