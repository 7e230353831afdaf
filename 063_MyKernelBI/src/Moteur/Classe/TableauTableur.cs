/*
 * Holds a grid of spreadsheet cells and offers whole-grid operations on top of the inherited
 * storage: transposing into a new grid, extracting raw cell values, and collapsing the grid into a
 * single row or column. Two storage views are mixed: the inherited indexer `this[x, y]`, and the
 * row-of-cells array `_TableauDeCellules`, which is read as `[row][column]`. The public
 * `ResetTableau(bool, IReadOnlyList<int>)` first rebuilds `_TableauDeCellules` from the kept cells
 * and only then fills any null slot with an empty cell.
 */
using MyException.FW.Classe;
using MyTableur.FW.FW.Interface;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.Moteur.Classe
{
    public class TableauTableur : Tableau<CelluleTableur>, ITableauTableur<CelluleTableur>
    {
        #region Constructor

        protected TableauTableur() { }
        public TableauTableur(int largeur, int hauteur) : base(largeur, hauteur)
        {
        }

        #endregion

        #region Propriétés

        public int DecallageLargeur { get; set; }
        public int DecallageHauteur { get; set; }

        #endregion

        public ITableauTableurSimple<CelluleTableur> Intervertir()
        {
            // The new grid swaps width and height, and every cell moves from `[m, n]` to `[n, m]`,
            // so a 3-wide, 2-high grid becomes 2-wide, 3-high with the same cell objects.
            TableauTableur tableau = new TableauTableur(Hauteur, Largeur);
            for (int m = 0; m < Largeur; m++)
            {
                for (int n = 0; n < Hauteur; n++)
                {
                    tableau[n, m] = this[m, n];
                }
            }
            return tableau;
        }


        /// <summary>
        /// Renvoi un tableau de valeur 
        /// </summary>
        /// <returns></returns>
        public object[,] GetValeurs()
        {
            // The result is indexed `[column, row]`, the reverse of the `[row][column]` order of
            // `_TableauDeCellules` read below.
            object[,] valeurs = new object[this.Largeur, this.Hauteur];

            for (int j = 0; j < this.Largeur; j++)
            {
                for (int i = 0; i < this.Hauteur; i++)
                {
                    valeurs[j, i] = _TableauDeCellules[i][j].Valeur;
                }
            }

            return valeurs;
        }


        /// <summary>
        /// Renvoi un tableau de valeur d'une colonne del'indexColonne
        /// </summary>
        /// <returns></returns>
        public object[,] GetValeursColonne(int indexColonne)
        {
            object[,] valeurs = new object[this.Largeur, 1];

            for (int j = 0; j < this.Largeur; j++)
            {
                // The outer index is `indexColonne` and the inner one runs across `Largeur`, so
                // this reads `Largeur` cells from entry `indexColonne` of the row array.
                valeurs[j, 0] = _TableauDeCellules[indexColonne][j].Valeur;
            }

            return valeurs;
        }

        #region ITableauTableurSimple

        private void ResetTableau()
        {
            for (int i = 0; i < Largeur; i++)
            {
                for (int j = 0; j < Hauteur; j++)
                {
                    // Only null slots get a blank cell; existing cells are kept as they are.
                    if ((this[i, j] == null))
                    {

                        this[i, j] = new CelluleTableur(null, null, null, null, false);
                    }
                }
            }
        }

        private void ResetTableau(CelluleTableur[,] cellulesConserves)
        {
                // The second dimension of the kept array gives the number of rows and the first
                // gives the cells per row, so cell `[i, j]` lands in row `j`, position `i`.
                _TableauDeCellules = new ILigneTableau<CelluleTableur>[cellulesConserves.GetLength(1)];
                for (int j = 0; j < cellulesConserves.GetLength(1); j++)
                {
                    _TableauDeCellules[j] = new TableRow<CelluleTableur>(cellulesConserves.GetLength(0));
                    for (int i = 0; i < cellulesConserves.GetLength(0); i++)
                    {
                        _TableauDeCellules[j].Cellules[i] = cellulesConserves[i, j];
                    }
                }
        }

        /// <summary>
        /// Recopi et redemension le tableau les valeurs à l'output à partir du tableau des valeurs en conservant par défaut la première ligne.
        /// La taille de la ligne du tableau destination correspond à la somme des tailles des colonnes du tableaux source
        /// </summary>
        public void ResetTableau(bool isEnLigne, IReadOnlyList<int> tailles)
        {
            // An empty `tailles` gives a zero-length array: in line mode that is one row with no
            // cells, otherwise no rows at all.
            CelluleTableur[,] cellulesConserves = isEnLigne
                                                ? new CelluleTableur[tailles.Sum(), 1]
                                                : new CelluleTableur[1, tailles.Sum()];

            int index = 0;
            for (int indexColonne = 0; indexColonne < tailles.Count; indexColonne++)
            {
                if (isEnLigne)
                {
                    // Only the first cell of each source column is kept, taken from the first row,
                    // or from the first column when not in line mode.
                    cellulesConserves[index, 0] = this[indexColonne, 0];
                }
                else
                {
                    cellulesConserves[0, index] = this[0, indexColonne];
                }

                // Each kept cell starts a block as wide as its size, e.g. sizes [2, 3] give 5
                // slots, with cells at positions 0 and 2 and slots 1, 3 and 4 left null.
                index += tailles[indexColonne];
            }

            ResetTableau(cellulesConserves);
            // This runs after the rebuild so that the null slots between the kept cells are
            // replaced by empty cells.
            ResetTableau();
        }





        #endregion

    }
}
