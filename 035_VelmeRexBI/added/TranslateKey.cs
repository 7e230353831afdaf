namespace VelmeRex.BI.Classe.DTO
{
    /// <summary>
    /// Keys of the Center result DTOs: a member's name is its key (the DTOs persist under TranslateKey.X.ToString()) and
    /// the copy-error message is built from the keys ErreurCopieTypeDifferent and En with AddString.
    /// </summary>
    internal enum TranslateKey
    {
        ResultId,
        Titre,
        Html,
        ResultDatas,
        Values,
        VarFields,
        Regroupement,
        IsCalculIdNotFound,
        IsReportIdNotFound,
        ErreurCopieTypeDifferent,
        En
    }

    internal static class TranslateKeyHelper
    {
        /// <summary>The key followed by a space and the value.</summary>
        public static string AddString(this TranslateKey cle, object valeur) => cle.ToString().AddString(valeur);

        /// <summary>The text followed by a space and the value.</summary>
        public static string AddString(this string texte, object valeur) => texte + " " + valeur;
    }
}
