/*
 * Shows a busy cursor and a loading label on an ISpinner while a task runs, but only if the task
 * outlasts a short delay, so quick work causes no flicker. WaitAvecChargement blocks the caller
 * until the task ends. WaitAvecChargementAsync starts the work and returns its task at once. In
 * both, a background watcher follows the work and resets the cursor and label when it ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Commun;
using MyTranslation.FW;
using Application = System.Windows.Application;

namespace MyKernel.RUI.Helper
{
    public static class SpinnerHelper
    {
        /// <summary>
        /// The watcher waits 500 ms first, so a task finished by then never shows the indicator. UI
        /// changes go through the application dispatcher because the watcher runs on a thread-pool
        /// thread.
        /// </summary>
        public static void WaitAvecChargement(this ISpinner dc, Task autreTask)
        {
            var ctSpinner = new CancellationTokenSource();
            var ctWaitSpinner = ctSpinner.Token;
            Task.Run(async () =>
            {
                await Task.Delay(500);

                if (!autreTask.IsCompleted && !ctWaitSpinner.IsCancellationRequested)
                {
                    await Application.Current.Dispatcher.BeginInvoke(() =>
                    {
                        WindowHelper.SetCursorWait();
                        dc.IsChargementEnCours = true;
                        dc.LibelleChargementEnCours = MyTranslation.FW.Traduction.rs_ChargementEnCours;
                    }, DispatcherPriority.Normal);
                }

                do
                {
                    // Boucle aussi longtemps que la tache temps n'est pas effectué
                } while (!autreTask.IsCompleted && !ctWaitSpinner.IsCancellationRequested);

                // The cursor and indicator are reset on the UI thread through the dispatcher.
                await Application.Current.Dispatcher.BeginInvoke(() =>
                {
                    WindowHelper.SetCursorNull();
                    dc.IsChargementEnCours = false;
                    dc.LibelleChargementEnCours = string.Empty;
                }, DispatcherPriority.Normal);
            }, ctWaitSpinner);

            // The caller is held here until the task completes, separately from the watcher.
            AsyncHelper.CallAndWait(() => autreTask);
        }

        /// <summary>
        ///     Une méthode pour faire patienter l'arrivée et l'apparition d'un élément dans un contexte asynchrone
        /// </summary>
        /// <param name="trad">si null, sera traduit "Chargement en cours..."</param>
        public static Task<T> WaitAvecChargementAsync<T>(this ISpinner dc, Func<T> func,
            int delay = 500, string trad = null, CancellationToken? cancelToken = null)
        {
            // Without a token, CancellationToken.None is used, so neither the work nor the watcher
            // can be cancelled.
            var token = cancelToken ?? CancellationToken.None;

            Task<T> autreTask;
            try
            {
                autreTask = Task.Run(func, token);
            }
            catch (Exception e)
            {
                // If starting the work throws, the indicator is reset and the exception is
                // returned inside a faulted task rather than thrown.
                Close();
                return Task.FromException<T>(e);
            }

            Task.Run(async () =>
            {
                // This source cancels itself after delay ms, which ends the first polling loop.
                // With delay 500 and work finishing at 300 ms, the watcher returns without showing
                // anything. With work finishing at 800 ms, the indicator appears near 500 ms and
                // clears at the first 50 ms poll after completion.
                var ctSpinner = new CancellationTokenSource(delay);
                var ctWaitSpinner = ctSpinner.Token;
                try
                {
                    while (!autreTask.IsCompleted && !token.IsCancellationRequested && !ctWaitSpinner.IsCancellationRequested)
                    {
                        // Cancelling the caller's token makes Task.Delay throw, and the finally
                        // block still resets the indicator.
                        await Task.Delay(50, token);
                    }

                    if (autreTask.IsCompleted || token.IsCancellationRequested)
                    {
                        return;
                    }

                    if (!autreTask.IsCompleted && !token.IsCancellationRequested)
                    {
                        WindowHelper.SetCursorWait();
                        dc.IsChargementEnCours = true;
                        dc.LibelleChargementEnCours = trad ?? MyTranslation.FW.Traduction.rs_ChargementEnCours;
                    }

                    while (!autreTask.IsCompleted && !token.IsCancellationRequested)
                    {
                        await Task.Delay(50, token);
                    }
                }
                finally
                {
                    // Runs on every exit of the watcher, including the early return when the work
                    // ended within the delay.
                    Close();
                }
            }, token);

            return autreTask;

            void Close()
            {
                WindowHelper.SetCursorNull();
                dc.IsChargementEnCours = false;
                dc.LibelleChargementEnCours = string.Empty;
            }
        }
    }
}
