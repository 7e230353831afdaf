/*
 * Backs the value part of a filter editor: it keeps the chosen values for a first and an optional
 * second operand, the list of known field values offered for picking, and date, hour, minute and
 * second pickers for date and time fields. Known values come either from a shared memory cache
 * keyed by field identifier, which the constructor reads, or from a background worker started by
 * LancerRechercheValeurs. That worker builds an AND filter from the preceding sibling filters, any
 * context filter and the typed search text, queries the source and puts the distinct strings back
 * into the cache. Picking in an offered list raises selector events that add to or remove from
 * Valeurs1 or Valeur2, and each change to those collections re-syncs the IsSelected flags of the
 * offered items. Commands that add, remove, rename or clear values end with
 * VerifierReglesEtRecalculer, and the parent view model supplies the field, operator and
 * aggregation that decide which pickers and buttons show.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.CustomEventArgs;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.Classe;
using MyKernel.BI.Moteur.Generateur;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Moteur.MyEnum.Cache;
using MyKernel.BI.MyPreference;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Requeteur;
using MyKernel.Engine.Moteur;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RUI.Commun;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MyKernel.BI.BI.MyEnum.Helper;
using MyKernel.BI.BI;
using MyKernel.BI.Moteur;
using MyKernel.BI.Moteur.MyEnum.Constante;


namespace MyKernel.RUI.VueModele
{
    public partial class FiltreValeurVM : SousFiltreBaseVM
    {
        #region Champ

        /// <summary>
        /// Full list of field values from the last completed background load, before any local
        /// filtering. RafraichirValeursFiltrees filters this list without querying again, and does
        /// nothing while it is still null.
        /// </summary>
        private List<string> _ValeurChampEnMemoire = null;
        /// <summary>
        /// Database chosen in LancerRechercheValeurs and read on the worker thread by
        /// OnRetrieveValeurChampOnBackground. It is set to null for file models that are not
        /// queried on the DW.
        /// </summary>
        private BaseDeDonnee _BasesDeDonneesEnMemoire = null;
        /// <summary>
        /// Current value-loading worker. Each new search replaces it, and the old one is cancelled
        /// if busy and has its handlers detached, so a late completion from it never reaches this
        /// view model.
        /// </summary>
        private AbortableBackgroundWorker _AsyncWorker;
        /// <summary>
        /// True only while the constructor runs. Being readonly, it can only change there, and
        /// OnFiltreGroupeChange reads it to skip the formula recalculation during construction.
        /// </summary>
        private readonly bool isInit;
        protected readonly PreferenceBase _Preferences;
        private readonly WorkerManager _WorkerManager;
        private readonly ContainerGenerateurIdentifiantChamp _OwnerChamp;
        protected readonly ConfigurationServeur _Configuration;
        private readonly GestionnaireFichierSource _GestionnaireTableur;
        /// <summary>
        /// Selectors behind the two offered lists. Their SelectionChanged events are the only path
        /// by which picking an offered item changes Valeurs1 or Valeur2.
        /// </summary>
        private readonly SelecteurMultiple<ValeurTexteVM> _SelecteurChamp1;
        private readonly SelecteurMultiple<ValeurTexteVM> _SelecteurChamp2;
        protected readonly string _Identifiant;
        protected readonly FiltreGroupe _GroupeParent;
        private RequeteurClientBase _RequeteurClient;
        private readonly EnumTypeExecution _TypeExecution;
        private readonly GestionUtilisateurs _GestionUtilisateurs;
        private readonly Utilisateur _UtilisateurLogged;
        /// <summary>
        /// Search-box view models for the first and second operand.
        /// OnRetrieveValeurChampOnBackground reads their text, and AjouterValeurPerso clears it
        /// after adding.
        /// </summary>
        private readonly RechercheValeurVM _RechercheValeur1VM;
        private readonly RechercheValeurVM _RechercheValeur2VM;
        private readonly RegleFiltreValeur _RegleFiltreValeur;

        /// <summary>
        /// Fixed choices for the time pickers: hours 0 to 23, minutes and seconds 0 to 59.
        /// </summary>
        private readonly ObservableCollection<int> _HeureListe = new ObservableCollection<int>(Enumerable.Range(0, 24));
        private readonly ObservableCollection<int> _MinuteListe = new ObservableCollection<int>(Enumerable.Range(0, 60));
        private readonly ObservableCollection<int> _SecondeListe = new ObservableCollection<int>(Enumerable.Range(0, 60));

        /// <summary>
        /// Starts true, so GetFiltresPrecedent restricts the offered values by the preceding
        /// filters unless the user unticks the option.
        /// </summary>
        private bool _IsTenirCompteFiltrePrecedent = true;
        private bool _IsTenirCompteFiltresPrecedentsVisible;

        /// <summary>
        /// The order of steps matters. The selectors exist before any offered list is built, and
        /// the collection handlers are attached only after the stored values are loaded, so
        /// restoring them does not trigger a sync. The search view models are created before
        /// MettreAJourValeurs2, which may clear their text. isInit is reset last, so the first rule
        /// check does not recalculate the parent formula.
        /// </summary>
        public FiltreValeurVM(Filtre objet, ProprieteFiltreBaseVM filtre, ContainerGenerateurIdentifiantChamp ownerChamp, PreferenceBase preferences, WorkerManager workerManager, bool isTenirCompteFiltresPrecedentsVisible, ConfigurationServeur configuration, GestionnaireFichierSource gestionnaire, EnumTypeExecution typeExecution, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateurLogged)
        : base(filtre)
        {
            _Identifiant = objet.Identifiant;
            _GroupeParent = objet.Parent;
            isInit = true;
            _WorkerManager = workerManager;
            _Configuration = configuration;
            _GestionnaireTableur = gestionnaire;
            _TypeExecution = typeExecution;
            _GestionUtilisateurs = gestionUtilisateurs;
            _UtilisateurLogged = utilisateurLogged;

            _Preferences = preferences;
            _OwnerChamp = ownerChamp;

            _SelecteurChamp1 = new SelecteurMultiple<ValeurTexteVM>(_Preferences.ChampSelecteurMultiple);
            _SelecteurChamp1.SelectionChanged += new EventHandler<SelectionEventArgs>(SelecteurOnSelectionChangedChamp1);

            _SelecteurChamp2 = new SelecteurMultiple<ValeurTexteVM>(_Preferences.ChampSelecteurMultiple);
            _SelecteurChamp2.SelectionChanged += new EventHandler<SelectionEventArgs>(SelecteurOnSelectionChangedChamp2);

            List<FiltreValeurSelectedVM> items1 = new List<FiltreValeurSelectedVM>();
            // Without a field nothing is restored. Each stored value is converted to the current
            // culture according to the field type before it is shown.
            if (objet.Champ != null)
            {
                foreach (string value in objet.Valeur1)
                {
                    items1.Add(CreerSimpleFiltreValeurSelectedVM(Filtre.TraiterValeurCurrentCulture(objet.Champ.Type, value), null));
                }
            }

            _Valeur1 = new ObservableCollection<FiltreValeurSelectedVM>(items1);
            // Every later change to the first-operand list re-syncs the ticks in ValeursChamps1
            // and refreshes the dependent menu and button states.
            Valeurs1.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnPropertyChangedSelectedChamp1);

            List<FiltreValeurSelectedVM> items2 = new List<FiltreValeurSelectedVM>();
            // The model holds the second operand as a single string, so at most one item is
            // restored, and an empty string means no second value.
            if (objet.Champ != null && !string.IsNullOrEmpty(objet.Valeur2))
            {
                items2.Add(CreerSimpleFiltreValeurSelectedVM2(Filtre.TraiterValeurCurrentCulture(objet.Champ.Type, objet.Valeur2), null));
            }

            _Valeur2 = new ObservableCollection<FiltreValeurSelectedVM>(items2);
            Valeur2.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnPropertyChangedSelectedChamp2);

            //Récupère les valeurs en cache déjà chargées
            if (objet.Champ != null)
            {
                // The cache stores value and count pairs; only the value strings are used here. A
                // hit fills the offered lists at once, with no query, using values loaded earlier
                // for the same field.
                CleMemoryCacheValeurChamp key = new CleMemoryCacheValeurChamp(objet.Champ.Identifiant);
                List<KeyValuePair<string, int>> valeurs;
                if (MemoryCacheValeurChampHelper.Singleton.TryGetValue(key, out valeurs))
                {
                    AppliquerValeursChamps(valeurs.Select(p => p.Key).ToList());
                }
            }

            // The boolean marks which operand each search box serves: true for the first, false
            // for the second.
            _RechercheValeur1VM = new RechercheValeurVM(this, true, _TypeExecution);
            _RechercheValeur2VM = new RechercheValeurVM(this, false, _TypeExecution);

            MettreAJourValeurs2();

            // The value rule is registered with the base class's rule list and checked once, so an
            // invalid restored filter is flagged straight away.
            _RegleFiltreValeur = new RegleFiltreValeur(filtre, this);
            Regles.Add(RegleFiltreValeur);
            RegleFiltreValeur.Verifier();
            isInit = false;

            // The previous-filters checkbox shows only when a parent exists, that parent is a
            // WHERE filter, and the caller allows it.
            IsTenirCompteFiltresPrecedentsVisible = Parent != null && Parent.IsFiltreWhere && isTenirCompteFiltresPrecedentsVisible;
        }

        /// <summary>
        /// In WHERE filters the watermark puts a search prompt line, ending in a line break, before
        /// the enter-a-value text.
        /// </summary>
        public string FiligraneRecherche => (Parent.IsFiltreWhere ? MyTranslation.FW.Traduction.rs_Rechercher + "\n" : string.Empty)
                                            + MyTranslation.FW.Traduction.rs_SaisirUneValeur;

        public RechercheValeurVM RechercheValeur1VM => _RechercheValeur1VM;

        public RechercheValeurVM RechercheValeur2VM => _RechercheValeur2VM;

        public RegleFiltreValeur RegleFiltreValeur => _RegleFiltreValeur;

        #endregion

        #region Valeur 1

        private MyObservableValeurTexteCollection _ValeursChamp1;

        /// <summary>
        /// The offered list is replaced as a whole rather than edited in place, so this setter is
        /// where the view learns of a new list. IsMasqueValeursChamps1Visible depends on it too and
        /// is raised separately by NotifierMasqueValeursChamps.
        /// </summary>
        public MyObservableValeurTexteCollection ValeursChamps1
        {
            get { return _ValeursChamp1; }
            private set
            {
                _ValeursChamp1 = value;
                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.ValeursChamps1));
            }
        }

        private readonly ObservableCollection<FiltreValeurSelectedVM> _Valeur1;

        public ObservableCollection<FiltreValeurSelectedVM> Valeurs1
        {
            get { return _Valeur1; }
        }

        /// <summary>
        /// An offered item was ticked or unticked. The first-operand list is updated, then the menu
        /// and button states that depend on it are refreshed.
        /// </summary>
        private void SelecteurOnSelectionChangedChamp1(object sender, SelectionEventArgs e)
        {
            OnSelectionChanged(e, Valeurs1, true);

            OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.IsMenuVider1Enabled));
            OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.BoutonAjouterRemplacer1Content));
        }

        /// <summary>
        /// Ticks each offered item whose name equals a selected value that was picked, not typed
        /// in. Custom values never tick an offered item, even when their text matches. For example,
        /// with Valeurs1 holding Paris (picked) and Lyon (custom), the offered list Paris, Lyon,
        /// Nice shows only Paris as ticked. Several methods call this with null arguments to force
        /// a resync after the offered list is rebuilt.
        /// </summary>
        private void OnPropertyChangedSelectedChamp1(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (_ValeursChamp1 != null)
            {
                foreach (ValeurTexteVM itemCheck in _ValeursChamp1)
                {
                    FiltreValeurSelectedVM selectedValue = Valeurs1
                        .FirstOrDefault(valeur => valeur.IsValeurPersonnalised == false && valeur.Nom == itemCheck.Nom);

                    itemCheck.IsSelected = selectedValue != null;
                }
            }

            // Selected items reach the current offered list through a delegate, so after the list
            // or the selection changes, each item is asked to raise its own personalised-state
            // notification.
            foreach (FiltreValeurSelectedVM item in Valeurs1)
            {
                item.NotifyPersonnalisedChanged();
            }

            OnPropertyChanged(nameof(HeaderMenuViderSelection));
            OnPropertyChanged(nameof(IsMenuVider1Enabled));
            OnPropertyChanged(nameof(BoutonAjouterRemplacer1Content));
            OnPropertyChanged(nameof(IsAjouterValeurVide1Enabled));
        }

        private DateTime? _Date1Selected;

        /// <summary>
        /// When the time pickers are shown and none of the time parts is set, choosing a date fills
        /// hour, minute and second with 0. A date alone then counts as midnight and enables the add
        /// button.
        /// </summary>
        public DateTime? Date1Selected
        {
            get { return _Date1Selected; }
            set
            {
                _Date1Selected = value;

                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.Date1Selected));
                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.IsBoutonAjouterValeur1Enabled));

                //S'il y a déjà une date mais pas d'heure on prend 00:00:00
                if (IsAfficherHeurePicker && !Heure1Selected.HasValue && !Minute1Selected.HasValue &&
                    !Seconde1Selected.HasValue)
                {
                    // The chained assignment runs each setter in turn, so every part raises its
                    // own change and re-evaluates IsBoutonAjouterValeur1Enabled.
                    Heure1Selected = Minute1Selected = Seconde1Selected = 0;
                }
            }
        }

        private int? _Heure1Selected;

        /// <summary>
        /// Each time-part setter re-raises IsBoutonAjouterValeur1Enabled, because that button needs
        /// all three parts when a time picker is shown.
        /// </summary>
        public int? Heure1Selected
        {
            get { return _Heure1Selected; }
            set
            {
                _Heure1Selected = value;

                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.Heure1Selected));
                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.IsBoutonAjouterValeur1Enabled));
            }
        }

        public IEnumerable<int> HeureListe
        {
            get { return _HeureListe; }
        }

        private int? _Minute1Selected;

        public int? Minute1Selected
        {
            get { return _Minute1Selected; }
            set
            {
                _Minute1Selected = value;

                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.Minute1Selected));
                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.IsBoutonAjouterValeur1Enabled));
            }
        }

        public IEnumerable<int> MinuteListe
        {
            get { return _MinuteListe; }
        }

        private int? _Seconde1Selected;

        public int? Seconde1Selected
        {
            get { return _Seconde1Selected; }
            set
            {
                _Seconde1Selected = value;

                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.Seconde1Selected));
                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.IsBoutonAjouterValeur1Enabled));
            }
        }

        public IEnumerable<int> SecondeListe
        {
            get { return _SecondeListe; }
        }

        #endregion

        #region Valeur 2

        private MyObservableValeurTexteCollection _ValeursChamp2;

        /// <summary>
        /// Filled from AppliquerValeursChamps when the operator takes two operands, or from
        /// MettreAJourValeurs2 by copying the names in ValeursChamps1.
        /// </summary>
        public MyObservableValeurTexteCollection ValeursChamps2
        {
            get { return _ValeursChamp2; }
            private set
            {
                _ValeursChamp2 = value;
                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.ValeursChamps2));
            }
        }

        private readonly ObservableCollection<FiltreValeurSelectedVM> _Valeur2;

        public ObservableCollection<FiltreValeurSelectedVM> Valeur2
        {
            get { return _Valeur2; }
        }

        /// <summary>
        /// Unlike the first-operand handler, this one refreshes only the button label; the
        /// empty-selection menu concerns the first operand only.
        /// </summary>
        private void SelecteurOnSelectionChangedChamp2(object sender, SelectionEventArgs e)
        {
            OnSelectionChanged(e, Valeur2, false);
            OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.BoutonAjouterRemplacer2Content));
        }

        /// <summary>
        /// Applies the same tick rule as OnPropertyChangedSelectedChamp1 to the second offered
        /// list, without the first operand's menu notifications.
        /// </summary>
        private void OnPropertyChangedSelectedChamp2(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (_ValeursChamp2 != null)
                foreach (ValeurTexteVM itemCheck in _ValeursChamp2)
                {
                    FiltreValeurSelectedVM selectedValue =
                        Valeur2.FirstOrDefault(
                            valeur => valeur.IsValeurPersonnalised == false && valeur.Nom == itemCheck.Nom);
                    itemCheck.IsSelected = selectedValue != null;
                }

            foreach (FiltreValeurSelectedVM item in Valeur2)
            {
                item.NotifyPersonnalisedChanged();
            }
        }

        private DateTime? _Date2Selected;

        /// <summary>
        /// Applies the same midnight default as Date1Selected, for the second operand.
        /// </summary>
        public DateTime? Date2Selected
        {
            get { return _Date2Selected; }
            set
            {
                _Date2Selected = value;

                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.Date2Selected));
                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.IsBoutonAjouterValeur2Enabled));

                //S'il y a déjà une date mais pas d'heure on prend 00:00:00
                if (IsAfficherHeurePicker && !Heure2Selected.HasValue && !Minute2Selected.HasValue &&
                    !Seconde2Selected.HasValue)
                {
                    Heure2Selected = Minute2Selected = Seconde2Selected = 0;
                }
            }
        }

        private int? _Heure2Selected;

        public int? Heure2Selected
        {
            get { return _Heure2Selected; }
            set
            {
                _Heure2Selected = value;

                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.Heure2Selected));
                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.IsBoutonAjouterValeur2Enabled));
            }
        }

        private int? _Minute2Selected;

        public int? Minute2Selected
        {
            get { return _Minute2Selected; }
            set
            {
                _Minute2Selected = value;

                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.Minute2Selected));
                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.IsBoutonAjouterValeur2Enabled));
            }
        }

        private int? _Seconde2Selected;

        public int? Seconde2Selected
        {
            get { return _Seconde2Selected; }
            set
            {
                _Seconde2Selected = value;

                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.Seconde2Selected));
                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.IsBoutonAjouterValeur2Enabled));
            }
        }

        #endregion

        /// <summary>
        /// The offered values depend on this flag through GetFiltresPrecedent. The field is
        /// therefore set before the user is asked whether to reload, so that a reload uses the new
        /// value. The question appears on every assignment when a field is selected, even one that
        /// leaves the value unchanged.
        /// </summary>
        public bool IsTenirCompteFiltrePrecedent
        {
            get => _IsTenirCompteFiltrePrecedent;
            set
            {
                _IsTenirCompteFiltrePrecedent = value;

                if (Parent.SelectedChamp != null && Prompt.ShowQuestion(string.Format(Traduction.rs_VoirValeurChampDemande, Parent.SelectedChamp.Nom), null) == EnumDialogResult.Yes)
                {
                    LancerRechercheValeurs();
                }

                OnPropertyChanged(nameof(IsTenirCompteFiltrePrecedent));
            }
        }

        public bool IsTenirCompteFiltresPrecedentsVisible
        {
            get => _IsTenirCompteFiltresPrecedentsVisible;
            set
            {
                _IsTenirCompteFiltresPrecedentsVisible = value;

                OnPropertyChanged(nameof(IsTenirCompteFiltresPrecedentsVisible));
            }
        }

        /// <summary>
        /// When the aggregation check passes, neither picker shows and IsEspaceDateHeureEnabled
        /// turns false, so the value is typed as text instead. These getters read parent state and
        /// raise nothing themselves; NotifierAffichageDateHeure raises them.
        /// </summary>
        public bool IsAfficherDatePicker
        {
            get
            {
                //Cas des agrégations Dernière Date et Première Date
                if (Parent.AgregationNommable != null && EnumAgregation.Maximum.IsIn(Parent.AgregationNommable.Valeur, EnumAgregation.Minimum)) //dernier + Première Date
                    return false;

                return Parent.SelectedChamp != null && EnumChamp.Date.IsIn(Parent.SelectedChamp.Type, EnumChamp.DateHeure);
            }
        }

        public bool IsEspaceDateHeureEnabled
        {
            get => IsAfficherDatePicker || IsAfficherHeurePicker;
        }

        /// <summary>
        /// True when neither picker shows. MettreAJourValeurs2 clears both search texts when this
        /// is false, that is, when a date or time picker replaces the text box.
        /// </summary>
        private bool ComputeIsChampValueHorsEspaceDateInverse()
        {
            return !IsEspaceDateHeureEnabled;
        }

        public bool IsAfficherHeurePicker
        {
            get
            {
                //Cas des agrégations Dernière Date et Première Date
                if (Parent.AgregationNommable != null && EnumAgregation.Maximum.IsIn(Parent.AgregationNommable.Valeur, EnumAgregation.Minimum)) //dernier + Première Date
                    return false;

                return Parent.SelectedChamp != null && EnumChamp.DateHeure.IsIn(Parent.SelectedChamp.Type, EnumChamp.Heure);
            }
        }

        /// <summary>
        /// These forward the parent's operator flags. Since a change on the parent does not raise
        /// them here, NotifierOperateursFiltre must be called after the operator changes.
        /// </summary>
        public bool IsOperateur2Operandes => Parent.IsOperateur2Operandes;

        public bool IsOperateurPlusieursValeurs => Parent.IsOperateurPlusieursValeurs;

        internal void NotifierOperateursFiltre()
        {
            OnPropertyChanged(nameof(IsOperateurPlusieursValeurs));
            OnPropertyChanged(nameof(IsOperateur2Operandes));
        }

        /// <summary>
        /// Must be called after the field or the aggregation changes, because the three picker
        /// flags are computed from parent state.
        /// </summary>
        internal void NotifierAffichageDateHeure()
        {
            OnPropertyChanged(nameof(IsAfficherDatePicker));
            OnPropertyChanged(nameof(IsEspaceDateHeureEnabled));
            OnPropertyChanged(nameof(IsAfficherHeurePicker));
        }

        private bool _IsLoading;

        public bool IsLoading
        {
            get { return _IsLoading; }
            set
            {
                _IsLoading = value;

                OnPropertyChanged(ReflexionHelper<FiltreValeurVM>.GetNomMembre(p => p.IsLoading));
            }
        }

        /// <summary>
        /// The mask stays visible until an offered list exists, whether it came from the cache or
        /// from a completed load.
        /// </summary>
        public bool IsMasqueValeursChamps1Visible => _ValeursChamp1 == null;

        public bool IsMasqueValeursChamps2Visible => _ValeursChamp2 == null;

        internal void NotifierMasqueValeursChamps()
        {
            OnPropertyChanged(nameof(IsMasqueValeursChamps1Visible));
            OnPropertyChanged(nameof(IsMasqueValeursChamps2Visible));
        }

        #region Commandes et fonctions

        private ICommand _RechercherCommand;

        public ICommand RechercherCommand
        {
            // Created lazily on first access. It can execute only with a selected field, because
            // LancerRechercheValeurs reads that field's name for the worker's label.
            get { return _RechercherCommand ?? (_RechercherCommand = new DelegateCommand(LancerRechercheValeurs, () => Parent.SelectedChamp != null)); }
        }

        /// <summary>
        /// Starts an asynchronous load of the selected field's values. Any running worker is
        /// cancelled and unhooked first, so results from a superseded search are dropped. A new
        /// worker is then built and the database to query is resolved. If the user cancels the
        /// database chooser, the method returns before IsLoading is set, and the new worker is
        /// never started.
        /// </summary>
        internal void LancerRechercheValeurs()
        {            
            if (_AsyncWorker != null)
            {
                if (_AsyncWorker.IsBusy)
                {
                    _AsyncWorker.CancelAsync();
                }

                _AsyncWorker.DoWork -= OnRetrieveValeurChampOnBackground;
                _AsyncWorker.RunWorkerCompleted -= OnFinishRetrieveValeurChampOnBackground;
            }

            _AsyncWorker = new AbortableBackgroundWorker(_WorkerManager, string.Format(Traduction.rs_MiseAJourValeursDuChampX, Parent.SelectedChamp.Nom), false, true);
            _AsyncWorker.DoWork += OnRetrieveValeurChampOnBackground;
            _AsyncWorker.RunWorkerCompleted += OnFinishRetrieveValeurChampOnBackground;
            _AsyncWorker.WorkerSupportsCancellation = true;

            IModeleSource modele = Parent.GetModele();
            // File models that are not queried on the DW read their values without a database, so
            // none is kept.
            if (modele is ModeleFichier && !modele.IsRequeteSurDW(_TypeExecution))
            {
                _BasesDeDonneesEnMemoire = null;
            }
            else if (modele is Modele modeleSQL)
            {
                ConnexionBaseDeDonnee baseDeDonneeModele = modeleSQL.GetConnexionBaseDeDonneeModele(_TypeExecution);

                //On génère la base de donnée à partir de laquelle on récupère les valeurs (pour les consolidation de connexions)
                if (baseDeDonneeModele.IsConsolidationDeConnexion)
                {
                    FormChoisirBaseDeDonnee form = new FormChoisirBaseDeDonnee(baseDeDonneeModele.BaseDeDonnees);
                    if (WindowManager.ShowWindow(form, null, true, true) && form.SelectedBaseDeDonnee != null)
                        _BasesDeDonneesEnMemoire = form.SelectedBaseDeDonnee.Valeur;
                    else
                        return;
                }
                else
                    _BasesDeDonneesEnMemoire = baseDeDonneeModele.BaseDeDonnees.First();
            }

            // IsLoading is raised on the calling thread before the worker starts, and
            // OnFinishRetrieveValeurChampOnBackground clears it whether the load succeeded or
            // failed.
            IsLoading = true;
            _AsyncWorker.RunWorkerAsync();
        }

        private ICommand _SupprimerAllValeursSelectedChamp1Command;

        public ICommand SupprimerAllValeursSelectedChamp1Command
        {
            get { return _SupprimerAllValeursSelectedChamp1Command ?? (_SupprimerAllValeursSelectedChamp1Command = new DelegateCommand(OnSupprimerSelectedChamp1Command)); }
        }

        /// <summary>
        /// Clear raises CollectionChanged, which unticks every offered item before the rules and
        /// formula are refreshed.
        /// </summary>
        private void OnSupprimerSelectedChamp1Command()
        {
            Valeurs1.Clear();
            VerifierReglesEtRecalculer();
        }

        /// <summary>
        /// Singular wording for zero or one selected value, plural from two values up.
        /// </summary>
        public string HeaderMenuViderSelection
        {
            get
            {
                if (Valeurs1.Count <= 1)
                    return Traduction.rs_ViderValeurSelectionnee;

                return Traduction.rs_ViderValeursSelectionnees;
            }
        }

        public bool IsMenuVider1Enabled
        {
            get => Valeurs1.Any();
        }

        private ICommand _SupprimerValeurCommand;

        public ICommand SupprimerValeurCommand
        {
            get { return _SupprimerValeurCommand ?? (_SupprimerValeurCommand = new DelegateCommand<FiltreValeurSelectedVM>(OnSupprimerValeurCommand)); }
        }

        /// <summary>
        /// The diagnostic line is written only when the value sits in both lists or in neither,
        /// since the exclusive-or is false in those cases. Removal tries the first list and touches
        /// the second only when the first did not hold the value, so a value present in both is
        /// removed from Valeurs1 only.
        /// </summary>
        private void OnSupprimerValeurCommand(FiltreValeurSelectedVM objet)
        {
            if (Diagnostics.IsActif)
            {
                if (!(Valeurs1.Contains(objet) ^ Valeur2.Contains(objet)))
                {
                    ConsoleHelper.WriteLine("Suppression exclusive - Kernel - FiltreValeurVM - OnSupprimerValeurCommand : " + objet.Nom);
                }
            }

            if (!Valeurs1.Remove(objet))
            {
                Valeur2.Remove(objet);
            }

            VerifierReglesEtRecalculer();
        }

        private ICommand _EditerValeurCommand;

        public ICommand EditerValeurCommand
        {
            get { return _EditerValeurCommand ?? (_EditerValeurCommand = new DelegateCommand<FiltreValeurSelectedVM>(OnEditerValeurCommand)); }
        }

        /// <summary>
        /// Only switches the item into edit mode. The typed name is committed later by
        /// AppliquerRenommageCommand.
        /// </summary>
        private void OnEditerValeurCommand(FiltreValeurSelectedVM objet)
        {
            objet.IsInEdition = true;
        }

        private ICommand _AjouterValeurPersoChamp1Command;

        public ICommand AjouterValeurPersoChamp1Command
        {
            get { return _AjouterValeurPersoChamp1Command ?? (_AjouterValeurPersoChamp1Command = new DelegateCommand(OnAjouterValeurPersoChamp1Command)); }
        }

        /// <summary>
        /// Shows "replace" when the operator takes a single value and one is already selected,
        /// because adding then clears the existing value first.
        /// </summary>
        public string BoutonAjouterRemplacer1Content => !IsOperateurPlusieursValeurs && Valeurs1.Any() ? Traduction.rs_Remplacer : Traduction.rs_Ajouter;

        /// <summary>
        /// In text mode the search text must be non-empty and must not exactly match a name already
        /// selected; the comparison is case-sensitive. With a date picker only, a date is needed.
        /// With a time picker only, all three time parts are needed. With both pickers, all four
        /// parts are needed.
        /// </summary>
        public bool IsBoutonAjouterValeur1Enabled
        {
            get
            {
                if (!IsEspaceDateHeureEnabled)
                    return !string.IsNullOrEmpty(_RechercheValeur1VM.RechercheValeur) && !Valeurs1.Select(item => item.Nom).Contains(_RechercheValeur1VM.RechercheValeur);

                if (IsAfficherDatePicker && !IsAfficherHeurePicker)
                    return Date1Selected.HasValue;

                if (!IsAfficherDatePicker && IsAfficherHeurePicker)
                    return Heure1Selected.HasValue && Minute1Selected.HasValue && Seconde1Selected.HasValue;

                //DateHeure
                return Date1Selected.HasValue && Heure1Selected.HasValue && Minute1Selected.HasValue && Seconde1Selected.HasValue;
            }
        }

        /// <summary>
        /// Lets the search view model refresh the add button after its text changes, since this
        /// getter reads that text.
        /// </summary>
        internal void NotifierBoutonAjouterValeur1()
        {
            OnPropertyChanged(nameof(IsBoutonAjouterValeur1Enabled));
        }

        private ICommand _AjouterValeurVideChamp1Command;

        public ICommand AjouterValeurVideChamp1Command
        {
            get { return _AjouterValeurVideChamp1Command ?? (_AjouterValeurVideChamp1Command = new DelegateCommand(OnAjouterValeurVideChamp1Command)); }
        }

        /// <summary>
        /// A single-value operator replaces any current selection with the empty marker. The
        /// duplicate test passes a new instance to Contains, so whether it finds an existing empty
        /// value depends on how FiltreValeurSelectedVM defines equality.
        /// </summary>
        private void OnAjouterValeurVideChamp1Command()
        {
            if (!IsOperateurPlusieursValeurs)
                Valeurs1.Clear();

            if (!Valeurs1.Contains(CreerSimpleFiltreValeurSelectedVM(Traduction.rs_Vide, null)))
                Valeurs1.Add(CreerSimpleFiltreValeurSelectedVM(Traduction.rs_Vide, null));

            VerifierReglesEtRecalculer();
        }

        /// <summary>
        /// The first and second operand share AjouterValeurPerso and differ only in their
        /// collection, search box, picker values and item factory.
        /// </summary>
        private void OnAjouterValeurPersoChamp1Command()
        {
            AjouterValeurPerso(Valeurs1, _RechercheValeur1VM, Date1Selected, Heure1Selected, Minute1Selected, Seconde1Selected, CreerSimpleFiltreValeurSelectedVM);
        }

        private void OnAjouterValeurPersoChamp2Command()
        {
            AjouterValeurPerso(Valeur2, _RechercheValeur2VM, Date2Selected, Heure2Selected, Minute2Selected, Seconde2Selected, CreerSimpleFiltreValeurSelectedVM2);
        }

        /// <summary>
        /// Adds the typed text, or the picked date and time shown in the field's format, as a value of its own; a single-value
        /// operator keeps only that value.
        /// </summary>
        private void AjouterValeurPerso(ObservableCollection<FiltreValeurSelectedVM> valeurs, RechercheValeurVM recherche, DateTime? date, int? heure, int? minute, int? seconde,
            Func<string, ISelecteur, FiltreValeurSelectedVM> creer)
        {
            // In text mode the typed search text is added as it is. In date or time mode the value
            // is built from the pickers instead: missing parts count as 0, and a missing date
            // counts as today.
            string valeur = recherche.RechercheValeur;
            if (IsEspaceDateHeureEnabled)
            {
                // Example for a time-only field: hour 9, minute 5 and second left empty give
                // 09:05:00. The invariant constant format yields "09:05:00", which
                // TraiterValeurCurrentCulture then converts for display.
                TimeSpan temps = new TimeSpan(heure ?? 0, minute ?? 0, seconde ?? 0);
                string invariant = IsAfficherDatePicker
                    ? ((date ?? DateTime.Today).Date + temps).ToString(System.Globalization.CultureInfo.InvariantCulture)
                    : temps.ToString(null, System.Globalization.CultureInfo.InvariantCulture);
                valeur = Filtre.TraiterValeurCurrentCulture(Parent.SelectedChamp.Type, invariant);
            }

            // A single-value operator keeps only the new value. After that, a value whose name is
            // already present is not added again, and the search box is emptied in either case.
            if (!IsOperateurPlusieursValeurs)
                valeurs.Clear();

            if (!valeurs.Any(item => item.Nom == valeur))
                valeurs.Add(creer(valeur, null));

            recherche.RechercheValeur = string.Empty;
            VerifierReglesEtRecalculer();
        }

        public bool IsAjouterValeurVide1Enabled
        {
            // True while no selected value is flagged as the empty marker.
            get => Valeurs1.FirstOrDefault(item => item.IsValeurVide) == null;
        }

        private ICommand _AjouterValeurPersoChamp2Command;

        public ICommand AjouterValeurPersoChamp2Command
        {
            get { return _AjouterValeurPersoChamp2Command ?? (_AjouterValeurPersoChamp2Command = new DelegateCommand(OnAjouterValeurPersoChamp2Command)); }
        }

        public string BoutonAjouterRemplacer2Content => !IsOperateurPlusieursValeurs && Valeur2.Any() ? Traduction.rs_Remplacer : Traduction.rs_Ajouter;

        public bool IsBoutonAjouterValeur2Enabled
        {
            get
            {
                if (!IsEspaceDateHeureEnabled)
                    return !string.IsNullOrEmpty(_RechercheValeur2VM.RechercheValeur) && !Valeur2.Select(item => item.Nom).Contains(_RechercheValeur2VM.RechercheValeur);

                if (IsAfficherDatePicker && !IsAfficherHeurePicker)
                    return Date2Selected.HasValue;

                if (!IsAfficherDatePicker && IsAfficherHeurePicker) //Heure
                    return Heure2Selected.HasValue && Minute2Selected.HasValue && Seconde2Selected.HasValue;

                //DateHeure
                return Date2Selected.HasValue && Heure2Selected.HasValue && Minute2Selected.HasValue && Seconde2Selected.HasValue;
            }
        }

        internal void NotifierBoutonAjouterValeur2()
        {
            OnPropertyChanged(nameof(IsBoutonAjouterValeur2Enabled));
        }

        /// <summary>
        /// Returns an empty group unless the option is ticked, a parent group exists and that group
        /// combines its filters with AND. Otherwise it takes the siblings in order up to, but not
        /// including, this filter's identifier. For example, the group A, B, this, C gives A and B.
        /// If no sibling has this identifier, every sibling is taken. Derived classes may override
        /// this.
        /// </summary>
        protected virtual FiltreGroupe GetFiltresPrecedent()
        {
            FiltreGroupe filtresPrecedents = new FiltreGroupe();

            if (IsTenirCompteFiltrePrecedent && _GroupeParent != null && _GroupeParent.Operateur == EnumOperateurLogique.And)
            {
                filtresPrecedents.Liste.AddRange(_GroupeParent.Liste.TakeWhile(p => IdentifiantFiltreDifferent(p)));
            }

            return filtresPrecedents;
        }

        /// <summary>
        /// Keeps the second operand in step with the current operator. For a two-operand or
        /// single-value operator, the second offered list is rebuilt from the names in the first
        /// one and bound to the second selector. Without two operands, the second selection is
        /// emptied. An operator without values clears both selections. The search texts are also
        /// cleared whenever a date or time picker takes their place.
        /// </summary>
        internal void MettreAJourValeurs2()
        {
            if (Parent.IsOperateur2Operandes || (!IsOperateurPlusieursValeurs))
            {
                if (ValeursChamps1 != null)
                {
                    ValeursChamps2 = new MyObservableValeurTexteCollection(ValeursChamps1.Select(item => item.Nom).ToList(), _SelecteurChamp2, true);
                    OnPropertyChangedSelectedChamp2(null, null);
                }
            }

            if (!Parent.IsOperateur2Operandes)
            {
                Valeur2.Clear();
                OnPropertyChangedSelectedChamp2(null, null);
            }

            //On vide `Valeurs1` et `Valeur2`
            if (OperateurHelper.IsOperateurSansValeur(Parent.SelectedOperateur))
            {
                Valeurs1.Clear();
                Valeur2.Clear();
                OnPropertyChangedSelectedChamp1(null, null);
                OnPropertyChangedSelectedChamp2(null, null);
            }
            
            if (!ComputeIsChampValueHorsEspaceDateInverse())
            {
                _RechercheValeur1VM.RechercheValeur = string.Empty;
                _RechercheValeur2VM.RechercheValeur = string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Skipped during construction. Afterwards it rechecks the value rule and asks the parent
        /// to recompute its formula, so the filter text follows each value change.
        /// </summary>
        private void OnFiltreGroupeChange()
        {
            if (isInit == false)
            {
                RegleFiltreValeur?.Verifier();
                Parent.CalculerFormule();
            }
        }

        /// <summary>
        /// Single exit point for all value-changing commands. The first rule check runs even during
        /// construction, while the formula is only recomputed afterwards.
        /// </summary>
        internal void VerifierReglesEtRecalculer()
        {
            RegleFiltreValeur.Verifier();
            OnFiltreGroupeChange();
        }

        /// <summary>
        /// Filters the last loaded list locally by case-insensitive substring, with no new query.
        /// For example, "par" keeps "Paris" and "Comparer". An empty search text keeps every value,
        /// because every string contains the empty string.
        /// </summary>
        internal void RafraichirValeursFiltrees(string rechercheValeur)
        {
            if (_ValeurChampEnMemoire != null)
            {
                List<string> newValeurs = _ValeurChampEnMemoire.Where(value => value.ToLower().Contains(rechercheValeur.ToLower())).ToList();
                AppliquerValeursChamps(newValeurs);
            }
        }

        /// <summary>
        /// Produces the SQL text that loading the field's values would run. It uses the same filter
        /// construction as the value search but with no search text, lets the parent fill a value
        /// retriever, prepares the engine for a one-field formula and generates the request. An
        /// empty string is returned when no field is selected, when the model is not SQL, or when
        /// the database choice is cancelled; a failed retrieval returns its error.
        /// </summary>
        internal RetourAvecErreur<string> CalculerValeurFormule()
        {
            if (Parent.SelectedChamp != null)
            {
                FiltreGroupe filtrePrecedents = GetFiltresPrecedent();

                if (Parent.GetModele() is Modele modeleSQL)
                {
                    Champ champ = Parent.SelectedChamp;

                    ConnexionBaseDeDonnee baseDeDonneeModele = modeleSQL.GetConnexionBaseDeDonneeModele(_TypeExecution);
                    BaseDeDonnee baseDeDonnee;

                    //On génère la base de donnée à partir de laquelle on récupère les valeurs (pour les consolidation de connexions)
                    if (baseDeDonneeModele.IsConsolidationDeConnexion)
                    {
                        FormChoisirBaseDeDonnee form = new FormChoisirBaseDeDonnee(baseDeDonneeModele.BaseDeDonnees);
                        if (WindowManager.ShowWindow(form, null, true, true) && form.SelectedBaseDeDonnee != null)
                            baseDeDonnee = form.SelectedBaseDeDonnee.Valeur;
                        else
                            return new RetourAvecErreur<string>(string.Empty);
                    }
                    else
                        baseDeDonnee = baseDeDonneeModele.BaseDeDonnees.First();

                    // The empty search text means no Contient filter is added, so the request
                    // covers every value allowed by the preceding filters, the context filter and
                    // the model filter.
                    FiltreGroupe filtreWhereRequete = CreerFiltre(_Identifiant, filtrePrecedents, GetFiltreContexte(), string.Empty, champ, modeleSQL, _OwnerChamp, EnumProduitHelper.GetIsBuilderAndCo(EditeurRUI.Produit), _TypeExecution, _GestionUtilisateurs, _UtilisateurLogged);

                    RecuperateurValeurs recuperateur = new RecuperateurValeurs();
                    RetourAvecErreur retour = _Parent.RecupererValeur(recuperateur, filtreWhereRequete, baseDeDonnee, baseDeDonneeModele.IsTraductionFonctionSQL);
                    if (!retour.IsOperationReussie)
                        return retour.ToRetour<string>();

                    // The formula list holds just the selected field, with its own formula,
                    // aggregation and calculation, so the generated request selects only that
                    // column.
                    List<ChampFormuleExecutionBI<Champ>> formule = new List<ChampFormuleExecutionBI<Champ>>() { new ChampFormuleExecutionBI<Champ>(champ, champ.FormuleTelbeZa, champ.Agregation, champ.Calcul) };
                    PreparationMoteurSQL preparation = PreparateurMoteurSQL.PreparerGenererListeEnregistrementSourceOuDW(Parent.GetModele(), modeleSQL, formule, filtreWhereRequete, null, false, _TypeExecution, false);

                    return GenerateurListeEnregistrementKernel.GenererRequeteSQL(baseDeDonneeModele, baseDeDonnee, preparation, filtreWhereRequete, modeleSQL.FiltreHaving, true, false, true, _TypeExecution);
                }
            }

            return RetourAvecErreurHelper.Create(string.Empty);
        }

        /// <summary>
        /// Exact, case-sensitive name test against the first selection, offered for callers that
        /// must avoid duplicates.
        /// </summary>
        internal bool ValeurExisteDansValeur1(string valeur)
        {
            return Valeurs1.FirstOrDefault(p => p.Nom == valeur) != null;
        }

        internal bool ValeurExisteDansValeur2(string valeur)
        {
            return Valeur2.FirstOrDefault(p => p.Nom == valeur) != null;
        }

        /// <summary>
        /// Each selected item receives a delegate rather than the list itself. The delegate reads
        /// the field when it is called, so the item always sees the latest offered list, even after
        /// later loads replace it.
        /// </summary>
        private FiltreValeurSelectedVM CreerSimpleFiltreValeurSelectedVM(string nom, ISelecteur selecteur)
        {
            return new FiltreValeurSelectedVM(nom, selecteur, ObtenirValeursChamp1);
        }

        private FiltreValeurSelectedVM CreerSimpleFiltreValeurSelectedVM2(string nom, ISelecteur selecteur)
        {
            return new FiltreValeurSelectedVM(nom, selecteur, ObtenirValeursChamp2);
        }

        private ICommand _AppliquerRenommageCommand;

        public ICommand AppliquerRenommageCommand
        {
            get { return _AppliquerRenommageCommand ?? (_AppliquerRenommageCommand = new DelegateCommand<FiltreValeurSelectedVM>(OnAppliquerRenommageCommand)); }
        }

        /// <summary>
        /// Ignored when no name is pending. After the rename, both offered lists are re-synced,
        /// because the new name may now match, or stop matching, an offered value.
        /// </summary>
        private void OnAppliquerRenommageCommand(FiltreValeurSelectedVM objet)
        {
            if (!string.IsNullOrEmpty(objet?.NomEnCoursRenommage))
            {
                objet.Nom = objet.NomEnCoursRenommage;
                OnPropertyChangedSelectedChamp1(null, null);
                OnPropertyChangedSelectedChamp2(null, null);
                VerifierReglesEtRecalculer();
            }
        }

        /// <summary>
        /// The base class adds no context filter, so CreerFiltre skips that part. Derived classes
        /// may override this to return one.
        /// </summary>
        protected virtual FiltreGroupe GetFiltreContexte()
        {
            return null;
        }

        /// <summary>
        /// When an offered item is ticked, nothing happens if a value with that name is already
        /// selected. Otherwise a two-operand or single-value operator clears the list, so the pick
        /// replaces the value, and the new item is built with the factory for the matching operand.
        /// When an item is unticked, the selected value with that name is removed if one exists.
        /// The resulting CollectionChanged then re-syncs the ticks.
        /// </summary>
        private void OnSelectionChanged(SelectionEventArgs e, ObservableCollection<FiltreValeurSelectedVM> values, bool isValeurs1)
        {
            string nom = ((ValeurTexteVM)e.Element).Nom;

            if (e.IsAjoutSelection)
            {
                if (values.FirstOrDefault(valeur => valeur.Nom == nom) == null)
                {
                    if (Parent.IsOperateur2Operandes || !Parent.IsOperateurPlusieursValeurs)
                        values.Clear();

                    if (isValeurs1)
                        values.Add(CreerSimpleFiltreValeurSelectedVM(nom, null));
                    else
                        values.Add(CreerSimpleFiltreValeurSelectedVM2(nom, null));
                }
            }
            else
            {
                FiltreValeurSelectedVM FiltreValeurSelectedVM = values.FirstOrDefault(valeur => valeur.Nom == nom);
                if (FiltreValeurSelectedVM != null)
                    values.Remove(FiltreValeurSelectedVM);
            }
        }

        #region Undo/Redo

        /// <summary>
        /// Wraps a change to the given filter in an undo/redo command tied to this view model.
        /// </summary>
        public UndoRedoBase CreerUndoRedoPourModification(FiltreVM objet)
        {
            return new FilterValueSetCommand(objet, this);
        }

        #endregion

        #region Raffraichir ValeurChamp

        /// <summary>
        /// Runs on the worker thread. The search text comes from the first box if its search is
        /// enabled, otherwise from the second, otherwise none; a null text adds no Contient filter.
        /// </summary>
        private void OnRetrieveValeurChampOnBackground(object sender, DoWorkEventArgs e)
        {
            string rechercheValeur = null;
            if (_RechercheValeur1VM.RechercheValeurEnabled)
            {
                rechercheValeur = _RechercheValeur1VM.RechercheValeur;
            }
            else if (_RechercheValeur2VM.RechercheValeurEnabled)
            {
                rechercheValeur = _RechercheValeur2VM.RechercheValeur;
            }

            e.Result = ChargerValeursChamp(rechercheValeur, _BasesDeDonneesEnMemoire);
        }

        /// <summary>
        /// Can also be called directly with a chosen database. For every field type the values are
        /// copied into a new list exactly as returned.
        /// </summary>
        internal List<string> ChargerValeursChamp(string recherche, BaseDeDonnee baseDeDonnee)
        {
            IEnumerable<string> valeurs = OnRafraichirValeurChampOnBackground(Parent.GetModele(), baseDeDonnee, Parent.SelectedChamp, recherche, GetFiltresPrecedent(), Parent, _OwnerChamp);

            List<string> newValeurs = new List<string>();
            switch (_Parent.SelectedChamp.Type)
            {
                case EnumChamp.DateHeure:
                    newValeurs.AddRange(valeurs.Select(p => p));
                    break;
                case EnumChamp.Date:
                    {
                        newValeurs.AddRange(valeurs.Select(p => p));
                        break;
                    }
                case EnumChamp.Heure:
                    newValeurs.AddRange(valeurs.Select(p => p));
                    break;
                default:
                    newValeurs.AddRange(valeurs.Select(p => p));
                    break;
            }

            return newValeurs;
        }

        /// <summary>
        /// Runs only for the current worker, since older workers are unhooked. On success the
        /// result is copied into memory, applied to the offered lists and stored in the shared
        /// cache, replacing any entry for the field, with a count of 1 for each value. IsLoading is
        /// cleared in every case, including errors, where the offered lists stay as they were.
        /// </summary>
        private void OnFinishRetrieveValeurChampOnBackground(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e != null)
            {
                if (e.Error == null)
                {
                    if (e.Result is List<string> && (e.Result as List<string> != null ))
                    {
                        _ValeurChampEnMemoire = new List<string>((List<string>)e.Result);
                        AppliquerValeursChamps(_ValeurChampEnMemoire);

                        CleMemoryCacheValeurChamp key = new CleMemoryCacheValeurChamp(_Parent.SelectedChamp.Identifiant);
                        List<KeyValuePair<string, int>> values;
                        if (MemoryCacheValeurChampHelper.Singleton.TryGetValue(key, out values))
                        {
                            MemoryCacheValeurChampHelper.Singleton.Supprimer(key);
                        }

                        MemoryCacheValeurChampHelper.Singleton.Ajouter(key, _ValeurChampEnMemoire.Select(item=>new KeyValuePair<string, int>(item, 1)).ToList());
                    }
                }
            }

            IsLoading = false;
        }

        /// <summary>
        /// Rebuilds the first offered list and re-syncs its ticks. The second list is rebuilt here
        /// only for two-operand operators; MettreAJourValeurs2 covers the single-value case by
        /// copying the first list. The masks are refreshed last, since they depend on whether the
        /// lists are null.
        /// </summary>
        internal void AppliquerValeursChamps(List<string> valeurChamp)
        {
            ValeursChamps1 = new MyObservableValeurTexteCollection(valeurChamp, _SelecteurChamp1, true);
            OnPropertyChangedSelectedChamp1(null, null);

            if (IsOperateur2Operandes)
            {
                ValeursChamps2 = new MyObservableValeurTexteCollection(valeurChamp, _SelecteurChamp2, true);
                OnPropertyChangedSelectedChamp2(null, null);
            }

            NotifierMasqueValeursChamps();
        }

        /// <summary>
        /// Builds the WHERE filter, lets the parent fill the value retriever and runs the query on
        /// a copy of the field sorted ascending. Any failure, whether of the whole call or of a
        /// single record, is shown to the user and yields an empty list.
        /// </summary>
        private IEnumerable<string> OnRafraichirValeurChampOnBackground(IModeleSource modele, BaseDeDonnee baseDeDonnee, Champ champ, string valeurChamp, FiltreGroupe filtreWhere, ProprieteFiltreBaseVM parent, ContainerGenerateurIdentifiantChamp ownerChamp)
        {
            FiltreGroupe filtreWhereRequete = CreerFiltre(_Identifiant, filtreWhere, GetFiltreContexte(), valeurChamp, champ, modele as Modele, ownerChamp, EnumProduitHelper.GetIsBuilderAndCo(EditeurRUI.Produit), _TypeExecution, _GestionUtilisateurs, _UtilisateurLogged);

            RecuperateurValeurs recuperateur = new RecuperateurValeurs();
            parent.RecupererValeur(recuperateur, filtreWhereRequete, baseDeDonnee, modele.IsTraductionSQLPossible(_TypeExecution));

            // The sort is set on a copy, so the selected field used elsewhere keeps its own sort
            // setting.
            Champ newChamp = champ.Cloner();
            newChamp.Tri = newChamp.InstancierTri(EnumTri.Croissant);

            RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> retour = RafraichirValeurChamp(recuperateur, modele, baseDeDonnee, newChamp, filtreWhereRequete, ownerChamp);

            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
                return new List<string>();
            }

            List<RetourAvecListErreur<Enregistrement>> retourMessageErreurList = retour.Retour.ToList();

            //Affichage du message d'erreur si erreur lors du calcul de la requete SQL
            if (retourMessageErreurList.Any(p => !p.IsOperationReussie))
            {
                Prompt.ShowRetourAvecErreur(retourMessageErreurList.First(p => !p.IsOperationReussie), string.Empty);

                return new List<string>();
            }

            // Only the first column of each record is used, converted with the invariant culture.
            // Distinct runs after conversion, so records that print the same text become one
            // value.
            List<string> retourValeurChamp = retourMessageErreurList.Select(p => Convert.ToString(p.Retour[0], System.Globalization.CultureInfo.InvariantCulture)).Distinct().ToList();

            //Le modèle fichier ne respecte pas le tri souhaité pour les champ non calculé
            if (modele.IsModeleFichierSansChargement || champ.IsChampLiaison)
                retourValeurChamp.Sort(new FieldSortComparer(champ.Type, ListSortDirection.Ascending));

            return retourValeurChamp;
        }

        /// <summary>
        /// Releases any held requeteur before querying. The model is cast to Modele, so derived
        /// classes that handle other model kinds must override this method.
        /// </summary>
        protected virtual RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> RafraichirValeurChamp(RecuperateurValeurs recuperateur, IModeleSource modele, BaseDeDonnee baseDeDonnee, Champ champ, FiltreGroupe filtreWhere, ContainerGenerateurIdentifiantChamp ownerChamp)
        {
            LibererRequeteur();

            return GenerateurRafraichirValeurChampKernel.RafraichirValeurChamp((Modele )modele, baseDeDonnee, champ, filtreWhere, true, false, false, _GestionnaireTableur, _Configuration, _TypeExecution);
        }

        /// <summary>
        /// Disposes and forgets the requeteur, so calling this again, or before any requeteur
        /// exists, does nothing.
        /// </summary>
        internal void LibererRequeteur()
        {
            _RequeteurClient?.Dispose();
            _RequeteurClient = null;
        }

        /// <summary>
        /// Combines its parts under AND. The preceding filters and the context filter are added
        /// only when they hold something. In builder mode the model's own WHERE filter is added,
        /// without the filter carrying this identifier, so a filter being edited does not restrict
        /// its own value list. A non-empty search text adds a Contient filter on the field. Formula
        /// texts for the whole group are generated last.
        /// </summary>
        private static FiltreGroupe CreerFiltre(string identifiant, FiltreGroupe filtrePrecedents, FiltreGroupe filtreContexte, string valeurChamp, Champ champ, Modele modele, ContainerGenerateurIdentifiantChamp ownerChamp, bool isBuilderCo, EnumTypeExecution typeExecution, GestionUtilisateurs gestionUtilisateurs, Utilisateur utilisateurLogged)
        {
            FiltreGroupe filtreWhere = new FiltreGroupe { Operateur = EnumOperateurLogique.And };
            if (filtrePrecedents != null && filtrePrecedents.Liste.Any())
                filtreWhere.Liste.Add(filtrePrecedents);

            if (filtreContexte != null && filtreContexte.Liste.Any())
                filtreWhere.Liste.Add(filtreContexte);

            IReadOnlyTableCorrespondanceOwner projet = null;

            if (isBuilderCo && modele != null)
            {
                FiltreGroupe modeleFiltreWhere = new FiltreGroupe("Modele", null);
                modele.RemplirFiltreWherePourSelect(modeleFiltreWhere, gestionUtilisateurs, utilisateurLogged, false, true);

                // The identifier-based removal is applied to the group returned by Cloner, not to
                // modeleFiltreWhere itself.
                FiltreGroupe filtreClone = modeleFiltreWhere.Cloner();

                if (!string.IsNullOrEmpty(identifiant))
                {
                    var f = filtreClone.Enumerer().FirstOrDefault(p => p.Identifiant == identifiant);
                    f?.Parent.Liste.Remove(f);
                }

                filtreWhere.Liste.Add(filtreClone);
                projet = modele.GetProjet();
            }

            if (!string.IsNullOrEmpty(valeurChamp))
            {
                Filtre filtreWhereEnCours = new Filtre(champ.Owner, string.Empty, filtreWhere)
                                            {
                                                Champ = champ,
                                                FiltreType = EnumFiltre.Valeur,
                                                Operateur = EnumOperateur.Contient,
                                            };
                filtreWhereEnCours.Valeur1.Add(valeurChamp);
                // The second argument is true only for text fields, so the formula text for a
                // Contient filter is generated according to the field type.
                GenerateurTexteFormuleFiltre.GenererTexteFormuleFiltre(filtreWhereEnCours, champ.Type == EnumChamp.Texte);
                filtreWhere.Liste.Add(filtreWhereEnCours);
            }

            // With no model the flag is false, and formula generation runs without SQL
            // translation.
            bool isBDDDansLeCloud = modele?.IsTraductionSQLPossible(typeExecution) ?? false;
            ExecutionHelper.GenererFormuleFiltreGroupe(filtreWhere, ownerChamp, modele, projet, true, isBDDDansLeCloud, typeExecution);

            return filtreWhere;
        }

        /// <summary>
        /// TakeWhile in GetFiltresPrecedent stops at the first sibling for which this returns
        /// false, that is, at this filter.
        /// </summary>
        private bool IdentifiantFiltreDifferent(FiltreBase item)
        {
            return item.Identifiant != _Identifiant;
        }
        
        /// <summary>
        /// Read through delegates by FiltreValeurSelectedVM, so each item sees its operand's
        /// offered list as it is at the time of the call.
        /// </summary>
        private MyObservableValeurTexteCollection ObtenirValeursChamp1()
        {
            return _ValeursChamp1;
        }

        private MyObservableValeurTexteCollection ObtenirValeursChamp2()
        {
            return _ValeursChamp2;
        }

        #endregion
    }
}
