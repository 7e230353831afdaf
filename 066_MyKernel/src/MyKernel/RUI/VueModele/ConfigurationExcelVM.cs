/*
 * Backs the configuration screen for reading a spreadsheet source in either listing or cross-table
 * mode. It holds the layout settings (sheet, cell range, header row, first imported row) inside
 * the model's StructureExcel. GenererDonnees runs on a worker thread and reads the rows through a
 * RequeteurClientExcel. ActualiserEnFonctionDeDonnees then builds the preview grid from those
 * rows. In cross-table mode the user flags cells in that grid as indicator, column-dimension,
 * row-dimension or greyed, and the flags are saved in four lists on the configuration. Changes to
 * the path or range clear the data, mark the preview stale and re-run the validation rules.
 */
using App.Views;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Service;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Dossier;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyKernel.BI.Moteur;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Requeteur;
using MyKernel.BI.Service.Requeteur.Interface;
using MyKernel.BI.Service.RPC.Client;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Commun.DataComponent;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.Commun.TableCroise;
using MyKernel.RUI.Helper;
using MyKernel.RUI.Service;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.Vue.Fenetres.Drive;
using MyKernel.RUI.Vue.Fenetres.Vue.ConfigurationFichier;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.WPF.Vue.WaitPopup;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.Helper;
using MyTableur.FW.FW.MyEnum;
using MyTableur.FW.FW.Struct;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace MyKernel.RUI.VueModele
{
    public sealed class ConfigurationExcelVM : ConfigurationFichierLocalBaseVM
    {
        #region Données membres

        /// <summary>
        /// Non-null only while GenererDonnees runs. The refresh command is enabled when it is null
        /// and the cancel command when it is not.
        /// </summary>
        private CancellationTokenSource _CancellationToken;

        /// <summary>
        /// Set when the user picks the automatic mode. The next GenererDonnees consumes it once to
        /// take the listing/cross-table layout detected by the requeteur.
        /// </summary>
        private bool _ShowFormListingOuTableauCroise;

        /// <summary>
        /// Row offset returned by the last GetDonnees. It is added to grid row indexes to show
        /// sheet row numbers and to build the suggested indicator's address.
        /// </summary>
        private int _DecallageLigne;

        /// <summary>
        /// Number of trailing columns (NombreChampZone) in each returned row that are kept out of
        /// the column headers and out of the cross-table grid.
        /// </summary>
        private int _NbCols;

        /// <summary>
        /// Lazily cached cast of the model's StructureFichier; reach it through
        /// ModeleFichierConfig.
        /// </summary>
        private StructureExcel _ModeleFichierConfig;

        /// <summary>
        /// Rule checking that the chosen sheet or zone exists. It is registered in Regles by the
        /// constructor and re-verified after every path, sheet or range change.
        /// </summary>
        private readonly ZoneExiste ZoneExisteRegle;

        /// <summary>
        /// Grid elements handed in from outside through SetTableauExcelData. DefinirIndicateur
        /// toggles these elements.
        /// </summary>
        private List<DataGridElementVM> _TableauExcelData;

        /// <summary>
        /// Property names computed once from lambdas so OnPropertyChanged gets the exact member
        /// name.
        /// </summary>
        private static readonly string _PROP_CheminCellules =
        ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout(p => p.CheminCellules);

        private static readonly string _PROP_IsForcerCalculFormule =
        ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout(p => p.IsForcerCalculFormule);

        private static readonly string _PROP_IsModeListing =
            ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout(p => p.IsModeListing);

        private static readonly string _PROP_IsModeTableauCroise =
            ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout(p => p.IsModeTableauCroise);

        private static readonly string _PROP_IsEntete =
        ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout(p => p.IsEntete);

        private static readonly string _PROP_NoLigneEntete =
        ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout(p => p.NoLigneEntete);

        private static readonly string _PROP_NoPremiereLigneImportation =
        ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout(p => p.NoPremiereLigneImportation);

        /// <summary>
        /// Lowest row allowed for NoPremiereLigneImportation: one past the header row when a header
        /// is used, otherwise 1.
        /// </summary>
        private int _MinNoPremiereLigneImportation;
        private static readonly string _PROP_MinNoPremiereLigneImportation =
        ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout(p => p.MinNoPremiereLigneImportation);

        private static readonly string _PROP_TableauExcel =
        ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout(p => p.TableauExcel);

        private static readonly string _PROP_IsSelectedCellIndicateur =
        ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout(p => p.IsSelectedCellIndicateur);

        private static readonly string _PROP_IsCanSelectedCellindicateur =
        ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout(p => p.IsCanSelectedCellindicateur);

        private bool _IsSelectedCellIndicateur;

        private bool _IsCanSelectedCellIndicateur;

        /// <summary>
        /// Rows of the cross-table preview. Cells are addressed as TableauExcel[y][x], with y as
        /// the row and x as the column.
        /// </summary>
        private List<GridRow> _TableauExcel = new();
        private static readonly string _PROP_EnteteColonne =
        ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout((ConfigurationExcelVM p) => p.EnteteColonne);

        private static readonly string _PROP_NumeroFeuille =
        ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout((ConfigurationExcelVM p) => p.NumeroFeuille);

        /// <summary>
        /// Column letters shown above the preview. GenererDonnees refills the list in place, so
        /// bindings keep the same instance.
        /// </summary>
        private readonly List<string> _EnteteColonne;
        /// <summary>
        /// Sheets and named zones found in the workbook, each tagged with the sheets or zones
        /// category for the combo box.
        /// </summary>
        private readonly MyObservableCollectionSimple<NommableCategorisedZoneVM> _FeuillesEtZones;
        /// <summary>
        /// Liste des numéros de feuilles en partant de 1.
        /// </summary>
        private readonly MyObservableCollectionSimple<int> _NumerosFeuille;
        private static readonly string _PROP_IsZoneDropDownOpen =
        ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout(p => p.IsZoneDropDownOpen);

        private bool _IsZoneDropDownOpen;

        private static readonly string _PROP_LibelleIndicateurToggle =
        ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout(p => p.LibelleIndicateurToggle);

        /// <summary>
        /// Choices for how data is selected. SelectedDonnees looks up the entry matching the
        /// configuration's SelectionDonnee.
        /// </summary>
        private readonly MyObservableNommableValeurCollection<EnumSelectionDonnee> _SelectionDonnees;

        private static readonly string _PROP_SelectedDonnees =
        ReflexionHelper<ConfigurationExcelVM>.GetNomMembreAvecAjout(p => p.SelectedDonnees);

        private ICommand _ChercherDossierCommand;

        private ICommand _SelectionnerPlageCommand;

        private ICommand _DefinirIndicateurCommand;

        private ICommand _ActualiserApercuCommand;

        private ICommand _AnnulerActualisationCommand;

        private IAsyncCommand _RafraichirZoneCommand;
        /// <summary>
        /// Records a refresh request that arrived while other work was running. FinCallBack replays
        /// it once that work finishes.
        /// </summary>
        private bool _IsCliqueSurBoutonRafraichirZonePendantActualisation;

        #endregion

        #region Constructeur

        /// <summary>
        /// Builds the view model around an existing file model. The sheet list starts with only the
        /// saved sheet number until the workbook's sheets are fetched.
        /// </summary>
        public ConfigurationExcelVM(ModeleFichier modele, SelecteurMultiple<ChampBaseLocalBaseVM> selecteurChampDestination, SelecteurMultiple<ChampSourceVM> selecteurChampSource, PersistanceMySystemClientLecture persistance, MyTranslation.FW.MyEnum.EnumLangue langueParDefaut, ConfigurationServeur configurationMySystem, Projet projet, bool isCreation, bool isVerrouilled)
            : base(modele, selecteurChampDestination, selecteurChampSource, persistance, langueParDefaut, configurationMySystem, projet, isCreation, isVerrouilled)
        {
            // The labels come from each enum value's GetLibelle.
            _SelectionDonnees = new MyObservableNommableValeurCollection<EnumSelectionDonnee>(EnumSelectionDonneeHelper.GetChoix(), e => e.GetLibelle());
            _FeuillesEtZones = new MyObservableCollectionSimple<NommableCategorisedZoneVM>();
            // Seeded with the current sheet so the combo has a value before any workbook is read.
            // Because NumeroFeuille's setter rejects values above NumerosFeuille.Count, only 1 is
            // accepted until the list is refilled.
            _NumerosFeuille = new MyObservableCollectionSimple<int>
            {
                NumeroFeuille
            };

            _EnteteColonne = new List<string>();
            // Same rule as the IsEntete setter, applied without raising notifications. For
            // example, header row 3 gives a minimum of 4.
            if (IsEntete)
                _MinNoPremiereLigneImportation = NoLigneEntete + 1;
            else
                _MinNoPremiereLigneImportation = 1;

            // The rule is given RafraichirZoneCanExecute, the same test that gates zone refreshes.
            ZoneExisteRegle = new ZoneExiste(this, RafraichirZoneCanExecute);
            this.Regles.Add(ZoneExisteRegle);

            // Reset last so that a freshly built view model starts unmodified.
            HasModifications = false;
        }

        #endregion
        #region Propriétés calculées

        /// <summary>
        /// The ??= caches the cast on first access, so later reads reuse the same StructureExcel
        /// instance.
        /// </summary>
        private StructureExcel ModeleFichierConfig => _ModeleFichierConfig ??= (StructureExcel)ModeleFichier.Configuration.StructureFichier;

        public ZoneExiste ZoneExiste => ZoneExisteRegle;

        /// <summary>
        /// Range or zone name to import. A string containing '!' is split by GenererDonnees to get
        /// its sheet name.
        /// </summary>
        public string CheminCellules
        {
            get => ModeleFichierConfig.CheminCellules;
            set
            {
                ModeleFichierConfig.CheminCellules = value;
                this.HasModifications = true;
                IsApercuAJour = false;
                // The old data no longer matches the new range, so it is dropped and the preview
                // must be regenerated.
                SetData(null);
                OnPropertyChanged(_PROP_CheminCellules);
                // Re-checks the file, consolidation and zone rules, since a new range can make the
                // zone rule pass or fail.
                RegleZoneExisteVerifier();
            }
        }

        internal List<DataGridElementVM> GetGridElements() => _TableauExcelData;

        internal void SetTableauExcelData(List<DataGridElementVM> value) => _TableauExcelData = value;

        /// <summary>
        /// Asks the user for listing, cross-table or automatic layout. Closing the window without a
        /// choice (null) counts as automatic.
        /// </summary>
        internal void AfficherChoixMode()
        {
            // Cleared first so that only the automatic branch arms detection for the next
            // GenererDonnees.
            _ShowFormListingOuTableauCroise = false;
            var fenetreChoixMode = new ModeChoiceWindow();
            WindowManager.ShowWindow(fenetreChoixMode);
            switch (fenetreChoixMode.GetModeChoice())
            {
                case null:
                case ModeChoice.Automatique:
                    ChoisirModeAutomatique();
                    break;
                case ModeChoice.TableauCroise:
                    ChoisirModeTableauCroise();
                    break;
                case ModeChoice.Listing:
                    ChoisirModeListing();
                    break;
                default:
                    // Raised for any enum value not handled above.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ChoisirModeListing()
        {
            IsModeListing = true;
            IsModeTableauCroise = false;
        }

        private void ChoisirModeTableauCroise()
        {
            IsModeTableauCroise = true;
            IsModeListing = false;
        }

        /// <summary>
        /// Both setters write the single IsModeListing flag. The trace is:
        /// IsModeTableauCroise=false stores true, then IsModeListing=false stores false. The stored
        /// state is therefore cross-table until GenererDonnees overwrites it with the detected
        /// layout.
        /// </summary>
        private void ChoisirModeAutomatique()
        {
            _ShowFormListingOuTableauCroise = true;
            IsModeTableauCroise = false;
            IsModeListing = false;
        }

        /// <summary>
        /// Forwarded to the configuration. Changing it only marks the model modified and the
        /// preview stale.
        /// </summary>
        public bool IsForcerCalculFormule
        {
            get => this.ModeleFichierConfig.IsForcerCalculFormule;
            set
            {
                this.ModeleFichierConfig.IsForcerCalculFormule = value;
                OnPropertyChanged(_PROP_IsForcerCalculFormule);
                HasModifications = true;
                IsApercuAJour = false;
            }
        }

        /// <summary>
        /// Listing and cross-table share one stored boolean. Turning either on clears all cell
        /// flags through Reinitialiser.
        /// </summary>
        public bool IsModeListing
        {
            get => this.ModeleFichierConfig.IsModeListing;
            private set
            {
                this.ModeleFichierConfig.IsModeListing = value;
                if (value)
                {
                    // The nested setter receives false, so it stores !false = true, leaves the
                    // flag as set here, and does not recurse back.
                    IsModeTableauCroise = false;
                    Reinitialiser();
                }
                OnPropertyChanged(_PROP_IsModeListing);
                HasModifications = true;
                IsApercuAJour = false;
            }
        }

        /// <summary>
        /// Always the negation of IsModeListing, read from the same stored flag.
        /// </summary>
        public bool IsModeTableauCroise
        {
            get => !ModeleFichierConfig.IsModeListing;
            private set
            {
                ModeleFichierConfig.IsModeListing = !value;
                if (value)
                {
                    // Receives false, so it stores false without calling IsModeTableauCroise
                    // again.
                    IsModeListing = false;
                    Reinitialiser();
                }
                OnPropertyChanged(_PROP_IsModeTableauCroise);
                HasModifications = true;
                IsApercuAJour = false;
            }
        }

        /// <summary>
        /// Reports a header only in listing mode. The stored IsEntete is kept as is, so switching
        /// back to listing restores it.
        /// </summary>
        public override bool IsEntete
        {
            get => IsModeListing && this.ModeleFichierConfig.IsEntete;
            set
            {
                // Compares against the stored value rather than the getter, so toggling in
                // cross-table mode is still saved.
                if (this.ModeleFichierConfig.IsEntete == value) return;
                this.ModeleFichierConfig.IsEntete = value;
                OnPropertyChanged(_PROP_IsEntete);
                if (value)
                {
                    // Raising the minimum can itself push NoPremiereLigneImportation up through
                    // the MinNoPremiereLigneImportation setter. The next check handles the case
                    // where the first row still sits on or above the header.
                    MinNoPremiereLigneImportation = NoLigneEntete + 1;
                    if (NoPremiereLigneImportation <= NoLigneEntete)
                        NoPremiereLigneImportation = MinNoPremiereLigneImportation;
                }
                else
                    MinNoPremiereLigneImportation = 1;

                HasModifications = true;
                IsApercuAJour = false;
            }
        }

        /// <summary>
        /// Header row number in the sheet. Each change moves the import minimum to the row after
        /// it, e.g. 5 gives 6.
        /// </summary>
        public int NoLigneEntete
        {
            get => this.ModeleFichierConfig.NoLigneEntete;
            set
            {
                if (NoLigneEntete == value) return;
                HasModifications = true;
                this.ModeleFichierConfig.NoLigneEntete = value;
                OnPropertyChanged(_PROP_NoLigneEntete);
                MinNoPremiereLigneImportation = value + 1;
                IsApercuAJour = false;
            }
        }

        public int NoPremiereLigneImportation
        {
            get
            {
                // Reads the configuration directly. Outside listing mode every row is imported, so
                // the getter reports 1 whatever is stored.
                var c = (StructureExcel)ModeleFichier.Configuration.StructureFichier;
                if (c.IsModeListing)
                    return c.NoPremiereLigneImportation;
                return 1;
            }
            set
            {
                // Because the getter returns 1 in cross-table mode, setting 1 there is ignored.
                if (NoPremiereLigneImportation == value) return;
                HasModifications = true;
                this.ModeleFichierConfig.NoPremiereLigneImportation = value;
                OnPropertyChanged(_PROP_NoPremiereLigneImportation);
                IsApercuAJour = false;
            }
        }

        /// <summary>
        /// Lower bound for the first imported row. Raising it pulls NoPremiereLigneImportation up
        /// with it, but lowering it leaves the current row unchanged.
        /// </summary>
        public int MinNoPremiereLigneImportation
        {
            get => _MinNoPremiereLigneImportation;
            private set
            {
                if (MinNoPremiereLigneImportation == value) return;
                _MinNoPremiereLigneImportation = value;
                OnPropertyChanged(_PROP_MinNoPremiereLigneImportation);

                // Example: with the first row at 2 and the minimum raised to 4, the first row
                // becomes 4.
                if (NoPremiereLigneImportation < value)
                    NoPremiereLigneImportation = MinNoPremiereLigneImportation;
            }
        }

        public List<GridRow> TableauExcel
        {
            get => _TableauExcel;
            private set
            {
                _TableauExcel = value;
                OnPropertyChanged(_PROP_TableauExcel);
            }
        }

        /// <summary>
        /// Changing it also re-notifies LibelleIndicateurToggle, whose text depends on this flag.
        /// </summary>
        public bool IsSelectedCellIndicateur
        {
            get => _IsSelectedCellIndicateur;
            set
            {
                _IsSelectedCellIndicateur = value;
                OnPropertyChanged(_PROP_IsSelectedCellIndicateur);
                OnPropertyChanged(_PROP_LibelleIndicateurToggle);
            }
        }

        public bool IsCanSelectedCellindicateur
        {
            get => _IsCanSelectedCellIndicateur;
            set
            {
                _IsCanSelectedCellIndicateur = value;
                OnPropertyChanged(_PROP_IsCanSelectedCellindicateur);
            }
        }

        /// <summary>
        /// True when reading from an already running spreadsheet instance instead of a file. This
        /// disables file-based checks and the folder browser.
        /// </summary>
        public bool IsInstanceEnCours => ModeleFichierConfig.IsInstanceEnCours;

        public List<string> EnteteColonne => _EnteteColonne;

        public MyObservableCollectionSimple<NommableCategorisedZoneVM> FeuillesEtZones => _FeuillesEtZones;

        /// <summary>
        /// Returns the Valeur of the first sheet or zone whose name equals CheminCellules, or null
        /// when none matches.
        /// </summary>
        private Zone? GetZone()
        {
            if (FeuillesEtZones.Any(FindZoneName))
            {
                var feuilleOuZone = FeuillesEtZones.First(FindZoneForCombo);
                return feuilleOuZone.Valeur;
            }
            return null;
        }

        public MyObservableCollectionSimple<int> NumerosFeuille => _NumerosFeuille;

        /// <summary>
        /// Sheet number starting at 1. Any value outside 1..NumerosFeuille.Count is ignored without
        /// notification.
        /// </summary>
        public int NumeroFeuille
        {
            get => ModeleFichierConfig.NumeroFeuille;
            set
            {
                if (value <= 0 || value > NumerosFeuille.Count) return;

                ModeleFichierConfig.NumeroFeuille = value;
                HasModifications = true;
                IsApercuAJour = false;
                // A different sheet invalidates the loaded data, as in CheminCellules.
                SetData(null);

                OnPropertyChanged(_PROP_NumeroFeuille);
                RegleZoneExisteVerifier();
            }
        }

        public bool IsZoneDropDownOpen
        {
            get => _IsZoneDropDownOpen;
            set
            {
                _IsZoneDropDownOpen = value;
                OnPropertyChanged(_PROP_IsZoneDropDownOpen);
            }
        }

        /// <summary>
        /// Button text toggles between defining an indicator and removing it.
        /// </summary>
        public string LibelleIndicateurToggle
        {
            get
            {
                if (!IsSelectedCellIndicateur)
                    return Traduction.rs_DefinirCommeIndicateur;
                return Traduction.rs_SupprimerIndicateur;
            }
        }

        public MyObservableNommableValeurCollection<EnumSelectionDonnee> SelectionDonnees => _SelectionDonnees;

        /// <summary>
        /// First throws if no choice matches the stored SelectionDonnee.
        /// </summary>
        public NommableValeurVM<EnumSelectionDonnee> SelectedDonnees
        {
            get => SelectionDonnees.First(VerifierSelectedDonnees);
            set
            {
                // Switching the selection kind resets the range and sheet first. Each of those
                // setters marks the data stale and re-runs the rules before the new kind is
                // stored.
                CheminCellules = string.Empty;
                NumeroFeuille = 1;
                ModeleFichierConfig.SelectionDonnee = value.Valeur;

                // Rules are checked again after the new kind is stored, because the zone check
                // depends on it.
                GetRegleExistanceFichier().Verifier();
                ZoneExiste.Verifier();

                OnPropertyChanged(_PROP_SelectedDonnees);
            }
        }
        #endregion Propriétés calculées

        #region Commandes

        /// <summary>
        /// Available unless reading from a running instance, which has no file to browse for.
        /// </summary>
        public ICommand ChercherDossierCommand
            => _ChercherDossierCommand ??= new DelegateCommand(
                   async () => await ChercherDossier(), () => !IsInstanceEnCours);

        /// <summary>
        /// For a local source, opens a folder or file picker starting near the current path.
        /// Otherwise it gets a drive token and shows the drive explorer.
        /// </summary>
        private async Task ChercherDossier()
        {
            if (SelectedSourceDeFichier.Valeur == EnumSourceFichier.Local)
            {
                // The start folder is the file's folder if the path is an existing file, the path
                // itself if it is an existing folder, and empty otherwise.
                var dossier = string.Empty;
                if (!CheminFichier.IsVide())
                    if (FileHelper.IsFichierExiste(CheminFichier.GetPath()))
                        dossier = PathHelper.GetNomDossier(CheminFichier.GetPath());
                    else if (DirectoryHelper.IsDossierExiste(CheminFichier.GetPath()))
                        dossier = CheminFichier.GetPath();


                // In consolidation mode the source is a folder, so only a folder is chosen.
                if (IsConsoFichiers)
                {
                    if (Prompt.ShowFolderBrowserDialog(Traduction.rs_ChoixDossier, out var folder, dossier) != EnumDialogResult.Ok) return;
                    CheminFichierAAfficher = folder;
                    return;
                }

                var filtreExcel = FichierExcelHelper.FiltreExcel;
                if (Prompt.ShowOpenFileDialog(Traduction.rs_ChoixFichier, @"MyFile.Xmf", filtreExcel, true, out var fichier, dossier) != EnumDialogResult.Ok) return;
                CheminFichierAAfficher = fichier;
            }
            else
            {
                // A failed token request shows the error and leaves the path unchanged.
                var retTokenDrive = await DriveHelper();
                if (!retTokenDrive.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retTokenDrive);
                    return;
                }
                var driveVm = new ExplorateurDriveVM(retTokenDrive.Retour, ExplorateurBaseVM.EnumTypeFiltre.Excel,
                    new MyPath(
                        SelectionOneDrive.SelectedDrive.Valeur.TypeDeDrive.ToIdentificationFichier(),
                        @"MyFile.Xmf"));

                // Only a confirmed explorer dialog replaces CheminFichier, with the explorer's
                // bound object.
                if (WindowManager.ShowWindow(new FormExplorateur(driveVm), driveVm))
                    CheminFichier = driveVm.ObjetBinded;
            }
        }

        /// <summary>
        /// Opens the workbook, shows it and lets the user pick a range or named zone. The chosen
        /// name or address becomes CheminCellules.
        /// </summary>
        public ICommand SelectionnerPlageCommand
            => _SelectionnerPlageCommand ??= new DelegateCommand(
                () =>
                {
                    WindowHelper.SetCursorWait();
                    try
                    {
                        // The using disposes the spreadsheet handle on every path, including the
                        // early return on error.
                        using var tableurDocument =
                            GetTableurConsole(TableurRUI.TableurPourExecution);
                        if (!tableurDocument.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(tableurDocument);
                            return;
                        }

                        tableurDocument.Retour.AfficherTableur();
                        // The current range is passed so the form opens on it.
                        var formPlageExcel = new FormPlageExcel(tableurDocument.Retour, CheminCellules, false);
                        tableurDocument.Retour.SetFocus();
                        // A selected named zone stores its name, otherwise the raw range text is
                        // stored.
                        if (WindowManager.ShowWindow(formPlageExcel))
                            CheminCellules = formPlageExcel.SelectedZone != null
                                                 ? formPlageExcel.SelectedZone.Valeur.Nom
                                                 : formPlageExcel.Plage;
                    }
                    finally
                    {
                        // Restored in finally so a failure does not leave the wait cursor on.
                        WindowHelper.SetCursorNull();
                    }

                    // Reactivates the newest application window, since the spreadsheet window had
                    // the focus.
                    Application.Current.Windows[Application.Current.Windows.Count - 1]?.Activate();
                    IsApercuAJour = false;
                },
                    () =>
                    {
                        // Disabled for IsZalralinData sources. Always allowed for a running
                        // instance. Otherwise it needs a path whose file and consolidation rules
                        // pass.
                        if (IsZalralinData)
                            return false;
                        if (IsInstanceEnCours)
                            return true;
                        return !CheminFichier.IsVide() && RegleFichierExiste.IsRespected && RegleConsoFichierExiste.IsRespected;
                    }
                    );

        /// <summary>
        /// Chooses how to reach the workbook: attach to a running visible instance without
        /// recalculation, open the first file matching the consolidation mask, or open the
        /// configured file.
        /// </summary>
        private MyException.FW.Classe.RetourAvecErreurDisposable<TableurBase> GetTableurConsole(EnumTableur tableur)
        {
            if (IsInstanceEnCours)
                return FabriqueTableur.SeConnecter(tableur, EnumFiger.Aucun, isVisible: true, isCalculerFormules: false);
            if (IsConsoFichiers)
            {
                // With consolidation, the first file the mask enumerates serves as the sample
                // workbook.
                var file = DirectoryHelper.EnumererFichiers(CheminFichier.GetPath(false), false, MasqueConsoFichiers).First();
                return FabriqueTableur.OuvrirClasseur(tableur, file, true, true, EnumFiger.Aucun, false);
            }
            return FabriqueTableur.OuvrirClasseur(tableur, CheminFichier.GetPath(true), true, true, EnumFiger.Aucun, false);
        }

        /// <summary>
        /// Always enabled. The work happens on the elements from GetGridElements.
        /// </summary>
        public ICommand DefinirIndicateurCommand
            => _DefinirIndicateurCommand ??= new DelegateCommand(
                DefinirIndicateur,
                () => true
                    );

        /// <summary>
        /// Toggles the indicator flag on every non-greyed grid element. When this creates the very
        /// first indicator, dimension flags are suggested above and to the left of it.
        /// </summary>
        private void DefinirIndicateur()
        {
            WindowHelper.SetCursorWait();

            try
            {
                // Captured before toggling, so suggestions are made only when the list goes from
                // empty to exactly one indicator.
                var hasAucunIndicateur = ModeleFichierConfig.CellulesFlagIndicateur.Count == 0;
                foreach (var dataGridElementVM in GetGridElements())
                    if (!dataGridElementVM.IsGrised)
                    {
                        // Cells already flagged as indicators go back to none, and all others
                        // become indicators.
                        DefinirFlagCellule(dataGridElementVM, dataGridElementVM.IsIndicateur ? EnumFlagExcel.Aucun : EnumFlagExcel.Indicateur);
                        if (dataGridElementVM.IsIndicateur && hasAucunIndicateur && ModeleFichierConfig.CellulesFlagIndicateur.Count == 1)
                            DefinirFlagSuggeréAuto(dataGridElementVM.GetPoint().Y, dataGridElementVM.GetPoint().X);
                    }

                // The requeteur is rebuilt because the flag set it uses has changed.
                InitialiserRequete();

                OnPropertyChanged(_PROP_IsSelectedCellIndicateur);
            }
            finally
            {
                WindowHelper.SetCursorNull();
            }
        }

        /// <summary>
        /// Enabled only when no generation is running.
        /// </summary>
        public ICommand ActualiserApercuCommand
            => _ActualiserApercuCommand ??= new DelegateCommand(
                   ActualiserApercu,
                   () => _CancellationToken == null
                                 );

        private void ActualiserApercu() => ActualiserAsync(true);

        /// <summary>
        /// Regenerates the data on a worker thread, then rebuilds the preview on return. Callers do
        /// not await it, because the method is async void.
        /// </summary>
        internal override async void ActualiserAsync(bool isReinitialiser)
        {
            WindowHelper.SetCursorWait();
            try
            {
                IsTravailEnCours = true;
                LibelleTravauxEnCours = Traduction.rs_ActualisationEnCours;
                IsApercuAJour = false;
                // Pumps pending UI messages so the busy label and cursor show before the work
                // starts.
                ThreadingHelper.DoEvents();

                // Any earlier generation is cancelled before a new token replaces it.
                _CancellationToken?.Cancel();
                TableauExcel ??= new List<GridRow>();

                _CancellationToken = new CancellationTokenSource();
                // GenererDonnees gets the whole source so it can poll IsCancellationRequested row
                // by row.
                var retGenererDonnees = await Task.Run(() => GenererDonnees(_CancellationToken), _CancellationToken.Token);
                // Cleared at once so the refresh command is enabled again and the cancel command
                // disabled.
                _CancellationToken = null;

                // GenererDonnees may have changed the mode during automatic detection, so the mode
                // bindings and column headers are refreshed.
                OnPropertyChanged(_PROP_IsModeListing);
                OnPropertyChanged(_PROP_IsModeTableauCroise);
                OnPropertyChanged(_PROP_EnteteColonne);

                if (!retGenererDonnees.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retGenererDonnees);
                    return;
                }
                ActualiserEnFonctionDeDonnees(isReinitialiser);
            }
            finally
            {
                // Busy state and cursor are reset even when generation fails or throws.
                IsTravailEnCours = false;
                LibelleTravauxEnCours = string.Empty;
                WindowHelper.SetCursorNull();
            }
        }

        /// <summary>
        /// Cancelling only raises the flag. GenererDonnees then stops at its next row, clears the
        /// data and reports success.
        /// </summary>
        public ICommand AnnulerActualisationCommand
            => _AnnulerActualisationCommand ??= new DelegateCommand(
                   () => _CancellationToken?.Cancel(),
                   () => _CancellationToken != null
                                 );


        public IAsyncCommand RafraichirZoneCommand => _RafraichirZoneCommand ??= new DelegateCommandAsync(RafraichirZone, RafraichirZoneCanExecute);

        private async Task RafraichirZone(CancellationToken arg)
        {
            await RecupererZoneAsync(false);
        }

        /// <summary>
        /// A running instance can always be queried. Otherwise a path and passing file and
        /// consolidation rules are needed.
        /// </summary>
        private bool RafraichirZoneCanExecute()
        {
            if (IsInstanceEnCours)
                return true;
            return !CheminFichier.IsVide() && RegleFichierExiste.IsRespected && RegleConsoFichierExiste.IsRespected;
        }

        /// <summary>
        /// Fetches the workbook's sheets and named zones off the UI thread and refreshes the combo.
        /// A call made while busy is queued and replayed after the current work.
        /// </summary>
        public async Task RecupererZoneAsync(bool isOuvrirComboEnFin)
        {
            // Runs on a worker thread. It sets the busy state and rebuilds the requeteur, then
            // returns the zones together with the open-combo flag so the callback knows whether to
            // open the drop-down.
            RetourAvecErreur<Tuple<bool, List<Zone>>> GetFeuillesEtZonesSynchrone(bool isOuvrirComboEnFin)
            {
                try
                {
                    // Re-checked on the worker thread in case other work started after the
                    // caller's test. In that case it returns at once without querying.
                    if (IsTravailEnCours)
                        return new RetourAvecErreur<Tuple<bool, List<Zone>>>(null, false, true);
                    LibelleTravauxEnCours = Traduction.rs_RafraichirZone;
                    IsTravailEnCours = true;
                    var ret = InitialiserRequete();
                    if (!ret.IsOperationReussie)
                        return new RetourAvecErreur<Tuple<bool, List<Zone>>>(ret);

                    // The cast relies on InitialiserRequete having just created a
                    // RequeteurClientExcel.
                    var feuillesEtZonesRet = ((RequeteurClientExcel)_Requeteur).GetFeuillesEtZones(false);
                    if (!feuillesEtZonesRet.IsOperationReussie)
                        return new RetourAvecErreur<Tuple<bool, List<Zone>>>(feuillesEtZonesRet);

                    return RetourAvecErreurHelper.Create(Tuple.Create(isOuvrirComboEnFin, feuillesEtZonesRet.Retour));

                }
                catch (Exception ex)
                {
                    // Exceptions are turned into a failed result for the callback instead of
                    // escaping the task.
                    return new RetourAvecErreur<Tuple<bool, List<Zone>>>(ex);
                }
            }

            // Runs after the worker returns. It clears the busy state, then replays a queued
            // request, reports an error or applies the new zone list.
            async Task FinCallBack(IRetourAvecErreur<Tuple<bool, List<Zone>>> retFeuillesEtZones)
            {
                IsTravailEnCours = false;

                if (retFeuillesEtZones.IsAnnuled)
                    return;

                // A refresh clicked during the work takes precedence. The fetch is re-run, keeping
                // the returned open-combo flag, or this call's flag if no result came back.
                if (_IsCliqueSurBoutonRafraichirZonePendantActualisation)
                {
                    _IsCliqueSurBoutonRafraichirZonePendantActualisation = false;
                    await RecupererZoneAsync(retFeuillesEtZones.Retour?.Item1 ?? isOuvrirComboEnFin);
                    return;
                }

                if (!retFeuillesEtZones.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retFeuillesEtZones);
                    return;
                }
                MettreAJourEtatFeuilleEtZones(retFeuillesEtZones.Retour.Item2);

                if (retFeuillesEtZones.Retour.Item1)
                    IsZoneDropDownOpen = true;

                // New zones can change which commands are enabled.
                CommandHelper.MettreAJourCanExecute();
            }

            // While busy, the request is only noted, and FinCallBack replays it.
            if (IsTravailEnCours)
            {
                _IsCliqueSurBoutonRafraichirZonePendantActualisation = true;
                return;
            }
            if (!RafraichirZoneCanExecute())
                return;

            var retFeuillesEtZones = await Task.Run(() => GetFeuillesEtZonesSynchrone(isOuvrirComboEnFin));
            await FinCallBack(retFeuillesEtZones);
        }

        /// <summary>
        /// Replaces the sheet and zone list only when it differs, compared with ZoneComparer in
        /// both directions, so an unchanged list keeps its current items. The zone rule is always
        /// re-checked.
        /// </summary>
        private void MettreAJourEtatFeuilleEtZones(List<MyTableur.FW.FW.Struct.Zone> zonesAChercher)
        {
            if (zonesAChercher.Except(FeuillesEtZones.Select(e => e.Valeur), new ZoneComparer()).Any()
                || FeuillesEtZones.Select(e => e.Valeur).Except(zonesAChercher, new ZoneComparer()).Any())
            {
                // Collection edits go through the dispatcher because this method is also called
                // from worker threads.
                MyAppDispatcherHelper.Invoquer(FeuillesEtZones.Clear);
                MyAppDispatcherHelper.Invoquer(() =>
                {
                    foreach (var e in zonesAChercher)
                        if (e.IsFeuille)
                            FeuillesEtZones.Add(new NommableCategorisedZoneVM(e, Traduction.rs_FEUILLES, zone => zone.Nom, null));
                        else
                            FeuillesEtZones.Add(new NommableCategorisedZoneVM(e, Traduction.rs_ZONES, zone => zone.Nom, null));
                });
                MyAppDispatcherHelper.Invoquer(() => NumerosFeuille.Clear());
                // Numbers 1..n are rebuilt from the sheet entries only. For example, two sheets
                // and one named zone give [1, 2].
                MyAppDispatcherHelper.Invoquer(() =>
                {
                    var nbFeuilles = FeuillesEtZones.Count(e => e.Categorie == Traduction.rs_FEUILLES);
                    for (var i = 1; i <= nbFeuilles; i++)
                        NumerosFeuille.Add(i);
                });
                // The clamp step brings NumeroFeuille back to the last listed sheet.
                if (NumeroFeuille > NumerosFeuille.Count)
                    MyAppDispatcherHelper.Invoquer(() => NumeroFeuille = NumerosFeuille.Count);
            }

            // Runs even when nothing changed, since the current range may now match or stop
            // matching a listed zone.
            RegleZoneExisteVerifier();
        }

        /// <summary>
        /// Clears both the decrossed preview and the cross-table grid.
        /// </summary>
        protected override void ViderLesApercus()
        {
            Visualisation.Clear();
            TableauExcel.Clear();
        }

        /// <summary>
        /// Rebuilds the requeteur and its file manager from the current configuration and returns
        /// the result of preparing the request. Exceptions come back as a failed result.
        /// </summary>
        internal override MyException.FW.Interface.IRetourAvecErreur InitialiserRequete()
        {
            try
            {
                var ret = base.InitialiserRequete();
                if (!ret.IsOperationReussie) return ret;

                // The server configuration is passed only when file existence is checked on the
                // server. Otherwise the requeteur gets null.
                var cs = IsVerifierExistanceFichierSurServeur() ? _ConfigurationMySystem : null;
                _Requeteur = new RequeteurClientExcel(cs, ModeleFichier.GetTimeOut());

                // A local source uses the configured path. A drive source uses the drive token
                // pair.
                if (SelectedSourceDeFichier.Valeur == EnumSourceFichier.Local)
                {
                    Gestionnaire.InitialiserLocal(new ManagerCheminFichier(ModeleFichier.Configuration));
                }
                else
                {
                    var (item1, item2) = GetTokenDrive();
                    Gestionnaire.InitialiserOneDrive(ModeleFichier.Configuration, item1, item2);
                }

                IdentifiantConnexion identifiantConnexion = null;
                // Connection credentials from the project are attached only when not uploading to
                // the server and the local access path is absolute.
                if (!IsUploadServeur)
                    if (ModeleFichier.Configuration.AccesFichier is AccesLocal c &&
                         !c.IsCheminFichierRelatif())
                        identifiantConnexion = ModeleFichier.GetProjet()?.IdentifiantConnexion;

                // An empty field list is passed because only the layout is being configured here.
                var param = new ParametreRequeteurExcel(identifiantConnexion,
                            ModeleFichier,
                            new List<Champ>(),
                            Gestionnaire);
                return _Requeteur.InitialiserRequetePourConfiguration(param);
            }
            catch (Exception e)
            {
                return new RetourAvecErreur(e);
            }
        }

        /// <summary>
        /// In cross-table mode the preview step counts as finished only once at least one indicator
        /// cell is flagged.
        /// </summary>
        internal override bool IsEtapeTerminee(EnumEtapeConfigurationFichier value)
        {
            if (!base.IsEtapeTerminee(value)) return false;
            if (value == EnumEtapeConfigurationFichier.ApercuFichier && !IsModeListing && ModeleFichierConfig.CellulesFlagIndicateur.Count < 1)
                return false;
            return true;
        }

        private bool FindZoneName(NommableCategorisedZoneVM e) => e.Nom == CheminCellules;

        private bool FindZoneForCombo(NommableCategorisedZoneVM e) => e.Nom == CheminCellules;

        private bool VerifierSelectedDonnees(NommableValeurVM<EnumSelectionDonnee> e) => e.Valeur == ModeleFichierConfig.SelectionDonnee;
        #endregion

        #region Méthodse publiques
        /// <summary>
        /// Reads the rows to preview: works out the sheet name, checks that it exists, loads the
        /// range starting at the first imported row, then keeps at most _NbRowsToDisplay rows
        /// through SetData. Every failure clears the data before returning.
        /// </summary>
        public override IRetourAvecErreur GenererDonnees(CancellationTokenSource cancellationToken)
        {
            try
            {
                var ret = InitialiserRequete();
                if (!ret.IsOperationReussie) return ret;

                var nomFeuille = string.Empty;

                var requeteurClientExcel = (RequeteurClientExcel)_Requeteur;

                // A range such as 'Data'!A1:C9 yields the sheet name Data, with quotes removed.
                if (CheminCellules.Contains('!'))
                    nomFeuille = CheminCellules.Split('!')[0].Remplacer("'", string.Empty, StringComparison.OrdinalIgnoreCase);
                else
                {
                    // Without a sheet in the range, the zone list is needed, so it is loaded here
                    // if still empty.
                    if (!FeuillesEtZones.Any())
                    {
                        var feuillesEtZonesRet = requeteurClientExcel.GetFeuillesEtZones(false);
                        if (!feuillesEtZonesRet.IsOperationReussie)
                        {
                            SetData(null);
                            return new RetourAvecErreur(false, string.Format(Traduction.rs_LaFeuilleOuZoneXNExistePas, CheminCellules));
                        }
                        MettreAJourEtatFeuilleEtZones(feuillesEtZonesRet.Retour);
                    }

                    // In this selection kind CheminCellules names a sheet or zone from the list. A
                    // zone's sheet is taken from its Range.
                    if (SelectedDonnees.Valeur == EnumSelectionDonnee.Feuille)
                    {
                        if (!ZoneExiste.IsRespected)
                        {
                            SetData(null);
                            return new RetourAvecErreur(false, string.Format(Traduction.rs_LaFeuilleOuZoneXNExistePas, CheminCellules));
                        }

                        var zoneIndicateur = GetZone();
                        if (zoneIndicateur.Value.IsFeuille)
                            nomFeuille = zoneIndicateur.Value.Nom;
                        else if (zoneIndicateur.Value.Range.Contains('!'))
                            nomFeuille = zoneIndicateur.Value.Range.Split('!')[0].Remplacer("'", string.Empty, StringComparison.OrdinalIgnoreCase);
                    }
                    else
                    {
                        // Otherwise the NumeroFeuille-th sheet entry is used, converting the
                        // 1-based number to an index (sheet 2 becomes index 1).
                        var zone = FeuillesEtZones.Where(e => e.Categorie == Traduction.rs_FEUILLES).ToList()[NumeroFeuille - 1].Valeur;
                        nomFeuille = zone.NomFeuille;
                    }
                }

                // An empty name, such as a zone whose Range has no '!', skips the sheet existence
                // check.
                if (!string.IsNullOrEmpty(nomFeuille))
                {
                    var ret2 = requeteurClientExcel.FeuilleExiste(nomFeuille);
                    if (!ret2.IsOperationReussie)
                    {
                        SetData(null);
                        return new RetourAvecErreur(false,
                            string.Format(Traduction.rs_LaFeuilleNExistePasDansClasseurIndique, nomFeuille));
                    }
                }

                var retInfoGetDonneesExcel = requeteurClientExcel.GetDonnees(CheminCellules, NoPremiereLigneImportation);
                if (!retInfoGetDonneesExcel.IsOperationReussie)
                {
                    // On failure the zone rule is re-run, and its description is preferred when
                    // the zone itself is missing.
                    ZoneExiste.Verifier();
                    SetData(null);
                    if (!ZoneExiste.IsRespected)
                        return new RetourAvecErreur(false, ZoneExiste.Description);
                    return retInfoGetDonneesExcel;
                }

                var tableauExport = retInfoGetDonneesExcel.Retour.Donnees;
                // Ranges wider than 255 columns ask for confirmation. Answering no clears the data
                // but reports success, so no error is shown.
                if (tableauExport.Length > 0 && tableauExport[0].Length > 255)
                    if (Prompt.ShowQuestion(string.Format(Traduction.rs_PlageDepasse255ColonnesVoulezVousContinuer, tableauExport[0].Length)) ==
                        EnumDialogResult.No)
                    {
                        SetData(null);
                        return RetourAvecErreur.OperationReussie;
                    }



                var decallageColonne = retInfoGetDonneesExcel.Retour.DecallageColonne;
                _DecallageLigne = retInfoGetDonneesExcel.Retour.DecallageLigne;
                _NbCols = retInfoGetDonneesExcel.Retour.NombreChampZone;
                var output = new List<List<object>>();

                // Width of the first row. All rows are assumed to be this wide when copied below.
                var lenTableauExport = tableauExport[0].Length;

                //Retourne le visuel entete colonnes
                EnteteColonne.Clear();
                // One header per displayed column. Example: 8 columns with _NbCols 2 give 6
                // letters, numbered from decallageColonne upward.
                for (var i = 0; i < lenTableauExport - _NbCols; i++)
                    EnteteColonne.Add(TableurHelper.GetLettreDuNumero(i + decallageColonne));

                //Sert uniquement à l'initialisation
                //Son but est de vérifier si le type de décroisement est utilisable ou non
                if (_ShowFormListingOuTableauCroise)
                {
                    // The detected layout is applied once, directly on the configuration, without
                    // the setters' flag reset.
                    _ShowFormListingOuTableauCroise = false;
                    ModeleFichierConfig.IsModeListing = retInfoGetDonneesExcel.Retour.IsListing;
                }

                //Le data provient de GetDonnees
                //On limite le nombre de ligne affiché pour limiter le temps de traitement
                var maxi = Math.Min(tableauExport.Length, _NbRowsToDisplay + NoPremiereLigneImportation - 1);
                // i is a 1-based sheet-relative row, hence tableauExport[i - 1]. Example: 1000
                // rows, first row 3 and a display limit of 50 give maxi 52, so rows 3..52 are
                // copied.
                for (var i = NoPremiereLigneImportation; i <= maxi; i++)
                {
                    // Cancellation discards the partial rows and reports success, so no error
                    // dialog appears.
                    if (cancellationToken != null && cancellationToken.IsCancellationRequested)
                    {
                        SetData(null);
                        return RetourAvecErreur.OperationReussie;
                    }
                    var outputLigne = new List<object>();
                    for (var z = 0; z < lenTableauExport; z++)
                        outputLigne.Add(tableauExport[i - 1][z]);
                    output.Add(outputLigne);
                }

                SetData(output);

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                // Logged, then the data is cleared so the preview does not show stale rows.
                GalroVik.FW.Helper.Journal.EcrireException(ex);
                SetData(null);
                return new RetourAvecErreur(ex);
            }

        }

        /// <inheritdoc />
        /// <summary>
        /// Recrée l'apercu en fonction de ce qui est dans un tableau de GridRow
        /// </summary>
        public override void ActualiserEnFonctionDeDonnees(bool isReinitialiser)
        {
            // Rebuilds the decrossed preview and, in cross-table mode, the flaggable grid. It may
            // suggest a first indicator, and it refreshes source fields once the layout is usable.
            if (isReinitialiser)
                Reinitialiser();
            if (GetData() == null)
            {
                Visualisation = null;
                return;
            }

            // The decrossed view uses the current flags and the same trailing column count.
            var retourVisualisation = MoteurDecroisement.GetVisualisation(GetData(), (StructureExcel)ModeleFichier.Configuration.StructureFichier, _NbCols);
            Visualisation = new ObservableCollection<List<object>>(retourVisualisation);

            // Lets the UI render the preview before the grid is built.
            ThreadingHelper.DoEvents();

            if (IsModeTableauCroise)
            {
                int j;
                var result = new List<GridRow>();
                j = 0;
                foreach (var row in GetData())
                {
                    var i = 0;

                    //Row header
                    var newGridRow = new GridRow((j + _DecallageLigne).ToString(CultureInfo.InvariantCulture));
                    result.Add(newGridRow);
                    // The last _NbCols values of each row are left out of the grid, matching
                    // EnteteColonne.
                    for (var ii = 0; ii < row.Count - _NbCols; ii++)
                    {
                        var cell = row[ii];
                        // Arguments are column index then row index, matching GetFlagCellule(x,
                        // y).
                        var flag = GetFlagCellule(i, j);
                        newGridRow.Add(new DataGridElementVM(cell, flag, ModeleFichierConfig));
                        i++;
                    }
                    j++;
                }
                TableauExcel = result;
                if (IsTravailEnCours)
                {
                    IsTravailEnCours = false;
                    LibelleTravauxEnCours = string.Empty;
                }
                IsApercuAJour = true;

                //Regarde si le fichier a déjà des indicateurs définis, sinon en prend un automatiquement
                //Bug 82 : on regarde s'il y a des flags indicateurs, Si pas le cas, on suggère une cellule en flag Indi
                if (!ModeleFichierConfig.CellulesFlagIndicateur.Any())
                {
                    // Asks the user to confirm the first non-empty value cell. Only a confirmed
                    // cell is flagged and gets dimension suggestions.
                    var indicateurData = ChercherIndicateurAuto();
                    if (indicateurData != null)
                    {
                        //Bug 86 : on met le flag indicateur pour bloquer les autres flags sur les lignes et colonnes
                        DefinirFlagCellule(indicateurData, EnumFlagExcel.Indicateur);
                        DefinirFlagSuggeréAuto(indicateurData.GetPoint().Y, indicateurData.GetPoint().X);
                    }
                }

            }

            // Listing needs no flags. Cross-table needs at least one indicator before the
            // requeteur and source fields can be rebuilt.
            if (!IsModeTableauCroise || ModeleFichierConfig.CellulesFlagIndicateur.Any())
            {
                InitialiserRequete();
                MettreAJourChampSource();
            }

            CommandHelper.MettreAJourCanExecute();
            IsApercuAJour = true;
        }

        /// <summary>
        /// Drops every cell flag and resets the indicator toggle state. It is used when the mode
        /// changes or a refresh is asked to start over.
        /// </summary>
        private void Reinitialiser()
        {
            HasModifications = true;
            ModeleFichierConfig.CellulesFlagIndicateur.Clear();
            ModeleFichierConfig.CellulesFlagColonne.Clear();
            ModeleFichierConfig.CellulesFlagLigne.Clear();
            ModeleFichierConfig.CellulesGrised.Clear();

            IsCanSelectedCellindicateur = false;
            IsSelectedCellIndicateur = false;
        }
        #endregion

        #region Méthodes privées

        #region Recup données document

        /// <summary>
        /// A new consolidation mask invalidates the zone list and range, so zones are re-fetched in
        /// the background without waiting.
        /// </summary>
        protected override void SetMasqueConsoFichiers(string masque)
        {
            base.SetMasqueConsoFichiers(masque);
            FeuillesEtZones.Clear();
            CheminCellules = string.Empty;
            // Task.Run is not awaited, so the rule check below runs before the zones come back.
            // MettreAJourEtatFeuilleEtZones re-checks once they arrive.
            Task.Run(GererMiseAJourCheminFichierConsoFichiers);
            ZoneExiste.Verifier();
        }

        private async Task GererMiseAJourCheminFichierConsoFichiers()
        {
            await RecupererZoneAsync(IsZoneDropDownOpen);
        }

        /// <summary>
        /// Same reset as for a new mask, except that the range is kept when the configuration is
        /// locked.
        /// </summary>
        protected override void MiseAJourCheminFichier()
        {
            base.MiseAJourCheminFichier();
            FeuillesEtZones.Clear();

            if (!IsVerrouilled)
                CheminCellules = string.Empty;
            Task.Run(GererMiseAJourCheminFichier);
            ZoneExiste.Verifier();
        }

        private async Task GererMiseAJourCheminFichier()
        {
            await RecupererZoneAsync(IsZoneDropDownOpen);
        }

        #endregion

        #region Supprimer Ajouter CellFlag

        /// <summary>
        /// Removes every destination field sharing the given field's name. The recursive call
        /// repeats the lookup by that same name for each removed field.
        /// </summary>
        private void SupprimerChampDest(Champ champ)
        {
            if (IsZalralinData) return;

            var listeChampASupprimer = ModeleFichier.EnumererChampDest<Champ>().Where(e => e.Nom == champ.Nom).ToList();
            foreach (var champASupprimer in listeChampASupprimer)
            {
                ModeleFichier.RetirerChampBase(champASupprimer);
                SupprimerChampDest(champASupprimer);
            }
        }



        /// <summary>
        /// Returns the grid cells of up to the first two indicator flags, in list order. The list
        /// is empty when no indicator is set.
        /// </summary>
        internal List<DataGridElementVM> GetDeuxPremieresCellulesIndicateur()
        {
            var ret = new List<DataGridElementVM>();
            var i = 0;
            foreach (var cellFlag in ModeleFichierConfig.CellulesFlagIndicateur)
            {
                // Flags store column X and row Y, so the grid is indexed [Y][X].
                ret.Add(TableauExcel[cellFlag.Y][cellFlag.X]);
                i++;
                if (i == 2)
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Moves a cell to a new flag by adding its point to the matching configuration list.
        /// Removing a dimension or indicator flag can also clear the dimension flags built around
        /// it.
        /// </summary>
        private void DefinirFlagCellule(DataGridElementVM cell, EnumFlagExcel flagCellule)
        {
            var pointPersistant = cell.GetPoint();
            var oldflagCellule = cell.GetFlagExcel();

            // Setting the flag a cell already has does nothing.
            if (oldflagCellule == flagCellule) return;

            switch (flagCellule)
            {
                case EnumFlagExcel.DimensionColonne:
                    // Unnamed points get a new unique name in the list, using the translated
                    // prefix for the flag kind.
                    if (String.IsNullOrEmpty(pointPersistant.Nom))
                        pointPersistant.Nom = ModeleFichierConfig.CellulesFlagColonne.NouveauNom(Traduction.rs_Colonne, false, false);
                    ModeleFichierConfig.CellulesFlagColonne.Add(pointPersistant);
                    break;
                case EnumFlagExcel.DimensionLigne:
                    if (String.IsNullOrEmpty(pointPersistant.Nom))
                        pointPersistant.Nom = ModeleFichierConfig.CellulesFlagLigne.NouveauNom(Traduction.rs_Ligne, false, false);
                    ModeleFichierConfig.CellulesFlagLigne.Add(pointPersistant);
                    break;
                case EnumFlagExcel.Indicateur:
                    if (String.IsNullOrEmpty(pointPersistant.Nom))
                        pointPersistant.Nom = ModeleFichierConfig.CellulesFlagIndicateur.NouveauNom(Traduction.rs_Indicateur, false, false);
                    ModeleFichierConfig.CellulesFlagIndicateur.Add(pointPersistant);
                    cell.NotifyIndicateurChanged();
                    break;
                case EnumFlagExcel.Grised:
                    // Greyed points are added only once.
                    if (!ModeleFichierConfig.CellulesGrised.Contains(pointPersistant))
                        ModeleFichierConfig.CellulesGrised.Add(pointPersistant);
                    cell.NotifyGrisedChanged();
                    break;

                case EnumFlagExcel.Aucun:
                    // A greyed cell is cleared directly. Dimension and indicator flags are handled
                    // by the block below.
                    if (oldflagCellule == EnumFlagExcel.Grised)
                    {
                        ModeleFichierConfig.CellulesGrised.Remove(pointPersistant);
                        cell.NotifyGrisedChanged();
                    }

                    //Check si la cellule contient un flag dans le tableau definit par les proprietes
                    if (oldflagCellule.IsIn(EnumFlagExcel.DimensionColonne, EnumFlagExcel.DimensionLigne, EnumFlagExcel.Indicateur))
                    {
                        var doDefault = false;
                        if (oldflagCellule == EnumFlagExcel.Indicateur)
                        {
                            //bug 78 : si on enléve la premiére Colonne/ligne a l'indicateur, on met le flag a off colonne/ligne ssi il y a deja d'autre valeur définit
                            var existAutreIndicateur = ModeleFichierConfig.CellulesFlagIndicateur.Any(p => p.X != pointPersistant.X || p.Y != pointPersistant.Y);
                            // Indicator differing in both row and column from the removed one.
                            var existAutreIndicateurSansClic = ModeleFichierConfig.CellulesFlagIndicateur.Any(p => p.X != pointPersistant.X && p.Y != pointPersistant.Y);
                            var flagColonneRestant = ModeleFichierConfig.CellulesFlagColonne.FindAll(x => x.X == pointPersistant.X);
                            var flagLigneRestant = ModeleFichierConfig.CellulesFlagLigne.FindAll(x => x.Y == pointPersistant.Y);
                            // Only when every column flag sits in the indicator's column and every
                            // row flag in its row. That is, the flags all derive from this
                            // indicator.
                            if (flagColonneRestant.Count == ModeleFichierConfig.CellulesFlagColonne.Count && flagLigneRestant.Count == ModeleFichierConfig.CellulesFlagLigne.Count)
                            {
                                // With no other indicator, the column flags above it are removed.
                                if (!existAutreIndicateur)
                                    foreach (var cellFlag in flagColonneRestant)
                                        SupprimerFlagAuto(TableauExcel[cellFlag.Y][pointPersistant.X]);

                                // Row flags are kept if another indicator lies off both this row
                                // and this column.
                                if (!existAutreIndicateurSansClic)
                                    foreach (var cellFlag in flagLigneRestant)
                                        SupprimerFlagAuto(TableauExcel[pointPersistant.Y][cellFlag.X]);

                                SupprimerFlagAuto(cell);
                                doDefault = true;
                            }

                        }

                        // In every other case only the cell itself loses its flag.
                        if (!(doDefault))
                            SupprimerFlagAuto(cell);

                        cell.NotifyIndicateurChanged();
                    }
                    break;
            }
        }


        /// <summary>
        /// Suggests dimensions for an indicator at (x0, y0): non-greyed cells above it in its
        /// column become column dimensions, and cells to its left in its row become row dimensions.
        /// </summary>
        private void DefinirFlagSuggeréAuto(int y0, int x0)
        {
            //On remonte vers le haut
            for (var y = 0; y < y0; y++)
                if (!TableauExcel[y][x0].IsGrised)
                    DefinirFlagCellule(TableauExcel[y][x0], EnumFlagExcel.DimensionColonne);

            //On tourne vers la gauche
            for (var x = 0; x < x0; x++)
                if (!TableauExcel[y0][x].IsGrised)
                    DefinirFlagCellule(TableauExcel[y0][x], EnumFlagExcel.DimensionLigne);
        }

        /// <summary>
        /// Removes the cell's point from the three flag lists and deletes the source field named
        /// after the point along with matching destination fields. The name is cleared so a later
        /// flag gets a fresh one.
        /// </summary>
        private void SupprimerFlagAuto(DataGridElementVM cell)
        {
            var pointPersistant = cell.GetPoint();
            ModeleFichierConfig.CellulesFlagColonne.RemoveAll(e => e == pointPersistant);
            ModeleFichierConfig.CellulesFlagLigne.RemoveAll(e => e == pointPersistant);
            ModeleFichierConfig.CellulesFlagIndicateur.RemoveAll(e => e == pointPersistant);
            cell.NotifyIndicateurChanged();

            var champSource = ModeleFichier.ChampsSource.ToList().GetByNomOrDefault(cell.GetPointName()) as Champ;
            if (champSource != null)
            {
                SupprimerChampDest(champSource);
                ModeleFichier.RetirerChampSource(champSource);
            }
            // With no name, the next DefinirFlagCellule call generates a new one.
            pointPersistant.Nom = null;
        }

        /// <summary>
        /// Builds a point for grid cell (x, y) and copies the name of the first matching flag,
        /// checked in order: column flags by Y, row flags by X, then an indicator at the exact
        /// cell. If none matches, the name stays unset.
        /// </summary>
        private PointPersistant GetFlagCellule(int x, int y)
        {
            var pointPersistant = new PointPersistant(x, y);

            //Si on est dans la colonne de l'indicateur alors c'est valeur
            var indicateur = ModeleFichierConfig.CellulesFlagColonne.FirstOrDefault(e => e.Y == y);
            if (indicateur != null)
            {
                pointPersistant.Nom = indicateur.Nom;
                return pointPersistant;
            }

            //Si on est dans la ligne de l'indicateur alors c'est valeur
            indicateur = ModeleFichierConfig.CellulesFlagLigne.FirstOrDefault(e => e.X == x);
            if (indicateur != null)
            {
                pointPersistant.Nom = indicateur.Nom;
                return pointPersistant;
            }

            //Si on est dans l'indicateur
            indicateur = ModeleFichierConfig.CellulesFlagIndicateur.FirstOrDefault(e => e.X == x && e.Y == y);
            if (indicateur != null)
            {
                pointPersistant.Nom = indicateur.Nom;
                return pointPersistant;
            }

            return pointPersistant;
        }

        /// <summary>
        /// Sert a générer auto une première cellule indicateur
        /// </summary>
        private DataGridElementVM ChercherIndicateurAuto()
        {
            // Row-major scan from the top-left cell for the first cell with a value.
            var x = 0;
            var y = 0;

            while (TableauExcel[y][x].GetDataValue() == null)
            {
                x++;
                // At the end of a row it wraps to the next row. On the last row it stops, leaving
                // the final cell to the null check below.
                if (x >= TableauExcel[0].Count)
                {
                    x = 0;
                    if (y + 1 >= TableauExcel.Count) break;
                    y++;
                }
            }

            // An entirely empty grid gives no suggestion.
            if (TableauExcel[y][x].GetDataValue() == null)
                return null;

            var yIndicateur = y;
            // Moves down until the cell on the left holds a value. Example: first value at column
            // 2 row 0, with the left cells in rows 0 and 1 empty, gives row 2.
            if (x != 0)
                while (TableauExcel.Count - 1 > yIndicateur && TableauExcel[yIndicateur][x - 1].GetDataValue() == null)
                    yIndicateur++;

            // Sheet address shown to the user: the column letter is the first header's column plus
            // x, and the row number is the grid row plus the row offset.
            var indicateurCell = TableurHelper.GetLettreDuNumero(TableurHelper.GetNumeroColonne(EnteteColonne[0]) + x) + (yIndicateur + _DecallageLigne);
            TableauExcel[yIndicateur][x].IsIndicateurSuggered = true;
            // Normal cursor during the question. The wait cursor is restored after the answer on
            // both paths.
            WindowHelper.SetCursorNull();
            if (Prompt.ShowQuestion(string.Format(Traduction.rs_PremiereCelluleIndicateurEn, indicateurCell)) == EnumDialogResult.Yes)
            {
                // The suggestion highlight is removed whether the user accepts or not.
                TableauExcel[yIndicateur][x].IsSelected = false;
                TableauExcel[yIndicateur][x].IsIndicateurSuggered = false;
                WindowHelper.SetCursorWait();
                return TableauExcel[yIndicateur][x];
            }

            TableauExcel[yIndicateur][x].IsSelected = false;
            TableauExcel[yIndicateur][x].IsIndicateurSuggered = false;
            // On refusal the user is asked to pick the first value cell by hand.
            Prompt.ShowInformation(Traduction.rs_VeuillezSelectionnerPremiereCelluleValeurs);
            WindowHelper.SetCursorWait();
            return null;
        }
        #endregion

        #region Regle

        /// <summary>
        /// A running instance has no file or folder to check, so these checks return false without
        /// calling the base check.
        /// </summary>
        protected override bool VerifierRegleExistanceFichier()
        {
            if (IsInstanceEnCours)
                return false;
            return base.VerifierRegleExistanceFichier();
        }

        protected override bool VerifierRegleExistanceDossier()
        {
            if (IsInstanceEnCours)
                return false;
            return base.VerifierRegleExistanceDossier();
        }

        /// <summary>
        /// Opening the file is disabled for IsZalralinData, for a running instance and in
        /// consolidation mode. Otherwise it needs a path and passing file and consolidation rules.
        /// </summary>
        protected override bool OuvrirFichierCanExecute()
        {
            if (IsZalralinData)
                return false;
            if (IsInstanceEnCours)
                return false;
            if (IsConsoFichiers)
                return false;
            return !CheminFichier.IsVide() && RegleFichierExiste.IsRespected && RegleConsoFichierExiste.IsRespected;
        }

        /// <summary>
        /// Re-runs the file-existence, zone, file and consolidation rules in that order after a
        /// layout change.
        /// </summary>
        private void RegleZoneExisteVerifier()
        {
            GetRegleExistanceFichier().Verifier();
            ZoneExiste.Verifier();
            RegleFichierExiste.Verifier();
            RegleConsoFichierExiste.Verifier();
        }
        #endregion
        #endregion
    }
}
