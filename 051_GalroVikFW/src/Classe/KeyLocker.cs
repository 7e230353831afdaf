using GalroVik.FW.Interface;
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace GalroVik.FW.Classe
{
    /// <summary>
    /// permet de faire un lock part clé ex: du lock pour l'utilisateurA, d'autre lock pour l'utilisateurB pour éviter le "Deadlock" mais en meme temps faire un lock 1
    /// </summary>
    /// <example>
    /// using(new KeyLocker(idUtilisateurA))
    /// {
    ///      xxxxxxxxxxxxxxxxxxxxxxxxxx
    /// }
    /// 
    /// utilisateurA et utilisateurB pourront travailler en //
    /// </example>
    public sealed class KeyLocker : IDisposable
    {
        //contiens la liste des lockedObject
        private static readonly ConcurrentDictionary<string, object> lockedObjectDic = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// clé utilisé pour faire le lock
        /// </summary>
        public readonly string Key;

        /// <summary>
        /// Objet sur lequel le lock est fait
        /// </summary>
        public readonly object LockedObject;

        /// <other></other>
        public KeyLocker(IIdentifiable identifiable) : this(identifiable.Identifiant)
        {
        }

        /// <param name="key">clé qui doit etre unique pour la valeur qu'on veut lock ex: identifiant de l'utilisateur qu'on veut sécurisé</param>
        public KeyLocker(string key)
        {
            this.Key = key;
            // The same key always maps to the same object, so two lockers on one key block each
            // other while different keys run in parallel.
            this.LockedObject = GetObjectToLock(key);
            // Monitor is tied to the thread, so Dispose must run on the thread that entered; this
            // lock cannot span an await.
            Monitor.Enter(this.LockedObject);
        }

        /// <summary>
        /// si l'objet key n'est pas présent, alors il est créer
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static object GetObjectToLock(string key)
        {
            // Objects are never removed, so the dictionary grows with every distinct key ever
            // locked.
            return lockedObjectDic.GetOrAdd(key, _ => new object());
        }


        /// <inheritdoc />
        public void Dispose()
        {
            // Exiting twice or from another thread throws, so each instance must be disposed
            // exactly once.
            Monitor.Exit(this.LockedObject);
        }
    }
}
