/*
 * Exposes diagnostics switches as bindable booleans, plus commands that display or reset
 * diagnostic data. Most switches have no field: the getter reads and the setter writes the static
 * Diagnostics settings, then raises the change notification, so every instance sees the same
 * values. Focus tracking is the exception. IsFocusManagerActif keeps its own flag and fills
 * Fenetres with one WindowVM per open application window, all given the same selector. That
 * selector's SelectionChanged handler hooks focus events on a selected window and unhooks them on
 * deselection. Most commands are created lazily and call a protected virtual method, letting a
 * derived class replace the message or the reset it performs.
 */
using System.Windows;
using System.Windows.Input;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;

namespace MyKernel.RUI.VueModele
{
    public class DiagnosticsVM : FormVM
    {
        /// <summary>
        /// Starts empty rather than null, so a binding shows empty text before anything is set.
        /// </summary>
        private string messages = string.Empty;
        /// <summary>
        /// Shared with every WindowVM created in IsFocusManagerActif; its selection event drives
        /// the hooking of focus events for the window selected through it.
        /// </summary>
        private readonly SelecteurUnique<WindowVM> selecteurUnique;

        public DiagnosticsVM()
        {
            selecteurUnique = new SelecteurUnique<WindowVM>(string.Empty);
            // Elements that are not WindowVM are ignored; an added selection hooks focus events
            // and a removed one unhooks them.
            selecteurUnique.SelectionChanged += (_, e) =>
            {
                if (e.Element is not WindowVM wVM)
                {
                    return;
                }

                if (e.IsAjoutSelection)
                {
                    wVM.HookFocusEvents();
                }
                else
                {
                    wVM.UnhookFocusEvents();
                }
            };
            // Created once and never replaced, so bindings to Fenetres keep the same collection
            // while it is filled and cleared.
            fenetres = new MyObservableCollectionSimple<WindowVM>();
        }

        /// <summary>
        /// Returns a constant string, so every instance and every derived class that does not
        /// override it reports the same value.
        /// </summary>
        public override string NomUniquePourSizeForm => "7BCAD8C4-ECC0-4245-84F5-C5259D3C1ADB";

        /// <summary>
        /// Resolved once per type from the member expression and passed to OnPropertyChanged; the
        /// same pattern backs each Name field below.
        /// </summary>
        private static readonly string IsActifName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsActif);

        /// <summary>
        /// Reads and writes the static Diagnostics flag, so a change here is seen by every instance
        /// and by any code reading Diagnostics directly. The setter stores the value before calling
        /// SetIsActif, so an override sees the new setting, and it notifies last.
        /// </summary>
        public bool IsActif
        {
            get => Diagnostics.IsActif;
            set
            {
                Diagnostics.IsActif = value;
                SetIsActif(value);
                OnPropertyChanged(IsActifName);
            }
        }

        /// <summary>
        /// Empty hook for derived classes, called after the static flag is written and before the
        /// notification is raised.
        /// </summary>
        protected virtual void SetIsActif(bool value)
        {
        }

