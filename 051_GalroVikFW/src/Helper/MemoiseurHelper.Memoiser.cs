using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace GalroVik.FW.Helper
{
    public static partial class MemoiseurHelper
    {
        /// <summary>
        /// As Memoiser: fonction computed once per argument value; the second function gives the
        /// results computed so far.
        /// </summary>
        public static (Func<TArg, TResult>, Func<IEnumerable<TResult>>) MemoiserAvecValeurs<TArg, TResult>(Func<TArg, TResult> fonction)
        {
            var resultats = new ConcurrentDictionary<TArg, TResult>();
            return (argument => resultats.GetOrAdd(argument, fonction), () => resultats.Values);
        }

        /// <summary>
        /// As Memoiser, arguments being equal by the comparer given.
        /// </summary>
        public static Func<TArg, TResult> Memoiser<TArg, TResult>(Func<TArg, TResult> fonction, IEqualityComparer<TArg> comparateur)
        {
            var resultats = new ConcurrentDictionary<TArg, TResult>(comparateur);
            return argument => resultats.GetOrAdd(argument, fonction);
        }
    }
}
