namespace MyAdministrator.BI.Classe
{
    /// <summary>
    /// The persistence keys that ComptePresentation reads and writes through `C`: the Cle of its ProprieteAutomatized
    /// attributes (Id, AccountName) and of its ClasseAutomatized (Account); and the two CSV characters, whose values
    /// are those that every caller needs, not those their names suggest: Saut joins the cells of a row (ExportCsv), so it
    /// is the semicolon that the imports split on, and a value holding it is wrapped; PointVirgule wraps such a value
    /// (ExportCsv, ColonneCsv), so it is the double quote, which a value may not hold (it is replaced by a dot).
    /// </summary>
    internal static class C
    {
        public const string Id = "Id";
        public const string ComptePresentationNom = "AccountName";
        public const string compte = "Account";
        public const string PointVirgule = "\"";
        public const string Saut = ";";
    }
}
