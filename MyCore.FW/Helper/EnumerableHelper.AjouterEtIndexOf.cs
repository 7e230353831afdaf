namespace MyCore.FW.Helper
{
    public static partial class EnumerableHelper
    {
        /// <summary>
        ///     Les éléments précédés de ceux donnés.
        /// </summary>
        public static IEnumerable<T> AjouterEnPremier<T>(this IEnumerable<T> elements, params T[] debut) => debut.Concat(elements);
    }

    /// <summary>
    ///     La recherche d'index par prédicat d'EnumerableHelper, appelée comme extension (moteur du Builder).
    /// </summary>
    public static class EnumerableHelperIndexOf
    {
        /// <summary>
        ///     Index du premier élément qui vérifie le prédicat, -1 sinon.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> elements, Func<T, bool> predicat) => EnumerableHelper.IndexOf(elements, predicat);
    }
}
