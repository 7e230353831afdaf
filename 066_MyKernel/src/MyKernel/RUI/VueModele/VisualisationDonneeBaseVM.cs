/*
 * Abstract base view-model for browsing and exporting query results. It holds the query text, a
 * row collection with selection and go-to-row navigation, a cached record count, and export
 * settings whose text fields are each checked by a non-empty-string rule. A refresh goes through
 * RafraichirValeurs: it checks that no ETL is running, raises IsLoading, and calls the derived
 * InterneRafraichir. The derived class must then route completion to InterneRafraichirCompleted,
 * which clears IsLoading and, on success, runs Calculer then Finaliser. Counting runs
 * InterneGetValeur on a pool task while the UI thread keeps pumping messages, and the result is
 * cached in _MaxRows until InitialiserNbreEnregistrement clears it.
 */
using MyCore.FW.Helper;
using MyDatabase.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.Vue;
using MyKernel.BI;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Moteur.Classe.Zoom;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele.Regle;
using MyKernel.RUI.VueModele.MyEnum;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyTranslation.FW;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace MyKernel.RUI.VueModele
{
	/// <summary>
	/// <para>Classe de base des visualisations de donnees</para>
	/// </summary>
	public abstract class VisualisationDonneeBaseVM : VueModeleBaseDC
	{
    #region Fields

    /// <summary>
    /// Project manager passed to the constructor and kept for derived classes.
    /// </summary>
    protected readonly ManagerProjetClient _ManagerConfiguration;
    /// <summary>
    /// Created once per instance in the constructor and exposed read-only through WorkerManager.
    /// </summary>
    private readonly WorkerManager _WorkerManager;

    protected string _CheminOuFeuilleExport;
    protected bool _IsInitialized = false;
    /// <summary>
    /// Source for the default row count in InterneGetValeur and for CloseConnection; only
    /// CloseConnection guards against null.
    /// </summary>
    protected readonly ExecutionZoomBase _ExecutionSource;
    /// <summary>
    /// Result of the last refresh, set by derived classes through the protected setter.
    /// InterneRafraichirCompleted dereferences it whenever the worker reported no error, so it must
    /// be assigned before that handler runs.
    /// </summary>
    private IRetourAvecErreur _Result;

    /// <summary>
    /// Cached total row count; null means not yet known. It is filled by GetValeurPourExport or
    /// CompterEnregistrementWorkerExecute and cleared only by InitialiserNbreEnregistrement.
    /// </summary>
    private int? _MaxRows;

    /// <summary>
    /// Property names for change notifications are computed once per type through the reflection
    /// helper, instead of on every setter call.
    /// </summary>
    private static readonly string _RequetePropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.Requete);
    private string _Requete;
    /// <summary>
    /// Rows shown in the grid. When IsComplete() is true, its Count is taken as the exact total and
    /// no query is needed.
    /// </summary>
    private TemporisationSansCountCollectionView<EnregistrementVM> _Enregistrements;
    protected MemoizedEnumerable<EnregistrementVM> _EnregistrementsMemoized;

    private static readonly string _EnregistrementsPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.Enregistrements);
    private static readonly string _SelectedRowPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.SelectedRow);
    private EnregistrementVM _SelectedRow;
    /// <summary>
    /// Count shown to the user as text; an empty string means no count has been taken since the
    /// last reset.
    /// </summary>
    private string _NombreEnregistrement;

    private static readonly string _NombreEnregistrementPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.NombreEnregistrement);
    private bool _IsNombreLignesAJour;

    private static readonly string _IsNombreLignesAJourPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.IsNombreLignesAJour);
    /// <summary>
    /// One-based row number typed by the user or taken from the selected row; null when the field
    /// is cleared.
    /// </summary>
    private int? _NumeroLigneToGo = 1;

    private static readonly string _NumeroLigneToGoPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.NumeroLigneToGo);
    private bool _IsLoading;

    private static readonly string _IsLoadingPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.IsLoading);
    private bool _IsExporting;
    private static readonly string _LibelleLoadingExportingPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.LibelleLoadingExporting);
    private List<string> _Colonnes;

    private static readonly string _ColonnesPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.Colonnes);
    private List<MetaChamp> _Champs;
    /// <summary>
    /// Column order pushed in from the grid through the public setter; only derived classes can
    /// read it.
    /// </summary>
    private List<string> _OrdreColonnesVisiblesFromGrille;
    /// <summary>
    /// Built once from every EnumFormatExport value, each labelled with ToString; the constructor
    /// preselects the Excel entry.
    /// </summary>
    private readonly ObservableCollection<NommableValeurVM<EnumFormatExport>> _FormatsExport = new ObservableCollection<NommableValeurVM<EnumFormatExport>>((from t in EnumHelper.GetValeurs<EnumFormatExport>() select new NommableValeurVM<EnumFormatExport>(t, format => format.ToString())));

    private static readonly string _IsFormatExcelPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.IsFormatExcel);
    private static readonly string _SelectedFormatExportPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.SelectedFormatExport);
    private NommableValeurVM<EnumFormatExport> _SelectedFormatExport;
    /// <summary>
    /// Built once from every EnumSeparateur value, each labelled with GetLibelle; the constructor
    /// preselects the first entry.
    /// </summary>
    private readonly ObservableCollection<NommableValeurVM<EnumSeparateur>> _SeparateursColonnes = new ObservableCollection<NommableValeurVM<EnumSeparateur>>((from t in EnumHelper.GetValeurs<EnumSeparateur>() select new NommableValeurVM<EnumSeparateur>(t, separateur => separateur.GetLibelle())));

    private static readonly string _SelectedSeparateurColonnesPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.SelectedSeparateurColonnes);
    private NommableValeurVM<EnumSeparateur> _SelectedSeparateurColonnes;

    private static readonly string _CaracEchappementPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.CaracEchappement);
    private string _CaracEchappement;

    private static readonly string _SeparateurDecimalPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.SeparateurDecimal);
    private string _SeparateurDecimal;

    private static readonly string _SeparateurMillierPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.SeparateurMillier);
    private string _SeparateurMillier;

    private static readonly string _SeparateurDatePropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.SeparateurDate);
    private string _SeparateurDate;

    private static readonly string _FormatDatePropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.FormatDate);
    private string _FormatDate;

    private static readonly string _IsInclureLibellePropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.IsInclureLibelle);
    private bool _IsInclureLibelle = true;

    private static readonly string _IsFiltreAutomatiquePropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.IsFiltreAutomatique);
    private bool _IsFiltreAutomatique = true;
    private static readonly string _RegleCaracEchappementPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.RegleCaracEchappement);
    private RegleStringVide _RegleCaracEchappement;

    private static readonly string _RegleSeparateurDecimalePropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.RegleSeparateurDecimale);
    private RegleStringVide _RegleSeparateurDecimale;

    private static readonly string _RegleSeparateurMillierPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.RegleSeparateurMillier);
    private RegleStringVide _RegleSeparateurMillier;

    private static readonly string _RegleSeparateurDatePropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.RegleSeparateurDate);
    private RegleStringVide _RegleSeparateurDate;

    private static readonly string _RegleFormatDatePropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.RegleFormatDate);
    private RegleStringVide _RegleFormatDate;
    /// <summary>
    /// Help text for the date format; the translation is fetched through the lambda rather than
    /// captured once.
    /// </summary>
    private readonly RegleInformation _InformationFormatDate = new RegleInformation(() => MyTranslation.FW.Traduction.rs_AideFormatDate);

    private static readonly string _IsNouveauClasseurPropertyName = ReflexionHelper<VisualisationDonneeBaseVM>.GetNomMembreAvecAjout(m => m.IsNouveauClasseur);
    private bool _IsNouveauClasseur;
    private ICommand _CompterEnregistrementCommand;

    private ICommand _ExporterCommand;

    private ICommand _ActualiserCommand;
    /// <summary>
    /// Cancellation source that exists only while a count is running; it is replaced at the start
    /// of each count and set to null in its finally block.
    /// </summary>
    private System.Threading.CancellationTokenSource _Cts;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// The order of steps matters: the format is set before the separator, and the rules are
    /// created before the values they check.
    /// </summary>
    protected VisualisationDonneeBaseVM(ManagerProjetClient manager, ExecutionZoomBase executionSource)
    {
      _WorkerManager = new WorkerManager();

      _ManagerConfiguration = manager;
      _ExecutionSource = executionSource;

      SelectedFormatExport = FormatsExport.FirstOrDefault(m => m.Valeur == EnumFormatExport.Excel);
      InitialiserNbreEnregistrement();

      // Set after the format because the format setter overwrites the separator only for Csv or
      // Texte; with Excel selected, this first entry is the one that stays.
      SelectedSeparateurColonnes = SeparateursColonnes.First();

      // The rules must exist before the string properties below are assigned, because each of
      // those setters calls Verifier on its rule. Each getter delegate lets its rule read the
      // current value at check time, and the second argument always returns true.
      RegleCaracEchappement = new RegleStringVide(RegleCaracEchappementGetValeur, () => true, MyTranslation.FW.Traduction.rs_VousDevezRenseignerCaractereEchappement);
      RegleSeparateurDecimale = new RegleStringVide(RegleSeparateurDecimaleGetValeur, () => true, MyTranslation.FW.Traduction.rs_VousDevezRenseignerDelimiteurDesDecimales);
      RegleSeparateurMillier = new RegleStringVide(RegleSeparateurMillierGetValeur, () => true, MyTranslation.FW.Traduction.rs_VousDevezRenseignereDelimiteurMilliers);
      RegleSeparateurDate = new RegleStringVide(RegleSeparateurDateGetValeur, () => true, MyTranslation.FW.Traduction.rs_VousDevezRenseignerDelimiteurDates);
      RegleFormatDate = new RegleStringVide(RegleFormatDateGetValeur, () => true, MyTranslation.FW.Traduction.rs_VousDevezRenseignerLeFormatDates);
      // The escape character defaults to the string the tabulation separator gives for a null
      // argument. The other defaults come from OptionRegionale constants.
      CaracEchappement = EnumSeparateur.Tabulation.GetSeparateur(null);
      SeparateurDecimal = OptionRegionale.SEPARATEUR_DECIMALE_PAR_DEFAUT;
      SeparateurMillier = OptionRegionale.SEPARATEUR_MILLIER_PAR_DEFAUT;
      SeparateurDate = OptionRegionale.SEPARATEUR_DATE_PAR_DEFAUT;
      FormatDate = OptionRegionale.FORMAT_DATE_PAR_DEFAUT;
    }

    #endregion Constructors

    #region Properties

    public WorkerManager WorkerManager
    {
      get
      {
        return _WorkerManager;
      }
    }

    public IRetourAvecErreur Result
    {
      get
      {
        return _Result;
      }
      protected set
      {
        _Result = value;
      }
    }

    public string Requete
    {
      get
      {
        return _Requete;
      }
      set
      {
        _Requete = value;
        OnPropertyChanged(_RequetePropertyName);
      }
    }
    public TemporisationSansCountCollectionView<EnregistrementVM> Enregistrements
    {
      get
      {
        return _Enregistrements;
      }
      protected set
      {
        _Enregistrements = value;
        OnPropertyChanged(_EnregistrementsPropertyName);
      }
    }

    public EnregistrementVM SelectedRow
    {
      get
      {
        return _SelectedRow;
      }
      // When the selection is non-null, this writes the field directly rather than calling the
      // NumeroLigneToGo setter. That setter selects a row itself, so calling it here would loop. A
      // null selection keeps the previous row number.
      set
      {
        _SelectedRow = value;
        OnPropertyChanged(_SelectedRowPropertyName);

        if (value != null)
        {
          _NumeroLigneToGo = value.NoLigne;
          OnPropertyChanged(_NumeroLigneToGoPropertyName);
        }
      }
    }
    public string NombreEnregistrement
    {
      get
      {
        return _NombreEnregistrement;
      }
      private set
      {
        _NombreEnregistrement = value;
        OnPropertyChanged(_NombreEnregistrementPropertyName);
      }
    }
    public bool IsNombreLignesAJour
    {
      get
      {
        return _IsNombreLignesAJour;
      }
      set
      {
        _IsNombreLignesAJour = value;
        OnPropertyChanged(_IsNombreLignesAJourPropertyName);
      }
    }
    /// <summary>
    /// Typed as object so a binding can pass raw text. Values that are neither empty nor a
    /// non-negative integer are ignored, with no notification.
    /// </summary>
    public object NumeroLigneToGo
    {
      get
      {
        return _NumeroLigneToGo as Object;
      }
      set
      {
        // Clearing the field stores null and leaves the selection as it is.
        if (string.IsNullOrEmpty(value.ToString()) == true)
        {
          _NumeroLigneToGo = null;
        }
        else if (int.TryParse(value.ToString(), out var item) && item >= 0)
        {
          // 0 is stored as 1, so the index computed below is never -1; for example, typing 5 reads
          // Enregistrements[4].
          _NumeroLigneToGo = item == 0 ? 1 : item;

          // When no rows are loaded, the number is stored but no row is selected and no
          // notification is raised.
          if (Enregistrements != null)
          {
            // IsLoading is raised only around the indexed read, and both the read and the
            // selection are timed under the same label.
            IsLoading = true;

            ChronometreManager.Lancer(this, @"NumeroLigneToGo");
            var ligne = Enregistrements[(int)_NumeroLigneToGo - 1];
            ChronometreManager.Arreter(this, @"NumeroLigneToGo");
            
            IsLoading = false;

            ChronometreManager.Lancer(this, @"NumeroLigneToGo");
            // Selecting the row writes that row's NoLigne back into _NumeroLigneToGo, so the
            // displayed number follows the row actually found.
            SelectedRow = ligne;
            ChronometreManager.Arreter(this, @"NumeroLigneToGo");

            OnPropertyChanged(_NumeroLigneToGoPropertyName);
          }
        }
      }
    }

    public bool IsLoading
    {
      get
      {
        return _IsLoading;
      }
      set
      {
        _IsLoading = value;
        OnPropertyChanged(_IsLoadingPropertyName);
        OnPropertyChanged(_LibelleLoadingExportingPropertyName);
      }
    }
    public bool IsExporting
    {
      get
      {
        return _IsExporting;
      }
      protected set
      {
        // Sets the shared busy flag first; IsLoading's setter is what raises the change
        // notification for LibelleLoadingExporting. No notification is raised for IsExporting
        // itself.
        this.IsLoading = value;
        _IsExporting = value;
      }
    }
    public string LibelleLoadingExporting
    {
      get
      {
        // Uses the export message while exporting and the loading message otherwise; it is
        // refreshed by the notifications from IsLoading's setter.
        return this.IsExporting == false ? MyTranslation.FW.Traduction.rs_ChargementEnCours : MyTranslation.FW.Traduction.rs_ExportEnCours;
      }
    }

    public List<string> Colonnes
    {
      get
      {
        return _Colonnes;
      }
      protected set
      {
        _Colonnes = value;
        OnPropertyChanged(_ColonnesPropertyName);
      }
    }
    public List<MetaChamp> Champs
    {
      get
      {
        return _Champs;
      }
      protected set
      {
        _Champs = value;
      }
    }

    public List<string> OrdreColonnesVisiblesFromGrille
    {
      protected get
      {
        return _OrdreColonnesVisiblesFromGrille;
      }
      set
      {
        _OrdreColonnesVisiblesFromGrille = value;
      }
    }
    protected List<string> OrdreColonnesVisiblesFromGrilleSansLigne
    {
      get
      {
        // The grid's visible column order, passed with the translated row label through
        // EnumerableHelper.Sauf and copied into a new list.
        return EnumerableHelper.Sauf(OrdreColonnesVisiblesFromGrille, MyTranslation.FW.Traduction.rs_Ligne).ToList();
      }
    }
    public ObservableCollection<NommableValeurVM<EnumFormatExport>> FormatsExport
    {
      get
      {
        return _FormatsExport;
      }
    }

    public bool IsFormatExcel
    {
      get
      {
        // False when no format is selected. The SelectedFormatExport setter raises its change
        // notification, since this value is derived from that selection.
        return this.SelectedFormatExport != null && this.SelectedFormatExport.Valeur == EnumFormatExport.Excel;
      }
    }
    public NommableValeurVM<EnumFormatExport> SelectedFormatExport
    {
      get
      {
        return _SelectedFormatExport;
      }
      set
      {
        // Csv forces the comma separator and Texte forces tabulation, so the user's own choice is
        // overwritten on every change to those formats. Excel keeps the current separator.
        _SelectedFormatExport = value;

        if (value.Valeur == EnumFormatExport.Csv)
        {
          SelectedSeparateurColonnes = SeparateursColonnes.First(m => m.Valeur == EnumSeparateur.Virgule);
        }
        else if (value.Valeur == EnumFormatExport.Texte)
        {
          SelectedSeparateurColonnes = SeparateursColonnes.First(m => m.Valeur == EnumSeparateur.Tabulation);
        }

        OnPropertyChanged(_SelectedFormatExportPropertyName);
        OnPropertyChanged(_IsFormatExcelPropertyName);
      }
    }
    public ObservableCollection<NommableValeurVM<EnumSeparateur>> SeparateursColonnes
    {
      get
      {
        return _SeparateursColonnes;
      }
    }
    public NommableValeurVM<EnumSeparateur> SelectedSeparateurColonnes
    {
      get
      {
        return _SelectedSeparateurColonnes;
      }
      set
      {
        _SelectedSeparateurColonnes = value;
        OnPropertyChanged(_SelectedSeparateurColonnesPropertyName);
      }
    }

    public string CaracEchappement
    {
      get
      {
        return _CaracEchappement;
      }
      set
      {
        _CaracEchappement = value;
        OnPropertyChanged(_CaracEchappementPropertyName);
        // Each export text setter runs its rule again, so the validation state follows every edit;
        // the other export text setters below work the same way.
        RegleCaracEchappement.Verifier();
      }
    }

    public string SeparateurDecimal
    {
      get
      {
        return _SeparateurDecimal;
      }
      set
      {
        _SeparateurDecimal = value;
        OnPropertyChanged(_SeparateurDecimalPropertyName);
        RegleSeparateurDecimale.Verifier();
      }
    }

    public string SeparateurMillier
    {
      get
      {
        return _SeparateurMillier;
      }
      set
      {
        _SeparateurMillier = value;
        OnPropertyChanged(_SeparateurMillierPropertyName);
        RegleSeparateurMillier.Verifier();
      }
    }

    public string SeparateurDate
    {
      get
      {
        return _SeparateurDate;
      }
      set
      {
        _SeparateurDate = value;
        OnPropertyChanged(_SeparateurDatePropertyName);
        RegleSeparateurDate.Verifier();
      }
    }

    public string FormatDate
    {
      get
      {
        return _FormatDate;
      }
      set
      {
        _FormatDate = value;
        OnPropertyChanged(_FormatDatePropertyName);
        RegleFormatDate.Verifier();
      }
    }
    public bool IsInclureLibelle
    {
      get
      {
        return _IsInclureLibelle;
      }
      set
      {
        _IsInclureLibelle = value;
        OnPropertyChanged(_IsInclureLibellePropertyName);
      }
    }

    public bool IsFiltreAutomatique
    {
      get
      {
        return _IsFiltreAutomatique;
      }
      set
      {
        _IsFiltreAutomatique = value;
        OnPropertyChanged(_IsFiltreAutomatiquePropertyName);
      }
    }

    public RegleStringVide RegleCaracEchappement
    {
      get
      {
        return _RegleCaracEchappement;
      }
      set
      {
        _RegleCaracEchappement = value;
        OnPropertyChanged(_RegleCaracEchappementPropertyName);
      }
    }

    public RegleStringVide RegleSeparateurDecimale
    {
      get
      {
        return _RegleSeparateurDecimale;
      }
      set
      {
        _RegleSeparateurDecimale = value;
        OnPropertyChanged(_RegleSeparateurDecimalePropertyName);
      }
    }

    public RegleStringVide RegleSeparateurMillier
    {
      get
      {
        return _RegleSeparateurMillier;
      }
      set
      {
        _RegleSeparateurMillier = value;
        OnPropertyChanged(_RegleSeparateurMillierPropertyName);
      }
    }

    public RegleStringVide RegleSeparateurDate
    {
      get
      {
        return _RegleSeparateurDate;
      }
      set
      {
        _RegleSeparateurDate = value;
        OnPropertyChanged(_RegleSeparateurDatePropertyName);
      }
    }

    public RegleStringVide RegleFormatDate
    {
      get
      {
        return _RegleFormatDate;
      }
      set
      {
        _RegleFormatDate = value;
        OnPropertyChanged(_RegleFormatDatePropertyName);
      }
    }

    public RegleInformation InformationFormatDate
    {
      get
      {
        return _InformationFormatDate;
      }
    }

    public bool IsNouveauClasseur
    {
      get
      {
        return _IsNouveauClasseur;
      }
      set
      {
        _IsNouveauClasseur = value;
        OnPropertyChanged(_IsNouveauClasseurPropertyName);
      }
    }

    protected abstract bool IsProposerOuvrirExportZoom { get; set; }

    /// <summary>
    /// Supplied by derived classes; nothing in this class reads it.
    /// </summary>
    public abstract bool IsNouveauClasseurPossible { get; }

    #endregion Properties

    #region Commands

    public ICommand CompterEnregistrementCommand
    {
      get
      {
        return _CompterEnregistrementCommand ?? (_CompterEnregistrementCommand = new DelegateCommand(CompterEnregistrementExecute));
      }
    }

    private void CompterEnregistrementExecute()
    {
      // The count is stored as text, so every failure, cancellation or ETL case shows "0" rather
      // than leaving the field empty.
      NombreEnregistrement = CompterEnregistrementWorkerExecute().ToString();
    }

    public ICommand ExporterCommand
    {
      get
      {
        // Created lazily; ExporterCanExecute can be overridden to disable export.
        return _ExporterCommand ?? (_ExporterCommand = new DelegateCommand(ExporterExecute, ExporterCanExecute));
      }
    }

    protected virtual bool ExporterCanExecute()
    {
      return true;
    }

    private void ExporterExecute()
    {
      // Texte and Csv share one export path; any other value raises InterneException.
      EnumFormatExport format = this.SelectedFormatExport.Valeur;

      if (format == EnumFormatExport.Texte || format == EnumFormatExport.Csv)
      {
        ExporterCsvOuTxt();
      }
      else if (format == EnumFormatExport.Excel)
      {
        ExporterExcel();
      }
      else
      {
        throw new InterneException(@"format");
      }
    }

    protected abstract void ExporterExcel();
    protected abstract void ExporterCsvOuTxt();

    public ICommand ActualiserCommand
    {
      get
      {
        return _ActualiserCommand ?? (_ActualiserCommand = new DelegateCommand(ActualiserExecute));
      }
    }

    /// <summary>
    /// Virtual so derived classes can add steps around the refresh; by default it only calls
    /// RafraichirValeurs.
    /// </summary>
    protected virtual void ActualiserExecute()
    {
      RafraichirValeurs();
    }

    #endregion Commands
    /// <summary>
    /// Quiet counterpart of CompterEnregistrementWorkerExecute, with no prompt, no task and no busy
    /// flag. The checks run in order: cached value, no rows (0), fully loaded rows (Count, cached),
    /// running ETL (failed result with a message), and finally a direct query. For example, 120
    /// fully loaded rows return 120, and later calls reuse the cached 120 until
    /// InitialiserNbreEnregistrement runs.
    /// </summary>
    protected RetourAvecErreur<int> GetValeurPourExport()
    {
      if (_MaxRows.HasValue)
      {
        return (RetourAvecErreur<int>)_MaxRows.Value;
      }

      // On est déjà dans un cas où il n'y a aucun enregistrement
      if (Enregistrements == null)
      {
        return (RetourAvecErreur<int>)0;
      }

      if (Enregistrements.IsComplete() == true)
      {
        _MaxRows = Enregistrements.Count;

        return (RetourAvecErreur<int>)_MaxRows.Value;
      }

      // L'etl est en cours, il est impossible de compter les enregistrements
      if (this.IsETLEnCours() == true)
      {
        return new RetourAvecErreur<int>(0, false, MyTranslation.FW.Traduction.rs_UnETLEstEnCoursVeuillezRenouvelerOperation);
      }

      // Runs on the calling thread, and its value is not stored in _MaxRows, so each call makes
      // the query again.
      return this.InterneGetValeur();
    }

    /// <summary>
    /// Interactive count using the same order of checks as GetValeurPourExport. It returns 0 and
    /// shows a message on ETL, failure or exception, and returns 0 silently on cancellation or when
    /// no rows exist; in those cases IsNombreLignesAJour is not set.
    /// </summary>
    private int CompterEnregistrementWorkerExecute()
    {
      try
      {
        if (this._MaxRows.HasValue == true)
        {
          IsNombreLignesAJour = true;
          return _MaxRows.Value;
        }
        else if (Enregistrements == null)
        {
          return 0;
        }

        // L'operation est plus rapide que le demarrage d'un worker
        if (Enregistrements.IsComplete() == true)
        {
          _MaxRows = Enregistrements.Count;
          IsNombreLignesAJour = true;

          return _MaxRows.Value;
        }
        // L'etl est en cours, il est impossible de compter les enregistrements
        else if (this.IsETLEnCours() == true)
        {
          Prompt.ShowInformation(MyTranslation.FW.Traduction.rs_UnETLEstEnCoursVeuillezRenouvelerOperation);
          return 0;
        }

        // Cancels any count already running, then starts the query on a pool thread.
        // calculerwithprogress blocks here, pumping UI messages, until the task has finished.
        this.IsLoading = true;
        _Cts?.Cancel();
        _Cts = new System.Threading.CancellationTokenSource();

        Task<RetourAvecErreur<int>> tache = Task.Run<RetourAvecErreur<int>>(InterneGetValeurEnTache);
        calculerwithprogress(tache, _Cts, MyTranslation.FW.Traduction.rs_CalculEnCours, MyTranslation.FW.Traduction.rs_CalculEnCours);

        // FormAttente receives this source, so a cancel from the wait window makes the method
        // return 0 even though the task has completed.
        if (_Cts.IsCancellationRequested == true)
        {
          return 0;
        }

        // Result is read only after the wait loop has ended. If the task faulted, reading Result
        // throws, and the catch below shows the exception.
        if (tache.Result.IsOperationReussie == false)
        {
          Prompt.ShowRetourAvecErreur(tache.Result, string.Empty);
          return 0;
        }

        _MaxRows = tache.Result.Retour;

        IsNombreLignesAJour = true;

        return _MaxRows.Value;
      }
      catch (Exception ex)
      {
        Prompt.ShowException(ex, true);

        return 0;
      }
      finally
      {
        WindowHelper.SetCursorNull();
        _Cts = null;
        this.IsLoading = false;
      }
    }

    /// <summary>
    /// Default count from the execution source. When called through counting, this runs on a pool
    /// thread.
    /// </summary>
    protected virtual RetourAvecErreur<int> InterneGetValeur()
    {
      return _ExecutionSource.NombreLignesZoom();
    }

    /// <summary>
    /// IsLoading is left true here and is cleared only by InterneRafraichirCompleted. The argument
    /// asks the derived class to rebuild the query.
    /// </summary>
    public void RafraichirValeurs()
    {
      try
      {
        if (this.IsETLEnCours() == true)
        {
          Prompt.ShowInformation(MyTranslation.FW.Traduction.rs_UnETLEstEnCoursVeuillezRenouvelerOperation);
          return;
        }

        IsLoading = true;

        InterneRafraichir(isGenererRequete: true);
      }
      catch (Exception ex)
      {
        // Errors thrown while starting the refresh are logged, then shown to the user.
        Journal.EcrireException(ex);
        Prompt.ShowException(ex, true);
      }
    }

    /// <summary>
    /// Clears the displayed count, the up-to-date flag and the cache; the constructor calls it.
    /// Without a call after the data changes, counting and export would reuse the old _MaxRows.
    /// </summary>
    protected void InitialiserNbreEnregistrement()
    {
      NombreEnregistrement = string.Empty;
      IsNombreLignesAJour = false;
      _MaxRows = null;
    }

    /// <summary>
    /// Has the shape of a BackgroundWorker RunWorkerCompleted handler. It first clears the busy
    /// flag, then shows a worker exception if there is one, and otherwise checks Result. Calculer
    /// and Finaliser run in that order, and only on success.
    /// </summary>
    protected void InterneRafraichirCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      IsLoading = false;

      if (e.Error != null)
      {
        Prompt.ShowException(e.Error, true);

        return;
      }

      if (Result.IsOperationReussie == false)
      {
        Prompt.ShowRetourAvecErreur(Result);
      }
      else
      {
        Calculer();
        Finaliser();
      }
    }

    protected abstract void InterneRafraichir(bool isGenererRequete);
    protected abstract bool IsETLEnCours();
    protected abstract void Calculer();
    protected abstract void Finaliser();
    internal void CloseConnection()
    {
      // Does nothing when no execution source was given.
      _ExecutionSource?.FermerConnexion();
    }

    #region Events
    /// <summary>
    /// Raised only through OnDemandeRafraichissementColonnes, with this view-model as sender and
    /// empty arguments.
    /// </summary>
    public event EventHandler DemandeRafraichissementColonnes;

    protected void OnDemandeRafraichissementColonnes()
    {
      DemandeRafraichissementColonnes?.Invoke(this, EventArgs.Empty);
    }

    #endregion Events

    #region Methods

    /// <summary>
    /// These getters are handed to the rules so that each Verifier call reads the current property
    /// value, not a copy taken at construction.
    /// </summary>
    private string RegleCaracEchappementGetValeur()
    {
      return CaracEchappement;
    }

    private string RegleSeparateurDecimaleGetValeur()
    {
      return SeparateurDecimal;
    }

    private string RegleSeparateurMillierGetValeur()
    {
      return SeparateurMillier;
    }

    private string RegleSeparateurDateGetValeur()
    {
      return SeparateurDate;
    }

    private string RegleFormatDateGetValeur()
    {
      return FormatDate;
    }

    /// <summary>
    /// Gives Task.Run a Func target that calls the virtual InterneGetValeur, so overrides are used
    /// in the background count.
    /// </summary>
    private RetourAvecErreur<int> InterneGetValeurEnTache()
    {
      return InterneGetValeur();
    }

    /// <summary>
    /// Waits on the UI thread by looping on DoEvents until the task completes, is cancelled or
    /// faults. A count that takes 2 seconds or less never shows a window.
    /// </summary>
    private void calculerwithprogress(Task<RetourAvecErreur<int>> p_task, System.Threading.CancellationTokenSource cts, string title, string message)
    {
      DateTime downloadStart = DateTime.Now;
      FormAttente wait = null;

      while (p_task.IsCompleted == false && p_task.IsCanceled == false && p_task.IsFaulted == false)
      {
        // The wait window is created at most once, after 2 seconds, and is given the cancellation
        // source.
        if (wait is null && (DateTime.Now - downloadStart) > new TimeSpan(0, 0, 0, 2))
        {
          wait = new FormAttente(cts, title, message);
          WindowManager.ShowWindow(wait, wait, true, false);
        }

        ThreadingHelper.DoEvents();
      }

      // The window is closed once the task has finished, whichever way it ended.
      if (wait is not null)
      { 
        WindowManager.CloseWindow(wait, true, true);
      }
    }
    #endregion Methods
  }
}
