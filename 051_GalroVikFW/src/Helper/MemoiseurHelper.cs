using System;
using System.Collections.Concurrent;

namespace GalroVik.FW.Helper
{
    public static partial class MemoiseurHelper
    {
        /// <summary>
        /// fonction computed once per argument value; later calls with an equal argument return the
        /// kept result.
        /// </summary>
        public static Func<TArg, TResult> Memoiser<TArg, TResult>(Func<TArg, TResult> fonction)
        {
            var resultats = new ConcurrentDictionary<TArg, TResult>();
            return argument => resultats.GetOrAdd(argument, fonction);
        }

        /// <summary>
        /// fonction computed at the first call only; later calls return the kept result.
        /// </summary>
        public static Func<TResult> Memoiser<TResult>(Func<TResult> fonction)
        {
            var resultat = new Lazy<TResult>(fonction);
            return () => resultat.Value;
        }
    }
}
