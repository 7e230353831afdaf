using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace GalroVik.FW.Helper
{
    /// <summary>
    /// Classe d'aide pour gérer les async
    /// </summary>
    public static partial class AsyncHelper
    {
        private static Action _rafraichir;

        /// <summary>
        /// Permet d'initialiser la fonction pour rafraichir en attendant le chargement du helper
        /// </summary>
        /// <param name="rafraichir">Fonction pour rafraichir</param>
        public static void Initialiser(Action rafraichir)
        {
            _rafraichir = rafraichir;
        }

        /// <summary>
        /// Méthode appelant la méthode asynchrone en attendant de façon synchrone
        /// cela évite les blocages
        /// </summary>
        public static void CallAndWait(Func<Task> fonction, Action rafraichir)
        {
            // An explicit callback takes priority over the one given to Initialiser.
            RunSync(fonction, rafraichir ?? _rafraichir);
        }
        /// <summary>
        /// Méthode appelant la méthode asynchrone en attendant de façon synchrone
        /// cela évite les blocages
        /// </summary>
        public static void CallAndWait(Func<Task> fonction)
        {
            RunSync(fonction, _rafraichir);
        }

        // retour void
        private static void RunSync(Func<Task> function, Action rafraichir)
        {
            // On a non-STA thread the call blocks directly.
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                function().GetAwaiter().GetResult();
                return;
            }

            // On an STA thread the work runs on a separate thread. The calling thread then stays
            // free to call rafraichir every 100 ms until the work ends.
            ExceptionDispatchInfo erreur = null;
            var thread = new Thread(() =>
            {
                try
                {
                    function().GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    erreur = ExceptionDispatchInfo.Capture(ex);
                }
            });
            thread.Start();
            while (thread.IsAlive)
            {
                rafraichir?.Invoke();
                Thread.Sleep(100);
            }
            erreur?.Throw();
        }

        // Retoune t
        private static T RunSync<T>(Func<Task<T>> function, Action rafraichir)
        {
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                return function().GetAwaiter().GetResult();
            }

            // These are set inside the worker thread and read only after that thread has ended.
            T result = default;
            ExceptionDispatchInfo erreur = null;

            var thread = new Thread(() =>
            {
                try
                {
                    result = function().GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    erreur = ExceptionDispatchInfo.Capture(ex);
                }
            });

            thread.Start();
            while (thread.IsAlive)
            {
                rafraichir?.Invoke();
                Thread.Sleep(100);
            }

            // A failure of the work is rethrown here, on the caller's thread.
            erreur?.Throw();
            return result;
        }
    }
}
