/*
 * Edits the settings for importing a text file, either split by a separator or cut into
 * fixed-width columns, and builds a preview of its first rows. Every property reads and writes a
 * StructureTexte that is taken once from ModeleFichier.Configuration.StructureFichier and cached.
 * Each setter follows the same order: set HasModifications, store the value, raise
 * PropertyChanged, re-check the file path rule, and mark the preview stale. A preview refresh
 * cancels any earlier run, builds a RequeteurClientTexte through InitialiserRequeteConfiguration,
 * and reads rows on a worker task through GenererDonnees. ActualiserEnFonctionDeDonnees then
 * publishes those rows to Visualisation on the UI side.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Helper;
using MyException.FW.Interface;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service.Requeteur;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele.MyEnum;
using MyKernel.RUI.VueModele.Regle;
using MyKernel.RUI.Vue.Fenetres;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace MyKernel.RUI.VueModele
{
    public sealed class ConfigurationTexteVM : ConfigurationFichierLocalBaseVM
    {
        #region NomPropriete

        /// <summary>
        /// Each name below is built once from a lambda over its property. The matching setter
        /// passes it to OnPropertyChanged, so renaming a property also updates the name that is
        /// raised.
        /// </summary>
        private static readonly String _RegleEchappementPropertyName =
            ReflexionHelper<ConfigurationTexteVM>.GetNomMembreAvecAjout(p => p.RegleEchappement);

        private static readonly String _SelectedSeparationModeProperty =
            ReflexionHelper<ConfigurationTexteVM>.GetNomMembreAvecAjout(p => p.SeparationModeSelected);

        private static readonly String _AutreSeparateurProperty =
            ReflexionHelper<ConfigurationTexteVM>.GetNomMembreAvecAjout(p => p.AutreSeparateur);

        private static readonly String _IsLargeurFixeProperty =
            ReflexionHelper<ConfigurationTexteVM>.GetNomMembreAvecAjout(p => p.IsLargeurFixe);

        private static readonly String _DelimiteurTexteProperty =
            ReflexionHelper<ConfigurationTexteVM>.GetNomMembreAvecAjout(p => p.DelimiteurTexte);

        private static readonly String _CaractereEchappementProperty =
            ReflexionHelper<ConfigurationTexteVM>.GetNomMembreAvecAjout(p => p.CaractereEchappement);

        private static readonly String _SelectedEncodageProperty =
            ReflexionHelper<ConfigurationTexteVM>.GetNomMembreAvecAjout(p => p.SelectedEncodage);

        private static readonly String _IsEnteteProperty =
            ReflexionHelper<ConfigurationTexteVM>.GetNomMembreAvecAjout(p => p.IsEntete);

        private static readonly String _NoLigneEnteteProperty =
            ReflexionHelper<ConfigurationTexteVM>.GetNomMembreAvecAjout(p => p.NoLigneEntete);

        private static readonly String _NoPremiereLigneImportationProperty =
            ReflexionHelper<ConfigurationTexteVM>.GetNomMembreAvecAjout(p => p.NoPremiereLigneImportation);

        private static readonly String _MinNoPremiereLigneImportationProperty =
            ReflexionHelper<ConfigurationTexteVM>.GetNomMembreAvecAjout(p => p.MinNoPremiereLigneImportation);

        private static readonly String _ListLignesLargeurFixeProperty =
            ReflexionHelper<ConfigurationTexteVM>.GetNomMembreAvecAjout(p => p.ListLignesLargeurFixe);

        #endregion NomPropriete

        #region Constructeur

        /// <summary>
        /// Builds the list of separation modes once and shares it across all instances. It adds one
        /// separated-file entry per separator from GetSeparateurs(true), then one fixed-width entry
        /// last.
        /// </summary>
        static ConfigurationTexteVM()
        {
            SeparationModes = [];

            foreach (var separateur in EnumSeparateurHelper.GetSeparateurs(true))
            {
                SeparationModes.Add(new ModeSeparationVM(EnumTypeFichier.Separateur, separateur,
                    EnumSeparateurHelper.GetLibelle(separateur)));
            }

            // The fixed-width entry is recognised by its type alone (see SeparationModeSelected),
            // so the separator value stored here is not used to match it.
            SeparationModes.Add(new ModeSeparationVM(EnumTypeFichier.TexteLargeurFixe, EnumSeparateur.LargeurFixe,
                Traduction.rs_LargeurFixe));
        }

        public ConfigurationTexteVM(ModeleFichier modele, SelecteurMultiple<ChampBaseLocalBaseVM> selecteurChampDestination, SelecteurMultiple<ChampSourceVM> selecteurChampSource, MyKernel.BI.Persistance.Classe.PersistanceMySystemClientLecture persistance, EnumLangue langueParDefaut, ConfigurationServeur configurationMySystem, Projet projet, Boolean isCreation, Boolean isVerrouilled)
            : base(modele, selecteurChampDestination, selecteurChampSource, persistance, langueParDefaut,
                configurationMySystem, projet, isCreation, isVerrouilled)
        {
            // Copies the stored widths before subscribing to the handler, so the initial fill is
            // not mirrored back into the structure or counted as a modification.
            _LargeurFixe = new ObservableCollection<Int32>(this.GetStructureTexte().LargeurFixe);
            LargeurFixe.CollectionChanged += OnLargeurFixeCollectionChanged;

            // Resets the flag after construction work so the view model starts out unmodified.
            HasModifications = false;

            _RegleInformationLargeurFixe = new RegleInformation(() =>
                Traduction.rs_AideLargeurFixeTitre + Environment.NewLine + Traduction.rs_AideLargeurFixeContenu);

            if (IsEntete)
            {
                _MinNoPremiereLigneImportation = NoLigneEntete + 1;
            }
            else
            {
                _MinNoPremiereLigneImportation = 1;
            }

            List<EnumEncodage> listEncodage = [];
            foreach (var encodage in EnumEncodageHelper.GetListeEncodage())
            {
                listEncodage.Add(encodage);
            }

            _Encodages =
                new MyObservableNommableValeurCollection<EnumEncodage>(listEncodage, n => EnumEncodageHelper.GetLibelle(n));
            // Finds the encoding already stored in the structure. Going through the setter raises
            // PropertyChanged but also sets HasModifications, which the next line resets.
            SelectedEncodage = Encodages.FirstOrDefault(IsSelectedEncodage);
            // Selecting the stored encoding must not count as a user modification either.
            HasModifications = false;

            // The escape-character rule reads its value through GetValeurEchappementRule with an
            // always-true condition. It is checked once now, so its state is right before any
            // edit, and registered in Regles with the other rules.
            RegleEchappement =
                new RegleStringVide(GetValeurEchappementRule, () => true,
                    Traduction.rs_CaractereEchappementNonRenseigned);
            RegleEchappement.Verifier();
            Regles.Add(RegleEchappement);
        }

        #endregion Constructeur

        #region Attribut

        /// <summary>
        /// Cache for GetStructureTexte. It is filled on first use and never refreshed afterwards.
        /// </summary>
        private StructureTexte? _structurTexte;

        private RegleStringVide _RegleEchappement;

        private readonly RegleInformation _RegleInformationLargeurFixe;

        private readonly MyObservableNommableValeurCollection<EnumEncodage> _Encodages;

        private NommableValeurVM<EnumEncodage>? _selectedEncodage;

        private Int32 _MinNoPremiereLigneImportation;

        private readonly ObservableCollection<Int32> _LargeurFixe;

        private ObservableCollection<String> _ListLignesLargeurFixe;

        private ICommand? _ouvrirCommand;

        private ICommand? _actualiserApercucommmand;

        /// <summary>
        /// Token source of the preview run in progress. A new refresh cancels it before starting,
        /// and it is cleared when the run ends.
        /// </summary>
        private CancellationTokenSource? _cancellationToken;

        #endregion Attribut



        #region Propriétés modele

        public RegleStringVide RegleEchappement
        {
            get { return _RegleEchappement; }
            set
            {
                _RegleEchappement = value;
                OnPropertyChanged(_RegleEchappementPropertyName);
            }
        }
        #endregion Propriétés modele

        #region Propriétés

        public static ObservableCollection<ModeSeparationVM> SeparationModes { get; }

        public RegleInformation InformationLargeurFixe => _RegleInformationLargeurFixe;

        /// <summary>
        /// Selects the mode that matches the structure. Fixed-width files match the fixed-width
        /// entry whatever separator is stored. Other files need both type and separator to match in
        /// IsSelectedSeparator.
        /// </summary>
        public ModeSeparationVM? SeparationModeSelected
        {
            get
            {
                if (EnumTypeFichier.TexteLargeurFixe == this.GetStructureTexte().TypeFichier)
                {
                    return SeparationModes.FirstOrDefault(p => p.Type == EnumTypeFichier.TexteLargeurFixe);
                }

                return SeparationModes.FirstOrDefault(IsSelectedSeparator);
            }
            set
            {
                // Both type and separator are copied from the chosen mode. IsLargeurFixe is raised
                // as well because it is computed from TypeFichier.
                HasModifications = true;
                this.GetStructureTexte().TypeFichier = value.Type;
                this.GetStructureTexte().Separateur = value.Separateur;
                OnPropertyChanged(_SelectedSeparationModeProperty);
                OnPropertyChanged(_IsLargeurFixeProperty);
                GetRegleCheminFichier().Verifier();
                IsApercuAJour = false;
            }
        }

        /// <summary>
        /// Holds a free-text separator in the structure. Changing it invalidates the preview and
        /// re-checks the path rule, like the other separator settings.
        /// </summary>
        public String AutreSeparateur
        {
            get { return this.GetStructureTexte().AutreSeparateur; }
            set
            {
                HasModifications = true;
                this.GetStructureTexte().AutreSeparateur = value;
                OnPropertyChanged(_AutreSeparateurProperty);
                GetRegleCheminFichier().Verifier();

                IsApercuAJour = false;
            }
        }

        public Boolean IsLargeurFixe => this.GetStructureTexte().TypeFichier == EnumTypeFichier.TexteLargeurFixe;

        /// <summary>
        /// A stored '\0' means no text delimiter and is shown as an empty string.
        /// </summary>
        public String DelimiteurTexte
        {
            get
            {
                if (!(this.GetStructureTexte().DelimiteurTexte.Equals('\0')))
                {
                    return Char.ToString(this.GetStructureTexte().DelimiteurTexte);
                }

                return String.Empty;
            }
            set
            {
                HasModifications = true;
                Char temp;
                // Char.TryParse accepts only one-character strings and leaves temp at '\0' when it
                // fails, so this branch always runs. "\"" stores a quote, while "" or "ab" store
                // '\0', which clears the delimiter.
                if (Char.TryParse(value, out temp) || (temp == 0))
                {
                    this.GetStructureTexte().DelimiteurTexte = temp;
                    OnPropertyChanged(_DelimiteurTexteProperty);
                    GetRegleCheminFichier().Verifier();
                    IsApercuAJour = false;
                }
            }
        }

        /// <summary>
        /// Uses the same '\0' convention as DelimiteurTexte.
        /// </summary>
        public String CaractereEchappement
        {
            get
            {
                if (!(this.GetStructureTexte().CaractereEchappement.Equals('\0')))
                {
                    return Char.ToString(this.GetStructureTexte().CaractereEchappement);
                }

                return String.Empty;
            }
            set
            {
                HasModifications = true;
                Char temp;
                // Same parsing as DelimiteurTexte: one character is stored, and any other input
                // clears the value to '\0'.
                if (Char.TryParse(value, out temp) || (temp == 0))
                {
                    this.GetStructureTexte().CaractereEchappement = temp;
                    OnPropertyChanged(_CaractereEchappementProperty);
                    GetRegleCheminFichier().Verifier();
                    // RegleEchappement reads this property through GetValeurEchappementRule, so it
                    // must be checked again after every change.
                    RegleEchappement.Verifier();
                    IsApercuAJour = false;
                }
            }
        }

        public MyObservableNommableValeurCollection<EnumEncodage> Encodages => _Encodages;

        public NommableValeurVM<EnumEncodage>? SelectedEncodage
        {
            get
            {
                return _selectedEncodage;
            }
            set
            {
                HasModifications = true;
                _selectedEncodage = value;
                // Copies only the enum value into the structure. The selected item itself is kept
                // for binding.
                this.GetStructureTexte().Encodage = value!.Valeur;
                OnPropertyChanged(_SelectedEncodageProperty);
                IsApercuAJour = false;
            }
        }

        /// <summary>
        /// Turning the header on keeps the header and first import line consistent. Turning it off
        /// lowers the minimum back to 1 without moving the first import line.
        /// </summary>
        public override Boolean IsEntete
        {
            get
            {
                return this.GetStructureTexte().IsEntete;
            }
            set
            {
                // Returning early on an unchanged value avoids a false modification flag and
                // repeated change notifications.
                if (IsEntete == value)
                {
                    return;
                }

                HasModifications = true;
                this.GetStructureTexte().IsEntete = value;
                OnPropertyChanged(_IsEnteteProperty);

                if (value)
                {
                    // A header needs a real line number. Setting it to 1 also runs the
                    // NoLigneEntete setter, which raises the minimum to 2.
                    if (NoLigneEntete < 1)
                    {
                        NoLigneEntete = 1;
                    }

                    MinNoPremiereLigneImportation = NoLigneEntete + 1;
                    if (NoPremiereLigneImportation <= NoLigneEntete)
                    {
                        NoPremiereLigneImportation = MinNoPremiereLigneImportation;
                    }
                }
                else
                {
                    MinNoPremiereLigneImportation = 1;
                }

                GetRegleCheminFichier().Verifier();
                IsApercuAJour = false;
            }
        }

        public Int32 NoLigneEntete
        {
            get
            {
                return this.GetStructureTexte().NoLigneEntete;
            }
            set
            {
                if (NoLigneEntete == value)
                {
                    return;
                }

                HasModifications = true;
                this.GetStructureTexte().NoLigneEntete = value;
                OnPropertyChanged(_NoLigneEnteteProperty);

                // The minimum is moved to the line after the header whether or not IsEntete is on.
                // Its setter then pushes the first import line up if needed.
                MinNoPremiereLigneImportation = value + 1;
                GetRegleCheminFichier().Verifier();

                IsApercuAJour = false;
            }
        }

        /// <summary>
        /// Stores the first row to import. Unlike the header settings, it does not change the
        /// minimum.
        /// </summary>
        public Int32 NoPremiereLigneImportation
        {
            get
            {
                return this.GetStructureTexte().NoPremiereLigneImportation;
            }
            set
            {
                if (NoPremiereLigneImportation == value)
                {
                    return;
                }

                HasModifications = true;
                this.GetStructureTexte().NoPremiereLigneImportation = value;
                OnPropertyChanged(_NoPremiereLigneImportationProperty);

                GetRegleCheminFichier().Verifier();
                IsApercuAJour = false;
            }
        }

        public Int32 MinNoPremiereLigneImportation
        {
            get
            {
                return _MinNoPremiereLigneImportation;
            }
            private set
            {
                if (_MinNoPremiereLigneImportation == value)
                {
                    return;
                }

                _MinNoPremiereLigneImportation = value;
                OnPropertyChanged(_MinNoPremiereLigneImportationProperty);

                if (NoPremiereLigneImportation < value)
                {
                    NoPremiereLigneImportation = MinNoPremiereLigneImportation;
                }
            }
        }

        public ObservableCollection<Int32> LargeurFixe => _LargeurFixe;

        /// <summary>
        /// Raw lines shown for fixed-width files. GenererDonnees replaces the whole collection
        /// rather than editing it.
        /// </summary>
        public ObservableCollection<String> ListLignesLargeurFixe
        {
            get
            {
                return _ListLignesLargeurFixe;
            }
            set
            {
                _ListLignesLargeurFixe = value;
                OnPropertyChanged(_ListLignesLargeurFixeProperty);
            }
        }

        public ICommand OuvrirCommand
        {
            // The command is created on first access and reused afterwards.
            get { return _ouvrirCommand ?? (_ouvrirCommand = new DelegateCommand(OuvrirCommandExecute)); }
        }

        private async void OuvrirCommandExecute()
        {
            // The dialog starts in the folder of the current file if that file exists, in the
            // current path if it is a folder, and otherwise with no starting folder.
            String _repertoireParDefaut = String.Empty;
            if (!CheminFichier.IsVide())
            {
                if (FileHelper.IsFichierExiste(CheminFichier.GetPath()))
                {
                    _repertoireParDefaut = PathHelper.GetNomDossier(CheminFichier.GetPath());
                }
                else if (DirectoryHelper.IsDossierExiste(CheminFichier.GetPath()))
                {
                    _repertoireParDefaut = CheminFichier.GetPath();
                }
            }

            if (SelectedSourceDeFichier.Valeur == EnumSourceFichier.Local)
            {
                // In consolidation mode a folder is chosen instead of a single file.
                if (IsConsoFichiers)
                {
                    if (Prompt.ShowFolderBrowserDialog(Traduction.rs_ChoixDossier, out var cheminDossier,
                            _repertoireParDefaut) != EnumDialogResult.Ok)
                    {
                        return;
                    }

                    // A local choice sets CheminFichierAAfficher, while the remote branch below
                    // sets CheminFichier directly.
                    CheminFichierAAfficher = cheminDossier;
                }
                else
                {
                    if (Prompt.ShowOpenFileDialog(Traduction.rs_ChoixFichier, String.Empty,
                            Traduction.rs_FichierTexteExcelTous, true, out var chemin,
                            _repertoireParDefaut) != EnumDialogResult.Ok)
                    {
                        return;
                    }

                    CheminFichierAAfficher = chemin;
                }
            }
            else
            {
                // For non-local sources, the drive connection is prepared first. If that fails,
                // the error is shown and nothing is browsed.
                RetourAvecErreur<DriveRUIHelper> resultat = await DriveHelper();
                if (!resultat.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(resultat, String.Empty);
                    return;
                }

                // Browses the selected drive from its root "/" and shows text files only.
                // CheminFichier is updated only if the explorer window returns true.
                ExplorateurDriveVM vm = new ExplorateurDriveVM(resultat.Retour, ExplorateurBaseVM.EnumTypeFiltre.Texte, new MyPath(SelectionOneDrive.SelectedDrive.Valeur.TypeDeDrive.ToIdentificationFichier(), "/"), true);
                if (WindowManager.ShowWindow(new FormExplorateur(vm), vm))
                {
                    CheminFichier = vm.ObjetBinded;
                }
            }
        }

        public ICommand ActualiserApercuCommand
        {
            get
            {
                return _actualiserApercucommmand ??
                       (_actualiserApercucommmand = new DelegateCommand(ActualiserApercuCommandExecute));
            }
        }

        private void ActualiserApercuCommandExecute()
        {
            // Always asks for a reinitialising refresh. The async void call is not awaited, so the
            // command returns at once.
            ActualiserApercuAsync(true);
        }

        #endregion Propriétés

        #region Methode

        private StructureTexte GetStructureTexte()
        {
            if (_structurTexte == null)
            {
                // This cast throws if the configuration holds a structure of another type. The
                // result is cached, so a structure replaced later in the configuration is not seen
                // here.
                _structurTexte = (StructureTexte)ModeleFichier.Configuration.StructureFichier;
            }

            return _structurTexte;
        }

        internal override async void ActualiserApercuAsync(bool isReinitialiser)
        {
            try
            {
                this.IsTravailEnCours = true;
                this.LibelleTravauxEnCours = Traduction.rs_ActualisationEnCours;
                // The preview is marked up to date before the work starts. A setter run during the
                // refresh sets it back to false, and a failed run resets it below.
                this.IsApercuAJour = true;

                WindowHelper.SetCursorWait();
                // Lets the UI process pending messages so the wait cursor and busy label appear
                // before the work begins.
                ThreadingHelper.DoEvents();

                // Cancels an earlier preview run so that only the latest request continues.
                _cancellationToken?.Cancel();
                _cancellationToken = new CancellationTokenSource();
                // GenererDonnees runs on a pool thread. Its result is handled back on the calling
                // context after the await.
                var resultat = await Task<IRetourAvecErreur>.Run(() => GenererDonnees(_cancellationToken), _cancellationToken.Token);
                _cancellationToken = null;


                if (!resultat.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(resultat);
                    this.IsApercuAJour = false;
                    return;
                }

                // Publishes the rows only when generation succeeded, so a failed run leaves the
                // previous preview as it was.
                this.ActualiserEnFonctionDeDonnees(isReinitialiser);
            }
            finally
            {
                // The busy state, label and cursor are restored even when generation throws.
                IsTravailEnCours = false;
                this.LibelleTravauxEnCours = String.Empty;
                WindowHelper.SetCursorNull();
            }
        }

        /// <summary>
        /// Prepares a new reader first and returns its error unchanged if that fails. It then fills
        /// either the raw fixed-width lines or a trimmed table of strings.
        /// </summary>
        public override IRetourAvecErreur GenererDonnees(CancellationTokenSource cancellationToken)
        {
            var result = InitialiserRequeteConfiguration();
            if (!result.IsOperationReussie)
            {
                return result;
            }

            RequeteurClientTexte requeteur = (RequeteurClientTexte)_Requeteur!;
            if (IsLargeurFixe)
            {
                // Each successful result replaces ListLignesLargeurFixe, so the last one returned
                // is what the preview shows. The first failure clears Donnees and returns an
                // incomplete-configuration error.
                foreach (var ligneBrut in requeteur.GetLigneBrut(_NbRowsToDisplay))
                {
                    if (!ligneBrut.IsOperationReussie)
                    {
                        Donnees = null;
                        return new RetourAvecErreur(false, Traduction.rs_LaConfigurationEstIncomplete,
                            ligneBrut.MessageErreur +
                            Environment.NewLine + ligneBrut.DetailErreur);
                    }

                    ListLignesLargeurFixe = new ObservableCollection<string>(ligneBrut.Retour!);
                }
            }
            else
            {
                // Falls back to 15 rows when _NbRowsToDisplay is zero or negative.
                Int32 maxLigneAAfficher = _NbRowsToDisplay > 0 ? _NbRowsToDisplay : 15;
                var infoGetDonnees = requeteur.GetTableDonnee(maxLigneAAfficher);
                if (!infoGetDonnees.IsOperationReussie)
                {
                    return new RetourAvecErreur(false, Traduction.rs_LaConfigurationEstIncomplete,
                        infoGetDonnees.MessageErreur +
                        Environment.NewLine + infoGetDonnees.DetailErreur);
                }


                Donnees = new List<List<Object>>();
                var tableDonneBrut = infoGetDonnees.Retour!.Donnees;
                // An empty table gives an empty Donnees, not null, so the preview shows no rows
                // instead of being cleared.
                if (tableDonneBrut.Length > 0)
                {
                    Int32 nbTotalColonne;

                    try
                    {
                        // The column count comes from the first row. A later row with fewer cells
                        // throws IndexOutOfRangeException, for example 3 columns then a row of 2
                        // fails on index 2.
                        nbTotalColonne = tableDonneBrut[0].Length;
                        foreach (var ligneBrut in tableDonneBrut)
                        {
                            List<Object> ligne = new List<object>();
                            for (Int32 i = 0; i < nbTotalColonne; i++)
                            {
                                ligne.Add(ligneBrut[i].ToString().Trim());
                            }

                            // Rows after the limit are still read, and so still checked for
                            // length, but are not kept.
                            if (Donnees.Count < maxLigneAAfficher)
                            {
                                Donnees.Add(ligne);
                            }
                        }
                    }
                    catch (IndexOutOfRangeException ex)
                    {
                        // The error message depends on whether a text delimiter is set.
                        if (DelimiteurTexte == String.Empty)
                        {
                            return new RetourAvecErreur(false, Traduction.rs_StructureFichierCSVIncorrecte, ex.Message,
                                true, ex.StackTrace);
                        }

                        return new RetourAvecErreur(false, Traduction.rs_ErreurConfigurationCsv, ex.Message, true,
                            ex.StackTrace);
                    }
                }
            }

            return RetourAvecErreur.OperationReussie;
        }

        public override void ActualiserEnFonctionDeDonnees(bool isReinitialiser)
        {
            if (Donnees == null)
            {
                // A null Donnees clears the preview grid. Otherwise the rows go into a new
                // collection so the grid is rebound.
                Visualisation = null;
            }
            else
            {
                Visualisation = new ObservableCollection<List<Object>>(Donnees);
            }

            // Source fields are rebuilt from the new data, and only then is the preview marked
            // current.
            MettreAJourChampSource();
            IsApercuAJour = true;
        }

        internal override IRetourAvecErreur InitialiserRequeteConfiguration()
        {
            try
            {
                var resultat = base.InitialiserRequeteConfiguration();
                if (!resultat.IsOperationReussie)
                {
                    return resultat;
                }

                // The server configuration is passed only when the file must be checked on the
                // server. Otherwise the reader gets null.
                ConfigurationServeur? configurationMySystem = IsVerifierExistanceFichierSurServeur() ? _ConfigurationMySystem : null;

                // A new reader is built on every call with the model's timeout. GenererDonnees
                // casts _Requeteur back to this type.
                this._Requeteur = new RequeteurClientTexte(configurationMySystem, ModeleFichier.GetTimeOut());

                if (this.SelectedSourceDeFichier.Valeur == EnumSourceFichier.Local)
                {
                    Gestionnaire.InitialiserLocal(new ManagerCheminFichier(ModeleFichier.Configuration));
                }
                else
                {
                    // Non-local sources start the file manager with the drive token pair.
                    var connexion = GetTokenDrive();
                    Gestionnaire.InitialiserOneDrive(ModeleFichier.Configuration, connexion.Item1, connexion.Item2);
                }

                IdentifiantConnexion? identifiant = null;
                // A connection identifier is sent only for local access with a non-relative path,
                // and it comes from the model's project.
                if (ModeleFichier.Configuration.AccesFichier is AccesLocal && !((AccesLocal)ModeleFichier.Configuration.AccesFichier).IsCheminFichierRelatif())
                {
                    identifiant = ModeleFichier.GetProjet()?.IdentifiantConnexion;
                }

                // An empty field list is passed because this request only configures the reader
                // and produces the preview.
                var infoConnexion = new ParametreRequeteurTexte(identifiant, ModeleFichier, new List<Champ>(), Gestionnaire);

                return this._Requeteur!.InitialiserRequetePourConfiguration(infoConnexion);
            }
            catch (Exception ex)
            {
                // Any exception becomes an error result, so callers only need to check
                // IsOperationReussie.
                return new RetourAvecErreur(ex, true);
            }
        }


        private Boolean IsSelectedEncodage(NommableValeurVM<EnumEncodage> p)
        {
            return p.Valeur == this.GetStructureTexte().Encodage;
        }

        /// <summary>
        /// Supplies the escape-rule value, so the rule always sees the string form of the stored
        /// character.
        /// </summary>
        private String GetValeurEchappementRule()
        {
            return CaractereEchappement;
        }

        private Boolean IsSelectedSeparator(ModeSeparationVM p)
        {
            return p.Type == this.GetStructureTexte().TypeFichier && p.Separateur == this.GetStructureTexte().Separateur;
        }

        /// <summary>
        /// Mirrors every change of the bound width list into the structure's list, then sorts that
        /// list ascending. The two lists can therefore differ in order: [10,30] plus 20 appended
        /// becomes [10,30,20] in the grid but [10,20,30] in the structure.
        /// </summary>
        private void OnLargeurFixeCollectionChanged(Object? sender, NotifyCollectionChangedEventArgs e)
        {
            HasModifications = true;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (Int32 i = 0; i < e.NewItems.Count; i++)
                    {
                        // Inserts at the same index as the bound list. Order is restored anyway by
                        // the sort below.
                        this.GetStructureTexte().LargeurFixe.Insert(e.NewStartingIndex + i, (Int32)e.NewItems[i]);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object l in e.OldItems)
                    {
                        // Removes by value, so with duplicate widths the first equal entry in the
                        // structure is removed.
                        this.GetStructureTexte().LargeurFixe.Remove((Int32)l);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    // Replace and Move rebuild the structure list from the whole bound list
                    // instead of patching single items.
                    this.GetStructureTexte().LargeurFixe.Clear();
                    this.GetStructureTexte().LargeurFixe.AddRange(LargeurFixe);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset from Clear arrives with the bound list already empty, so clearing
                    // the structure list keeps both in step.
                    this.GetStructureTexte().LargeurFixe.Clear();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // After the widths change, the source fields are rebuilt and any missing destination
            // fields are added.
            this.GetStructureTexte().LargeurFixe.Sort();
            MettreAJourChampSource();
            AjouterChampDestinationsManquants();
        }

        protected override void ViderLesApercus()
        {
            // Clears both preview forms, because only one of them is in use depending on the file
            // type.
            Visualisation?.Clear();
            ListLignesLargeurFixe?.Clear();
        }
        internal override Boolean IsEtapeTerminee(EnumEtapeConfigurationFichier etape)
        {
            if (!base.IsEtapeTerminee(etape))
            {
                return false;
            }

            // The preview step of a fixed-width file is complete only once at least one width
            // exists. For example, base passed, fixed width and no widths gives false. Other steps
            // and separated files rely on the base check alone.
            return etape != EnumEtapeConfigurationFichier.ApercuFichier ||
                   !IsLargeurFixe || LargeurFixe.Count > 0;
        }

        protected override Boolean OuvrirFichierCanExecute()
        {
            // Opening a file is not offered for IsZalralinData or in consolidation mode.
            if (IsZalralinData)
            {
                return false;
            }

            if (IsConsoFichiers)
            {
                return false;
            }

            // Otherwise a path is required, and both the file-exists rule and the
            // consolidation-file rule must pass.
            return !CheminFichier.IsVide() && RegleFichierExiste.IsRespected && RegleConsoFichierExiste.IsRespected;
        }



        #endregion Methode
    }
}
