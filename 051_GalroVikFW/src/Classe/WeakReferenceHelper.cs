namespace GalroVik.FW.Classe
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class WeakReferenceHelper
    {
        /// <summary>
        /// Get the target of a WeakReference
        /// </summary>
        /// <returns>Target or default if the object is garbage collected</returns>
        public static T GetTarget<T>(this WeakReference<T> weak) where T : class
        {
            if (weak == null)
            {
                return default(T);
            }

            // A target that has been collected gives null rather than throwing.
            return weak.TryGetTarget(out T target) ? target : default(T);
        }

        /// <summary>
        /// Get Alive objects from an enumerable of WeakReference
        /// </summary>
        /// <returns>Alive elements enumerable</returns>
        public static IEnumerable<T> GetTargets<T>(this IEnumerable<WeakReference<T>> enumerable) where T : class
        {
            // The result is evaluated lazily, so each enumeration reads the targets again and may
            // return fewer items.
            return enumerable.Select(x => x.GetTarget()).Where(x => x != null);
        }

        /// <summary>
        /// Delete all WeakReference target equal to null
        /// </summary>
        public static int Nettoyer<T>(this List<WeakReference<T>> liste) where T : class
        {
            // A null element matches only entries whose target has been collected, so only dead
            // references are removed.
            return liste.Nettoyer(null);
        }

        public static int Nettoyer<T>(this List<WeakReference<T>> liste, T eltASupprimer) where T : class
        {
            // Returns how many entries were removed. Because T is a reference type, == compares
            // references, so only that exact instance is removed along with dead entries.
            return liste.RemoveAll(x =>
            {
                var y = x.GetTarget();
                return (y == null || eltASupprimer == y);
            });
        }
    }
}
