using GalroVik.FW.Interface;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace GalroVik.FW.Classe
{
    /// <summary>
    /// Entry points that infer the key type; the IIdentifiable overload locks on the identifier
    /// string, sharing locks with string keys.
    /// </summary>
    public static class KeyLockerAsync
    {
        /// <summary>
        /// Attend le démarrage de l'objet
        /// </summary>
        /// <param name="key">Clé unique pour pouvoir faire un lock</param>
        /// <returns>object KeyLockerAsync est le contexte du lock</returns>
        public static async Task<KeyLockerAsync<TKey>> LockAsync<TKey>(TKey key) where TKey : IEquatable<TKey>
        {
            // A separate dictionary exists per key type, so the same value locked as int and as
            // string does not contend.
            return await KeyLockerAsync<TKey>.AcquireAsync(key);
        }

        /// <summary>
        /// Attend le démarrage de l'objet
        /// </summary>
        /// <param name="item">objet identifiable unique</param>
        /// <returns>object KeyLockerAsync est le contexte du lock</returns>
        public static async Task<KeyLockerAsync<string>> LockAsync(IIdentifiable item)
        {
           // Uses the same string-keyed semaphores as LockAsync with a string key.
           return await KeyLockerAsync<string>.AcquireAsync(item.Identifiant);
        }
    }

     /// <summary>
    /// permet de faire un lock part clé ex: du lock pour l'utilisateur 5, d'autre lock pour l'utilisateur 12 pour éviter le "Deadlock" mais en meme temps faire un lock 1
    /// </summary>
    /// <example>
    /// await using(await KeyLockerAsync.LockAsync(idUtilisateurA))
    /// {
    ///      xxxxxxxxxxxxxxxxxxxxxxxxxx
    /// }
    /// 
    /// utilisateurA et utilisateurB pourront travailler en //
    /// </example>
    public sealed class KeyLockerAsync<TKey> : IAsyncDisposable where TKey : IEquatable<TKey>
    {
        /// <summary>
        /// permet d'attendre l'arrivé du Semaphore
        /// </summary>
        /// <param name="key">clé</param>
        /// <returns></returns>
        internal static async Task<KeyLockerAsync<TKey>> AcquireAsync(TKey key)
        {
            //récupére le semaphore associé à la clé ou le crée automatiquement
            SemaphoreSlim semaphoreSlim = semaphores.GetOrAdd(key, _ => new SemaphoreSlim(initialCount: 1, maxCount: 1));
            //attend l'arrivé du semaphore.Si le semaphore est déjà occupé il attendra que celui-ci soit libéré
            await semaphoreSlim.WaitAsync().ConfigureAwait(false);

            //renvoi le contexte de l'objet pour pouvoir utilisé le Dispose qui va libérer le semaphore
            return new KeyLockerAsync<TKey>(key, semaphoreSlim);
        }

        //element de synchro qui sera attribué par clé
        private static readonly ConcurrentDictionary<TKey, SemaphoreSlim> semaphores = new ConcurrentDictionary<TKey, SemaphoreSlim>();

        //cle unique du lock ex : idUtilisateurA
        private readonly TKey lockKey;
        //objet avec lequel le lock sera fait
        private readonly SemaphoreSlim semaphore;

        //constructeur
        private KeyLockerAsync(TKey key, SemaphoreSlim semaphore)
        {
            // A private constructor means instances only come from AcquireAsync, once the
            // semaphore is held.
            this.lockKey = key;
            this.semaphore = semaphore;
        }

        /// <summary>
        /// recupere la clé pour le lock
        /// </summary>
        public TKey Key
        {
            get { return this.lockKey; }
        }

        /// <summary>
        /// recupere le semaphore pour le lock
        /// </summary>
        /// <returns></returns>
        private SemaphoreSlim GetSemaphore()
        {
            // This is the instance captured at acquisition, so release targets the semaphore
            // actually waited on.
            return semaphore;
        }

        /// <other/>
        public ValueTask DisposeAsync()
        {
            // On libère le jeton pour que l'utilisateur suivant puisse avancer
            GetSemaphore().Release();
            // Release is synchronous, so an already completed ValueTask is returned; disposing
            // twice releases twice and throws once the count exceeds one.
            return new ValueTask(Task.CompletedTask);
        }
    }
}
