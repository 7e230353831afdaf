namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// SQL is 0, so it is the default.
    /// </summary>
    public enum EnumTypeRequeteur
    {
        SQL,
        Excel,
        Texte,
        WebService,
        // a model run by no requester of its own (the Builder's project sources)
        Aucun
    }
}
