/*
 * Holds the state behind one report filter's value picker: the candidate values, shown through a
 * sorted view, and the values picked, kept in ValeursSelected. The constructor picks a single or
 * multiple selector from IsSelectionMultiple. It wraps ValeursAAfficher in a ListCollectionView
 * sorted by ValeurComparer according to the first prompted field's type, and sets
 * HasValeurSelected when the list property already stores selections. The Tout and Vide switches
 * insert or remove marker entries at the front of ValeursSelected, then refresh the parameter
 * script and label. Date and time fields swap the text search for pickers, and commands are built
 * lazily on first read.
 */
using App.Views;
using MyBuilder.BI.BI.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyTranslation.FW;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;

/// <summary>
/// The formula of a report field under edit: the report's other fields are offered for completion beside the model's.
/// </summary>
internal sealed class FormuleWrapper : ProprieteFormuleDC
{
    /// <summary>
    /// Drops the field being edited, matched by identifier, so a formula is not offered its own
    /// field. Each remaining report field is wrapped in ChampDescriptionNommed with the same
    /// generator and correspondence table and appended after the given descriptions.
    /// </summary>
    internal FormuleWrapper(IProprieteChampCalculedVM<Champ> champ, ContainerGenerateurIdentifiantChamp generateur, IReadOnlyTableCorrespondanceOwner tableCorrespondanceOwner, IEnumerable<IDescriptionNommed> descriptions, IEnumerable<ChampReport> champsReport)
        : base(champ.TexteFormuleAvecNomChamp, champ.Langue, descriptions.Concat(champsReport.Where(c => c.Identifiant != champ.Identifiant).Select(c => new ChampDescriptionNommed(c, generateur, tableCorrespondanceOwner))), generateur)
    {
    }
}

