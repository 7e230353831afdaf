using MyException.FW.Interface;
using GalroVik.FW.Helper.Retry;
using System;
using System.Threading.Tasks;

namespace GalroVik.FW.Helper
{
    /// <summary>Classe statique d'aide pour les Retrys avec traitement spécifique au retour avec erreur</summary>
    public static class RetryHelper
    {
        /// <summary>Fonction de retry avec retour d'objet contenant des erreurs synchrone</summary>
        /// <param name="fonction">Fonction à lancer</param>
        /// <param name="modeRetry">Type de retry à utiliser</param>
        /// <returns>Résultat du retry</returns>
        public static T RetryRetourAvecErreur<T>(Func<T> fonction, EnumModeRetry modeRetry) where T : IRetourAvecErreur
        {
            switch (modeRetry)
            {
                // Each mode builds a fresh retrier per call, so no retry state is shared between
                // calls or threads.
                case EnumModeRetry.Exponentiel: return new ExponentialRetrier<T>(fonction).amr();
                case EnumModeRetry.IntervalleFixe: return new TimedRetryPolicy<T>(fonction).amr();
                // Any other value, including an integer cast to EnumModeRetry that names no
                // member, ends here instead of running the function.
                default: throw new ArgumentOutOfRangeException(nameof(modeRetry), nameof(EnumModeRetry.IntervalleFixe));
            }
        }

        /// <summary>Fonction de retry avec retour d'objet contenant des erreurs asynchrone</summary>
        /// <param name="fonction">Fonction à lancer</param>
        /// <param name="modeRetry">Type de retry à utiliser</param>
        /// <returns>Résultat du retry</returns>
        public static async Task<T> RetryRetourAvecErreurAsync<T>(Func<Task<T>> fonction
                                                                , EnumModeRetry modeRetry) where T : IRetourAvecErreur
        {
            // Exponentiel builds a RetryTaskRunner and IntervalleFixe a FixedIntervalTaskRunner;
            // both await afn.
            switch (modeRetry)
            {
                case EnumModeRetry.Exponentiel: return await new RetryTaskRunner<T>(fonction).afn();
                case EnumModeRetry.IntervalleFixe: return await new FixedIntervalTaskRunner<T>(fonction, new FixedIntervalRetryOptions()).afn();
                // Any other value, including an integer cast to EnumModeRetry that names no
                // member, throws before the function is ever started.
                default: throw new ArgumentOutOfRangeException(nameof(modeRetry), nameof(EnumModeRetry.IntervalleFixe));
            }
        }

        #region retry delai/nbEssai constant
        /// <summary>Fonction de retry avec retour d'objet contenant des erreurs synchrone utilisant un délai et un nombre d'essai constant</summary>
        /// <param name="fonction">Fonction à lancer</param>
        /// <param name="delai">Délai initiale</param>
        /// <param name="nbEssaiMax">Nombre d'essai maximal</param>
        /// <returns>Résultat du retry</returns>
        public static T RetryRetourAvecErreur<T>(Func<T> fonction, int delai, int nbEssaiMax) where T : IRetourAvecErreur
        {
            // The caller's delay and attempt count are wrapped in ExponentialRetryOptions, so they
            // replace whatever defaults the single-argument constructor would use.
            return new ExponentialRetrier<T>(fonction, new ExponentialRetryOptions(delai, nbEssaiMax)).amr();
        }

        /// <summary>Fonction de retry avec retour d'objet contenant des erreurs asynchrone utilisant un délai et un nombre d'essai constant</summary>
        /// <param name="fonction">Fonction à lancer</param>
        /// <param name="delai">Délai initiale</param>
        /// <param name="nbEssaiMax">Nombre d'essai maximal</param>
        /// <returns>Résultat du retry</returns>
        public static async Task<T> RetryRetourAvecErreurAsync<T>(Func<Task<T>> fonction
                                                                , int delai, int nbEssaiMax) where T : IRetourAvecErreur
        {
            // The same ExponentialRetryOptions type as the synchronous overload, so both forms
            // take delai and nbEssaiMax the same way.
            return await new RetryTaskRunner<T>(fonction, new ExponentialRetryOptions(delai, nbEssaiMax)).afn();
        }

        /// <summary>Fonction de retry qui relance un exception si il a atteint le nb max d'essai utilisant un délai et un nombre d'essai constant</summary>
        /// <param name="fonction">Fonction à executer et à retenter</param>
        /// <param name="delai">Délai initiale</param>
        /// <param name="nbEssaiMax">Nombre d'essai maximal</param>
        /// <returns>Résultat de la fonction</returns>
        public static T RetryCatch<T>(Func<T> fonction, int delai, int nbEssaiMax) where T : IRetourAvecErreur
        {
            // Same retrier and options as RetryRetourAvecErreur with the same arguments; only the
            // method called on it differs.
            return new ExponentialRetrier<T>(fonction, new ExponentialRetryOptions(delai, nbEssaiMax)).ams();
        }

