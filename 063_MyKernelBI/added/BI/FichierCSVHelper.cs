namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Les séparateurs d'un fichier CSV exporté par l'ETL.
    /// </summary>
    public static class FichierCSVHelper
    {
        public enum SeparateurFormatCsv
        {
            Guillemet,
            PointVirgule,
            Virgule,
            Tabulation,
            ChaineVBCR
        }

        public static string GetCaractereSeparateur(this SeparateurFormatCsv separateur) => separateur switch
        {
            SeparateurFormatCsv.Guillemet => "\"",
            SeparateurFormatCsv.PointVirgule => ";",
            SeparateurFormatCsv.Virgule => ",",
            SeparateurFormatCsv.Tabulation => "\t",
            _ => "\r\n"
        };
    }
}
