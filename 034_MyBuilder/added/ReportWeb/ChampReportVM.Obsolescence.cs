namespace MyBuilder.RUI.VueModele
{
    public sealed partial class ChampReportVM
    {
        /// <summary>
        /// The field stands for a model field that is itself obsolete: the model's own obsolescence covers it.
        /// </summary>
        public bool ChampParenteEstObsolete => ObjetBinded.ChampSource?.Obsolescence?.IsObsolete == true;

        /// <summary>
        /// The field's name with what its rule on obsolete fields reports.
        /// </summary>
        public string ReferenceObsoleteAfficherDescription => Nom + " : " + RegleUtiliseChampObsolete.Description;
    }
}
