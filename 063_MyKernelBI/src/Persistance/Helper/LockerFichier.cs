/*
 * Gives in-process reader-writer locking per file path: the constructor enters a read or write
 * lock and Dispose leaves it, which fits a using block. A static dictionary under one global lock
 * maps each path to a ReaderWriterLockSlim and a count of holders and waiters. For example, a
 * reader on P sets the count to 1, and a writer raises it to 2 and blocks. The reader's Dispose
 * makes it 1 and lets the writer in; the writer's Dispose makes it 0 and removes the entry.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace MyKernel.BI.Persistance.Helper
{
    public sealed partial class LockerFichier : IDisposable
    {
        private readonly string chemin;

        private readonly bool isLecture;

        public LockerFichier(string chemin, bool isLecture)
        {
            this.chemin = chemin;
            this.isLecture = isLecture;
            EntrerLock(chemin, this.isLecture);
        }

        #region Locker

        /// <summary>
        /// Keys use the default case-sensitive ordinal comparer, so spellings of one path differing
        /// in case get separate locks.
        /// </summary>
        private static readonly Dictionary<string, LockState> verrous = new Dictionary<string, LockState>();
        private static readonly object verrouGlobal = new object();

        private sealed class LockState
        {
            private readonly ReaderWriterLockSlim verrou;
            private int compteur;

            public LockState()
            {
                verrou = new ReaderWriterLockSlim();
            }

            public ReaderWriterLockSlim Verrou
            {
                get { return verrou; }
            }

            public int Compteur
            {
                get { return compteur; }
                set { compteur = value; }
            }
        }

        /// <summary> Disposer </summary>
        public void Dispose()
        {
            SortirLock(chemin, isLecture);
        }

        private static void EntrerLock(string chemin, bool isLecture)
        {
            LockState verrou;

            lock (verrouGlobal)
            {
                if (!verrous.ContainsKey(chemin))
                {
                    verrous.Add(chemin, new LockState());
                }

                verrou = verrous[chemin];
                // The count rises before waiting, so an entry with a thread still waiting is not
                // removed by another thread's exit.
                verrou.Compteur = verrou.Compteur + 1;
            }

            // Waiting happens outside the global lock so a blocked path does not hold up others;
            // the default no-recursion policy makes re-entering a held path on the same thread
            // throw.
            if (isLecture)
            {
                verrou.Verrou.EnterReadLock();
            }
            else
            {
                verrou.Verrou.EnterWriteLock();
            }
        }

        private static void SortirLock(string chemin, bool isLecture)
        {
            LockState verrou;
            lock (verrouGlobal)
            {
                verrou = verrous[chemin];
                verrou.Compteur = verrou.Compteur - 1;
                if (verrou.Compteur == 0)
                {
                    verrous.Remove(chemin);
                }
            }

            // ReaderWriterLockSlim requires the exit to run on the thread that entered.
            if (isLecture)
            {
                verrou.Verrou.ExitReadLock();
            }
            else
            {
                verrou.Verrou.ExitWriteLock();
            }
        }

        #endregion
    }
}
