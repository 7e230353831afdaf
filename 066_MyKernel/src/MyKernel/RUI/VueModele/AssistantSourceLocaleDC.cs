/*
 * Runs a step-by-step wizard that configures the data source of a file model. The steps are file
 * parameters, a preview, an optional unpivot step and the fields for the report. The constructor
 * clones the model and builds one configuration view model for the structure type (Excel, text or
 * web service). That view model holds the editing state, the data and the rules, while this class
 * only tracks the current step, the window title, the button label and navigation. Going forward
 * depends on the structure type, the Excel pivot mode and `IsZalralinData`. It may upload a local
 * file before the window is closed through `WindowManager`, and cancelling restores the initial
 * source fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Persistance.Classe;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using MyCore.FW.Helper;

namespace MyKernel.RUI.VueModele
{
    /// <summary>
    /// Wizard view model whose validity comes from the configuration view model's rules, copied
    /// into `Regles` at construction.
    /// </summary>
    public class AssistantSourceLocaleDC : ProprieteVueModeleIsValideBaseDC
    {
        #region Fields
        /// <summary>
        /// The model passed in, kept apart from the clone. Its `ChampsSource` is the reference for
        /// detecting field changes, and its lock flag decides the locked path of the first step.
        /// </summary>
        private readonly ModeleFichier _ModeleFichierSource;
        private readonly bool _IsCreation;
        /// <summary>
        /// Destination field selector, given to the configuration view model so both work on the
        /// same selector.
        /// </summary>
        protected readonly SelecteurMultiple<ChampBaseLocalBaseVM> _SelecteurChampsDestination;
        /// <summary>
        /// Clone of the source model that the configuration view model is built on. It is taken
        /// after the table check so it includes that table.
        /// </summary>
        protected readonly ModeleFichier _ModeleFichier;
        private readonly ConfigurationFichierBaseVM _ConfigurationVM;
        /// <summary>
        /// Current step, read directly by the commands and labels. Writes go through
        /// `EtapeConfiguration` so the bound labels are notified.
        /// </summary>
        private EnumEtapeConfigurationFichier _EtapeConfiguration;
        /// <summary>
        /// Property names resolved once by the static constructor and reused in every change
        /// notification.
        /// </summary>
        private static readonly string _NomProprieteEtapeConfiguration;
        private static readonly string _NomProprieteLibelleSuivantOk;
        #endregion

        #region Constructeur
        public AssistantSourceLocaleDC(ModeleFichier modele, PersistanceMySystemClientLecture persistance, EnumLangue langueParDefaut, ConfigurationServeur configurationMySystem, Projet projet, bool isCreation)
            : base()
        {
            _ModeleFichierSource = modele;
            _IsCreation = isCreation;
            // A model without tables gets one, named after the model, before cloning. The
            // configuration view models then always see at least one table.
            if (!modele.Tables.Any())
            {
                modele.CreerTable(false, modele.Nom, modele.Identifiant, true, string.Empty);
            }

            _ModeleFichier = modele.Cloner<ModeleFichier>();
            _SelecteurChampsDestination = new SelecteurMultiple<ChampBaseLocalBaseVM>(Traduction.rs_ListeChampsDestination);
            SelecteurMultiple<ChampSourceVM> selecteurColonne = new SelecteurMultiple<ChampSourceVM>(Traduction.rs_ListeColonnesSource);

            // Only these three structure types produce a configuration view model.
            switch (_ModeleFichier.Configuration.TypeStructure)
            {
                case EnumStructure.Excel:
                    _ConfigurationVM = new ConfigurationExcelVM(_ModeleFichier, _SelecteurChampsDestination, selecteurColonne, persistance, langueParDefaut, configurationMySystem, projet, _IsCreation, _ModeleFichier.InfoExtension.Heritage.IsItemVerrouilled);
                    break;
                case EnumStructure.Texte:
                    _ConfigurationVM = new ConfigurationTexteVM(_ModeleFichier, _SelecteurChampsDestination, selecteurColonne, persistance, langueParDefaut, configurationMySystem, projet, _IsCreation, _ModeleFichier.InfoExtension.Heritage.IsItemVerrouilled);
                    break;
                case EnumStructure.WebService:
                    _ConfigurationVM = new ConfigurationWebServiceVM(_ModeleFichier, _SelecteurChampsDestination, selecteurColonne, persistance, langueParDefaut, configurationMySystem, projet, _IsCreation, _ModeleFichier.InfoExtension.Heritage.IsItemVerrouilled);
                    break;
            }

            // Copies the configuration view model's rules so the base class's validity checks
            // include them.
            Regles.AddRange(ConfigurationVM.Regles);
        }

        static AssistantSourceLocaleDC()
        {
            // Names are taken from lambda expressions, so renaming the properties keeps the
            // notifications in step.
            _NomProprieteEtapeConfiguration = ReflexionHelper<AssistantSourceLocaleDC>.GetNomMembreAvecAjout(x => x.EtapeConfiguration);
            _NomProprieteLibelleSuivantOk = ReflexionHelper<AssistantSourceLocaleDC>.GetNomMembreAvecAjout(x => x.LibelleSuivantOk);
        }

        #endregion

        #region Accesseurs
        public ConfigurationFichierBaseVM ConfigurationVM => _ConfigurationVM;

        public EnumEtapeConfigurationFichier EtapeConfiguration
        {
            get => _EtapeConfiguration;
            set
            {
                _EtapeConfiguration = value;
                // `LibelleSuivantOk` is computed from the step, so it is notified too whenever the
                // step changes.
                OnPropertyChanged(_NomProprieteEtapeConfiguration);
                OnPropertyChanged(_NomProprieteLibelleSuivantOk);
            }
        }

        public string TitreFenetre
        {
            get
            {
                // For `IsZalralinData` the title names the model. Otherwise it names the source
                // kind, and any other structure type throws.
                if (ConfigurationVM.IsZalralinData)
                {
                    return string.Format(Traduction.rs_ConfigurationDuFichierSourceX, _ModeleFichier.Nom);
                }
                else
                {
                    switch (_ModeleFichier.Configuration.TypeStructure)
                    {
                        case EnumStructure.Excel:
                            return Traduction.rs_ConfigurationSourceFichierExcel;
                        case EnumStructure.Texte:
                            return Traduction.rs_ConfigurationSourceFichierTexte;
                        case EnumStructure.WebService:
                            return Traduction.rs_ConfigurationSourceWebService;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }

        public string LibelleSuivantOk
        {
            get
            {
                // Label of the forward button, which must match what `EtapeSuivanteExecute` does
                // at the same step. Example: at `ApercuFichier` with `IsZalralinData` and Excel
                // not in pivot mode, the next click finishes, so the label is OK. For a web
                // service it is Next, because the unpivot step follows.
                switch (_EtapeConfiguration)
                {
                    case EnumEtapeConfigurationFichier.ParametresFichier:
                        {
                            // When locked, the first step validates directly, so the button reads
                            // Valider instead of Next.
                            if (ConfigurationVM.IsVerrouilled)
                            {
                                return Traduction.rs_Valider;
                            }
                            else
                            {
                                return Traduction.rs_Suivant;
                            }
                        }
                    case EnumEtapeConfigurationFichier.ApercuFichier:
                        {
                            if (ConfigurationVM.IsZalralinData)
                            {
                                if (ConfigurationVM.TypeStructure == EnumStructure.Excel)
                                {
                                    ConfigurationExcelVM configurationExcelVM = (ConfigurationExcelVM)ConfigurationVM;
                                    if (configurationExcelVM.IsModeTableauCroise)
                                    {
                                        return Traduction.rs_Suivant;
                                    }
                                }
                                else if (ConfigurationVM.TypeStructure == EnumStructure.WebService)
                                {
                                    return Traduction.rs_Suivant;
                                }

                                return Traduction.rs_OK;
                            }
                            else
                            {
                                return Traduction.rs_Suivant;
                            }
                        }
                    case EnumEtapeConfigurationFichier.DecroisementDonnees:
                        {
                            if (ConfigurationVM.IsZalralinData)
                            {
                                return Traduction.rs_OK;
                            }
                            else
                            {
                                return Traduction.rs_Suivant;
                            }
                        }
                    // The report-fields step is always the last one.
                    case EnumEtapeConfigurationFichier.ChampPourReport:
                        return Traduction.rs_OK;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        #endregion

        #region Commandes
        private ICommand _EtapePrecedenteCommand = null;
        private ICommand _EtapeSuivanteCommand = null;
        private ICommand _EditionSourceAnnulerCommand = null;

        /// <summary>
        /// Created on first access and reused afterwards, so bindings keep a single command
        /// instance.
        /// </summary>
        public ICommand EtapePrecedenteCommand => _EtapePrecedenteCommand ?? (_EtapePrecedenteCommand = new DelegateCommand(EtapePrecedenteExecute, EtapePrecedenteCanExecute));

        private void EtapePrecedenteExecute()
        {
            // Back navigation. `ParametresFichier` is the first step, and
            // `EtapePrecedenteCanExecute` keeps the command disabled there.
            switch (_EtapeConfiguration)
            {
                case EnumEtapeConfigurationFichier.ParametresFichier:
                    break;
                case EnumEtapeConfigurationFichier.ApercuFichier:
                    EtapeConfiguration = EnumEtapeConfigurationFichier.ParametresFichier;
                    break;
                case EnumEtapeConfigurationFichier.DecroisementDonnees:
                    EtapeConfiguration = EnumEtapeConfigurationFichier.ApercuFichier;
                    break;
                case EnumEtapeConfigurationFichier.ChampPourReport:
                    // Reloads the data with argument false when no prepared base type exists, so
                    // the step being returned to has data to show.
                    if (ConfigurationVM.TypeBasePreparee == null)
                    {
                        ConfigurationVM.ActualiserDonnees(false);
                    }

                    // Returns to the step that led here: Excel in pivot mode came through the
                    // unpivot step. Every other case goes back to the preview, including web
                    // services.
                    if (ConfigurationVM.TypeStructure == EnumStructure.Excel)
                    {
                        ConfigurationExcelVM configurationExcelVM = (ConfigurationExcelVM)ConfigurationVM;
                        if (configurationExcelVM.IsModeTableauCroise)
                        {
                            EtapeConfiguration = EnumEtapeConfigurationFichier.DecroisementDonnees;
                        }
                        else
                        {
                            EtapeConfiguration = EnumEtapeConfigurationFichier.ApercuFichier;
                        }
                    }
                    else
                    {
                        EtapeConfiguration = EnumEtapeConfigurationFichier.ApercuFichier;
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private bool EtapePrecedenteCanExecute()
        {
            // Enabled on every step except the first.
            return _EtapeConfiguration != EnumEtapeConfigurationFichier.ParametresFichier;
        }

        /// <summary>
        /// Whether the command can run is decided per step by the configuration view model, through
        /// `EtapeSuivanteCanExecute`.
        /// </summary>
        public ICommand EtapeSuivanteCommand => _EtapeSuivanteCommand ?? (_EtapeSuivanteCommand = new DelegateCommand(EtapeSuivanteExecute, EtapeSuivanteCanExecute));

        /// <summary>
        /// Forward navigation. Some branches await the upload in `TerminerParametresFichier`, which
        /// closes the window on success. The caller then decides whether to validate.
        /// </summary>
        protected virtual async void EtapeSuivanteExecute()
        {
            switch (_EtapeConfiguration)
            {
                case EnumEtapeConfigurationFichier.ParametresFichier:
                {
                    // Starts as true only when editing an existing source. On creation no question
                    // is asked and the flow goes straight to the preview below.
                    bool structureHasChange = !_IsCreation;
                    // A locked (inherited) source skips the structure question entirely. It
                    // finishes, uploads if needed, and then validates once that succeeds.
                    if (_ModeleFichierSource.InfoExtension.Heritage.IsItemVerrouilled)
                    {
                        if (await TerminerParametresFichier())
                        {
                            ValiderEditionSource();
                        }
                        break;
                    }
                    else if (structureHasChange)
                    {
                        // Asks whether the structure changed, with Yes, No and a third "don't
                        // know" button. Any answer other than No takes the comparison branch.
                        GalroVik.FW.MyEnum.EnumDialogResult dialogResult = Prompt.ShowMessage(
                            Traduction.rs_LaStructureATElleChange,
                            EnumCustomDialogIcons.Question,
                            EnumBoutonsDialog.YesNo,
                            null,
                            null,
                            false,
                            false,
                            null,
                            Traduction.rs_NeSaisPas,
                            null,
                            false);
                        // No keeps the structure as it is and falls through to the preview.
                        if (dialogResult == EnumDialogResult.No)
                        {
                            structureHasChange = false;
                        }
                        else
                        {
                            // The outcome here comes from the comparison, not from the user's
                            // answer. A false result shows the redefine-fields notice.
                            structureHasChange = ConfigurationVM.VerifierFichierSourceIdentique();
                            if (!structureHasChange)
                            {
                                Prompt.ShowInformation(Traduction.rs_StructureChangeRedefinirChamps);
                            }

                            // This closes the window, both after an upload and when no upload is
                            // needed. Only a failed upload keeps it open: it is not validated then,
                            // so the code below only moves a changed structure to the preview.
                            if (await TerminerParametresFichier() || structureHasChange)
                            {
                                break;
                            }
                        }
                    }

                    if (structureHasChange)
                    {
                        ValiderEditionSource();
                    }
                    else
                    {
                        // Reached on creation, after No, or after a failed upload, and opens the
                        // preview step.
                        EtapeConfiguration = EnumEtapeConfigurationFichier.ApercuFichier;

                        // For Excel the pivot mode choice is shown before the data is loaded.
                        if (ConfigurationVM.TypeStructure == EnumStructure.Excel)
                        {
                            ((ConfigurationExcelVM)ConfigurationVM).AfficherChoixMode();
                        }

                        // Loads the preview data with argument true.
                        ConfigurationVM.ActualiserDonnees(true);
                    }
                    break;
                }
                case EnumEtapeConfigurationFichier.ApercuFichier:
                    {
                        // Decides whether the unpivot step comes next. Excel needs it only in
                        // pivot mode, a web service always needs it, and text never does.
                        bool etapeSuivanteDecroisement = false;
                        if (ConfigurationVM.TypeStructure == EnumStructure.Excel)
                        {
                            etapeSuivanteDecroisement = ((ConfigurationExcelVM)ConfigurationVM).IsModeTableauCroise;
                        }
                        else if (ConfigurationVM.TypeStructure == EnumStructure.WebService)
                        {
                            etapeSuivanteDecroisement = true;
                        }

                        if (etapeSuivanteDecroisement)
                        {
                            // Prepares the configuration from the loaded data before entering the
                            // unpivot step.
                            ConfigurationVM.ActualiserEnFonctionDeDonnees(false);
                            EtapeConfiguration = EnumEtapeConfigurationFichier.DecroisementDonnees;
                        }
                        else
                        {
                            // A source that is not `IsZalralinData` still needs report fields, so
                            // missing destination fields are added first. Otherwise the wizard
                            // finishes from this step.
                            if (!ConfigurationVM.IsZalralinData)
                            {
                                ConfigurationVM.AjouterChampDestinationsManquants();
                                EtapeConfiguration = EnumEtapeConfigurationFichier.ChampPourReport;
                            }
                            else
                            {
                                // The result is ignored. On a failed upload the error has been
                                // shown and the window stays on this step.
                                await TerminerParametresFichier();
                            }
                        }

                        break;
                    }
                case EnumEtapeConfigurationFichier.DecroisementDonnees:
                    {
                        // Raises `HasModifications` when any field of the original model is
                        // missing from the current source fields. This check never clears the
                        // flag. Example: original A, B, C and current A, C gives B missing, so the
                        // flag becomes true. Matching relies on `Champ` equality via `Contains`.
                        if (!ConfigurationVM.HasModifications)
                        {
                            List<Champ> champsSource = ConfigurationVM.ChampsSource.Select(x => (Champ)x).ToList();
                            if (_ModeleFichierSource.ChampsSource.OfType<Champ>().Any(x => !champsSource.Contains(x)))
                            {
                                ConfigurationVM.HasModifications = true;
                            }
                        }

                        // Same ending as the preview step without unpivot.
                        if (!ConfigurationVM.IsZalralinData)
                        {
                            ConfigurationVM.AjouterChampDestinationsManquants();
                            EtapeConfiguration = EnumEtapeConfigurationFichier.ChampPourReport;
                        }
                        else
                        {
                            await TerminerParametresFichier();
                        }

                        break;
                    }
                case EnumEtapeConfigurationFichier.ChampPourReport:
                    {
                        if (!ConfigurationVM.HasModifications)
                        {
                            // Same change check as in the unpivot step, so the flag is also right
                            // when the wizard ends here.
                            List<Champ> champsSource = ConfigurationVM.ChampsSource.Select(x => (Champ)x).ToList();
                            if (_ModeleFichierSource.ChampsSource.OfType<Champ>().Any(x => !champsSource.Contains(x)))
                            {
                                ConfigurationVM.HasModifications = true;
                            }
                        }

                        // Restores the initial source fields, then closes the window with a true
                        // result.
                        ConfigurationVM.RestaurerChampsInitialementSource();
                        WindowManager.CloseWindow(this, true, true);
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Ends the parameters stage. Returns false only when a required upload fails, and in that
        /// case the window stays open.
        /// </summary>
        private async Task<bool> TerminerParametresFichier()
        {
            // Si c'est un fichier local et qu'il faut l'uploader sur le serveur, alors : c'est parti
            if (ConfigurationVM.TypeStructure.IsIn(EnumStructure.Excel, EnumStructure.Texte))
            {
                ConfigurationFichierLocalBaseVM configurationFichierLocalBaseVM = (ConfigurationFichierLocalBaseVM)ConfigurationVM;
                if (configurationFichierLocalBaseVM.IsUploadServeur)
                {
                    // Synchronises the local file with the server and awaits the result before
                    // deciding whether to close.
                    IRetourAvecErreur retourAvecErreur = await configurationFichierLocalBaseVM.SynchroniserFichierSourceAsync();
                    if (!retourAvecErreur.IsOperationReussie)
                    {
                        Prompt.ShowRetourAvecErreur(retourAvecErreur, string.Empty);
                        // A failed upload keeps the window open and leaves the fields as they are,
                        // so the user can retry; false tells the caller not to validate.
                        return false;
                    }
                }
            }

            // Same closing sequence as the last step: restore the initial source fields, then
            // close with a true result.
            ConfigurationVM.RestaurerChampsInitialementSource();
            WindowManager.CloseWindow(this, true, true);
            return true;
        }

        private bool EtapeSuivanteCanExecute()
        {
            // The configuration view model decides per step whether the step's input is complete.
            return ConfigurationVM.IsEtapeTerminee(_EtapeConfiguration);
        }

        /// <summary>
        /// Finishes the edit. `IsZalralinData` sources close the window, and any other source moves
        /// on to the report-fields step.
        /// </summary>
        private void ValiderEditionSource()
        {
            if (_ConfigurationVM.IsZalralinData)
            {
                WindowManager.CloseWindow(this, true, true);
            }
            else
            {
                EtapeConfiguration = EnumEtapeConfigurationFichier.ChampPourReport;
            }
        }

        /// <summary>
        /// Created without a `CanExecute` condition, so cancel is available at every step.
        /// </summary>
        public ICommand EditionSourceAnnulerCommand => _EditionSourceAnnulerCommand ?? (_EditionSourceAnnulerCommand = new DelegateCommand(EditionSourceAnnulerExecute));

        private void EditionSourceAnnulerExecute()
        {
            // Restores the initial source fields before closing with a false result, the same
            // restore every exit path performs.
            ConfigurationVM.RestaurerChampsInitialementSource();
            WindowManager.CloseWindow(this, false, true);
        }
        #endregion
    }
}
