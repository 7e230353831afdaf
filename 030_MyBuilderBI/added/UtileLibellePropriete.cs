namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Libellés des propriétés de report (used by ProprieteListe and ProprieteListing; the text is the
    /// one StructureGraphique writes for the same fault).
    /// </summary>
    internal static class UtileLibellePropriete
    {
        internal static string GetCopieNonValide() => "Impossible de copier l'element de type ";
    }
}
