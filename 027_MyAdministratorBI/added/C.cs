namespace MyAdministrator.BI.Classe
{
    /// <summary>
    /// The persistence keys that ComptePresentation reads and writes through `C`: the Cle of its ProprieteAutomatized
    /// attributes (Id, AccountName) and of its ClasseAutomatized (Account). C's separators (PointVirgule, Saut) are not
    /// here: their texts can't be read off their callers (see README).
    /// </summary>
    internal static class C
    {
        public const string Id = "Id";
        public const string ComptePresentationNom = "AccountName";
        public const string compte = "Account";
    }
}
