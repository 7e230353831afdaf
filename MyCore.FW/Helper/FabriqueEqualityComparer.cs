namespace MyCore.FW.Helper
{
    /// <summary>
    ///     Fabrique de comparateurs d'égalité sur une clé tirée des éléments.
    /// </summary>
    public static partial class FabriqueEqualityComparer<T>
    {
        public static IEqualityComparer<T> Fabriquer<TCle>(Func<T, TCle> selecteurCle) => new ComparateurParCle<TCle>(selecteurCle, EqualityComparer<TCle>.Default);

        public static IEqualityComparer<T> Fabriquer<TCle>(Func<T, TCle> selecteurCle, IEqualityComparer<TCle> comparateurCle) => new ComparateurParCle<TCle>(selecteurCle, comparateurCle);

        private sealed class ComparateurParCle<TCle> : IEqualityComparer<T>
        {
            private readonly Func<T, TCle> _selecteurCle;
            private readonly IEqualityComparer<TCle> _comparateurCle;

            public ComparateurParCle(Func<T, TCle> selecteurCle, IEqualityComparer<TCle> comparateurCle)
            {
                _selecteurCle = selecteurCle;
                _comparateurCle = comparateurCle ?? EqualityComparer<TCle>.Default;
            }

            public bool Equals(T x, T y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (x == null || y == null) return false;
                return _comparateurCle.Equals(_selecteurCle(x), _selecteurCle(y));
            }

            public int GetHashCode(T obj)
            {
                if (obj == null) return 0;
                TCle cle = _selecteurCle(obj);
                return cle == null ? 0 : _comparateurCle.GetHashCode(cle);
            }
        }
    }

    /// <summary>
    ///     Fabrique de comparateurs d'ordre.
    /// </summary>
    public static partial class FabriqueComparer<T>
    {
        public static IComparer<T> Fabriquer(Comparison<T> comparaison) => Comparer<T>.Create(comparaison);
    }
}
