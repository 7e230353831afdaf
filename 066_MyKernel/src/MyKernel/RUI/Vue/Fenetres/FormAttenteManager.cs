/*
 * Shows a waiting window on its own STA thread with its own dispatcher, so it keeps responding
 * while the caller's UI thread is busy. InitialiserAsync records the texts and the owner's
 * geometry in static fields, then starts a task that waits 500 ms and shows the form only if the
 * launch condition still holds. All state is static, so one waiting window is tracked at a time.
 * Terminer tears down the token, task, form, dispatcher and thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using MyCore.FW.Helper;

namespace MyKernel.RUI.Vue.Fenetres
{
    public static class FormAttenteManager
    {
        private static FormAttente _form;
        private static Thread _solutionThread;
        private static ManualResetEvent _evtFormLoaded;
        private static CancellationTokenSource _token;

        private static string _titre;
        private static string _message;

        private static double _x;
        private static double _y;
        private static double _height;
        private static double _width;
        private static bool _maximized;

        private static Task _taskInit; 
        private static CancellationTokenSource _tokenInit;

        private static void Show()
        {
            _evtFormLoaded = new ManualResetEvent(false);

            // The window is created on this thread because a WPF window belongs to the thread that
            // constructs it.
            _solutionThread = new Thread(() =>
            {
                _form = new FormAttente(_token, _titre, _message);

                if (_maximized)
                    _form.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                else
                {
                    _form.WindowStartupLocation = WindowStartupLocation.Manual;
                    // Centres the form on the owner's bounds. Example: an owner at Left 100, Top
                    // 50, sized 800 by 606, with a form 300 wide, gives Top 50 + 500/2 = 300 and
                    // Left 100 + 500/2 = 350.
                    _form.Top = _y + (_height - 106) / 2;
                    _form.Left = _x + (_width - _form.Width) / 2;
                }

                _form.Icon = null;
                _form.ShowInTaskbar = false;
                _form.Topmost = true;
                _form.ShowActivated = true;

                if (_evtFormLoaded != null)
                {
                    _form.Show();

                    // The event is set after Show, so the waiting caller resumes only once the
                    // window is displayed. Dispatcher.Run then keeps this thread pumping messages
                    // until its dispatcher is shut down.
                    _evtFormLoaded.Set();

                    Dispatcher.Run();
                }
            });
            // WPF windows require an STA thread, and as a background thread it does not keep the
            // process alive.
            _solutionThread.SetApartmentState(ApartmentState.STA);
            _solutionThread.IsBackground = true;
            _solutionThread.Name = "FormAttenteThread";
            _solutionThread.Start();
            _evtFormLoaded?.WaitOne();
        }

        public static void InitialiserAsync(CancellationTokenSource token, string titre, string message, Window ownerWindow, Func<bool> conditionLancement)
        {
            _token = token;
            _titre = titre;
            _message = message;

            // The geometry and texts are overwritten before the early return, so a launch task
            // that is still pending shows the form with these newest values.
            _y = ownerWindow.Top;
            _x = ownerWindow.Left;
            _height = ownerWindow.ActualHeight;
            _width = ownerWindow.ActualWidth;
            _maximized = ownerWindow.WindowState == WindowState.Maximized;

            if (_taskInit != null && !_taskInit.IsCompleted) return; 
            _tokenInit = new CancellationTokenSource();

            if (_tokenInit == null) return;
            if (_tokenInit.Token.IsCancellationRequested) return;

            _taskInit = Task.Run(() => Delayer(conditionLancement), _tokenInit.Token);
        }

        private static async Task Delayer(Func<bool> conditionLancement)
        {
            try
            {
                if (_tokenInit != null && !_tokenInit.Token.IsCancellationRequested)
                    await Task.Delay(500, _tokenInit.Token);

                if (!conditionLancement()) return;
                if (_tokenInit == null) return;
                if (_tokenInit.Token.IsCancellationRequested) return;
                Show();
            }
            catch (Exception)
            {
                Terminer();
            }
        }

        private static void Terminer()
        {
            if (_tokenInit != null)
            {
                if (_tokenInit.Token.CanBeCanceled)
                    _tokenInit.Cancel();

                _tokenInit.Dispose();
                _tokenInit = null;
            }

            if (_taskInit != null)
            {
                // Task.Dispose throws unless the task has finished, hence the status check first.
                if (_taskInit.Status.IsIn(TaskStatus.RanToCompletion, TaskStatus.Faulted, TaskStatus.Canceled))
                    _taskInit.Dispose();

                _taskInit = null;
            }

            if (_form != null)
            {
                // Close must run on the form's own thread. InvokeShutdown then ends the
                // Dispatcher.Run loop so that thread can finish.
                _form.Dispatcher.Invoke(() =>
                {
                    _form.Close();
                });

                _form.Dispatcher.InvokeShutdown();

                _form = null;
            }

            if (_evtFormLoaded != null)
            {
                _evtFormLoaded.Dispose();
                _evtFormLoaded = null;
            }

            if (_solutionThread != null && _solutionThread.IsAlive)
            {
                _solutionThread.Abort();
                _solutionThread = null;
            }
        }
    }
}
