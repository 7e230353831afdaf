/*
 * Holds a generic grid as an array of rows and gives indexed access, its size, and three
 * enumerations: the whole grid row by row, one row, or one column. Row y is picked first, then
 * column x within that row.
 */
using MyTableur.FW.FW.Interface;
using System.Collections.Generic;

namespace MyKernel.BI.Moteur.Classe
{
    public class Tableau<T> : ITableau<T>
    {
        /// <summary>
        /// Indexed by row y first, then by column x. The protected constructor leaves this unset,
        /// so a derived class must fill it.
        /// </summary>
        protected ILigneTableau<T>[] _TableauDeCellules;

        double _SeuilHaut = 0;
        double _SeuilBas = 0;

        protected Tableau()
        { }

        internal Tableau(int largeur, int hauteur)
        {
            _TableauDeCellules = new ILigneTableau<T>[hauteur];

            for (int h = 0; h < hauteur; h++)
            {
                _TableauDeCellules[h] = new TableRow<T>(largeur);
            }
        }

        public T this[int x, int y] { get => _TableauDeCellules[y][x]; set => _TableauDeCellules[y][x] = value; }

        public int Largeur
        {
            get
            {
                // With no rows the width is 0. Otherwise it is read from the first row only, which
                // assumes every row has that width.
                if (_TableauDeCellules.Length == 0)
                {
                    return 0;
                }
                else
                {
                    return _TableauDeCellules[0].Cellules.Length;
                }
            }
        }
        public int Hauteur { get => _TableauDeCellules.Length; }
        public double SeuilHaut { get => _SeuilHaut; set => _SeuilHaut = value; }
        public double SeuilBas { get => _SeuilBas; set => _SeuilBas = value; }

        /// <summary>
        /// Walks row by row, left to right. A grid 2 wide and 2 high yields (x,y) = (0,0), (1,0),
        /// (0,1), (1,1).
        /// </summary>
        public IEnumerable<T> Enumerer()
        {
            for (int h = 0; h < this.Hauteur; h++)
            {
                for (int l = 0; l < this.Largeur; l++)
                {
                    yield return _TableauDeCellules[h][l];
                }
            }
        }

        public IEnumerable<T> EnumerateDimensionX(int rangY)
        {
            for (int l = 0; l < this.Largeur; l++)
            {
                yield return _TableauDeCellules[rangY][l];
            }
        }

        public IEnumerable<T> EnumerateDimensionY(int rangX)
        {
            for (int h = 0; h < this.Hauteur; h++)
            {
                yield return _TableauDeCellules[h][rangX];
            }
        }
    }
}
