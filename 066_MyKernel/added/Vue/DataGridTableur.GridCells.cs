using System.Collections;
using System.Collections.Generic;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// A row of a spreadsheet preview: its cells, in column order, under the row's number.
    /// </summary>
    public sealed class GridRow : List<DataGridElementVM>
    {
        public GridRow(string nom)
        {
            Nom = nom;
        }

        public string Nom { get; }
    }
}

namespace MyKernel.RUI.Vue.Composants
{
    public sealed partial class DataGridTableur
    {
        /// <summary>
        /// The grid's cells, row by row, read each time the collection is walked.
        /// </summary>
        private sealed class MrGridCellsCollection : IEnumerable<MrDataGridCell>
        {
            private readonly DataGridTableur _grille;

            internal MrGridCellsCollection(DataGridTableur grille)
            {
                _grille = grille;
            }

            public IEnumerator<MrDataGridCell> GetEnumerator() => _grille.EnumererToutesCellules().GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        private sealed partial class FirstCellPosition
        {
            /// <summary>
            /// True for a cell on the first cell's row or column.
            /// </summary>
            internal bool VerificationDesCellules(DataGridElementVM element)
            {
                var point = element.GetPoint();
                return point.X == FirstX || point.Y == FirstY;
            }
        }
    }
}
