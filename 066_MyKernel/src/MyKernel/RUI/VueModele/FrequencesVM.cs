using GalroVik.FW.Helper;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MyCore.FW.Helper;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// vueModele d'une frequence
    /// </summary>
    public sealed class FrequencesVM : VueModeleBase<Frequence>
    {
        /// <summary>
        /// list action du parent
        /// </summary>
        private readonly List<UndoRedoBase> _listAction;
        /// <summary>
        /// undo redo du parent
        /// </summary>
        private readonly UndoRedoManager _undoRedoManager;
        /// <summary>
        /// demande de resume
        /// </summary>
        public event EventHandler DemandeResume;
        /// <summary>
        /// is recurrence active oui ou non
        /// </summary>
        private bool _isRecurrenceActive;
        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomIsRecurrenceActive = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.IsRecurrenceActive);
        /// <summary>
        /// is recurrence active oui ou non
        /// </summary>
        public bool IsRecurrenceActive
        {
            get { return _isRecurrenceActive; }
            set
            {
                // The undo entry captures the old value before the field is overwritten; building
                // it after the assignment would record the new value as both old and new.
                ChangerPropriete<FrequencesVM, bool> parent = new(this, ChangementIsRecurrenceActive, _isRecurrenceActive, value, value ? Traduction.rs_ActiverRecurrence : Traduction.rs_DesactiverRecurrence);
                _isRecurrenceActive = value;
                OnPropertyChanged(NomIsRecurrenceActive);
                AjouterResume();
                IsModified = true;
                AjouterUndoRedo(parent);
            }
        }

        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomNommableFrequence = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.NommableFrequence);
        /// <summary>
        /// nommable frequence
        /// </summary>
        private NommableValeurTraduisibleVM<EnumFrequenceMAJ> _nommableFrequence;
        /// <summary>
        /// nommable frequence
        /// </summary>
        public NommableValeurTraduisibleVM<EnumFrequenceMAJ> NommableFrequence
        {
            get { return _nommableFrequence; }
            set
            {
                // Choosing the frequency already in place records nothing and leaves the weekday
                // and ordinal selections alone.
                if (_nommableFrequence.Valeur != value.Valeur)
                {
                    ChangerPropriete<FrequencesVM, NommableValeurVM<EnumFrequenceMAJ>> parent = new(this, ChangementFrequence, _nommableFrequence, value, Traduction.rs_ChangementFrequence);
                    _nommableFrequence = value;
                    AjouterResume();
                    OnPropertyChanged(NomNommableFrequence);
                    IsModified = true;
                    AjouterUndoRedo(parent!);

                    // Runs after the undo entry so the weekday and ordinal resets it causes are
                    // recorded as separate entries after the frequency change.
                    ActionsRecurrenceMensuelle();
                }
            }
        }

        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomRecurrence = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.Recurrence);
        /// <summary>
        /// recurrence
        /// </summary>
        private int _recurrence;
        /// <summary>
        /// recurrence
        /// </summary>
        public int Recurrence
        {
            get { return _recurrence; }
            set
            {
                // The old value is read through the property getter, so it must run before the
                // backing field changes.
                ChangerPropriete<FrequencesVM, int> parent = new(this, ChangementRecurrence, Recurrence, value, Traduction.rs_ChangementRecurrence);
                _recurrence = value;
                AjouterResume();
                OnPropertyChanged(NomRecurrence);
                IsModified = true;
                AjouterUndoRedo(parent);
            }
        }

        /// <summary>
        /// selecteur recurrence mensuelle
        /// </summary>
        public SelecteurUnique<NommableValeurVM<EnumRecurrenceMensuelle>> SelecteurRecurrenceMensuelle { get; } = new(string.Empty);

        /// <summary>
        /// action recurrence mensuelle sur
        /// </summary>
        private void ActionRecurrenceMensuelle(object sender, SelectionEventArgs e)
        {
            EnumRecurrenceMensuelle val = ((NommableValeurVM<EnumRecurrenceMensuelle>)e.Element).Valeur;

            // The selector also reports deselection; only a real selection of a different monthly
            // mode records a change.
            if (e.IsAjoutSelection && ObjetBinded.RecurrenceMois != val)
            {
                ChangerPropriete<FrequencesVM, EnumRecurrenceMensuelle> parent = new(this, ChangementRecurrenceMoisJourDuMois, ObjetBinded.RecurrenceMois, val, Traduction.rs_ChangementRecurrenceMois);
                // Si l'enumrecurrencemensuelle == position ordinale
                if (SelecteurRecurrenceMensuelle.SelectedItem.Valeur == EnumRecurrenceMensuelle.JoursDeLaSemaine)
                {
                    // On set is dernier jour du mois a false
                    IsDernierJourDuMois = false;

                    OnPropertyChanged(NomIsDernierJourDuMois);
                }

                AjouterResume();
                IsModified = true;
                AjouterUndoRedo(parent!);
                // Resets the weekday and ordinal selections to match the new monthly mode; each
                // reset goes through a setter and records its own undo entry.
                ActionsRecurrenceMensuelle();
            }
        }

        /// <summary>
        /// actions recurrence mensuelle
        /// </summary>
        private void ActionsRecurrenceMensuelle()
        {
            // On selectionne la bonne valeur de listejoursemaine
            ListJourSemaine.ForEach(x => x.IsSelected = false);
            // The first entries act as defaults; this throws if either list is empty.
            SelectedJourSemaine = ListJourSemaine.First();
            SelectedPositionOrdinale = PositionsOrdinale.First();

            // For a weekly schedule, the weekday of the start date (or of today, if no start date
            // is set) is selected; for example, a start on a Tuesday selects Tuesday.
            if (_nommableFrequence.Valeur == EnumFrequenceMAJ.Hebdomadaire)
            {
                DateTime date = ObjetBinded.DateDebut ?? DateTime.Now;
                NommableValeurTraduisibleVM<DayOfWeek>? resultat = ListJourSemaine.FirstOrDefault(x => date.DayOfWeek == x.Valeur);
                if (resultat != null)
                {
                    resultat.IsSelected = true;
                }
            }
            else if (_nommableFrequence.Valeur == EnumFrequenceMAJ.Mensuelle)
            {
                // Only the ordinal-position mode takes its weekday from the start date; the
                // day-of-month mode keeps the first weekday chosen above.
                if (SelecteurRecurrenceMensuelle.SelectedItem.Valeur == EnumRecurrenceMensuelle.JoursDeLaSemaine)
                {
                    DateTime date = ObjetBinded.DateDebut ?? DateTime.Now;
                    NommableValeurTraduisibleVM<DayOfWeek>? cc = ListJourSemaine.FirstOrDefault(x => date.DayOfWeek == x.Valeur);
                    // If no weekday matches, null is passed and the setter will throw when it
                    // reads value.Valeur.
                    SelectedJourSemaine = cc!;
                }
            }
        }

        /// <summary>
        /// Liste de jour du mois (de 1 a 31)
        /// </summary>
        public ObservableCollection<int> JoursDuMois { get; } = new ObservableCollection<int>(Enumerable.Range(1, 31));

        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomSelectedJourDuMois = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.SelectedJourDuMois);
        /// <summary>
        /// selected jour du mois
        /// </summary>
        private int _selectedJourDuMois;
        /// <summary>
        /// selected jour du mois
        /// </summary>
        public int SelectedJourDuMois
        {
            // While an action list is supplied, the getter returns the field; without one, it
            // reads RecurrenceMoisJourDuMois on the bound object, so only the undo/redo apply
            // callback makes a change visible.
            get { return _listAction == null ? ObjetBinded.RecurrenceMoisJourDuMois : _selectedJourDuMois; }
            set
            {
                // The old value comes from the getter, which may be the bound object's day rather
                // than the field, depending on whether an action list was supplied.
                ChangerPropriete<FrequencesVM, int> parent = new(this, ChangementJourDuMois, SelectedJourDuMois, value, Traduction.rs_ChangementJourDuMois);
                _selectedJourDuMois = value;
                AjouterResume();
                OnPropertyChanged(NomSelectedJourDuMois);
                IsModified = true;
                AjouterUndoRedo(parent);
            }
        }

        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomIsDernierJourDuMois = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.IsDernierJourDuMois);
        /// <summary>
        /// is dernier jour du mois oui ou non
        /// </summary>
        private bool _isDernierjourDuMois;
        /// <summary>
        /// is dernier jour du mois oui ou non
        /// </summary>
        public bool IsDernierJourDuMois
        {
            get { return _isDernierjourDuMois; }
            set
            {
                ChangerPropriete<FrequencesVM, bool> parent = new(this, ChangementIsDernierJourDuMois, _isDernierjourDuMois, value, Traduction.rs_ChangementFrequence);
                _isDernierjourDuMois = value;

                OnPropertyChanged(NomIsDernierJourDuMois);

                // Turning the flag on also sets the day of month to the last day of the start
                // month when the start lies in the future, otherwise to the last day of the
                // current month; that assignment records its own undo entry before this one.
                if (value)
                {
                    // A start date in the past or present is ignored in favour of the current
                    // month.
                    if (DateDebut != null && DateDebut.Value > DateTime.Now)
                    {
                        SelectedJourDuMois = Frequence.GetDernierJourDuMois(DateDebut.Value);
                    }
                    else
                    {
                        SelectedJourDuMois = Frequence.GetDernierJourDuMois(DateTime.Now);
                    }
                }

                AjouterResume();
                IsModified = true;
                AjouterUndoRedo(parent);
            }
        }

        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomSelectedPositionOrdinale = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.SelectedPositionOrdinale);
        /// <summary>
        /// selected position ordinale
        /// </summary>
        private NommableValeurTraduisibleVM<EnumPositionOrdinale> _selectedPositionOrdinale;
        /// <summary>
        /// selected position ordinale
        /// </summary>
        public NommableValeurTraduisibleVM<EnumPositionOrdinale> SelectedPositionOrdinale
        {
            get { return _selectedPositionOrdinale; }
            set
            {
                // The undo entry holds only the enum values, so the current selection must be
                // non-null; the first assignment relies on Initialiser having set it.
                ChangerPropriete<FrequencesVM, EnumPositionOrdinale> parent = new(this, ChangementPositionOrdinale, SelectedPositionOrdinale.Valeur, value.Valeur, Traduction.rs_ChangementFrequence);
                _selectedPositionOrdinale = value;
                AjouterResume();
                OnPropertyChanged(NomSelectedPositionOrdinale);
                IsModified = true;
                AjouterUndoRedo(parent);
            }
        }

        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomSelectedJourSemaine = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.SelectedJourSemaine);
        /// <summary>
        /// selected jour semaine
        /// </summary>
        private NommableValeurTraduisibleVM<DayOfWeek> _selectedJourSemaine;
        /// <summary>
        /// selected jour semaine
        /// </summary>
        public NommableValeurTraduisibleVM<DayOfWeek> SelectedJourSemaine
        {
            get { return _selectedJourSemaine; }
            set
            {
                // Same rule as the ordinal position: both the old and new selections must be
                // non-null, because Valeur is read on each.
                ChangerPropriete<FrequencesVM, DayOfWeek> parent = new(this, ChangementJourDeLaSemaine, SelectedJourSemaine.Valeur, value.Valeur, Traduction.rs_ChangementFrequence);
                _selectedJourSemaine = value;
                AjouterResume();
                OnPropertyChanged(NomSelectedJourSemaine);
                IsModified = true;
                AjouterUndoRedo(parent);
            }
        }

        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomDecalage = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.Decalage);
        /// <summary>
        /// decalage
        /// </summary>
        private int _decalage;
        /// <summary>
        /// decalage
        /// </summary>
        public int Decalage
        {
            get { return _decalage; }
            set
            {
                ChangerPropriete<FrequencesVM, int> parent = new(this, ChangementDecalage, Decalage, value, Traduction.rs_ChangementDecalage);
                _decalage = value;
                AjouterResume();
                OnPropertyChanged(NomDecalage);
                IsModified = true;
                AjouterUndoRedo(parent);
            }
        }

        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomStrDateDebut = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.DateDebut);
        /// <summary>
        /// date debut date heure
        /// </summary>
        private DateTime? _dateDebutDateHeure;
        /// <summary>
        /// date debut date heure
        /// </summary>
        public DateTime? DateDebut
        {
            get { return _dateDebutDateHeure; }
            set
            {
                // Seconds and sub-second parts are dropped, so a start of 10:15:42 is stored as
                // 10:15:00; the undo entry records the truncated value.
                DateTime? date = value == null ? null : new DateTime(value.Value.Year, value.Value.Month, value.Value.Day, value.Value.Hour, value.Value.Minute, 0);

                ChangerPropriete<FrequencesVM, DateTime?> parent = new(this, ChangementDateDebut, DateDebut, date, Traduction.rs_ChangementDateDebut);
                _dateDebutDateHeure = date;
                AjouterResume();
                OnPropertyChanged(NomStrDateDebut);
                // The end date is notified too because its display depends on the start date.
                OnPropertyChanged(NomDateFin);
                IsModified = true;
                AjouterUndoRedo(parent);
            }
        }

        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomDateFin = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.DateFin);
        /// <summary>
        /// date fin
        /// </summary>
        private DateTime? _dateFin;
        /// <summary>
        /// date fin
        /// </summary>
        public DateTime? DateFin
        {
            get { return _dateFin; }
            set
            {
                ChangerPropriete<FrequencesVM, DateTime?> parent = new(this, ChangementDateFin, DateFin, value, Traduction.rs_ChangementDateFin);
                _dateFin = value;
                AjouterResume();
                OnPropertyChanged(NomDateFin);
                IsModified = true;
                AjouterUndoRedo(parent);
            }
        }

        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomEspacementMinutes = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.EspacementMinutes);
        /// <summary>
        /// espacement minutes
        /// </summary>
        private int _espacementMinutes;
        /// <summary>
        /// espacement minutes
        /// </summary>
        public int EspacementMinutes
        {
            get { return _espacementMinutes; }
            set
            {
                // EspacementMinutes is applied on undo/redo through ChangementIntervalHeure, not
                // through a callback named after the property.
                ChangerPropriete<FrequencesVM, int> parent = new(this, ChangementIntervalHeure, _espacementMinutes, value, Traduction.rs_ChangementChoixRecurenceHeure);
                _espacementMinutes = value;
                OnPropertyChanged(NomEspacementMinutes);
                AjouterResume();
                IsModified = true;
                AjouterUndoRedo(parent);
            }
        }

        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomRecurrenceMinutes = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.RecurrenceMinutes);
        /// <summary>
        /// recurrence minutes
        /// </summary>
        private int _recurrenceMinutes;
        /// <summary>
        /// recurrence minutes
        /// </summary>
        public int RecurrenceMinutes
        {
            get { return _recurrenceMinutes; }
            set
            {
                ChangerPropriete<FrequencesVM, int> parent = new(this, ChangementIntevalMinutes, _recurrenceMinutes, value, Traduction.rs_ChangementChoixRecurenceHeure);
                _recurrenceMinutes = value;
                OnPropertyChanged(NomRecurrenceMinutes);
                AjouterResume();
                IsModified = true;
                AjouterUndoRedo(parent);
            }
        }

        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomIsModified = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.IsModified);
        /// <summary>
        /// is modified
        /// </summary>
        private bool _isModified;
        /// <summary>
        /// is modified
        /// </summary>
        public bool IsModified
        {
            get { return _isModified; }
            set
            {
                _isModified = value;
                OnPropertyChanged(NomIsModified);
            }
        }

        /// <summary>
        /// list frequences possibles
        /// </summary>
        public ObservableCollection<NommableValeurTraduisibleVM<EnumFrequenceMAJ>> ListFrequencesPossibles { get; } = 
            new ObservableCollection<NommableValeurTraduisibleVM<EnumFrequenceMAJ>>(FrequenceMAJHelper.FrequencesSansAucuneEtToujours().Select(x => new NommableValeurTraduisibleVM<EnumFrequenceMAJ>(x)).ToList());

        /// <summary>
        /// list nommable recurrences
        /// </summary>
        public ObservableCollection<NommableValeurTraduisibleVM<EnumRecurrenceMensuelle>> ListNommableRecurrences { get; }

        /// <summary>
        /// list jour semaine
        /// </summary>
        public MyObservableNommableValeurTraduisibleCollection<DayOfWeek> ListJourSemaine { get; }

        /// <summary>
        /// positions ordinale
        /// </summary>
        public MyObservableNommableValeurTraduisibleCollection<EnumPositionOrdinale> PositionsOrdinale { get; }

        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomResume = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.Resume);
        /// <summary>
        /// resume de la frequence par defaut
        /// </summary>
        private string _resume;
        /// <summary>
        /// resume
        /// </summary>
        public string Resume
        {
            get { return _resume; }
            set
            {
                _resume = value;
                OnPropertyChanged(NomResume);
            }
        }

        /// <summary>
        /// nom de propriete de
        /// </summary>
        private static readonly string NomIsRecurrenceVerouilled = ReflexionHelper<FrequencesVM>.GetNomMembreAvecAjout(x => x.IsRecurrenceVerouilled);
        /// <summary>
        /// is recurrence verouilled oui ou non
        /// </summary>
        private bool _isRecurrenceVerouilled;
        /// <summary>
        /// is recurrence verouilled oui ou non
        /// </summary>
        public bool IsRecurrenceVerouilled
        {
            get { return _isRecurrenceVerouilled; }
            set
            {
                _isRecurrenceVerouilled = value;
                OnPropertyChanged(NomIsRecurrenceVerouilled);
            }
        }

        /// <summary>
        /// apres jour semaine change
        /// </summary>
        private void AjouterJourSemaineEnProprieteDeLObjet(object sender, SelectionEventArgs e)
        {
            // The new value is a list snapshot of the currently ticked days; the bound object
            // receives that list itself, not a copy made here.
            ChangerPropriete<FrequencesVM, List<DayOfWeek>> parent = new(this, AjouterJoursSemaineEnProprieteDeLObjet, ObjetBinded.RecurrenceHebdomadaire, ListJourSemaine.Where(x => x.IsSelected).Select(x => x.Valeur).ToList(), Traduction.rs_ChangementFrequence);
            AjouterUndoRedo(parent);
            AjouterResume();
            // Unlike the ordinal-position handler below, this one marks the item as modified.
            IsModified = true;
        }

        /// <summary>
        /// apres position ordinale change
        /// </summary>
        private void AjouterPositionOrdinaleEnProprieteDeLObjet(object sender, SelectionEventArgs e)
        {
            // Throws if no ordinal position is selected; a single selector is expected to keep
            // exactly one.
            ChangerPropriete<FrequencesVM, EnumPositionOrdinale> parent = new(this, AjouterPositionOrdinaleEnProprieteDeLObjet, ObjetBinded.PositionOrdinale, PositionsOrdinale.First(x => x.IsSelected).Valeur, Traduction.rs_ChangementFrequence);
            AjouterUndoRedo(parent);
            AjouterResume();
        }

        #region Constructeur

        /// <summary>
        /// Constructeur pour créer une copie
        /// </summary>
        /// <param name="frequence">frequence</param>
        /// <param name="action">list action de mon objet parent, si le parent est undoredo mettre l'undoredo parent sinon un autre list action</param>
        /// <param name="undoRedoManager">undo redo du parent</param>
        public FrequencesVM(Frequence frequence, List<UndoRedoBase> action , UndoRedoManager undoRedoManager) : base(frequence)
        {
            // A null action list switches this view model to applying changes directly through the
            // undo/redo manager and to reading the day of month from the bound object.
            _listAction = action;
            _undoRedoManager = undoRedoManager;

            // On prépare les listes
            // On ajoute dans list les valeurs
            // On s'abonne aux colelctions changed

            SelecteurRecurrenceMensuelle.SelectionChanged += ActionRecurrenceMensuelle;

            ListNommableRecurrences = new ObservableCollection<NommableValeurTraduisibleVM<EnumRecurrenceMensuelle>>(GalroVik.FW.Helper.EnumHelper.GetValeurs<EnumRecurrenceMensuelle>().Select(MakeNommableRecurrence));

            SelecteurMultiple<NommableValeurVM<DayOfWeek>> selecteurJours = new(string.Empty);
            ListJourSemaine = new MyObservableNommableValeurTraduisibleCollection<DayOfWeek>(GalroVik.FW.Helper.JourSemaineHelper.GetJours().ToList(), GalroVik.FW.Helper.JourSemaineHelper.GetLibelleMaj, selecteurJours);
            SelecteurUnique<NommableValeurVM<EnumPositionOrdinale>> selecteurPositions = new(string.Empty);
            PositionsOrdinale = new MyObservableNommableValeurTraduisibleCollection<EnumPositionOrdinale>(GalroVik.FW.Helper.EnumHelper.GetValeurs<EnumPositionOrdinale>().ToList(), x => x.GetLibelle(), selecteurPositions);

            // Runs before the weekday and ordinal handlers are attached, so restoring the saved
            // selections records no undo entries.
            Initialiser();

            selecteurJours.SelectionChanged += AjouterJourSemaineEnProprieteDeLObjet;
            selecteurPositions.SelectionChanged += AjouterPositionOrdinaleEnProprieteDeLObjet;

            // Set last so the lock always starts off, whatever Initialiser did.
            IsRecurrenceVerouilled = false;
        }

        /// <summary>
        /// Initialiser
        /// </summary>
        public void Initialiser()
        {
            // select first dans forequence
            _nommableFrequence = ListFrequencesPossibles.First(x => x.Valeur == ObjetBinded.FrequenceType);
            OnPropertyChanged(NomNommableFrequence);

            // select first dans ListNommableRecurrences
            ListNommableRecurrences.First(x => x.Valeur == ObjetBinded.RecurrenceMois).IsSelected = true;

            _selectedJourDuMois = ObjetBinded.RecurrenceMoisJourDuMois;
            OnPropertyChanged(NomSelectedJourDuMois);

            _selectedJourSemaine = ListJourSemaine.First(x => x.Valeur == ObjetBinded.JourDelaSemaine);
            OnPropertyChanged(NomSelectedJourSemaine);

            _selectedPositionOrdinale = PositionsOrdinale.First(x => x.Valeur == ObjetBinded.PositionOrdinale);
            OnPropertyChanged(NomSelectedPositionOrdinale);

            // Each saved weekday must exist in ListJourSemaine or First throws; the same day twice
            // only selects it once.
            foreach (DayOfWeek item in ObjetBinded.RecurrenceHebdomadaire)
            {
                ListJourSemaine.First(x => x.Valeur == item).IsSelected = true;
            }

            _recurrence = ObjetBinded.Recurrence;
            OnPropertyChanged(NomRecurrence);

            _decalage = ObjetBinded.Decalage;
            OnPropertyChanged(NomDecalage);

            // A missing start date is shown as now, but the bound object keeps null until the user
            // changes the date.
            _dateDebutDateHeure = ObjetBinded.DateDebut ?? DateTime.Now;
            OnPropertyChanged(NomStrDateDebut);

            _dateFin = ObjetBinded.DateFin;
            OnPropertyChanged(NomDateFin);

            _isRecurrenceActive = ObjetBinded.IsRecurrenceActive;
            OnPropertyChanged(NomIsRecurrenceActive);

            _espacementMinutes = ObjetBinded.EspacementMinutes;
            OnPropertyChanged(NomEspacementMinutes);

            _recurrenceMinutes = ObjetBinded.RecurrenceMinutes;
            OnPropertyChanged(NomRecurrenceMinutes);

            _isDernierjourDuMois = ObjetBinded.IsDernierJourDuMois;
            OnPropertyChanged(NomIsDernierJourDuMois);

            // Must come last because the summary reads every field set above.
            AjouterResume();
        }

        /// <summary>
        /// make nommable recurrence
        /// </summary>
        private NommableValeurTraduisibleVM<EnumRecurrenceMensuelle> MakeNommableRecurrence(EnumRecurrenceMensuelle recu)
        {
            return new NommableValeurTraduisibleVM<EnumRecurrenceMensuelle>(recu, x => x.GetLibelle(), SelecteurRecurrenceMensuelle);
        }
        #endregion

        #region UndoRedo
        /// <summary>
        /// changement is recurrence active
        /// </summary>
        private void ChangementIsRecurrenceActive(FrequencesVM f, bool i)
        {
            ObjetBinded.IsRecurrenceActive = i;
        }

        /// <summary>
        /// changement frequence
        /// </summary>
        private void ChangementFrequence(FrequencesVM f, NommableValeurVM<EnumFrequenceMAJ> e)
        {
            ObjetBinded.FrequenceType = e.Valeur;
        }

        /// <summary>
        /// changement recurrence
        /// </summary>
        private void ChangementRecurrence(FrequencesVM f, int i)
        {
            ObjetBinded.Recurrence = i;
        }

        /// <summary>
        /// changement recurrence mois jour du mois
        /// </summary>
        private void ChangementRecurrenceMoisJourDuMois(FrequencesVM f, EnumRecurrenceMensuelle e)
        {
            ObjetBinded.RecurrenceMois = e;
        }

        /// <summary>
        /// changement jour du mois
        /// </summary>
        private void ChangementJourDuMois(FrequencesVM f, int i)
        {
            // With no action list, the value shown by SelectedJourDuMois lives on the bound
            // object, so the property change and the summary must be raised here, after it is
            // written, or the screen would keep the old day.
            ObjetBinded.RecurrenceMoisJourDuMois = i;
            //car si la liste d'actions est non nulle alors je ne refraichis pas l'affichage!
            if (_listAction == null)
            {
                OnPropertyChanged(NomSelectedJourDuMois);
                AjouterResume();
            }
        }

        /// <summary>
        /// changement is dernier jour du mois
        /// </summary>
        private void ChangementIsDernierJourDuMois(FrequencesVM f, bool v)
        {
            ObjetBinded.IsDernierJourDuMois = v;
        }

        /// <summary>
        /// changement position ordinale
        /// </summary>
        private void ChangementPositionOrdinale(FrequencesVM f, EnumPositionOrdinale v)
        {
            ObjetBinded.PositionOrdinale = v;
        }

        /// <summary>
        /// changement jour de la semaine
        /// </summary>
        private void ChangementJourDeLaSemaine(FrequencesVM f, DayOfWeek v)
        {
            ObjetBinded.JourDelaSemaine = v;
        }

        /// <summary>
        /// changement decalage
        /// </summary>
        private void ChangementDecalage(FrequencesVM f, int v)
        {
            ObjetBinded.Decalage = v;
        }

        /// <summary>
        /// changement date debut
        /// </summary>
        private void ChangementDateDebut(FrequencesVM f, DateTime? v)
        {
            ObjetBinded.DateDebut = v;
        }

        /// <summary>
        /// changement date fin
        /// </summary>
        private void ChangementDateFin(FrequencesVM f, DateTime? v)
        {
            ObjetBinded.DateFin = v;
        }

        /// <summary>
        /// changement interval heure
        /// </summary>
        private void ChangementIntervalHeure(FrequencesVM f, int v)
        {
            ObjetBinded.EspacementMinutes = v;
        }

        /// <summary>
        /// changemennt inteval minutes
        /// </summary>
        private void ChangementIntevalMinutes(FrequencesVM f, int v)
        {
            ObjetBinded.RecurrenceMinutes = v;
        }

        /// <summary>
        /// ajouter jours semaine en propriete de l objet
        /// </summary>
        private void AjouterJoursSemaineEnProprieteDeLObjet(FrequencesVM f, List<DayOfWeek> v)
        {
            ObjetBinded.RecurrenceHebdomadaire = v;
        }

        /// <summary>
        /// ajouter position ordinale en propriete de l objet
        /// </summary>
        private void AjouterPositionOrdinaleEnProprieteDeLObjet(FrequencesVM f, EnumPositionOrdinale v)
        {
            ObjetBinded.PositionOrdinale = v;
        }
        #endregion

        #region Actions Membre

        /// <summary>
        /// ajouter resume
        /// </summary>
        private void AjouterResume()
        {
            // When someone subscribes to DemandeResume, the subscriber builds the summary and
            // Resume is not refreshed here; Resume is only recomputed locally when nobody
            // subscribes.
            if (DemandeResume != null)
            {
                DemandeResume(this, EventArgs.Empty);
                return;                
            }
            Resume = GenererResume();
        }

        /// <summary>
        /// generer resume
        /// </summary>
        public string GenererResume()
        {
            // Every input is read from the view model's own fields and selections, not from the
            // bound object, so the summary follows the screen even when changes are still queued
            // in the parent's action list.
            return Frequence.GenererResume(IsRecurrenceActive, NommableFrequence.Valeur, Recurrence, ListJourSemaine.Where(x => x.IsSelected).Select(x => x.Valeur).ToList(), SelecteurRecurrenceMensuelle.SelectedItem.Valeur, SelectedPositionOrdinale.Valeur, SelectedJourSemaine.Valeur, DateDebut, DateFin, Decalage, SelectedJourDuMois, EspacementMinutes, RecurrenceMinutes, IsDernierJourDuMois);
        }

        /// <summary>
        /// ajouter undo redo
        /// </summary>
        private void AjouterUndoRedo(UndoRedoBase parent)
        {
            //ICI NE PAS APPELER LES EVENT DE UNDO RED CAR CA PROVOQUERA DES BOUCLE INFINI (event undoredo changed-> mainwindowvm alert changed-> undoredo changed->...)
            //Je suis obligé de faire avec action sinon je provoque un cycle infini entre le mainvm et le frequencevm car le mainvm écoute l'event changed de undoredo et forcément le frequencevm le lance aussi
            if (_listAction != null)
            {
                // Adding to the parent's list rather than going through the manager keeps this
                // view model from raising the manager's change event, which the parent also
                // listens to, so the two would keep triggering each other.
                _listAction.Add(parent);
                return;
            }
            // Without an action list, the change is applied to the bound object through the
            // manager; with one, it is only queued in the parent's list and the bound object stays
            // unchanged until the parent replays that list.
            _undoRedoManager.AjouterEtDo(parent);
        }

        #endregion
    }
}
