namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Keys of the builder's classes: the listing format's key is the Cle of its
    /// ClasseAutomatized attribute.
    /// </summary>
    internal static class ChaineConstanteBuilder
    {
        internal const string CLE_CLASSE_FORMAT_LISTING = "FormatListing";
    }
}
