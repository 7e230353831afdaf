/*
 * Keys of a connection's SQL syntax table, which ISyntaxeSQLOwner exposes as a read-only
 * dictionary from each key to its text. Values are explicit and run from 0 to 45 with no gaps, so
 * a new key would take 46.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumSyntaxeSQL
    {
        /// <summary>
        /// Delimiters come in G and D pairs on consecutive values, for example DelimTexteG 0 and
        /// DelimTexteD 1.
        /// </summary>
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
        /// DelimTriBinG and DelimTriBinD (19, 20) and DelimTimeG and DelimTimeD (21, 22) continue
        /// the pairs after the parameter keys.
        /// </summary>
        DelimTriBinG = 19,
        DelimTriBinD = 20,
        DelimTimeG = 21,
        DelimTimeD = 22,
        // Operators, functions and joins whose SQL text MyData's syntax editor sets.
        Different = 23,
        Egal = 24,
        EstNul = 25,
        EstNonNul = 26,
        Entre_inclus_inf_et_sup = 27,
        Entre_exclus_inf_et_sup = 28,
        Entre_inclus_inf_et_exclus_sup = 29,
        Entre_exclus_inf_et_inclus_sup = 30,
        DansLaListe = 31,
        CommenceParLeTexte = 32,
        FinitParLeTexte = 33,
        Contient = 34,
        PlusGrande = 35,
        PlusGrandeEgale = 36,
        PlusPetit = 37,
        PlusPetiteEgale = 38,
        Collate_Latin_General = 39,
        Somme = 40,
        Moyenne = 41,
        Min = 42,
        Max = 43,
        JourDeLAnnee = 44,
        /// <summary>
        /// Jointure (45) is the highest value and is a separate key from TypeJointure (14).
        /// </summary>
        Jointure = 45
    }
}
