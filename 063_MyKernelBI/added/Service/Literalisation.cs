namespace MyKernel.BI.Tool
{
    /// <summary>
    /// Clés littérales des modes d'insertion (les mêmes que celles de leurs attributs ClasseAutomatized).
    /// </summary>
    internal static class Literalisation
    {
        internal const string LitSupSuppTable = "ModeInsertionSuppInsertion";
    }
}
