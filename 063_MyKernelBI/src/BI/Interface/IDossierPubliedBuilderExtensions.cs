namespace MyKernel.BI.BI.Interface
{
    public static class IDossierPubliedBuilderExtensions
    {
        /// <summary>
        /// Le nom d'origine (non traduit) d'un dossier publié (used in 030).
        /// </summary>
        public static string GetNomOriginal(this IDossierPublied dossier)
            => dossier is INomTraduisible traduisible ? traduisible.GetNomOriginal() : dossier.Nom;
    }
}
