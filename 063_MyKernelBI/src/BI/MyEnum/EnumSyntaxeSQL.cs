namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// The values are set explicitly and serve as dictionary keys, and most delimiters come in
    /// pairs of a left G and a right D.
    /// </summary>
    public enum EnumSyntaxeSQL
    {
        DelimTexteG = 0,
        DelimTexteD = 1,
        DelimDateG = 2,
        DelimDateD = 3,
        SeparateurDate = 4,
        FormatDate = 5,
        DelimNumG = 6,
        DelimNumD = 7,
        DelimBoolG = 8,
        DelimBoolD = 9,
        DelimTableG = 10,
        DelimTableD = 11,
        DelimChampG = 12,
        DelimChampD = 13,
        TypeJointure = 14,
        ParametreDropTable = 15,
        ParametreCreateTable = 16,
        ParametreBiblioAS400 = 17,
        ParametreFinSelect = 18,
        /// <summary>
        /// The left and right delimiters come in pairs.
        /// </summary>
        DelimTriBinG = 19,
        DelimTriBinD = 20,
        DelimTimeG = 21,
        DelimTimeD = 22
    }
}
