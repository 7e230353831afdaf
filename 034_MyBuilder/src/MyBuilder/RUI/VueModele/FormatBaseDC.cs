/*
 * Abstract view-model for editing table formats. It keeps a multi-selection of FormatVM items, and
 * selecting one item also selects every other format with the same Disposition. It lists themes (a
 * default entry followed by report formats), and choosing a theme stores its name in
 * _SelectedNomFormatReport, rebuilds the formats through CreerFormats(true) and refreshes the
 * shared ParametreFormatVM editor. Commands copy one format into the editor, push the current
 * format into preferences through UndoRedoManager, save or load a whole format file, and reset the
 * formats. Derived classes build, reset, serialise and finish loading the formats through the
 * abstract hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using App.Views;
using MyBuilder.BI.BI.Interface;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.BI.Persistance.Fabrique;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RPC.Client.HybridManager.Interface;
using MyBuilder.RUI.Vue;
using MyBuilder.RUI.VueModele.Interface;
using MyCore.FW.Helper;
using MyFile.Data.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using GalroVik.FW.Resources.Langue;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.MyIdentity.Classe;
using MyKernel.BI.MyManager.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPersistance.FW;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.MyEnum;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele
{
    public abstract partial class FormatBaseDC : ProprieteVueModeleIsValideBase, ISelectionAnnulable
    {
        #region Fields
        /// <summary>
        /// May be null; CanApplyToPreferences then disables AppliquerAuPreferencesCommand, because
        /// that command reads formats from this builder.
        /// </summary>
        protected readonly PreferenceBuilder _PreferenceBuilder;
        private readonly ManagerProjetClient projectManager;

        /// <summary>
        /// Built with an empty string in the constructor; its SelectionChanged event drives
        /// OnSelectedFormatsChanged.
        /// </summary>
        protected readonly SelecteurMultiple<FormatVM> _SelecteurFormats;
        /// <summary>
        /// Holds the format picked by the first CopierColler call so that the second call can paste
        /// it.
        /// </summary>
        private FormatVM copiedFormat;
        /// <summary>
        /// True while OnSelectedFormatsChanged sets IsSelected on sibling formats, so any
        /// SelectionChanged raised by those changes returns early instead of propagating again.
        /// </summary>
        private Boolean isSelectionUpdating;

        private readonly ParametreFormatVM parametreFormat;
        private readonly Boolean isPreferenceMode;

        private readonly ObservableCollectionAddRange<NommableValeurVM<String>> themeItems;
        protected String _SelectedNomFormatReport;
        /// <summary>
        /// Property names are resolved once through the reflection helper and reused for every
        /// OnPropertyChanged call.
        /// </summary>
        private static readonly String selectedThemePropertyName = ReflexionHelper<FormatBaseDC>.GetNomMembreAvecAjout(_ => _.SelectedTheme);
        /// <summary>
        /// Created lazily by the Formats getter, or rebuilt by CreerFormats(true) when the theme
        /// changes.
        /// </summary>
        protected ObservableCollection<FormatVM> _Formats;
        protected NommableAffectationFormat _AffectationFormat;
        private static readonly String affectationFormatPropertyName = ReflexionHelper<FormatBaseDC>.GetNomMembreAvecAjout(_ => _.AffectationFormat);
        protected NommableValeurTraduisibleVM<EnumDispositionEnteteTableau> _Entete;
        private static readonly String entetePropertyName = ReflexionHelper<FormatBaseDC>.GetNomMembreAvecAjout(_ => _.Entete);
        private Boolean isCopying;
        private static readonly String isCopyingPropertyName = ReflexionHelper<FormatBaseDC>.GetNomMembreAvecAjout(_ => _.IsCopying);

        private static readonly String copierCollerLibellePropertyName = ReflexionHelper<FormatBaseDC>.GetNomMembreAvecAjout(_ => _.CopierCollerLibelle);

        private ICommand copierCollerCommand;
        private ICommand appliquerAuPreferencesCommand;
        private ICommand enregistrerFormatCompletCommand;
        private ICommand ouvrirFormatCompletCommand;
        private ICommand reinitialiserCommand;
        #endregion

        /// <summary>
        /// Selects which concrete cast AppliquerAuPreferences performs, CrossTabFormatVM when true
        /// and ListingFormatVM otherwise.
        /// </summary>
        public abstract Boolean IsTableauCroise { get; }

        #region Constructor
        protected FormatBaseDC(IOwnerGraphiqueVM ownerGraphiqueVM, PreferenceBuilder preferenceBuilder, ManagerProjetClient managerReport, Boolean isPreference)
        {
            _PreferenceBuilder = preferenceBuilder;
            projectManager = managerReport;
            isPreferenceMode = isPreference;
            
            // The selector exists and is subscribed before parametreFormat receives this, and the
            // theme list is enumerated once here, so later theme additions are not picked up.
            _SelecteurFormats = new SelecteurMultiple<FormatVM>(string.Empty);
            _SelecteurFormats.SelectionChanged += OnSelectedFormatsChanged;
            parametreFormat = new ParametreFormatVM(this, ownerGraphiqueVM);
            themeItems = new ObservableCollectionAddRange<NommableValeurVM<string>>(CreateThemeEnumerable());
        }

        
        
        #endregion

        #region Properties
        public ParametreFormatVM ParametreFormatVM { get { return parametreFormat; } }

        public Boolean IsPreference { get { return isPreferenceMode; } }

        public ObservableCollectionAddRange<NommableValeurVM<String>> Themes
        {
            get { return themeItems; }
        }

        /// <summary>
        /// Is true only when the selection is non-null and all selected items share one
        /// Disposition. For example, two selected formats with the same Disposition give one
        /// distinct value and true, while an empty selection gives 0 and false.
        /// </summary>
        private Boolean HasSingleDispositionSelected()
        {
            return _SelecteurFormats.SelectedItems != null && _SelecteurFormats.SelectedItems.DistinctBy(_ => _.Disposition).Count() == 1;
        }

        public ObservableCollection<FormatVM> Formats
        {
            get
            {
                // The first read builds the list without reinitialising it, so even HasAnyFormat
                // can trigger creation.
                if (_Formats == null)
                {
                    CreerFormats(false);
                }

                return _Formats;
            }
        }

        public NommableAffectationFormat AffectationFormat
        {
            get { return _AffectationFormat; }
            set
            {
                _AffectationFormat = value;
                OnPropertyChanged(affectationFormatPropertyName);
            }
        }

        public NommableValeurTraduisibleVM<EnumDispositionEnteteTableau> Entete
        {
            get { return _Entete; }
            set
            {
                _Entete = value;
                OnPropertyChanged(entetePropertyName);
                // Runs after the change notification and passes the new header choice, possibly
                // null, to the derived class's filter.
                MettreAJourDispositionFiltre(value);
            }
        }

        public Boolean IsCopying
        {
            get { return isCopying; }
            private set
            {
                isCopying = value;
                OnPropertyChanged(isCopyingPropertyName);
                // CopierCollerLibelle is computed from IsCopying, so both names must be raised
                // together for the button text to follow.
                OnPropertyChanged(copierCollerLibellePropertyName);
            }
        }

        public String CopierCollerLibelle
        {
            get
            {
                return IsCopying
                    ? MyTranslation.FW.Traduction.rs_CollerFormat
                    : MyTranslation.FW.Traduction.rs_CopierFormat;

            }
        }
        #endregion
        /// <summary>
        /// When an item is added to the selection, every other format with the same Disposition is
        /// selected as well. Any other change clears the whole selection. Both paths end by
        /// refreshing the editor. For example, picking one format with disposition D selects all
        /// formats with disposition D.
        /// </summary>
        private void OnSelectedFormatsChanged(object sender, SelectionEventArgs e)
        {
            if (isSelectionUpdating)
            {
                return;
            }

            if (e.IsAjoutSelection)
            {
                isSelectionUpdating = true;
                var formatVM = e.Element as FormatVM;
                if (formatVM != null)
                {
                    foreach (var format in Formats)
                    {
                        if (format == formatVM)
                        {
                            continue;
                        }
                        if (format.Disposition == formatVM.Disposition)
                        {
                            format.IsSelected = true;
                        }
                    }
                }
                isSelectionUpdating = false;
            }
            else
            {
                // Removing a single item therefore empties the entire selection rather than
                // leaving a partial group.
                _SelecteurFormats.Deselectionner();
            }

            parametreFormat.RefreshAllProperties();
        }

        internal Boolean HasAnyFormat()
        {
            return Formats.Any(_ => _.IsSelected);
        }

        /// <summary>
        /// Cancels only when one theme item is being selected, its value differs from the current
        /// theme and some format is selected, and the user then does not answer Ok. Because of
        /// short-circuit evaluation, the warning prompt appears only when all the earlier
        /// conditions hold.
        /// </summary>
        public Boolean IsAnnulerSelection(IList nouveauxItems)
        {
            if (nouveauxItems.Count == 1 && nouveauxItems[0] is NommableValeurVM<String> && ((NommableValeurVM<String>)nouveauxItems[0]).Valeur != GetSelectedNomFormatReport() && this.HasAnyFormat()
                && Prompt.ShowMessage(Traduction.rs_PerteModificationVVContinuer, EnumCustomDialogIcons.Warning, EnumBoutonsDialog.OkCancel) != EnumDialogResult.Ok)
            {
                return true;
            }

            return false;
        }

        internal ObservableCollection<FormatVM> GetSelectedFormats() { return this._SelecteurFormats.SelectedItems; }
        
        internal virtual String GetSelectedNomFormatReport() { return this._SelectedNomFormatReport; }
        
        /// <summary>
        /// Does nothing for the same name; otherwise it rebuilds the formats with reinitialisation
        /// and refreshes the editor.
        /// </summary>
        internal virtual void SetSelectedNomFormatReport(String nomFormatReport)
        {
          if (this._SelectedNomFormatReport != nomFormatReport)
          {
            this._SelectedNomFormatReport = nomFormatReport;
            this.CreerFormats(true);
            this.ParametreFormatVM.RefreshAllProperties();
          }
        }

        public NommableValeurVM<String> SelectedTheme
        {
          get
          {
            // With no theme name stored, no item is reported as selected.
            if (string.IsNullOrEmpty(this.GetSelectedNomFormatReport()))
              return null;
            return this.Themes.FirstOrDefault(this.MatchesSelectedTheme);
          }
          set
          {
            // A null value is ignored, so a binding that clears the selection does not reset the
            // theme.
            if (value == null)
              return;
            // The selection is cleared first so that the rebuilt formats start with nothing
            // selected.
            this._SelecteurFormats.Deselectionner();
            this.SetSelectedNomFormatReport(value.Valeur);
            this.OnPropertyChanged(FormatBaseDC.selectedThemePropertyName);
          }
        }
        protected abstract void MettreAJourDispositionFiltre(NommableValeurTraduisibleVM<EnumDispositionEnteteTableau> entete);
        protected abstract void ResetFormats(Boolean isBasedSurPreference);
        protected abstract void CreerFormats(Boolean isReinitialiser);

        /// <summary>
        /// Unlike SetSelectedNomFormatReport, this always rebuilds even when the name is unchanged,
        /// and it also raises the SelectedTheme change.
        /// </summary>
        protected void ReinitialiserSelectedThemeEtFormats(String nomFormatReport)
        {
            _SelecteurFormats.Deselectionner();
            _SelectedNomFormatReport = nomFormatReport;
            CreerFormats(true);
            parametreFormat.RefreshAllProperties();
            OnPropertyChanged(selectedThemePropertyName);
        }

        private IEnumerable<NommableValeurVM<String>> CreateThemeEnumerable()
        {
            // The default entry comes first, followed by the report formats from
            // GetListeFormatReport(false) and then (true). Each entry uses the key as its value
            // together with an identity display function.
            yield return new NommableValeurVM<String>(MyTranslation.FW.Traduction.rs_defaut, s => s);
            foreach (var format in ManagerThemeFormat.GetListeFormatReport(false).Concat(ManagerThemeFormat.GetListeFormatReport(true)))
            {
                yield return new NommableValeurVM<String>(format.Key, s => s);
            }
        }

        #region Command
        public ICommand CopierCollerCommand { get { return copierCollerCommand ?? (copierCollerCommand = new DelegateCommand(CopierColler, CanCopierColler)); } }
        private Boolean CanCopierColler()
        {
            // Equivalent to IsCopying || HasSingleDispositionSelected(): pasting is always allowed
            // while a copy is pending, and copying requires a selection with exactly one
            // disposition.
            return (!IsCopying && HasSingleDispositionSelected()) || IsCopying;
        }
        /// <summary>
        /// Works as a two-step toggle. The first call stores the first selected format, and the
        /// second call loads it into the editor and leaves copy mode.
        /// </summary>
        private void CopierColler()
        {
            if (IsCopying)
            {
                ParametreFormatVM.LoadFormat(copiedFormat);
                IsCopying = false;
            }
            else
            {
                // CanCopierColler's distinct-count check implies that at least one format is
                // selected.
                copiedFormat = GetSelectedFormats()[0];
                IsCopying = true;
            }
        }

        public ICommand AppliquerAuPreferencesCommand { get { return appliquerAuPreferencesCommand ?? (appliquerAuPreferencesCommand = new DelegateCommand(AppliquerAuPreferences, CanApplyToPreferences)); } }
        private Boolean CanApplyToPreferences()
        {
            return _PreferenceBuilder != null;
        }
        private void AppliquerAuPreferences()
        {
            // Runs only on Yes. The change goes through UndoRedoManager so it can be undone, and
            // preferences are saved afterwards.
            if (Prompt.ShowMessage(Traduction.rs_EtesVousVouloirSurchargerFormatDefaut, EnumCustomDialogIcons.Question, EnumBoutonsDialog.YesNo) == EnumDialogResult.Yes)
            {
                if (IsTableauCroise)
                {
                    UndoRedoManager.Do(((CrossTabFormatVM)this).CreerUndoRedoPourModification(_PreferenceBuilder.FormatTableauCroise, (IFormatTableauCroiseOwner)_PreferenceBuilder));
                }
                else
                {
                    UndoRedoManager.Do(((ListingFormatVM)this).CreerUndoRedoPourModification(_PreferenceBuilder.FormatListing, (IFormatListingOwner)_PreferenceBuilder));
                }

                projectManager.EnregistrerPreference();
            }

        }

        public ICommand EnregistrerFormatCompletCommand { get { return enregistrerFormatCompletCommand ?? (enregistrerFormatCompletCommand = new DelegateCommand(SaveFormatCompletToFile)); } }
        /// <summary>
        /// Takes the derived class's dictionary and adds the theme name and header disposition. Any
        /// existing file is deleted and the dictionary is written as XML. Exceptions are logged and
        /// shown in a message instead of being thrown.
        /// </summary>
        private void SaveFormatCompletToFile()
        {
            var tmp = GetGroupePersistantDico();
            tmp.AjouterValeur(GetSelectedNomFormatReport(), MyFormatConst.SelectedThemeProp);
            tmp.AjouterValeur(Entete.Valeur, MyFormatConst.DispositionEnteteTableauProp);

            String tmp1;
            if (Prompt.ShowSaveFileDialog(MyTranslation.FW.Traduction.rs_ChoixFichier, String.Empty, GalroVik.FW.Resources.Extension.FichierFormat, GalroVik.FW.Resources.Extension.FilterFichierFormatReport, false, out tmp1) == EnumDialogResult.Ok)
            {
                try
                {
                    if (FileHelper.IsFichierExiste(tmp1))
                    {
                        FileHelper.SupprimerFichier(tmp1);
                    }
                    using (var tmp2 = new System.IO.StreamWriter(tmp1))
                    {
                        tmp2.Write(ConvertisseurToXML.ToStringXML(tmp));
                    }
                }
                catch (Exception e)
                {
                    Journal.EcrireException(e);
                    Prompt.ShowMessage(String.Format(MyTranslation.FW.Traduction.rs_ImpossibleEnregistrerLeFichier, tmp1), EnumCustomDialogIcons.Error, EnumBoutonsDialog.Ok);
                }
            }
        }

        public ICommand OuvrirFormatCompletCommand { get { return ouvrirFormatCompletCommand ?? (ouvrirFormatCompletCommand = new DelegateCommand(OpenFormatCompletFromFile)); } }
        /// <summary>
        /// Files ending in the .mrf extension (case-insensitive) are converted by the persistence
        /// factory and flagged for the derived class; other files are read as XML into a new
        /// dictionary. On failure the error is logged and shown, and the method returns before any
        /// state changes.
        /// </summary>
        private void OpenFormatCompletFromFile()
        {
            String tmp;
            if (Prompt.ShowOpenFileDialog(MyTranslation.FW.Traduction.rs_ChoixFichier, GalroVik.FW.Resources.Extension.FichierFormat, GalroVik.FW.Resources.Extension.FilterFichierFormatReport, true, out tmp) == EnumDialogResult.Ok)
            {
                GroupePersistantDico tmp1;
                Boolean tmp2 = false;
                try
                {
                    if (tmp.EndsWith(MyFile.Data.Resources.Resource.ExtensionMrf, StringComparison.OrdinalIgnoreCase))
                    {
                        tmp1 = FabriquePersistanceReport.Fabriquer().CreerGroupeDicoDepuisFormatMrf(FileHelper.LireContenuFichier(tmp));
                        tmp2 = true;
                    }
                    else
                    {
                        using (var tmp3 = new System.IO.StreamReader(tmp))
                        {
                            tmp1 = new GroupePersistantDico(MyFormatConst.FormatWord);
                            ConvertisseurFromXML.RemplirFromXML(tmp1, tmp3.BaseStream);
                        }
                    }
                }
                catch (Exception e)
                {
                    Journal.EcrireException(e);
                    Prompt.ShowMessage(String.Format(MyTranslation.FW.Traduction.rs_ImpossibleOuvrirFichier, tmp), EnumCustomDialogIcons.Error, EnumBoutonsDialog.Ok);
                    return;
                }

                // The theme and header entries are read and removed, with an empty string and Rien
                // as defaults, so the dictionary passed to FinaliserOuvertureFormatComplet holds
                // only the remaining entries.
                SetSelectedNomFormatReport(tmp1.GetProprieteAndRemove(MyFormatConst.SelectedThemeProp, String.Empty));
                EnumDispositionEnteteTableau tmp5 = tmp1.GetProprieteAndRemove<EnumDispositionEnteteTableau>(MyFormatConst.DispositionEnteteTableauProp, EnumDispositionEnteteTableau.Rien);
                Entete = StaticOptionLists.DispositionHeaderOptions.FirstOrDefault(_ => _.Valeur == tmp5);

                FinaliserOuvertureFormatComplet(tmp1, tmp2);
            }
        }

        public ICommand ReinitialiserCommand { get { return reinitialiserCommand ?? (reinitialiserCommand = new DelegateCommand(ShowReinitialiserDialog)); } }
        /// <summary>
        /// Opens a modal choice window. One choice resets the formats entirely, another resets them
        /// from preferences, and any other result leaves everything unchanged.
        /// </summary>
        private void ShowReinitialiserDialog()
        {
            var tmp = new ChoiceWindow();
            WindowManager.ShowWindow(tmp, null, true, true);
            if (tmp.GetChoice() == ChoiceResult.BaterTout)
            {
                ResetFormats(false);
                parametreFormat.RefreshAllProperties();
            }
            else if (tmp.GetChoice() == ChoiceResult.BasedSurPreference)
            {
                ResetFormats(true);
                parametreFormat.RefreshAllProperties();
            }
        }

        /// <summary>
        /// A theme matches by ordinal string equality of its value with the current report format
        /// name.
        /// </summary>
        private Boolean MatchesSelectedTheme(NommableValeurVM<String> theme)
        {
            return theme.Valeur == GetSelectedNomFormatReport();
        }
        #endregion

        /// <summary>
        /// Supplies the format entries that SaveFormatCompletToFile extends and serialises.
        /// </summary>
        protected abstract GroupePersistantDico GetGroupePersistantDico();
        /// <summary>
        /// Receives the dictionary after the theme and header entries have been removed, with a
        /// flag that is true when it came from an .mrf file.
        /// </summary>
        protected abstract void FinaliserOuvertureFormatComplet(GroupePersistantDico dico, Boolean isChargerDepuisGray);

    }
}
