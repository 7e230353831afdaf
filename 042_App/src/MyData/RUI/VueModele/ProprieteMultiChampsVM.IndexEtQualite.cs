/*
 * Exposes the index, primary key, visibility, translation and data-quality settings of the
 * selected destination fields as bindable properties, and builds the undo/redo actions that change
 * them. Each setter asks a Build method for an UndoRedoComposite and passes it to
 * undoRedoManager.AjouterEtDo, so the whole change is applied and undone as one step. Where a
 * builder can return null (the user said No, the value is unchanged, or loading failed), the
 * setter records nothing. Builders read the selection through GetChampsDestination,
 * IsUnSeulChampSelected and SelectedChampUnique, and pass their list to AddChangeUndoItems before
 * wrapping it. The Notify methods raise the grouped property names and check the index-name and
 * quality rules again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using MyData.BI.Execution.Helper;
using MyData.RUI.Commande;
using MyData.RUI.Fenetre;
using MyData.RUI.Outil;
using MyData.RUI.VueModele.Interface;
using MyData.RUI.VueModele.Regles;
using MyDatabase.Interface;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Classe.Personnalisation;
using GalroVik.FW.MyEnum;
using GalroVik.RUI;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Helper.Classe;
using MyKernel.RUI.Outil.Commande;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Regle;
using MyTranslation.FW;

namespace MyData.RUI.VueModele
{
    //Assemblage de tous les composant dans la propriété pour avoir une cohérence entre le type de données, la gestion de l'index, de la clé primaire
    //... Pour avoir une cohérence de signification pour le même champ       
    public sealed partial class ProprieteMultiChampsVM : VueModeleBase, ISelectionAnnulable
    {
        #region Proprietes

        /// <summary>
        /// Makes every selected field a plain index: each field gets IsIndex set to true,
        /// IsClePrimaire set to false and a newly generated index name. The user is asked to
        /// confirm only when some selected field is already a primary key and CanHasToReset returns
        /// true. Answering No returns null, so the caller records nothing.
        /// </summary>
        private UndoRedoBase BuildIndexUndo()
        {
            var lstUndoRedo = new List<UndoRedoBase>();

            if (GetChampsDestination().Any(x => x.IsClePrimaire) && constructionModele.ObjetBinded.CanHasToReset())
            {
                if (Prompt.ShowQuestion(Traduction.rs_LaSuppressionUneClePrimaireRecreeraTableDWprochainETL + Environment.NewLine + Traduction.rs_VoulezVousContinuer) == EnumDialogResult.Non)
                    return null;

                // These two actions flag the model for ETL reinitialisation and mark its item as
                // modified. Each keeps the current value, so undo puts back the flag as it was.
                lstUndoRedo.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, (construction, valeur) => construction.ObjetBinded.IsReinitialiserETL = valeur, constructionModele.ObjetBinded.IsReinitialiserETL, true, string.Empty, false));
                lstUndoRedo.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, (construction, valeur) => construction.ItemModeleDataVM.IsModified = valeur, constructionModele.ItemModeleDataVM.IsModified, true, string.Empty, false));
            }

            // Starts from the index names already used in the project. Each name generated in the
            // loop is added to this list, so two fields selected together cannot get the same
            // name. For example, with names A and B already used, the first field's name is picked
            // against {A, B} and the second field's name against {A, B, first name}.
            var lstNomDestinationDejaUtilisePlace = projetData.ObjetBinded.RecuperNomsIndexProjet().ToList();

            //cocher IsIndex
            foreach (ChampDestinationVM champSelected in GetChampsDestination())
            {
                // Both actions take the field's current value as their old value. Undo therefore
                // restores whatever index or primary key state the field had before.
                lstUndoRedo.Add(new ModifierIndexChamp(champSelected, champSelected.IsIndex, true, string.Empty, constructionModele, false));
                lstUndoRedo.Add(new ModifierClePrimaireAction(champSelected, champSelected.IsClePrimaire, false, string.Empty, constructionModele, false));
                
                // The generator gets the project, the model, the growing list of used names and
                // the warehouse's SQL name size. It is not given the field itself.
                var nomIndex = MyKernel.BI.BI.Helper.ChampHelper.GetNomIndex(projetData.ObjetBinded, constructionModele.ObjetBinded, lstNomDestinationDejaUtilisePlace, projetData.ObjetBinded.GetDatawarehouse().GetTailleNomSQL());
                lstUndoRedo.Add(new ModifierNomIndexAction(champSelected, champSelected.NomIndex, nomIndex, string.Empty, constructionModele));

                lstNomDestinationDejaUtilisePlace.Add(nomIndex);
            }
             
            //Validation l'index
            //----------------
            AddChangeUndoItems(lstUndoRedo, false, false, false, true, false, false);

            // The undo label names the field when only one is selected, and uses a generic
            // multi-field label otherwise.
            return new UndoRedoComposite(lstUndoRedo, IsUnSeulChampSelected ? string.Format(Traduction.rs_IndexSurChampX, SelectedChampUnique.Nom) : Traduction.rs_IndexSurPlusieursChamps);
        }
         
        
        #region NomIndex

        public string NomIndex
        {
            // With several fields selected there is no single name to show, so the property reads
            // null.
            get => IsUnSeulChampSelected ? SelectedChampUnique.NomIndex : null;
            set
            {
                // Null or empty input is ignored, so the index name cannot be cleared through this
                // property.
                if (string.IsNullOrEmpty(value)) return;

                UndoRedoBase undoRedo = BuildNomIndexUndo(value);
                if (undoRedo != null)
                    undoRedoManager.AjouterEtDo(undoRedo);
            }
        }

        private UndoRedoBase BuildNomIndexUndo(string nomIndex)
        {
            // Returns null when several fields are selected or when the name has not changed, so
            // no empty step is added to the undo history.
            if (!IsUnSeulChampSelected) return null;
             
            if (SelectedChampUnique != null && SelectedChampUnique.NomIndex == nomIndex) return null;
            
            var lstUndoRedo = new List<UndoRedoBase>
                              {
                                  new ModifierNomIndexAction(SelectedChampUnique, SelectedChampUnique.NomIndex, nomIndex, string.Empty, constructionModele)
                              };

            AddChangeUndoItems(lstUndoRedo, false, false, false, true, false, false);

            return new UndoRedoComposite(lstUndoRedo, string.Format(Traduction.rs_ModificationNomIndexChampX, SelectedChampUnique.Nom));
        }
        #endregion

        #region IsClePrimaire
        public bool IsClePrimaire
        {
            // The Any check is needed because All returns true on an empty sequence. Without it,
            // an empty selection would read as a primary key.
            get => GetChampsDestination().Any() && GetChampsDestination().All(x => x.IsClePrimaire);
            set
            {
                // Setting false is ignored. Only turning the key on builds an action.
                if (!value) return;

                var undoRedo = BuildClePrimaireUndo();
                if (undoRedo != null)
                    undoRedoManager.AjouterEtDo(undoRedo); 
            } 
        }
        

        /// <summary>
        /// Makes every selected field a primary key and clears its index flag. Unlike the index
        /// builder, it asks for confirmation whenever CanHasToReset is true, whether or not a key
        /// already exists. If the user answers No, it returns null.
        /// </summary>
        private UndoRedoBase BuildClePrimaireUndo()
        {
            var lstUndoRedo = new List<UndoRedoBase>();

            if (constructionModele.ObjetBinded.CanHasToReset())
            {
                if(Prompt.ShowQuestion(Traduction.rs_LAjoutClePrimaireRecreeraTableDWProchainETL + Environment.NewLine + Traduction.rs_VoulezVousContinuer) == EnumDialogResult.Non)
                    return null;

                lstUndoRedo.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, (construction, valeur) => construction.ObjetBinded.IsReinitialiserETL = valeur, constructionModele.ObjetBinded.IsReinitialiserETL, true, string.Empty, false));
                lstUndoRedo.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, (construction, valeur) => construction.ItemModeleDataVM.IsModified = valeur, constructionModele.ItemModeleDataVM.IsModified, true, string.Empty, false));
            }
            
            // Step 1 : Mettre la destination en tant que clé primaire
            // --------
             
            foreach (ChampDestinationVM champDestination in GetChampsDestination())
            {
                // The index flag is cleared before the key is set for each field, so both changes
                // are recorded in this order for that field.
                lstUndoRedo.Add(new ModifierIndexChamp(champDestination, champDestination.IsIndex, false, string.Empty, constructionModele, false));
                
                //Clé primaire doit etre la dernière action
                lstUndoRedo.Add(new ModifierClePrimaireAction(champDestination, champDestination.IsClePrimaire, true, string.Empty, constructionModele, false));
            }
            AddChangeUndoItems(lstUndoRedo, false, false, false, true, false, false);
            // As with the index builder, the label names the field for a single selection and uses
            // the plural label otherwise.
            return new UndoRedoComposite(lstUndoRedo, IsUnSeulChampSelected ? string.Format(Traduction.rs_ClePrimaireSurChampX, SelectedChampUnique.Nom) : Traduction.rs_ClePrimaireSurPlusieursChamps);
        }

        /// <summary>
        /// Indique si les choix sur l'index sont disponibles.  
        /// </summary>
        /// Si la table ne peux plus être recrée à partir de projet, on ne peut plus changer, sans le faire manuellement, les index, champs cléprimaire 
        public bool CanChangeIndexClePrimaire => !constructionModele.ObjetBinded.CanHasToReset(); 
         
        /// <summary>
        /// Indique si le bouton "Aucun" est disponible.
        /// </summary>
        public bool CanChangeIndexClePrimaireAucun => !IsDataBasName && (IsIndex || CanChangeIndexClePrimaire);
         

        /// <summary>
        /// Indique si le bouton "Index" est disponible.
        /// </summary>
        public bool CanChangeIndexClePrimaireIndex => IsAucunIndexCle || CanChangeIndexClePrimaire;
        #endregion

        /// <summary>
        /// Raises all four groups of index-related names first. The unique-name rule is checked
        /// only after that, once the bindings have been refreshed.
        /// </summary>
        internal void NotifyIndexChanged()
        {
            OnPropertyChanged(IndexPropertyNames);
            OnPropertyChanged(IndexClePrimairePropertyNames);
            OnPropertyChanged(IndexAucunPropertyNames);
            OnPropertyChanged(IndexPropertyNamesExtra);
            RegleNomIndexUnique.Verifier(); //il faut mettre à jour le message d'erreurs
        }

        
        public bool IsVisible
        {
            // The selection counts as visible only if every selected field is visible; an empty
            // selection reads as visible.
            get => GetChampsDestination().All(x => x.IsChampVisible);
            // Builds one composite covering every selected field. A null result means the user
            // declined, or a related model failed to load, and nothing is recorded.
            // GohPropertyName is raised in every case.
            set
            {
                UndoRedoComposite undoRedo = BuildVisibilityUndo(GetChampsDestination(), value);
                if (undoRedo != null)
                    undoRedoManager.AjouterEtDo(undoRedo);

                OnPropertyChanged(GohPropertyName);
            }
        }

        //enleve les champs non utilisés ou le régénère comme non supprimé
        internal UndoRedoComposite BuildVisibilityUndo(List<ChampDestinationVM> destinations, bool value)
        {
            // One visibility action per field, each holding its previous visibility for undo.
            var lstUndoRedo = destinations.Select(x => (UndoRedoBase) new ChampVisibilityAction(x, x.IsChampVisible, value, string.Empty, constructionModele, false)).ToList();

            //retirer références utilisation
            if (value == false) 
            {
                // Gathers the matching fields to remove, grouped by the model that uses them, so
                // only one SupprimerChampsDestination action is added per model.
                var dicoUtilisationParModele = new Dictionary<ConstructionModeleVM, List<ChampDestinationVM>>();
                foreach (ChampDestinationVM destination in destinations)
                {
                    // The hidden field's owner is cast to Modele. Its Identifiant is what is
                    // looked for among the models used by the other items.
                    var modelesConcernantsDs = ((Modele)destination.ObjetBinded.Owner);

                    // Scans every data-model item in the project tree. The list is taken as a
                    // snapshot before any model is loaded.
                    foreach (var itTmp in ItemProjetHelper2.EnumererItems(projetData.Liste).OfType<ItemModeleDataVM>().ToList())
                    {
                        // Only the item's used models whose type is Simple are compared.
                        if(itTmp.ObjetBinded.ModelesUtilised.Where(x => x.GetTypeModele() == EnumTypeModele.Simple).Select(x => x.Identifiant).Contains(modelesConcernantsDs.Identifiant))
                        {
                            // The item's model and connection must be loaded before its
                            // construction model can be searched. A failure shows the error and
                            // drops the whole visibility change by returning null, so no partial
                            // list is recorded.
                            var result = projetData.GetSourceProjetClient().ChargerModeleEtConnexion(itTmp.ObjetBinded, false);
                            if (!result.IsOperationReussie)
                            {
                                Prompt.ShowRetourAvecErreur(result, string.Empty);
                                return null;
                            }
                            var modeleFileOrigine = itTmp.GetOrCreateConstructionModele(false);

                            // Finds the field in that construction model that is bound to the same
                            // object as the hidden field. Items where no such field exists add
                            // nothing.
                            var destinationUtilisationCorrespondante = modeleFileOrigine.ChampsDestinations.EnumererArbreChamp<ChampBaseDestinationBaseVM>().OfType<ChampDestinationVM>().FirstOrDefault(x => x.ObjetBinded == destination.ObjetBinded);
                            if (destinationUtilisationCorrespondante != null)
                            {
                                if (dicoUtilisationParModele.ContainsKey(modeleFileOrigine) == false)
                                {
                                    dicoUtilisationParModele.Add(modeleFileOrigine, new List<ChampDestinationVM> { destinationUtilisationCorrespondante });
                                }
                                else
                                {
                                    dicoUtilisationParModele[modeleFileOrigine].Add(destinationUtilisationCorrespondante);
                                }
                            }
                        }
                    }
                }

                // The user is asked only when some model actually uses one of the hidden fields.
                // The message is worded for one field or for several, and No cancels the whole
                // change, including the visibility actions.
                if (dicoUtilisationParModele.Any())
                {
                    if (Prompt.ShowQuestion(destinations.Count > 1 ? Traduction.rs_VisibilitePlusieursChampsSupprimeChampsDw : Traduction.rs_VisibiliteSupprimeChampsDw) == EnumDialogResult.Non)
                        return null;

                    foreach (var unModeleConcerne in dicoUtilisationParModele)
                    {
                        var modele = unModeleConcerne.Key;

                        var undoRedoEnleverUtilisations = new SupprimerChampsDestination(unModeleConcerne.Value, modele, projetData, string.Empty);
                        lstUndoRedo.Add(undoRedoEnleverUtilisations);
                    }
                }
            }

            // Flags passed here are all false, as in the quality-unique builder.
            AddChangeUndoItems(lstUndoRedo, false, false, false, false, false, false);//Valider l'index

            // For a single field, the label is the translated text followed directly by the
            // field's name.
            return new UndoRedoComposite(lstUndoRedo, destinations.Count == 1 ? Traduction.rs_ModificationVisibiliteChamp + destinations.First().Nom : Traduction.rs_ModificationVisibilitePlusieursChamps);
        }
        #endregion

        public bool IsFormuleTrim
        {
            get
            {
                // With several fields selected, there is no single formula to test, so it reads
                // false.
                if (!IsUnSeulChampSelected) return false;

                // When the model is not a ModeleFichier, the cast gives null and the interpreter
                // gets null number and date formats.
                ModeleFichier modeleFichier = constructionModele.ObjetBinded as ModeleFichier;
                Champ champ = SelectedChampUnique.ObjetBinded;

                //verifie la formule si elle est bien une formule
                //-------------------------------------------------
                var result = Interpreteur.Interpreter(champ.TexteFormule, true,
                    new ContainerGenerateurIdentifiantChamp(constructionModele.ObjetBinded),
                    null,
                    null,
                    modeleFichier?.GetNumberFormatInfo(),
                    modeleFichier?.GetDateTimeFormatInfo(),
                    null);

                // True only when the field's formula text interprets without error and the
                // interpreter classifies it as an Expression. The formula is interpreted again on
                // every read.
                return result.IsOperationReussie && result.Retour.Formule == EnumFormule.Expression;
            }
        }

        public RegleBase RegleFormuleChampUnique
        {
            get
            {
                // The rule is checked again, and the diagram's links drawn again, only when the single
                // selected field changes. This keeps the check off every binding read.
                if (selectedChampCache != SelectedChampUnique)
                {
                    selectedChampCache = SelectedChampUnique;

                    if (selectedChampCache != null)
                    {
                        SelectedChampUnique.RegleFormuleValide.Verifier();
                        SelectedChampUnique.ConstructionModeleDataVM.Dessin?.EffectuerOperationMiseAJourDesConnections(true);
                    }
                }

                // Reads null when no single field is selected.
                return selectedChampCache?.RegleFormuleValide;
            }
        }

        #region RegleNomIndexUnique
        public RegleNomIndexUnique RegleNomIndexUnique => nomIndexRule;
        #endregion

        #region RegleQualite
        public RegleQualite ReglePlageQualite => qualiteRule;
        #endregion

        #region SelectedLangueProjet
        public NommableValeurVM<TraductionLangue> SelectedLangueProjet
        {
            get => selectedLangue;
            set
            {
                // The new language is stored before the change is raised, so listeners read the
                // new value.
                selectedLangue = value;
                OnPropertyChanged(SelectedLangueProjet2);

                // A null language sets both translated texts to an empty string. The Update
                // methods, by contrast, set null when the language or the source text is missing.
                if (selectedLangue == null)
                {
                    NomTraduit = string.Empty;
                    DescriptionTraduite = string.Empty;
                }
                else
                {
                    UpdateNomTraduit();
                    UpdateDescriptionTraduite();
                }
            }
        }

        #region NomTraduit
        public string NomTraduit
        {
            get => nomTraduit;
            private set
            {
                nomTraduit = value;
                OnPropertyChanged(NomTraduit2);
            }
        }
        #endregion

        #region DescriptionTraduite
        public string DescriptionTraduite
        {
            get => descriptionTraduite;
            private set
            {
                descriptionTraduite = value;
                OnPropertyChanged(DescriptionTraduite2);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Looks up Nom in the selected language, with string.Empty as the second argument. Reads
        /// null when there is no language or Nom is empty.
        /// </summary>
        internal void UpdateNomTraduit()
        {
            if (selectedLangue != null && !string.IsNullOrEmpty(Nom))
                NomTraduit = selectedLangue.Valeur.GetTraduction(Nom, string.Empty);
            else
                NomTraduit = null;
        }

        internal void UpdateDescriptionTraduite()
        {
            // SelectedLangueProjet returns the same selectedLangue field, so this check matches
            // the one in UpdateNomTraduit.
            if (SelectedLangueProjet != null && !string.IsNullOrEmpty(Description))
                DescriptionTraduite = selectedLangue.Valeur.GetTraduction(Description, string.Empty);
            else
                DescriptionTraduite = null;
        }

        /// <summary>
        /// Goes through the property setter, so both translated texts are emptied and their change
        /// notifications are raised.
        /// </summary>
        internal void ClearSelectedLangue()
        {
            SelectedLangueProjet = null;
        }
         
        #region Type / CHANGER LE TYPE DE DONNEES

        public RegleInformation<ProprieteMultiChampsVM> InformationChangerType => informationRule;

        public RegleInformation InformationDatabaseName => databaseInformationRule;

        public FormuleLightDC FormuleValidation => formulaLight;
        #endregion

        public RegleBase RegleValidationFormuleBooleenneValide
        {
            get => regleBase;
            private set => regleBase = value;
        }

        #region VALEUR PAR DEFAUT SI NON CONFORME
        /// <summary>
        /// Allowed only for a single field that has range quality turned on or a non-empty
        /// validation formula.
        /// </summary>
        public bool IsCanSetActionSiNonConforme => IsUnSeulChampSelected && (QualiteIsDansPlage || !string.IsNullOrEmpty(FormuleValidation.Formule));

        public ObservableCollection<ItemListeVM<EnumActionNonConforme>> ActionsNonConformes => actionItems;

        public ItemListeVM<EnumActionNonConforme> ActionSiNonConforme
        {
            get
            {
                // With several fields selected, it looks up the enum's default value instead of a
                // field's setting. The result is null when the list holds no item for that value.
                var actionNonConforme = IsUnSeulChampSelected ? SelectedChampUnique.ObjetBinded.QualiteActionNonConforme : default(EnumActionNonConforme);
                return ActionsNonConformes.FirstOrDefault(item => item.Item == actionNonConforme);
            }
            set
            {
                // The change is raised before the null check, so a binding that pushes null still
                // reads the current value back.
                OnPropertyChanged(ActionSiNonConformePropertyNames);

                if(value is null) return;

                // This builder never returns null, so no check is needed before the action is
                // added.
                UndoRedoComposite undoRedo = BuildActionNonConformeUndo(value);
                undoRedoManager.AjouterEtDo(undoRedo);
            }
        }

        private UndoRedoComposite BuildActionNonConformeUndo(ItemListeVM<EnumActionNonConforme> item)
        {
            // One NonConformiteActionChange per selected field. Each takes the field's current
            // action as the old value, item.Item as the new value, item.Libelle as its text, and
            // SetChampActionNonConforme as the callback that writes the value.
            var lstUndoRedo = GetChampsDestination().Select(chow => new NonConformiteActionChange(chow, SetChampActionNonConforme, chow.ObjetBinded.QualiteActionNonConforme, item.Item, item.Libelle, constructionModele)).Cast<UndoRedoBase>().ToList();

            //Valider l'index et la formule
            //---------------------------------
            AddChangeUndoItems(lstUndoRedo, true, true, true, true, true, true);
            return new UndoRedoComposite(lstUndoRedo, string.Format(Traduction.rs_SetActionSiNonConforme, item.Libelle));
        }

        private void SetChampActionNonConforme(IChampModeleVM itemModeleVM, EnumActionNonConforme value)
        {
            // Writes the value to the bound field, then refreshes both the action binding and the
            // default-value availability, which depends on it.
            itemModeleVM.ObjetBinded.QualiteActionNonConforme = value;
            NotifyActionNonConforme();
        }

        private void NotifyActionNonConforme()
        {
            OnPropertyChanged(ActionSiNonConformePropertyNames);
            OnPropertyChanged(IsCanSetValeurParDefautPropertyNames);
        }

        /// <summary>
        /// Because &amp;&amp; short-circuits, ActionSiNonConforme is read only when a single field
        /// qualifies. The result is true only when that field's action is MiseDefaut.
        /// </summary>
        public bool IsCanSetValeurParDefaut => IsCanSetActionSiNonConforme && ActionSiNonConforme.Item == EnumActionNonConforme.MiseDefaut;

        public string ValeurParDefautSiNonConforme
        {
            // With several fields selected, the property reads an empty string, yet the setter
            // still writes to every selected field.
            get => IsUnSeulChampSelected ? SelectedChampUnique.ObjetBinded.ValeurParDefautSiNonConforme : string.Empty;
            set
            {
                UndoRedoComposite undoRedo = BuildValeurParDefautUndo(value);
                undoRedoManager.AjouterEtDo(undoRedo);
            }
        }

        private UndoRedoComposite BuildValeurParDefautUndo(string value)
        {
            // Each action keeps the field's previous default value for undo, and
            // SetChampValeurParDefaut writes the new one.
            var lstUndoRedo = GetChampsDestination().Select(item => (UndoRedoBase) new DefaultValuePropertyAction(item, SetChampValeurParDefaut, item.ObjetBinded.ValeurParDefautSiNonConforme, value, Traduction.rs_SetValeurParDefautSiNonConforme, constructionModele)).ToList();
            AddChangeUndoItems(lstUndoRedo, true, true, true, true, true, true);
            return new UndoRedoComposite(lstUndoRedo, Traduction.rs_SetValeurParDefautSiNonConforme);
        }

        private void SetChampValeurParDefaut(IChampModeleVM itemModeleVM, string value)
        {
            itemModeleVM.ObjetBinded.ValeurParDefautSiNonConforme = value;
            // After writing, the boolean formula binding is refreshed.
            OnPropertyChanged(FormulaBoolPropertyName);
        }
        #endregion

        #region Quality UNIQUE
        public bool QualiteIsUnique
        {
            // Reads false unless exactly one field is selected and that field has unique quality
            // set.
            get => IsUnSeulChampSelected && SelectedChampUnique.ObjetBinded.QualiteIsUnique;
            set
            {
                UndoRedoComposite undoRedo = BuildQualiteUniqueUndo(value);
                undoRedoManager.AjouterEtDo(undoRedo);
            }
        }

        private UndoRedoComposite BuildQualiteUniqueUndo(bool value)
        {
            // Builds one action per selected field, each keeping that field's previous unique
            // flag.
            var lstUndoRedo = GetChampsDestination().Select(item => (UndoRedoBase)new ChampDestinationQualiteUniqueChange(item, SetChampQualiteUnique, item.ObjetBinded.QualiteIsUnique, value, Traduction.rs_SetQualiteIsUnique, constructionModele)).ToList();
            
            // Unlike the other quality builders, all flags passed here are false, and
            // AddChampUndoItems is added after them.
            AddChangeUndoItems(lstUndoRedo, false, false, false, false, false, false);

            AddChampUndoItems(lstUndoRedo);

            return new UndoRedoComposite(lstUndoRedo, Traduction.rs_SetQualiteIsUnique);
        }

        private void SetChampQualiteUnique(IChampModeleVM itemModeleVM, bool value)
        {
            // Writes the flag, then raises FormulaPropertyName.
            itemModeleVM.ObjetBinded.QualiteIsUnique = value;
            OnPropertyChanged(FormulaPropertyName);
        }
        #endregion

        /// <summary>
        /// Raises every quality-related group of names, checks the range rule again, and asks the
        /// single selected field, if any, to refresh its data-quality display.
        /// </summary>
        internal void NotifyQualiteChanged(bool isDelete)
        {
            OnPropertyChanged(QualiteIsUniqueNotifyNames);
            OnPropertyChanged(IsCanSetActionNotifyNames);
            OnPropertyChanged(IsCanSetPlageNotifyNames);
            OnPropertyChanged(IsCanSetValeurParDefautPropertyNames);
            OnPropertyChanged(QualiteIsDansPlagePropertyNames);
            OnPropertyChanged(ReglePlageNotifyNames);

            ReglePlageQualite.Verifier();

            SelectedChampUnique?.NotifierQualiteDonnee();

            // The construction model is refreshed only when the change is not a deletion.
            if (isDelete == false)
                constructionModele.Actualiser(true);
        }

        
        #region IsDansPlage
        public bool QualiteIsDansPlage
        {
            // Reads false unless exactly one field is selected. The setter gets its action from
            // CreateQualiteIsDansPlageAction and adds it without checking for null.
            get => IsUnSeulChampSelected && SelectedChampUnique.ObjetBinded.QualiteIsDansPlage;
            set
            {
                UndoRedoBase undoRedo = CreateQualiteIsDansPlageAction(value);
                undoRedoManager.AjouterEtDo(undoRedo);
            }
        }
        #endregion
    }
     
}