        private static readonly string IsVerifierNomProprieteBindedName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsVerifierNomProprieteBinded);

        /// <summary>
        /// Reads the static flag on each get, so a change made elsewhere reaches the bound view
        /// only once a notification is raised here.
        /// </summary>
        public bool IsVerifierNomProprieteBinded
        {
            get => Diagnostics.IsVerifierNomProprieteBinded;
            set
            {
                Diagnostics.IsVerifierNomProprieteBinded = value;
                OnPropertyChanged(IsVerifierNomProprieteBindedName);
            }
        }

        private static readonly string IsFigerName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsFiger);

        public bool IsFiger
        {
            get => Diagnostics.IsFiger;
            set
            {
                Diagnostics.IsFiger = value;
                OnPropertyChanged(IsFigerName);
            }
        }

        private static readonly string IsGriserModeleNonChargedName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsGriserModeleNonCharged);

        public bool IsGriserModeleNonCharged
        {
            get { return Diagnostics.IsGriserModeleNonCharged; }
            set
            {
                Diagnostics.IsGriserModeleNonCharged = value;
                OnPropertyChanged(IsGriserModeleNonChargedName);
            }
        }

        private static readonly string IsEnregistrerExcelName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsEnregistrerExcel);

        public bool IsEnregistrerExcel
        {
            get { return Diagnostics.IsEnregistrerExcel; }
            set
            {
                Diagnostics.IsEnregistrerExcel = value;
                OnPropertyChanged(IsEnregistrerExcelName);
            }
        }

        private static readonly string IsMoteurReportingLocalName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsMoteurReportingLocal);

        public bool IsMoteurReportingLocal
        {
            get { return Diagnostics.IsMoteurReportingLocal; }
            set
            {
                Diagnostics.IsMoteurReportingLocal = value;
                OnPropertyChanged(IsMoteurReportingLocalName);
            }
        }

        private static readonly string IsMoteurRequetageLocalName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsMoteurRequetageLocal);

        public bool IsMoteurRequetageLocal
        {
            get { return Diagnostics.IsMoteurRequetageLocal; }
            set
            {
                Diagnostics.IsMoteurRequetageLocal = value;
                OnPropertyChanged(IsMoteurRequetageLocalName);
            }
        }

        private static readonly string IsDesactiverTopMostName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsDesactiverTopMost);

        public bool IsDesactiverTopMost
        {
            get { return Diagnostics.IsDesactiverTopMost; }
            set
            {
                Diagnostics.IsDesactiverTopMost = value;
                OnPropertyChanged(IsDesactiverTopMostName);
            }
        }

        private static readonly string IsBreakerSiOperationNonReussiName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsBreakerSiOperationNonReussi);

        public bool IsBreakerSiOperationNonReussi
        {
            get { return Diagnostics.IsBreakerSiOperationNonReussi; }
            set
            {
                Diagnostics.IsBreakerSiOperationNonReussi = value;
                OnPropertyChanged(IsBreakerSiOperationNonReussiName);
            }
        }

        private static readonly string IsInsererValeurDansETLName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsInsererValeurDansETL);

        /// <summary>
        /// Follows the same order as IsActif: the static flag first, then the
        /// SetIsInsererValeurDansETL hook, then the notification.
        /// </summary>
        public bool IsInsererValeurDansETL
        {
            get { return Diagnostics.IsInsererValeurDansETL; }
            set
            {
                Diagnostics.IsInsererValeurDansETL = value;
                SetIsInsererValeurDansETL(value);
                OnPropertyChanged(IsInsererValeurDansETLName);
            }
        }

        /// <summary>
        /// Empty by default; it is called with the value already stored in
        /// Diagnostics.IsInsererValeurDansETL.
        /// </summary>
        protected virtual void SetIsInsererValeurDansETL(bool value)
        {
        }

        private static readonly string IsMoteurCascadeName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsMoteurCascade);

        public bool IsMoteurCascade
        {
            get { return Diagnostics.IsMoteurCascade; }
            set
            {
                Diagnostics.IsMoteurCascade = value;
                OnPropertyChanged(IsMoteurCascadeName);
            }
        }

        private static readonly string IsLogCacheFichierName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsLogCacheFichier);

        public bool IsLogCacheFichier
        {
            get { return Diagnostics.IsLogCacheFichier; }
            set
            {
                Diagnostics.IsLogCacheFichier = value;
                OnPropertyChanged(IsLogCacheFichierName);
            }
        }

        private static readonly string IsLogRequetesWebServiceName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsLogRequetesWebService);

        public bool IsLogRequetesWebService
        {
            get { return Diagnostics.IsLogRequetesWebService; }
            set
            {
                Diagnostics.IsLogRequetesWebService = value;
                OnPropertyChanged(IsLogRequetesWebServiceName);
            }
        }

        private static readonly string IsServiceName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsService);

        /// <summary>
        /// Backed by Diagnostics.IsServiceRemote, not by a flag named IsService; the notification
        /// still uses the IsService property name.
        /// </summary>
        public bool IsService
        {
            get { return Diagnostics.IsServiceRemote; }
            set
            {
                Diagnostics.IsServiceRemote = value;
                OnPropertyChanged(IsServiceName);
            }
        }

        private static readonly string IsFocusManagerActifName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.IsFocusManagerActif);

        /// <summary>
        /// Unlike the other switches, this one lives in the instance, so each DiagnosticsVM tracks
        /// focus on its own.
        /// </summary>
        private bool isFocusManagerActif;

        public bool IsFocusManagerActif
        {
            get => isFocusManagerActif;
            set
            {
                isFocusManagerActif = value;
                // The notification is raised before Fenetres changes, so its handlers still see
                // the old list contents.
                OnPropertyChanged(IsFocusManagerActifName);

                // Turning the switch on wraps only the windows open at that moment; this setter
                // adds none opened later.
                if (value)
                {
                    foreach (var item in Application.Current.Windows)
                    {
                        // The cast is needed because enumerating Application.Current.Windows
                        // yields object; each wrapper receives the shared selector.
                        Fenetres.Add(new WindowVM((Window)item, selecteurUnique));
                    }
                }
                else
                {
                    // Unhooks every wrapper before clearing, so windows removed from the list stop
                    // raising focus events to them.
                    Fenetres.ForEach(e => e.UnhookFocusEvents());
                    Fenetres.Clear();
                }
            }
        }

        private readonly MyObservableCollectionSimple<WindowVM> fenetres;

        public MyObservableCollectionSimple<WindowVM> Fenetres => fenetres;

        private static readonly string MessagesName = ReflexionHelper<DiagnosticsVM>.GetNomMembreAvecAjout(p => p.Messages);

        /// <summary>
        /// Stored only in this instance; ViderConsoleExecute resets it to empty together with the
        /// console.
        /// </summary>
        public string Messages
        {
            get => messages;
            set
            {
                messages = value;
                OnPropertyChanged(MessagesName);
            }
        }

        private ICommand objetConstruitGCCommand;

        /// <summary>
        /// Built on first read and cached in the field, so the binding gets the same command object
        /// every time; the same lazy pattern is used for each command below.
        /// </summary>
        public ICommand ObjetConstruitGCCommand => objetConstruitGCCommand ??= new DelegateCommand(delegate
                                                                                         {
                                                                                             Prompt.ShowInformation(MessageObjetConstruitGC());
                                                                                         });

        /// <summary>
        /// Virtual so a derived class can change the text; by default it is the construction export
        /// of InstanceCompteurGC.
        /// </summary>
        protected virtual string MessageObjetConstruitGC()
        {
            return InstanceCompteurGC.ExportConstruction();
        }

        private ICommand objetLibereGCCommand;

        public ICommand ObjetLibereGCCommand => objetLibereGCCommand ??= new DelegateCommand(delegate
                                                                                     {
                                                                                         Prompt.ShowInformation(MessageObjetLibereGC());
                                                                                     });

        protected virtual string MessageObjetLibereGC()
        {
            return InstanceCompteurGC.ExportDestruction();
        }

        private ICommand objetNonLibereGCCommand;

        public ICommand ObjetNonLibereGCCommand => objetNonLibereGCCommand ??= new DelegateCommand(delegate
                                                                                             {
                                                                                                 Prompt.ShowInformation(MessageObjetNonLibereGC());
                                                                                             });

        /// <summary>
        /// By default this is InstanceCompteurGC.ExportInstanceEnCours, shown unchanged in an
        /// information prompt.
        /// </summary>
        protected virtual string MessageObjetNonLibereGC()
        {
            return InstanceCompteurGC.ExportInstanceEnCours();
        }

        private ICommand reInitialiserInstanceCompteurGCCommand;

        /// <summary>
        /// Uses the method group rather than a lambda, so overriding
        /// ReInitialiserInstanceCompteurGCExecute changes what the command does without replacing
        /// the command.
        /// </summary>
        public ICommand ReInitialiserInstanceCompteurGCCommand => reInitialiserInstanceCompteurGCCommand ??= new DelegateCommand(ReInitialiserInstanceCompteurGCExecute);

        protected virtual void ReInitialiserInstanceCompteurGCExecute()
        {
            InstanceCompteurGC.ReInitialiser();
        }

        private ICommand elementConstruitDisposableCommand;

        public ICommand ElementConstruitDisposableCommand => elementConstruitDisposableCommand ??= new DelegateCommand(delegate
                                                                                                       {
                                                                                                           Prompt.ShowInformation(MessageElementConstruitDisposable());
                                                                                                       });

        /// <summary>
        /// Same three exports as the GC counter commands, taken from InstanceCompteurDisposable
        /// instead.
        /// </summary>
        protected virtual string MessageElementConstruitDisposable()
        {
            return InstanceCompteurDisposable.ExportConstruction();
        }

        private ICommand elementLibereDisposableCommand;

        public ICommand ElementLibereDisposableCommand => elementLibereDisposableCommand ??= new DelegateCommand(delegate
                                                                                                 {
                                                                                                     Prompt.ShowInformation(MessageElementLibereDisposable());
                                                                                                 });

        protected virtual string MessageElementLibereDisposable()
        {
            return InstanceCompteurDisposable.ExportDestruction();
        }

        private ICommand elementNonSupprimeDisposableCommand;

        public ICommand ElementNonSupprimeDisposableCommand => elementNonSupprimeDisposableCommand ??= new DelegateCommand(delegate
                                                                                                             {
                                                                                                                 Prompt.ShowInformation(MessageElementNonSupprimeDisposable());
                                                                                                             });

        protected virtual string MessageElementNonSupprimeDisposable()
        {
            return InstanceCompteurDisposable.ExportInstanceEnCours();
        }

        private ICommand reInitialiserInstanceCompteurDisposableCommand;

        /// <summary>
        /// As with the GC counter, the reset goes through a virtual method so a derived class can
        /// alter it.
        /// </summary>
        public ICommand ReInitialiserInstanceCompteurDisposableCommand => reInitialiserInstanceCompteurDisposableCommand ??= new DelegateCommand(ReInitialiserInstanceCompteurDisposableExecute);

        protected virtual void ReInitialiserInstanceCompteurDisposableExecute()
        {
            InstanceCompteurDisposable.ReInitialiser();
        }

        private ICommand dureeCommand;

        /// <summary>
        /// A null or empty export shows a short information message instead of the titled dialog.
        /// Any other text is shown under the execution-duration title, with manageException set to
        /// true.
        /// </summary>
        public ICommand DureeCommand => dureeCommand ??= new DelegateCommand(delegate
                                                           {
                                                               string text = MessageDuree();
                                                               if (!string.IsNullOrEmpty(text))
                                                               {
                                                                   Prompt.ShowMessage("Durée de l'exécution", EnumCustomDialogIcons.Information, anchorElement: null, titre: null, message: text, manageException: true);
                                                               }
                                                               else
                                                               {
                                                                   Prompt.ShowInformation("Aucune durée capturée");
                                                               }
                                                           });

        /// <summary>
        /// Returning null or empty from an override triggers the fallback message in DureeCommand.
        /// </summary>
        protected virtual string MessageDuree()
        {
            return ChronometreManager.Export();
        }

        private ICommand nombreAppelCommand;

        public ICommand NombreAppelCommand => nombreAppelCommand ??= new DelegateCommand(delegate
                                                                 {
                                                                     Prompt.ShowInformation(MessageNombreAppel());
                                                                 });

        /// <summary>
        /// Uses ChronometreManager's method-call export, separate from the duration export used by
        /// MessageDuree.
        /// </summary>
        protected virtual string MessageNombreAppel()
        {
            return ChronometreManager.ExportAppelMethode();
        }

        private ICommand reinitialiserChronometerManagerCommand;

        public ICommand ReinitialiserChronometreManagerCommand => reinitialiserChronometerManagerCommand ??= new DelegateCommand(ReinitialiserChronometreManagerExecute);

        protected virtual void ReinitialiserChronometreManagerExecute()
        {
            ChronometreManager.ReInitialiser();
        }

        private ICommand gcCommand;

        public ICommand GCCommand => gcCommand ??= new DelegateCommand(GCExecute);

        /// <summary>
        /// Delegates the collection to GarbageCollectorHelper.Collecter; overriding lets a derived
        /// class add work around it.
        /// </summary>
        protected virtual void GCExecute()
        {
            GarbageCollectorHelper.Collecter();
        }

        private ICommand voirMessagesCommand;

        /// <summary>
        /// Unlike DureeCommand, this opens the titled dialog without checking the text for
        /// emptiness.
        /// </summary>
        public ICommand VoirMessagesCommand => voirMessagesCommand ??= new DelegateCommand(delegate
                                                                    {
                                                                        Prompt.ShowMessage("Messages de la console", EnumCustomDialogIcons.HelpOutline, anchorElement: null, titre: null, message: MessageVoirMessage(), manageException: true);
                                                                    });

        protected virtual string MessageVoirMessage()
        {
            return ConsoleHelper.Export();
        }

        private ICommand viderConsoleCommand;

        public ICommand ViderConsoleCommand => viderConsoleCommand ??= new DelegateCommand(ViderConsoleExecute);

        /// <summary>
        /// Resets ConsoleHelper and also empties Messages, so one command clears both the console
        /// store and the bound text.
        /// </summary>
        protected virtual void ViderConsoleExecute()
        {
            ConsoleHelper.ReInitialiser();
            Messages = string.Empty;
        }

        private ICommand viderCacheCommand;

        public ICommand ViderCacheCommand => viderCacheCommand ??= new DelegateCommand(ViderCacheExecute);

        /// <summary>
        /// Private and static, so unlike the other command handlers it cannot be overridden and
        /// uses no instance state.
        /// </summary>
        private static void ViderCacheExecute()
        {
            MemoryCacheHelperBase.Vider();
        }
    }
}
