namespace MyAdministrator.BI.Classe
{
    /// <summary>
    /// The persistence keys that ComptePresentation reads and writes through `C`: the Cle of its ProprieteAutomatized
    /// attributes (Id, AccountName) and of its ClasseAutomatized (Account); and the CSV separators: the semicolon
    /// (PointVirgule) and the line break (Saut).
    /// </summary>
    internal static class C
    {
        public const string Id = "Id";
        public const string ComptePresentationNom = "AccountName";
        public const string compte = "Account";
        public const string PointVirgule = ";";
        public static readonly string Saut = System.Environment.NewLine;
    }
}
