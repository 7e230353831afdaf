namespace MyBuilder.RUI.VueModele
{
    public sealed partial class TableauCroiseVM
    {
        /// <summary>
        /// The report became a cross table or a pivot table: the totals' positions, which a pivot table reads under
        /// its own rules, are shown again.
        /// </summary>
        internal void JoinTcdIfNecessaire()
        {
            NotifyTotalHautBasChanged();
            NotifyTotalGaucheDroiteChanged();
        }

        /// <summary>
        /// The sparklines, which colour the rows and columns from the computed values, are shown again for the new
        /// type.
        /// </summary>
        internal void MettreAJourColorationCalculativeRapide() => NotifySparklineChanged();
    }
}
