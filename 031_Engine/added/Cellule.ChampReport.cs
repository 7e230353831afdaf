using MyBuilder.BI.BI.Classe;

namespace MyBuilder.Engine.Moteur
{
    /// <summary>
    /// The report field that labels a cell, which the dashboard engine reads.
    /// </summary>
    public sealed partial class Cellule
    {
        /// <summary>
        /// The row field of the cell's row depth, else the column field of its column depth; null for the total cell and
        /// the listing's rows.
        /// </summary>
        public ChampReport ChampReport { get; internal set; }

        /// <summary>
        /// A detail cell (no cell under it on either axis) whose field shows its values as their labels.
        /// </summary>
        public bool ExibitionLibelleEqualsValeur =>
            ChampReport?.ExibitionLibelleEqualsValeur == true && (CelluleLigne?.Count ?? 0) == 0 && (CelluleColonne?.Count ?? 0) == 0;
    }
}
