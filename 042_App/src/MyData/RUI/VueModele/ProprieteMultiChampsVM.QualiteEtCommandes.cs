/*
 * View-model logic for a field's data-quality settings and for the commands that act on the
 * selected fields, kept as one part of a partial class. Edits are packaged as undo/redo actions
 * and run through undoRedoManager.AjouterEtDo. Those actions call back into the private setters
 * here, which write to the bound field object and raise NotifyQualiteChanged, so doing and undoing
 * take the same path. Most getters and command guards only answer when exactly one field is
 * selected and read it through SelectedChampUnique. Each command is created on first access and
 * cached in a field. The text-size computation runs on a background task, guarded by a busy flag
 * and a cancellation source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using App.Views;
using MyKernel.BI.BI.Classe;
using GalroVik.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Formule.Helper;
using MyKernel.BI.Moteur;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using GalroVik.FW;
using MyTranslation.FW;
using MyCore.FW.Helper;
using Prompt = GalroVik.FW.Classe.Prompt;
// ReSharper disable InconsistentNaming
namespace MyData.RUI.VueModele
{
    public sealed partial class ProprieteMultiChampsVM : VueModeleBase, ISelectionAnnulable
    {
        #region QualiteIsDansPlage
        /// <summary>
        /// Builds the undo step that sets the in-range flag to the field's current
        /// QualiteIsDansPlage with the effacer option. Only when effacer is false are two
        /// sub-actions attached, one for the range model id and one for the range field id. Each is
        /// built from the current id and empty strings, and it is done and undone together with the
        /// parent as a single history entry.
        /// </summary>
        private UndoRedoBase CreateQualiteIsDansPlageAction(bool effacer)
        {
            var ret = new SetQualiteIsDansPlageAction(SelectedChampUnique, SetQualiteIsDansPlage,
                SelectedChampUnique.ObjetBinded.QualiteIsDansPlage, effacer, Traduction.rs_SetQualiteIsDansPlage, constructionModele);

            if (!effacer)
            {
                ret.AddSousAction(new SetQualitePlageModeleAction(SelectedChampUnique, SetQualitePlageModeleId,
                    SelectedChampUnique.ObjetBinded.QualitePlageModeleId, string.Empty, string.Empty, constructionModele));

                ret.AddSousAction(new SetQualitePlageChampAction(SelectedChampUnique, SetQualitePlageChampId,
                    SelectedChampUnique.ObjetBinded.QualitePlageChampId, string.Empty, string.Empty, constructionModele));
            }
            
            return ret;
        }

        /// <summary>
        /// Callback used by SetQualiteIsDansPlageAction for both do and undo. It writes the flag on
        /// the bound field and then refreshes the quality-related bindings.
        /// </summary>
        private void SetQualiteIsDansPlage(IChampModeleVM cvm, bool value)
        {
            cvm.ObjetBinded.QualiteIsDansPlage = value;

            NotifyQualiteChanged(false);
        }
        #endregion QualiteIsDansPlage

        #region QualitePlageModele        
        /// <summary>
        /// Shows the full name of the model used as the quality range. It looks up the stored model
        /// id among every model item of the project tree. It returns null when more than one field
        /// is selected, when the id is null or empty, or when no model has that id.
        /// </summary>
        public string QualitePlageModele
        {
            get
            {
                if (IsUnSeulChampSelected)
                {
                    var idmodele = SelectedChampUnique.ObjetBinded.QualitePlageModeleId;

                    if (string.IsNullOrEmpty(idmodele))
                        return null;

                    var modele = IdentifiableHelper.GetByIdentifiant<ItemModeleDataVM>(ItemProjetHelper2.EnumererItems(projetData.Liste).OfType<ItemModeleDataVM>(), idmodele);

                    if (modele != null)
                    {
                        return modele.NomComplet;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Setter callback for SetQualitePlageModeleAction. Because both do and undo go through it,
        /// the quality notifications follow every change of the model id.
        /// </summary>
        private void SetQualitePlageModeleId(IChampModeleVM cvm, string value)
        {
            cvm.ObjetBinded.QualitePlageModeleId = value;

            NotifyQualiteChanged(false);
        }
        #endregion QualitePlageModele

        #region QualitePlageChamp
        /// <summary>
        /// Resolves the stored range field id to the name of a field in the range model. Both the
        /// model id and the field id must be non-empty, and the model is loaded first so that its
        /// destination field tree can be searched. If loading fails, an error prompt is shown and
        /// the raw field id is returned instead of a name. An id that matches no field gives null.
        /// </summary>
        public string QualitePlageChamp
        {
            get
            {
                if (IsUnSeulChampSelected)
                {
                    var idmodele = SelectedChampUnique.ObjetBinded.QualitePlageModeleId;

                    if (string.IsNullOrEmpty(idmodele))
                        return null;

                    var idchamp = SelectedChampUnique.ObjetBinded.QualitePlageChampId;

                    if (string.IsNullOrEmpty(idchamp))
                        return null;

                    var modele = IdentifiableHelper.GetByIdentifiant<ItemModeleDataVM>(ItemProjetHelper2.EnumererItems(projetData.Liste).OfType<ItemModeleDataVM>(), idmodele);

                    if (modele != null)
                    {
                        var retCharger = projetData.ChargerItemProjet(modele, false);

                        if (!retCharger.IsOperationReussie)
                        {
                            Prompt.ShowRetourAvecErreur(retCharger);
                            return idchamp;
                        }

                        // The search runs over the whole destination field tree of the model, so
                        // nested fields are found as well.
                        var champ = MyKernel.BI.BI.Helper.IdentifiableHelper.GetByIdentifiant<ChampBase>(ChampHelper.EnumererArbreChamp(modele.ObjetBinded.ChampDestinations), idchamp);

                        if (champ != null)
                        {
                            return champ.Nom;
                        }
                    }
                }

                return null;
            }
        }
        

        /// <summary>
        /// Setter callback for SetQualitePlageChampAction. It writes the field id and then
        /// refreshes the quality bindings.
        /// </summary>
        private void SetQualitePlageChampId(IChampModeleVM cvm, string value)
        { 
            cvm.ObjetBinded.QualitePlageChampId = value;

            NotifyQualiteChanged(false);
        }
        #endregion QualitePlageChamp
        
        #region QualiteSourcePlage
        /// <summary>
        /// Choices offered for the range source, served from the prepared qualiteSourcePlagesItems
        /// collection.
        /// </summary>
        public ObservableCollection<ItemListeVM<EnumQualiteSourcePlage>> QualiteSourcePlages => qualiteSourcePlagesItems;

        public ItemListeVM<EnumQualiteSourcePlage> QualiteSourcePlage
        {
            get
            {
                if (IsUnSeulChampSelected)
                {
                    var qualiteSourcePlage = SelectedChampUnique.ObjetBinded.QualiteSourcePlage;
                    // First throws if the stored enum value has no matching entry, so the
                    // collection must contain every value a field can hold.
                    return QualiteSourcePlages.First(a => a.Item == qualiteSourcePlage);
                }

                return null;
            }
            set
            {
                // A null value from the binding is ignored, so no empty undo step is recorded.
                if (value != null)
                {
                    var undoRedo = BuildActionNonConformeUndo(value);

                    undoRedoManager.AjouterEtDo(undoRedo);
                }
            }
        }

        /// <summary>
        /// Builds one ChampSourcePlageAction for each destination field, so a choice made in the
        /// list applies to every selected field even though the getter reads only one. The
        /// field-change and field undo items are appended to the same list. Everything is wrapped
        /// in a composite whose label uses the chosen entry's Libelle, so a single undo reverts all
        /// fields.
        /// </summary>
        private UndoRedoComposite BuildActionNonConformeUndo(ItemListeVM<EnumQualiteSourcePlage> value)
        {
            var valueEnum = value.Item;

            var undoRedoValeur = GetChampsDestination().Select(sel =>
                (UndoRedoBase)new ChampSourcePlageAction(sel, SetQualiteSourcePlage,
                    sel.ObjetBinded.QualiteSourcePlage, valueEnum, false, Traduction.rs_SetQualiteSourcePlage,
                    constructionModele)).ToList();

            AddChangeUndoItems(undoRedoValeur, false, false, false, false, false, false);

            AddChampUndoItems(undoRedoValeur);

            return new UndoRedoComposite(undoRedoValeur, string.Format(Traduction.rs_SetQualiteSourcePlage, value.Libelle));
        }

        /// <summary>
        /// Do/undo callback that writes the range source on one field and refreshes the quality
        /// bindings.
        /// </summary>
        private void SetQualiteSourcePlage(IChampModeleVM cvm, EnumQualiteSourcePlage value)
        {
            cvm.ObjetBinded.QualiteSourcePlage = value;

            NotifyQualiteChanged(false);
        }
        #endregion QualiteSourcePlage

        #region Champ de type localisation
        /// <summary>
        /// True only for a single selected field of Localisation type whose geolocation reference
        /// is not Aucun.
        /// </summary>
        public bool IsChampTypeLocalisationUnique => IsUnSeulChampSelected && SelectedChampUnique.Type.IsIn(EnumTypeComposeChampVM.Localisation)
            && SelectedChampUnique.ObjetBinded.ReferentielLocalisation != EnumGeolocalisation.Aucun;
    #endregion Champ de type localisation

        #region QualiteLocalisation

        /// <summary>
        /// Localisation quality counts as active when the field's quality validation formula has
        /// non-empty original text. Toggling therefore works by setting or clearing that text.
        /// </summary>
        public bool IsQualiteChampLocalisationActive => IsChampTypeLocalisationUnique && !string.IsNullOrEmpty(SelectedChampUnique.ObjetBinded.QualiteTexteFormuleValidation.TexteOrigine);

        public ICommand QualiteChampLocalisationActiveCommand
        {
            get
            {
                // The command is cached in the addCommand field and reused on every later access.
                return addCommand ?? (addCommand =
                    new DelegateCommand(ToggleQualiteChampLocalisation, CanToggleLocalisation));
            }
        }

        /// <summary>
        /// Records a property change from the current active state to its negation, through
        /// RefreshFromFlag. Undo restores the previous flag through the same callback.
        /// </summary>
        private void ToggleQualiteChampLocalisation()
        {
            var undoRedoActiver = new ChangerPropriete<ProprieteMultiChampsVM, bool>(this,
                RefreshFromFlag, IsQualiteChampLocalisationActive, !IsQualiteChampLocalisationActive, Traduction.rs_ActiverQualiteDonnee,
                false);

            undoRedoManager.AjouterEtDo(undoRedoActiver);
        }

        /// <summary>
        /// Appliquer la qualité au champ de destination
        /// </summary>
        /// <param name="activer"></param>
        private void RefreshFormuleValidation(bool activer)
        {
            // The formula text is first built for the selected field. An empty string is the
            // result when activer is false or when no reference field could be found.
            var inChampDestination = SelectedChampUnique.ObjetBinded;

            var champResultat = string.Empty;

            if (activer)
            {
                Champ champReferentiel = null;

                // Si on a un cp a partir de pays, alors on a besoins d'un champ pour récupérer les valeurs. ON peut en avoir un d'obtenu sur la formule ou il faut en rechercher un dans la liste d'objet.
                if (SelectedChampUnique.ObjetBinded.ReferentielLocalisation == EnumGeolocalisation.VilleVersCp)
                {
                    // The reference field is taken from the field's formula when its second
                    // parameter is a field formula, which avoids asking the user.
                    if (inChampDestination.FormuleTelbeZa is Formule3Parametre { Parametre2.Formule: EnumFormule.FormuleChamp } formule3Parametre)
                    {
                        champReferentiel = ((FormuleChamp)formule3Parametre.Parametre2).Champ;
                    }

                    if (champReferentiel == null)
                    {
                        // Otherwise the user picks the matching postal-code field in a selection
                        // window. If the window is cancelled, champReferentiel stays null, and the
                        // validation text stays empty.
                        var window = new ChampDestinationSelectionWindow(constructionModele.ObjetBinded, Traduction.rs_ChoixCodePostal, string.Format(Traduction.rs_VeuillezChoisirChampCpCorrespondantChampX, inChampDestination.Nom));

                        if (WindowManager.ShowWindow(window, window))
                        {
                            champReferentiel = window.SelecteurChamp.SelectedItem.ObjetBinded as Champ;
                        }
                    }
                 
                    if (champReferentiel != null)
                    {
                        champResultat = BuildFormuleValidationText(inChampDestination, champReferentiel);
                    }
                }
                else
                {
                    champResultat = BuildFormuleValidationText(inChampDestination, null);

                }
            }

            // Writes the result as the effective validation formula text. An empty string clears
            // the validation, which makes IsQualiteChampLocalisationActive false.
            FormuleValidation.SetEffectifTextFormule(champResultat);

            OnPropertyChanged(QualitePropertyName);
        }

        /// <summary>
        /// Toggling is allowed for a single localisation field whose reference is known. Reference
        /// values Aucun and Inconnu both disable the command.
        /// </summary>
        private bool CanToggleLocalisation() => (IsChampTypeLocalisationUnique && SelectedChampUnique.ObjetBinded.ReferentielLocalisation != EnumGeolocalisation.Inconnu);

        /// <summary>
        /// Builds the validation formula text from the field's reference type. It takes the
        /// function name in the language of the field's quality formula and puts the field's
        /// translated name inside the parenthesis constants. For example, with CpVersVille and a
        /// field named Code, the result is the localized MunicipalityNameFromPostalCode name
        /// followed by (Code). The VilleVersCp case also needs champReferentiel, because its name
        /// is added after the semicolon separator. It must not be null there, or dereferencing it
        /// throws.
        /// </summary>
        internal static string BuildFormuleValidationText(Champ champ, Champ champReferentiel)
        {
            var retour = string.Empty;
            var langue = champ.QualiteTexteFormuleValidation.Langue;

            // The identifier is converted to a display name within the field's own owner, so the
            // formula reads the same way the user would type it.
            var nomChamp = MoteurTraductionChampFormule.TraduireIdentifiantChampEnNom(champ.Identifiant, new ContainerGenerateurIdentifiantChamp(champ.Owner));

            switch (champ.ReferentielLocalisation)
            {
                case EnumGeolocalisation.LatitudeLongitudeVersPays:
                    retour = $"{FormuleBIHelper.GetNomFormule(EnumFormule.LatlonVersPays, langue)}{MyKernel.BI.Chaine.ParentheseOuvrante}{nomChamp}{MyKernel.BI.Chaine.ParentheseFermante}";
                    break;

                case EnumGeolocalisation.LatitudeLongitudeVersCommune:
                    retour = $"{FormuleBIHelper.GetNomFormule(EnumFormule.LatlonVersVille, langue)}{MyKernel.BI.Chaine.ParentheseOuvrante}{nomChamp}{MyKernel.BI.Chaine.ParentheseFermante}";
                    break;

                case EnumGeolocalisation.CpVersVille:
                    retour = $"{FormuleBIHelper.GetNomFormule(EnumFormule.MunicipalityNameFromPostalCode, langue)}{MyKernel.BI.Chaine.ParentheseOuvrante}{nomChamp}{MyKernel.BI.Chaine.ParentheseFermante}";
                    break;

                case EnumGeolocalisation.VilleVersPays:
                    retour = $"{FormuleBIHelper.GetNomFormule(EnumFormule.VilleVersPays, langue)}{MyKernel.BI.Chaine.ParentheseOuvrante}{nomChamp}{MyKernel.BI.Chaine.ParentheseFermante}";
                    break;

                case EnumGeolocalisation.VilleVersCp:

                    var nomVille = MoteurTraductionChampFormule.TraduireIdentifiantChampEnNom(champReferentiel.Identifiant, new ContainerGenerateurIdentifiantChamp(champReferentiel.Owner));
                    retour = $"{FormuleBIHelper.GetNomFormule(EnumFormule.VilleVersCpDansPays, langue)}{MyKernel.BI.Chaine.ParentheseOuvrante}{nomChamp}{MyKernel.BI.BI.Constante.SEPARATEUR_POINT_VIRGULE}{nomVille}{MyKernel.BI.Chaine.ParentheseFermante}";
                    break;

                // Inconnu and Aucun produce an empty string, which means no validation formula.
                case EnumGeolocalisation.Inconnu:
                case EnumGeolocalisation.Aucun:
                    break;

                default:
                    // Any reference value not listed above is rejected with an exception instead
                    // of producing an empty formula.
                    throw new ArgumentOutOfRangeException();
            }

            return retour;
        }
        #endregion QualiteLocalisation

        #region SelectionnerChampQualiteCommand

        public ICommand SelectionnerChampQualiteCommand
        {
            get
            {
                // This command is cached in the removeCommand field.
                return this.removeCommand ?? (removeCommand =
                    new DelegateCommand(OpenSelectionChampQualite, CanSelectChampQualite));
            }
        }

        /// <summary>
        /// Opens the multi-field editor for the selected field, the construction model and the
        /// project data.
        /// </summary>
        private void OpenSelectionChampQualite()
        {
            var form = new MultiChampEditorVM(SelectedChampUnique, constructionModele, projetData);

            WindowManager.ShowWindow(form, form);
        }

        /// <summary>
        /// Picking a quality field only makes sense for a single field whose quality is marked as
        /// in range.
        /// </summary>
        private bool CanSelectChampQualite()
        {
            return IsUnSeulChampSelected && QualiteIsDansPlage;
        }
        #endregion SelectionnerChampQualiteCommand

        #region AppliquerTrimCommand
        /// <summary>
        /// Replaces the selected field's formula text with the given one as a single undo step. The
        /// change item is added with its third flag set to true. The step's label is built from the
        /// localized Trim function name and the field name, and both the add and remove Trim paths
        /// use that label.
        /// </summary>
        private void ApplyTexteFormuleUndo(string formule)
        {
            var listeUndoRedo = new List<UndoRedoBase>()
            {
                new ChangerFormuleTexteAction(SelectedChampUnique, SelectedChampUnique.TexteFormuleAvecIdentifiant, formule, string.Empty, constructionModele)
            };

            AddChangeUndoItems(listeUndoRedo, false, false, true, false, false, false);

            undoRedoManager.AjouterEtDo(new UndoRedoComposite(listeUndoRedo,
                string.Format(Traduction.rs_RetirerFonctionXauChampY, FormuleBIHelper.GetNomFormule(EnumFormule.Trim, SelectedChampUnique.Langue), SelectedChampUnique.Nom)));
        }

        public ICommand AppliquerTrimCommand
        {
            get
            {
                return this.appliquerTrimCommand ?? (appliquerTrimCommand =
                    new DelegateCommand(AppliquerTrimFormule, CanAppliquerTrim));
            }
        }

        /// <summary>
        /// An empty or null formula is left alone, so no Trim wrapper is added around nothing.
        /// Otherwise the grammar engine adds Trim in the field's language before the change is
        /// recorded.
        /// </summary>
        private void AppliquerTrimFormule()
        {
            var formule = SelectedChampUnique.TexteFormuleAvecIdentifiant;

            if (string.IsNullOrEmpty(formule))
            {
                return;
            }

            var langue = SelectedChampUnique.Langue;

            formule = MoteurGrammaireFormule.AjouterTrim(formule, langue);

            ApplyTexteFormuleUndo(formule);
        }

        /// <summary>
        /// Trim commands are offered only when a single text-type field is selected.
        /// </summary>
        private bool CanAppliquerTrim()
        {
            return IsChampTypeTexteUnique;
        }

        public ICommand OterTrimCommand
        {
            get
            {
                // This command is cached in the moveDownCommand field.
                return this.moveDownCommand ?? (moveDownCommand =
                    new DelegateCommand(OterTrimFormule, CanOterTrim));
            }
        }

        /// <summary>
        /// Lets the grammar engine strip Trim from the current formula text in the field's
        /// language, then records the result through the same undo path as adding it.
        /// </summary>
        private void OterTrimFormule()
        {
            var formule = SelectedChampUnique.TexteFormuleAvecIdentifiant;

            var langue = SelectedChampUnique.Langue;

            formule = MoteurGrammaireFormule.EnleverTrim(formule, langue);

            ApplyTexteFormuleUndo(formule);
        }

        private bool CanOterTrim()
        {
            return IsChampTypeTexteUnique;
        }
        #endregion AppliquerTrimCommand

        #region AppliquerNormalizeCommand
        public ICommand AppliquerNormalizeCommand
        {
            get
            {
                // Created once and kept in appliquerNormalizeCommand.
                return this.appliquerNormalizeCommand ?? (appliquerNormalizeCommand =
                    new DelegateCommand(AppliquerNormalizeFormule, CanAppliquerNormalize));
            }
        }

        private void AppliquerNormalizeFormule()
        {
            // The field's formula is wrapped in its reference's normalise function; undo gives the
            // formula back.
            var undoRedo = new RemoveGeolocalisationFormulaAction(SelectedChampUnique, EnumGeolocalisation.Inconnu, ReferentielLocalisation.Valeur, constructionModele);

            undoRedoManager.AjouterEtDo(undoRedo);
        }

        /// <summary>
        /// Normalize commands are offered only when a single text-type field is selected.
        /// </summary>
        private bool CanAppliquerNormalize()
        {
            return IsChampTypeTexteUnique;
        }

        public ICommand OterNormalizeCommand
        {
            get
            {
                // This command is cached in the applyCommand field.
                return this.applyCommand ?? (applyCommand =
                    new DelegateCommand(OterNormalizeFormule, CanOterNormalize));
            }
        }

        /// <summary>
        /// Records the removal of the geolocation formula for the current ReferentielLocalisation
        /// value as an undoable action.
        /// </summary>
        private void OterNormalizeFormule()
        {
            var undoRedo = new RemoveGeolocalisationFormuleUndoRedo(SelectedChampUnique, ReferentielLocalisation.Valeur, constructionModele);

            undoRedoManager.AjouterEtDo(undoRedo);
        }

        private bool CanOterNormalize()
        {
            return IsChampTypeTexteUnique;
        }
        #endregion AppliquerNormalizeCommand

        #region FixerValeursCommand
        public ICommand FixerValeursCommand
        {
            get
            {
                // This command is cached in the cancelCommand field.
                return cancelCommand ?? (cancelCommand =
                    new DelegateCommand(OpenFixerValeursTris, CanFixerValeursTris));
            }
        }

        /// <summary>
        /// The sort-value editor receives this view model and the shared undo manager, so its edits
        /// land in the same history.
        /// </summary>
        private void OpenFixerValeursTris()
        {
            var withDesEtapes = new TriChampVM(projetData, this, undoRedoManager);

            WindowManager.ShowWindow(new FixerValeursTrisWindow(withDesEtapes), withDesEtapes);
        }

        /// <summary>
        /// Requires a single selected field and the IsFixerValeursTrisPourBuilder condition.
        /// </summary>
        private bool CanFixerValeursTris()
        {
            return IsUnSeulChampSelected && IsFixerValeursTrisPourBuilder;
        }
        #endregion FixerValeursCommand

        #region ModifierFormuleCommand        
        public ICommand ModifierFormuleCommand
        {
            get
            {
                return this.modifierFormuleCommand ?? (modifierFormuleCommand =
                    new DelegateCommand(ModifierFormule, CanModifierFormule));
            }
        }

        /// <summary>
        /// The undo manager passed here is the one from constructionModele.GetUndoRedo(), not this
        /// view model's undoRedoManager.
        /// </summary>
        private void ModifierFormule()
        {
            var itemParam = this.SelectedChampUnique;

            // The calculated field's window, on the field as it stands (no creation), in the model's history.
            var champCalcule = new NewChampCreationUndoRedo(itemParam, constructionModele.GetUndoRedo(), constructionModele, false);
            WindowManager.ShowWindow(new FormChampCalculed(champCalcule), champCalcule);
        }

        /// <summary>
        /// Editing the formula is refused in three cases: the selection is not exactly one field,
        /// IsDataBasName is set, or the field is not calculated and is a ChampConso with at least
        /// one source. For example, a consolidation field with two sources and no calculation
        /// returns false, while the same field with zero sources returns true.
        /// </summary>
        private bool CanModifierFormule()
        {
            if (!IsUnSeulChampSelected)
                return false;

            if (IsDataBasName)
                return false;

            if (!SelectedChampUnique.IsChampCalcule())
            {
                if (SelectedChampUnique.ObjetBinded is ChampConso champConso && champConso.ChampSources.Count > 0)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion ModifierFormuleCommand

        #region ModifierNomTraduitCommand
        public ICommand ModifierNomTraduitCommand
        {
            get
            {
                // This command is cached in the deleteCommand field.
                return this.deleteCommand ?? (this.deleteCommand =
                    new DelegateCommand(OpenModifierNomTraduit, CanModifierNomTraduit));
            }
        }

        /// <summary>
        /// Requires a single homogeneous selection, a chosen project language and a non-empty name
        /// to translate.
        /// </summary>
        private bool CanModifierNomTraduit()
        {
            return IsSelectionUniqueHomogene 
                   && SelectedLangueProjet != null 
                   && !string.IsNullOrEmpty(Nom);
        }

        /// <summary>
        /// The translation editor works on the project's undo manager, not on this view model's.
        /// Its edits are therefore recorded in the project history.
        /// </summary>
        private void OpenModifierNomTraduit()
        {
            var fenetre = new TraductionsEditorVM(projetData, projetData.GetUndoRedoManager());

            // valeurs d'apres la selection
            fenetre.SetLangueParDefautPapa(SelectedLangueProjet.Valeur.Identifiant, Nom);
            
            WindowManager.ShowWindow(new TraductionWindow(fenetre), fenetre);
        }
        #endregion ModifierNomTraduitCommand

        #region ModifierDescriptionTraduiteCommand
        public ICommand ModifierDescriptionTraduiteCommand
        {
            get
            {
                return this.modifierDescriptionTraduiteCommand ?? (this.modifierDescriptionTraduiteCommand =
                    new DelegateCommand(OpenModifierDescriptionTraduite, CanModifierDescriptionTraduite));
            }
        }

        /// <summary>
        /// Same guard as for the name, but checked against a non-empty Description.
        /// </summary>
        private bool CanModifierDescriptionTraduite()
        {
            return IsSelectionUniqueHomogene 
                   && SelectedLangueProjet != null 
                   && !string.IsNullOrEmpty(Description);
        }

        /// <summary>
        /// Seeds the translation editor with the selected project language and the current
        /// description.
        /// </summary>
        private void OpenModifierDescriptionTraduite()
        {
            var fenetre = new TraductionsEditorVM(projetData, projetData.GetUndoRedoManager());

            // valeurs d'apres la selection
            fenetre.SetLangueParDefautPapa(SelectedLangueProjet.Valeur.Identifiant, Description);
            
            WindowManager.ShowWindow(new TraductionWindow(fenetre), fenetre);
        }
        #endregion ModifierDescriptionTraduiteCommand
        
        #region EditerDescriptionCommand

        public ICommand EditerDescriptionCommand
        {
            get
            {
                // This command has no guard, so it is always enabled.
                return this.editerDescriptionCommand ?? (this.editerDescriptionCommand =
                    new DelegateCommand(EditerDescription));
            }
        }

        /// <summary>
        /// The window title uses the singular text when exactly one destination field is selected
        /// and the plural text otherwise. The field names are joined by the comma-space constant.
        /// The description is written back only when the window is confirmed.
        /// </summary>
        private void EditerDescription()
        {
            var form = new FormEditeurDeTexte(string.Format(GetChampsDestination().Count == 1
                    ? Traduction.rs_DescriptionDuChampX
                    : Traduction.rs_DescriptionDesChampsX, string.Join(MyKernel.BI.Chaine.VirgureEspace, GetChampsDestination().Select(sel => sel.Nom))),
                Description);

            if (WindowManager.ShowWindow(form, form))
            {
                Description = form.Texte;
            }
        }
        #endregion EditerDescriptionCommand
        
        #region CalculerTailleChampTexteCommand
        public ICommand CalculerTailleChampTexteCommand
        {
            get
            {
                return this.calculerTailleChampTexteCommand ?? (this.calculerTailleChampTexteCommand =
                    new DelegateCommand(CalculerTailleChampTexte, CanEditSelection));
            }
        }

        /// <summary>
        /// Computes the longest value length of the selected text field from its data source, then
        /// records that length as an undoable size change.
        /// </summary>
        private void CalculerTailleChampTexte()
        {
            try
            {
                // A run already in progress makes this call return at once. The finally block
                // still runs and resets the busy state.
                if (isBusy)
                {
                    return;
                }

                // Any earlier cancellation source is signalled before a new run starts.
                cancellationSource?.Cancel();

                var itemParam = SelectedChampUnique;
                var champ = SelectedChampUnique.ObjetBinded;

                GalroVik.RUI.Helper.WindowHelper.SetCursorWait();

                var modele = constructionModele.ObjetBinded;

                BaseDeDonnee baseDeDonnee = null;

                var connexionBaseDeDonneeParent = modele.GetConnexionBaseDeDonneeParent();

                if (connexionBaseDeDonneeParent != null)
                {
                    // For a consolidation connection the user chooses which database to measure.
                    // Cancelling, or confirming with no selection, aborts the run. Otherwise the
                    // first database is used. With no parent connection, baseDeDonnee stays null.
                    if (connexionBaseDeDonneeParent.IsConsolidationDeConnexion)
                    {
                        var form = new FormChoisirBaseDeDonnee(connexionBaseDeDonneeParent.BaseDeDonnees);

                        if (WindowManager.ShowWindow(form, null) && form.SelectedBaseDeDonnee != null)
                        {
                            baseDeDonnee = form.SelectedBaseDeDonnee.Valeur;
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        baseDeDonnee = connexionBaseDeDonneeParent.BaseDeDonnees.First();
                    }
                }

                // The busy flag and the loading indicator are set only after the database choice,
                // so an abort at that choice never shows the indicator.
                isBusy = true;

                projetData.DataDC.ManagerConfigurationDataVM.IsChargementEnCours = true;

                projetData.DataDC.ManagerConfigurationDataVM.LibelleChargementEnCours = string.Format(Traduction.rs_CalculTailleChamp0, champ.Nom);

                cancellationSource = new CancellationTokenSource();

                // The length computation runs on the thread pool with the new cancellation source,
                // so the caller can cancel while it runs.
                var t = Task.Run(() => ComputeMaxValueLength(cancellationSource, champ, modele, baseDeDonnee));

                ShowWaitWindowUntilDone(t, cancellationSource, string.Format(Traduction.rs_CalculTailleChamp0, champ.Nom), Traduction.rs_CalculEnCours);

                // A cancelled run leaves the field unchanged.
                if (cancellationSource.IsCancellationRequested)
                    return;

                // A null result or a failed operation also stops the run, and a failure shows its
                // error.
                if (t.Result == null)
                {
                    return;
                }

                if (!t.Result.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(t.Result);
                    return;
                }


                // A length of zero means the field has no values to measure. An information
                // message is shown, and the size is left unchanged.
                if (t.Result.Retour == 0)
                {
                    Prompt.ShowInformation(string.Format(Traduction.rs_Champ0PasDeValeurImpossibleCalculerTaille, itemParam.Nom));
                    return;
                }

                // The measured length is applied to the single selected field as one undo step,
                // followed by a refresh of the labelRow property.
                var undoRedo = BuildTailleChangeUndo(t.Result.Retour, new List<ChampDestinationVM>() { itemParam });

                undoRedoManager.AjouterEtDo(undoRedo);

                OnPropertyChanged(labelRow);
            }
            catch (Exception exception)
            {
                // Any exception is reported to the user instead of escaping the command.
                Prompt.ShowException(exception, true, null);
            }
            finally
            {
                // Runs on every exit path: it restores the cursor, clears the busy flag and the
                // cancellation source, and hides the loading indicator.
                GalroVik.RUI.Helper.WindowHelper.SetCursorNull();

                isBusy = false;
                cancellationSource = null;

                projetData.DataDC.ManagerConfigurationDataVM.IsChargementEnCours = false;
                projetData.DataDC.ManagerConfigurationDataVM.LibelleChargementEnCours = String.Empty;
            }
        }

        #endregion CalculerTailleChampTexteCommand
    }
}
