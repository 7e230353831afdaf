namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Les clés des groupes persistés des dossiers et dossiers publiés.
    /// </summary>
    public static class EnumGroupe
    {
        public const string Folder = nameof(Folder);
        public const string Folders = nameof(Folders);
        public const string FolderPublied = nameof(FolderPublied);
        public const string Items = nameof(Items);
        public const string Id = nameof(Id);
        public const string Name = nameof(Name);
        public const string NameOrigin = nameof(NameOrigin);
        public const string Colonne = nameof(Colonne);
        public const string InfoExtension = nameof(InfoExtension);
    }
}
