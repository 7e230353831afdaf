namespace MyData.RUI.VueModele
{
    public sealed partial class ChampDestinationVM
    {
        /// <summary>
        /// The field reads a source field, which each query of the model may take from another of its tables (the
        /// destination fields' mapping window).
        /// </summary>
        internal bool IsReplacable => ObjetBinded.ChampSource != null;
    }
}
