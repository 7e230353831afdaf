/*
 * Exposes an existing read-only grid as a grid of another element type by converting each cell on
 * read.
 */
using System;

namespace MyTableur.FW.FW.Classe
{
    public sealed class ReadOnlyTableauBiDimensionAdaptater<T, U> : IReadOnlyTableauBiDimension<U>
    {
        #region Primitif machine independant
        private readonly IReadOnlyTableauBiDimension<T> _InnerTableau;
        private readonly Func<T, U> _Select;
        #endregion

        public ReadOnlyTableauBiDimensionAdaptater(IReadOnlyTableauBiDimension<T> innerTableau, Func<T, U> select)
        {
            _InnerTableau = innerTableau;
            _Select = select;
        }

        /// <summary>
        /// The selector runs on every call and nothing is cached, so repeated reads of one cell
        /// convert again. Sizes are passed through from the inner grid.
        /// </summary>
        public U GetValeur(int x, int y)
        {
            return _Select(_InnerTableau.GetValeur(x, y));
        }

        public int CountX => _InnerTableau.CountX;

        public int CountY => _InnerTableau.CountY;
    }
}
