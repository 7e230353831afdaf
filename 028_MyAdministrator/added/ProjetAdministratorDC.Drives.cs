using DevExpress.Xpf.Grid;

namespace MyAdministrator.RUI.VueModele
{
    public sealed partial class ProjetAdministratorDC
    {
        /// <summary>The grid of the drives' tree, handed in by its control once this project is its data context.</summary>
        internal GridControl? GrilleDrives { get; private set; }

        internal void SetGrilleDrives(GridControl grille) => GrilleDrives = grille;
    }
}