internal sealed partial class ReportFilterVM : NommableValeurVM<ReportBuilder>
{
	/// <summary>
	/// Each name below is computed once per type from its member expression and is the string
	/// handed to OnPropertyChanged for that property.
	/// </summary>
	private static readonly string NomValeurAjouted = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.ValeurAjouted);

	private static readonly string NomCollectionValeursRecherche = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.CollectionValeursRecherche);

	private static readonly string NomValeursSelected = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.ValeursSelected);

	private static readonly string NomDateSelected = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.DateSelected);

	private static readonly string NomTimeSelected = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.TimeSelected);

	private static readonly string NomIsAfficherHeurePicker = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.IsAfficherHeurePicker);

	private static readonly string NomIsAfficherDatePicker = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.IsAfficherDatePicker);

	private static readonly string NomIsEspaceDateHeureEnabled = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.IsEspaceDateHeureEnabled);

	private static readonly string NomIsSearchFieldEnabled = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.IsSearchFieldEnabled);

	private static readonly string NomIsLoading = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.IsLoading);

	private static readonly string NomValeurRecherche = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.ValeurRecherche);

	private static readonly string NomSelectedAutoCompletBox = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.SelectedAutoCompletBox);

	private static readonly string NomListValeursFiltred = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.ListValeursFiltred);

	private static readonly string NomIsAjoutValeurDateHeureEnCours = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.IsAjoutValeurDateHeureEnCours);

	private static readonly string NomIsAfficherTout = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.IsAfficherTout);

	private static readonly string NomIsAjouterTout = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.IsAjouterTout);

	private static readonly string NomIsAfficherVide = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.IsAfficherVide);

	private static readonly string NomIsAjouterVide = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.IsAjouterVide);

	private static readonly string NomHasValeurSelected = ReflexionHelper<ReportFilterVM>.GetNomMembreAvecAjout(x => x.HasValeurSelected);

	private readonly ReportContext _window;

	private readonly WorkerManager _workerManager;

	private bool _isInitialized;

	/// <summary>
	/// Created in the constructor as a multiple or single selector depending on
	/// IsSelectionMultiple; clearing IsAjouterTout calls its Deselectionner(false).
	/// </summary>
	private readonly SelecteurBase<ValeurTexteVM> _noneSelecteur;

	private AbortableBackgroundWorker? _abortableBackgroundWorker;

	private string _valeurAjouted = string.Empty;

	private ListCollectionView? _collectionValeursRecherche;

	/// <summary>
	/// Backing list of CollectionValeursRecherche. As a plain List it raises no change events, so
	/// edits to it reach the view only once the view is refreshed; turning IsAjouterTout on marks
	/// every entry here as selected.
	/// </summary>
	private List<ValeurTexteVM> ValeursAAfficher;

	/// <summary>
	/// Created once and never replaced; the Tout and Vide marker entries are inserted at index 0
	/// and found again by their GetValeurPersistance text.
	/// </summary>
	private readonly ObservableCollection<PersistableValue> _ValeursSelected;

	private DateTime? _dateSelected;

	private TimeSpan? _TimeSelected;

	private bool _isLoading;

	private string _valeurRecherche = string.Empty;

	private ValeurTexteVM? _SelectedAutoCompletBox;

	private ObservableCollection<ValeurTexteVM>? _ListValeursFiltred;

	private bool _isAjoutValeurDateHeureEnCours;

	private bool _isAjouterTout;

	private bool _isAjouterVide;

	private bool _hasValeurSelected;

	private ICommand? _rechercherCommand;

	private ICommand? _deselectionCommand;

	private ICommand? _supprimerValeurCommand;

	private ICommand? _ajoutValeurEnCoursCommand;

	private ICommand? _ajouterValeurPersoCommand;

	private ICommand? _validerRechercherCommand;

	private ICommand? _RechercherAutoCompletBoxCommand;

	public ReportFilterVM(ReportContext windowVM, ReportBuilder filter, Func<ReportExecutableBase, string> nomClassFunc, WorkerManager workerManager) : base(filter, (ReportBuilder x) => nomClassFunc(x), null)
	{
		this._window = windowVM;
		this._workerManager = workerManager;
		this._ValeursSelected = new ObservableCollection<PersistableValue>();
		
		// Each branch subscribes a different handler: the multiple selector reports through
		// OnNoneSelecteurValeursChanged, the single one through SelectionChangedNoneSelector.
		if (this.IsSelectionMultiple())
		{
			if (((object)this._noneSelecteur != null))
			{
				this._noneSelecteur.SelectionChanged -= this.OnNoneSelecteurValeursChanged;
			}
			this._noneSelecteur = new SelecteurMultiple<ValeurTexteVM>(string.Empty);
			this._noneSelecteur.SelectionChanged += this.OnNoneSelecteurValeursChanged;
		}
		else
		{
		
			if ((object)this._noneSelecteur != null)
			{
				this._noneSelecteur.SelectionChanged -= SelectionChangedNoneSelector;
			}
			
			this._noneSelecteur = new SelecteurUnique<ValeurTexteVM>(string.Empty);
			this._noneSelecteur.SelectionChanged += SelectionChangedNoneSelector;
		}
		
		this.ValeursAAfficher = new List<ValeurTexteVM>();
		
		// The view sorts ValeursAAfficher by the type of the first prompted field. A filter with
		// no prompted field gets no custom sort.
		ChampReport? premierChamp = this.Valeur.ChampInvites.FirstOrDefault<ChampReport>();
		ListCollectionView collectionValeurs = new ListCollectionView(this.ValeursAAfficher);
		if (premierChamp != null)
		{
			collectionValeurs.CustomSort = new ValeurComparer(premierChamp.Type);
		}
		// Assigning through the property setter raises its change notification, so a bound view
		// picks up the new collection.
		this.CollectionValeursRecherche = collectionValeurs;
		
		// A non-empty stored SelectedValues string means an earlier selection exists; a null or
		// empty one leaves HasValeurSelected false.
		if ((string.IsNullOrEmpty(((ReportExecutableBase)this.Valeur).ProprieteListe.SelectedValues) == false))
		{
			this.HasValeurSelected = true;
		}
	}

	public string ValeurAjouted
	{
		get
		{
			return this._valeurAjouted;
		}
		set
		{
		
			this._valeurAjouted = value;
			
			base.OnPropertyChanged(NomValeurAjouted);
		}
	}

	public ListCollectionView? CollectionValeursRecherche
	{
		get
		{
			return this._collectionValeursRecherche;
		}
		private set
		{
			this._collectionValeursRecherche = value;
			base.OnPropertyChanged(NomCollectionValeursRecherche);
		}
	}

	public ObservableCollection<PersistableValue> ValeursSelected
	{
		get
		{
			return this._ValeursSelected;
		}
	}

	public DateTime? DateSelected
	{
		get
		{
			DateTime? result = this._dateSelected;
			
			return result;

		}
		set
		{
			this._dateSelected = value;
			base.OnPropertyChanged(NomDateSelected);

		}
	}

	public TimeSpan? TimeSelected
	{
		get
		{
			TimeSpan? result = this._TimeSelected;
			
			return result;

		}
		set
		{
			this._TimeSelected = value;
			base.OnPropertyChanged(NomTimeSelected);

		}
	}

	public bool IsAfficherHeurePicker
	{
		get
		{
			// Evaluated on every read rather than cached. A DateHeure first field shows both
			// pickers, Heure shows only this one, and a filter with no prompted field shows
			// neither.
			ChampReport championnatReport = this.Valeur.ChampInvites.FirstOrDefault<ChampReport>();
			bool result = championnatReport != null && championnatReport.Type.IsIn(new EnumChamp[]
			{
				EnumChamp.DateHeure,
				EnumChamp.Heure
			});
			return result;

		}
	}

	public bool IsAfficherDatePicker
	{
		get
		{
			// Date or DateHeure shows the date picker; for example a Date field yields true here
			// and false from IsAfficherHeurePicker.
			ChampReport championnatReport = this.Valeur.ChampInvites.FirstOrDefault<ChampReport>();
			bool result = championnatReport != null && championnatReport.Type.IsIn(new EnumChamp[]
			{
				EnumChamp.Date,
				EnumChamp.DateHeure
			});
			return result;

		}
	}

	public bool IsEspaceDateHeureEnabled
	{
		get
		{
			bool result = this.IsAfficherDatePicker || this.IsAfficherHeurePicker;
			
			return result;

		}
	}

	public bool IsSearchFieldEnabled
	{
		get
		{
			// Text search and the date/time area exclude each other: an Entier first field leaves
			// both pickers hidden, so IsEspaceDateHeureEnabled is false and search is enabled.
			bool result = this.IsEspaceDateHeureEnabled == false;
			
			return result;

		}
	}

	public bool IsLoading
	{
		get
		{
			bool result = this._isLoading;
			
			return result;

		}
		private set
		{
			this._isLoading = value;
			
			base.OnPropertyChanged(NomIsLoading);
			
			// Called after every write, even when the value is unchanged, since the setter does
			// not compare the old and new values.
			CommandHelper.MettreAJourCanExecute();

		}
	}

	public string ValeurRecherche
	{
		get
		{
			string result = this._valeurRecherche;
			
			return result;

		}
		set
		{
			
			this._valeurRecherche = value;
			
			base.OnPropertyChanged(NomValeurRecherche);

		}
	}

	public ValeurTexteVM? SelectedAutoCompletBox
	{
		get
		{
			ValeurTexteVM? result;
			
			result = this._SelectedAutoCompletBox;
							
			return result;
			
		}
		set
		{
			this._SelectedAutoCompletBox = value;
			base.OnPropertyChanged(NomSelectedAutoCompletBox);
		}
	}

	public ObservableCollection<ValeurTexteVM>? ListValeursFiltred
	{
		get
		{
			ObservableCollection<ValeurTexteVM>? result;
		
			result = this._ListValeursFiltred;
			
			return result;				
		}
		private set
		{
			this._ListValeursFiltred = value;
			
			base.OnPropertyChanged(NomListValeursFiltred);
		}
	}

	public bool IsAjoutValeurDateHeureEnCours
	{
		get
		{
			return this._isAjoutValeurDateHeureEnCours;
		}
		set
		{
		
			this._isAjoutValeurDateHeureEnCours = value;

			base.OnPropertyChanged(NomIsAjoutValeurDateHeureEnCours);
		}
	}

	public bool IsAfficherTout
	{
		get
		{
			return this.Valeur.ProprieteListe.IsAfficherValeurTout;
		}
	}

	public bool IsAjouterTout
	{
		get
		{
			return this._isAjouterTout;
		}
		set
		{
			this._isAjouterTout = value;
			// Setting true first clears Vide through its setter, which removes any Vide entry and
			// already runs the script and label updates once. It then selects every displayed
			// value and leaves ValeursSelected holding only the Tout entry.
			if (value)
			{
				this.IsAjouterVide = false;
				foreach (ValeurTexteVM valeurTexteVM in this.ValeursAAfficher)
				{
					valeurTexteVM.IsSelected = true;
				}
				this.ValeursSelected.Clear();
				this.ValeursSelected.Insert(0, this.CreerValeurTexte(Traduction.rs_Tout));
			}
			else
			{
				// Setting false empties both the selector's selection and ValeursSelected, so a
				// Vide entry is dropped too, while _isAjouterVide keeps its value.
				if ((this._noneSelecteur != null))
				{
					this._noneSelecteur.Deselectionner(false);
				}
				this.ValeursSelected.Clear();
				PersistableValue? tout = this.ValeursSelected.FirstOrDefault((PersistableValue valeur) => valeur.GetValeurPersistance == Traduction.rs_Tout);
				
				if ((object?)tout != null)
				{
					this.ValeursSelected.Remove(tout);
				}
			}
			
			// Both refreshes run on every write, true or false, after ValeursSelected has reached
			// its final content; the notification comes last.
			this.UpdateScriptParametrage();
			
			this.UpdateLabelValeurBase();
			
			base.OnPropertyChanged(NomIsAjouterTout);
		}
	}

	public bool IsAfficherVide
	{
		get
		{
			return this.Valeur.ProprieteListe.IsAfficherValeurVide;
		}
	}

	public bool IsAjouterVide
	{
		get
		{
			bool result = this._isAjouterVide;
		
			return result;

		}
		set
		{
			// Turning Vide on is vetoed when ControlOperateurConditionnelAvantInsertion returns
			// false: the setter returns before the field, ValeursSelected or the notification
			// change. Turning it off is never vetoed.
			if (value == true)
			{
				if (this.ControlOperateurConditionnelAvantInsertion() == false)
				{
					return;
				}
			}
			this._isAjouterVide = value;
			if (value == true)
			{
				this.ValeursSelected.Insert(0, this.CreerValeurTexte(Traduction.rs_Vide));
			}
			else
			{
				// Only the first entry whose persisted text equals rs_Vide is removed; when none
				// is present nothing is removed, but the refreshes below still run.
				PersistableValue? vide = this.ValeursSelected.FirstOrDefault((PersistableValue valeur) => valeur.GetValeurPersistance == Traduction.rs_Vide);
				if (vide != null)
				{
					this.ValeursSelected.Remove(vide);
				}
			}
			
			this.UpdateScriptParametrage();
			
			this.UpdateLabelValeurBase();
			
			base.OnPropertyChanged(NomIsAjouterVide);
		}
	}

	public bool HasValeurSelected
	{
		get
		{
			return this._hasValeurSelected;
		}
		set
		{
			// Unlike the other settable properties, this one raises no change notification.
			this._hasValeurSelected = value;
		}
	}

	public ICommand? RechercherCommand
	{
		get
		{
			
			// Commands are created on first read and cached in their fields, so every later read
			// returns the same instance; this one is gated by CanExecuteRechercherCommand.
			return this._rechercherCommand ?? (this._rechercherCommand = new DelegateCommand((Action)delegate()
			{
				
				this.RechercherValeur();

			}, new Func<bool>(this.CanExecuteRechercherCommand)));
		}
	}

	public ICommand? DeselectionnerCommand
	{
		get
		{
			return this._deselectionCommand ?? (this._deselectionCommand = new DelegateCommand((Action)delegate()
			{
				this.Deselectionner();
			}, new Func<bool>(this.CanExecuteDeselection)));
		}
	}

	public ICommand? SupprimerValeurCommand
	{
		get
		{
			// Takes the PersistableValue to remove as its command parameter and supplies no
			// can-execute predicate.
			return this._supprimerValeurCommand ?? (this._supprimerValeurCommand = new DelegateCommand<PersistableValue>(new Action<PersistableValue>(this.SupprimerValeurNouvelValeur)));
		}
	}

	public ICommand? AjoutValeurEnCoursCommand
	{
		get
		{
			return this._ajoutValeurEnCoursCommand ?? (this._ajoutValeurEnCoursCommand = new DelegateCommand(delegate()
			{
				this.AjoutValeurEnCours();

			}, this.CanExecuteAddValeurEnCoursCommand));
		}
	}

	public ICommand? AjouterValeurPersoCommand
	{
		get
		{
			return this._ajouterValeurPersoCommand ?? (this._ajouterValeurPersoCommand = new DelegateCommand(delegate()
			{
				this.AjouterValeurPerso();
			}, this.CanExecuteAddValeurPersoCommand));
		}
	}

	public ICommand? ValiderRechercherCommand
	{
		get
		{
			// Built without a can-execute predicate, unlike the search and add commands.
			return this._validerRechercherCommand ?? (this._validerRechercherCommand = new DelegateCommand(new Action(this.OnValidationRechercher)));
		}
	}

	public ICommand? RechercherAutoCompletBoxCommand
	{
		get
		{
			return this._RechercherAutoCompletBoxCommand ?? (this._RechercherAutoCompletBoxCommand = new DelegateCommand((Action)delegate()
			{
				
				this.RechercherValeurAutoSuggestBox();
				
			}, new Func<bool>(this.CanExecuteRechercherAutoCompletBoxCommand)));
		}
	}

	/// <summary>
	/// Declared async void, so no caller awaits it and any exception must be handled here. The
	/// catch logs it through Journal, and the finally restores the cursor on both paths.
	/// </summary>
	private async void UpdateListValeursFiltredAsync()
	{
		try
		{
			WindowHelper.SetCursorWait();
			
			// The service call runs on a thread-pool thread. The code after await resumes on the
			// captured context, which for a WPF caller is the UI thread, so the property
			// assignment and its notification happen there.
			ObservableCollection<ValeurTexteVM>? listValeursFiltredTask = await Task.Run(() => this.GetListValeursFiltreesService());
			
			// A null result keeps the previous ListValeursFiltred instead of clearing it.
			if (listValeursFiltredTask != null)
			{
				this.ListValeursFiltred = listValeursFiltredTask;
			}
		}
		catch (Exception ex)
		{
			Journal.EcrireException(ex, null);
		}
		finally
		{
			WindowHelper.SetCursorNull();
		}
	}

	/// <summary>
	/// Sort order for CollectionValeursRecherche: each item's Nom is read as text of the first
	/// prompted field's type.
	/// </summary>
	private sealed class ValeurComparer : IComparer
	{
		private readonly EnumChamp _type;

		public ValeurComparer(EnumChamp type)
		{
			this._type = type;
		}

		public int Compare(object? x, object? y)
		{
			// Both items must be ValeurTexteVM: any other object fails the cast, and a null item
			// fails when Nom is read.
			string nomX = ((ValeurTexteVM)x!).Nom;
			string nomY = ((ValeurTexteVM)y!).Nom;
			
			// Names that are equal ignoring case compare as 0 before any parsing, so "True" and
			// "true", or two Vide entries, tie.
			if (string.Equals(nomX, nomY, StringComparison.OrdinalIgnoreCase))
			{
				return 0;
			}
			// The Vide entry sorts before every other value, whatever the type, and is never
			// handed to the parsers below.
			if (nomX == Traduction.rs_Vide)
			{
				return -1;
			}
			if (nomY == Traduction.rs_Vide)
			{
				return 1;
			}
			
			// Numbers and dates compare by value. For Entier, "9" and "10" parse to 9 and 10 and
			// give -1, whereas ordinal comparison would put "10" first. Convert uses the current
			// culture and throws FormatException on text it cannot parse.
			switch (this._type)
			{
				case EnumChamp.Boolean:
					return Convert.ToBoolean(nomX).CompareTo(Convert.ToBoolean(nomY));
				case EnumChamp.Decimal:
					return Convert.ToDouble(nomX).CompareTo(Convert.ToDouble(nomY));
				case EnumChamp.Entier:
					return Convert.ToInt32(nomX).CompareTo(Convert.ToInt32(nomY));
				case EnumChamp.Date:
				case EnumChamp.DateHeure:
					return Convert.ToDateTime(nomX).CompareTo(Convert.ToDateTime(nomY));
				// Heure and every other type fall through to ordinal, case-sensitive string order.
				default:
					return string.Compare(nomX, nomY, StringComparison.Ordinal);
			}
		}
	}
}
