namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// The formula's working form, which the dashboard's export writes again from the text: the text, its field
    /// references reduced to their identifiers, and the text rewritten from that form.
    /// </summary>
    public sealed partial class TexteFormule
    {
        private string sql;

        /// <summary>The working form starts from the text as it stands.</summary>
        public void ReEcrireLeSqlDepuisLeTextOrigine() => sql = TexteOrigine ?? string.Empty;

        /// <summary>The working form's field references lose their captions ([id|caption] becomes [id]).</summary>
        public void ReNumeroterSqlDepuisLeSql() => sql = NormaliserChampsFormule(sql ?? string.Empty);

        /// <summary>The text becomes the working form.</summary>
        public void ReEcrireLeTextOrigineDepuisLeSqlNumerotee() => TexteOrigine = sql ?? TexteOrigine;
    }
}
