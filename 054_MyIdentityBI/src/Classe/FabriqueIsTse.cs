/*
 * Keeps a process-wide callback that decides whether the session is TSE; until Initialiser runs,
 * IsTse answers false.
 */
using System;

namespace MyIdentity.BI.Classe
{
    public static class FabriqueIsTse
    {
        private static Func<Boolean>? _isTse;

        public static void Initialiser(Func<Boolean> isTse)
        {
            _isTse = isTse;
        }

        public static Boolean IsTse()
        {
            // The callback runs on every call, so its answer is never cached.
            return _isTse != null && _isTse();
        }
    }
}