        /// <summary>Fonction de retry qui relance un exception si il a atteint le nb max d'essai utilisant un délai et un nombre d'essai constant</summary>
        /// <param name="fonction">Fonction à executer et à retenter</param>
        /// <param name="delai">Délai initiale</param>
        /// <param name="nbEssaiMax">Nombre d'essai maximal</param>
        /// <returns>Résultat de la fonction</returns>
        public static async Task<T> RetryCatchAsync<T>(Func<Task<T>> fonction, int delai, int nbEssaiMax) where T : IRetourAvecErreur
        {
            // Awaits afo on a RetryTaskRunner built with ExponentialRetryOptions, the same runner
            // and options as RetryRetourAvecErreurAsync but a different method.
            return await new RetryTaskRunner<T>(fonction, new ExponentialRetryOptions(delai, nbEssaiMax)).afo();
        }
        #endregion retry delai/nbEssai constant

        #region retry intervalle/tempsAttenteMaximal constant
        /// <summary>Fonction de retry avec retour d'objet contenant des erreurs synchrone utilisant un interval de temps et un temps max d'attente constant</summary>
        /// <param name="fonction">Fonction à lancer</param>
        /// <param name="intervalle">Intervalle de temps entre chaque retry (en ms)</param>
        /// <param name="tempsAttenteMaximal">Temps d'attente maximal avant de finir les retry</param>
        /// <returns>Résultat du retry</returns>
        public static T RetryIntervalleRetourAvecErreur<T>(Func<T> fonction
                                                         , int intervalle, int tempsAttenteMaximal) where T : IRetourAvecErreur
        {
            // Here the two integers go into FixedIntervalRetryOptions: intervalle is in
            // milliseconds, and tempsAttenteMaximal bounds the total wait instead of counting
            // attempts.
            return new TimedRetryPolicy<T>(fonction, new FixedIntervalRetryOptions(intervalle, tempsAttenteMaximal)).amr();
        }

        /// <summary>Fonction de retry avec retour d'objet contenant des erreurs asynchrone utilisant un interval de temps et un temps max d'attente constant</summary>
        /// <param name="fonction">Fonction à lancer</param>
        /// <param name="intervalle">Intervalle de temps entre chaque retry (en ms)</param>
        /// <param name="tempsAttenteMaximal">Temps d'attente maximal avant de finir les retry</param>
        /// <returns>Résultat du retry</returns>
        public static async Task<T> RetryIntervalleRetourAvecErreurAsync<T>(Func<Task<T>> fonction
                                                                          , int intervalle, int tempsAttenteMaximal) where T : IRetourAvecErreur
        {
            // This overload uses FixedIntervalTaskRunner with the caller's interval and time limit;
            // RetryRetourAvecErreurAsync with IntervalleFixe uses it with the default ones.
            return await new FixedIntervalTaskRunner<T>(fonction, new FixedIntervalRetryOptions(intervalle, tempsAttenteMaximal)).afn();
        }

        /// <summary>Fonction de retry qui relance un exception si il a atteint le temps max d'attente utilisant un interval de temps et un temps max d'attente constant</summary>
        /// <param name="fonction">Fonction à executer et à retenter</param>
        /// <param name="intervalle">Intervalle de temps entre chaque retry (en ms)</param>
        /// <param name="tempsAttenteMaximal">Temps d'attente maximal avant de finir les retry</param>
        /// <returns>Résultat de la fonction</returns>
        public static T RetryIntervalleCatch<T>(Func<T> fonction
                                              , int intervalle, int tempsAttenteMaximal) where T : IRetourAvecErreur
        {
            // Same policy and options as RetryIntervalleRetourAvecErreur; only the method called
            // on it differs.
            return new TimedRetryPolicy<T>(fonction, new FixedIntervalRetryOptions(intervalle, tempsAttenteMaximal)).ams();
        }

        /// <summary>Fonction de retry qui relance un exception si il a atteint le temps max d'attente utilisant un interval de temps et un temps max d'attente constant</summary>
        /// <param name="fonction">Fonction à executer et à retenter</param>
        /// <param name="intervalle">Intervalle de temps entre chaque retry (en ms)</param>
        /// <param name="tempsAttenteMaximal">Temps d'attente maximal avant de finir les retry</param>
        /// <returns>Résultat de la fonction</returns>
        public static async Task<T> RetryIntervalleCatchAsync<T>(Func<Task<T>> fonction
                                                               , int intervalle, int tempsAttenteMaximal) where T : IRetourAvecErreur
        {
            // Same runner and options as RetryIntervalleRetourAvecErreurAsync, but awaits afo
            // instead of afn.
            return await new FixedIntervalTaskRunner<T>(fonction, new FixedIntervalRetryOptions(intervalle, tempsAttenteMaximal)).afo();
        }
        #endregion retry intervalle/tempsAttenteMaximal constant
    }
}
