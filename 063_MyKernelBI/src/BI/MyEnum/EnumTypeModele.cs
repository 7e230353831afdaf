namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// Simple is 0, so it is the default model type.
    /// </summary>
    public enum EnumTypeModele
    {
        Simple,
        Conso,
        Excel,
        Texte,
        WebService,
        Rest,
        ModeleTransversal,
        MultiCube,
        Rpc,
        WebServiceClient,
        WebServiceProvider,
        /// <summary>
        /// A model whose rows are typed in by its users, with no source tables to read fields from.
        /// </summary>
        Saisie
    }
}
