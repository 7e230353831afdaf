namespace MyBuilder.RUI.VueModele
{
    public sealed partial class ChampReportVM
    {
        /// <summary>
        /// The field's model was saved again: the description that it shows is read anew.
        /// </summary>
        public void NotifierEnoncerPrixChanged() => OnPropertyChanged(nameof(Description));

        /// <summary>
        /// The field's model was saved again: its rule on obsolete model fields is checked again.
        /// </summary>
        public void eao() => RegleUtiliseChampObsolete.Verifier();
    }
}
