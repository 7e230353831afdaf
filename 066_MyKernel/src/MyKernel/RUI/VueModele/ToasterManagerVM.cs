 /*
  * Queues toast notifications and exposes the head of the queue as the toast to display.
  * AddToaster ignores blank content and drops duplicates in one of two ways: with a cool-down,
  * each content string is blocked for coolDownTimer milliseconds; without one, content already in
  * the queue is skipped. Each accepted text is wrapped in a ToasterVM linked back to this manager
  * and enqueued, and it opens at once only if the queue was empty. Closing a toast calls
  * DequeueToaster, which drops the head and, one second later, opens the next toast and raises a
  * change for CurrentToaster. The queue and cool-down table are static, so every manager instance
  * shares them.
  */
 using GalroVik.RUI.VueModele;
 
 using MyCore.FW.Helper;
 
 using System.Collections.Concurrent;
 using System.Collections.Generic;
 using System.Linq;
 using System.Timers;
 using Timer = System.Timers.Timer;
 
 namespace MyKernel.RUI.VueModele
 {
     public sealed class ToasterManagerVM : VueModeleBase
     {
         #region Fields
 
         /// <summary>
         /// Static and shared by all instances; the head is the toast currently shown, and the
         /// others wait behind it.
         /// </summary>
         private static readonly ConcurrentQueue<ToasterVM>      incomingToasterQueue;
         /// <summary>
         /// Keyed by toast content; an entry exists only while that content's cool-down timer is
         /// running. All access locks on this dictionary, because Elapsed runs on a thread-pool
         /// thread.
         /// </summary>
         private static readonly Dictionary<string, Timer>       toastersCoolDown;
         private static readonly string                          s_nomPropertyCurrentToaster;
 
         #endregion Fields
 
         #region Constructeur
 
         public ToasterManagerVM()
             : base()
         {
         }
 
         static ToasterManagerVM()
         {
             incomingToasterQueue    = new ConcurrentQueue<ToasterVM>();
             toastersCoolDown        = new Dictionary<string, Timer>();
 
             // The property name is resolved once, so OnPropertyChanged can be raised for
             // CurrentToaster without rebuilding it on each call.
             s_nomPropertyCurrentToaster   = ReflexionHelper<ToasterManagerVM>.GetNomMembreAvecAjout(ttm => ttm.CurrentToaster);
         }
 
         #endregion
 
         #region Methods
 
         public void AddToaster(string titre, string contenu)
         {
             // Uses no cool-down; the 60000 ms value only matters when isCoolDown is true.
             AddToaster(titre, contenu, false, 60000);
         }
 
         public void AddToaster(string titre, string contenu, bool isCoolDown = false, int coolDownTimer = 60000)
         {
             // Null, empty or whitespace-only content never produces a toast.
             if (string.IsNullOrWhiteSpace(contenu))
             {
                 return;
             }
 
             Timer? timer;
 
             if (isCoolDown)
             {
                 lock (toastersCoolDown)
                 {
                     // The same content sent again during its cool-down is dropped. For example,
                     // two identical calls 10 s apart with the default 60000 ms show only one
                     // toast.
                     if (toastersCoolDown.ContainsKey(contenu))
                     {
                         return;
                     }
                     else
                     {
                         timer = new Timer(coolDownTimer);
                         // The timer fires once, removes its own entry and is then disposed.
                         timer.AutoReset = false;
                         timer.Elapsed += (sender, args) =>
                         {
                             lock (toastersCoolDown)
                             {
                                 toastersCoolDown.Remove(contenu);
                             }
                             ((Timer)sender!).Dispose();
                         };
                         timer.Start();
                         // Added inside the same lock as the ContainsKey check, so two concurrent
                         // callers cannot both register the same content.
                         toastersCoolDown.Add(contenu, timer);
                     }
                 }
             }
             else if (incomingToasterQueue.Any(toast => toast.ContenuPopup == contenu))
             {
                 // Without a cool-down, content that is already queued, whether shown or waiting,
                 // is not added a second time.
                 return;
             }
 
             ToasterVM newToaster = new ToasterVM();
             newToaster.AfficherMessagePopup(titre, contenu, this);
             incomingToasterQueue.Enqueue(newToaster);
 
             // A count of 1 means the queue was empty, so nothing is on screen and the new toast
             // opens immediately. Otherwise it waits until DequeueToaster brings it to the head.
             if (incomingToasterQueue.Count == 1)
             {
                 (newToaster!).IsPopupOuverte = true;
                 OnPropertyChanged(s_nomPropertyCurrentToaster!);
             }
         }
 
         public ToasterVM CurrentToaster
         {
             get
             {
                 // Returns null when the queue is empty, and the view binds to that null.
                 if (!incomingToasterQueue.Any() || !incomingToasterQueue.TryPeek(out ToasterVM? toasterReturned))
                 {
                     return null;
                 }
 
                 return toasterReturned;
             }
         }
 
         /// <summary>
         /// Runs once, one second after a dequeue. It opens the new head if there is one, and it
         /// raises the change even when the queue is empty so the view sees null.
         /// </summary>
         private void Timer_ElapsedCoolDown(object? sender, ElapsedEventArgs e)
         {
             if (CurrentToaster is not null)
             {
                 CurrentToaster.IsPopupOuverte = true;
             }
             OnPropertyChanged(s_nomPropertyCurrentToaster!);
         }
 
         /// <summary>
         /// Called from ToasterVM when a toast is closed. It removes the head, which is the toast
         /// on screen, and delays opening the next one by 1000 ms.
         /// </summary>
         internal void DequeueToaster()
         {
             if (incomingToasterQueue.Any())
             {
                 incomingToasterQueue.TryDequeue(out _);
                 Timer timerOuvertureSuivant = new Timer(1000);
                 timerOuvertureSuivant.AutoReset = false;
                 timerOuvertureSuivant.Elapsed += Timer_ElapsedCoolDown;
                 timerOuvertureSuivant.Start();
             }
         }
 
         #endregion Methods
     }
 }
