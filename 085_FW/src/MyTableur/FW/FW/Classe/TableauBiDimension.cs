/*
 * Stores a fixed-size grid in a rectangular array, with x as the first dimension and y as the
 * second. It can be read by cell, one column (fixed x), one row (fixed y) or as a whole.
 */
using System.Collections;
using System.Collections.Generic;

namespace MyTableur.FW.FW.Classe
{
    public sealed class TableauBiDimension<T> : IReadOnlyTableauBiDimension<T>, IEnumerable<T>
    {
        #region Primitif machine independant
        private readonly T[,] _Tableau;
        #endregion

        /// <summary>
        /// The size is fixed here; CountX and CountY read it back from the array's dimension
        /// lengths.
        /// </summary>
        public TableauBiDimension(int countX, int countY)
        {
            _Tableau = new T[countX, countY];
        }

        public int CountX => _Tableau.GetLength(0);

        public int CountY => _Tableau.GetLength(1);

        public void SetValeur(int x, int y, T value)
        {
            _Tableau[x, y] = value;
        }

        public T GetValeur(int x, int y)
        {
            return _Tableau[x, y];
        }

        /// <summary>
        /// Because this is an iterator, an out-of-range x only throws an IndexOutOfRangeException
        /// once enumeration reaches the first cell, not when the method is called.
        /// </summary>
        public IEnumerable<T> EnumererColonne(int x)
        {
            for (int j = 0; j < CountY; j++)
            {
                {
                    yield return _Tableau[x, j];
                }
            }
        }

        public IEnumerable<T> EnumererLigne(int y)
        {
            for (int i = 0; i < CountX; i++)
            {
                {
                    yield return _Tableau[i, y];
                }
            }
        }

        /// <summary>
        /// Walks x in the outer loop and y in the inner loop. A 2-by-3 grid yields
        /// (0,0),(0,1),(0,2),(1,0),(1,1),(1,2).
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            for (var i = 0;i < CountX;i++)
            {
	            for(var j = 0;j < CountY;j++)
		            yield return _Tableau[i, j];
            }
        }

        /// <summary>
        /// Uses the same column-by-column order as the generic enumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            for (var i = 0; i < CountX; i++)
            {
	            for (var j = 0; j < CountY; j++)
		            yield return _Tableau[i, j];
            }		}
    }
}
