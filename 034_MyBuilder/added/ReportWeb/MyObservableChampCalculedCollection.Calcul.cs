namespace MyBuilder.RUI.VueModele
{
    public sealed partial class MyObservableChampCalculedCollection
    {
        /// <summary>
        /// Every calculated field shows its formula again and checks its rules, as after a change of its source.
        /// </summary>
        internal void ReCalculateAll()
        {
            foreach (ChampCalculedVM champ in this)
            {
                champ.SourceChanged();
            }
        }
    }
}
