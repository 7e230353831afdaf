/*
 * Builds undoable commands that change the type, size, custom-type flag, custom-type label,
 * qualification and description of the destination fields returned by GetChampsDestination. Each
 * multi-field property getter returns a single value only when every selected field agrees, and
 * null otherwise. Setters ask a builder for a command and run it through
 * undoRedoManager.AjouterEtDo, so undo and redo go through the same history. When the model's
 * CanHasToReset() is true, builders first add actions that set IsReinitialiserETL to true, and the
 * size and custom-type builders first ask the user, returning null on cancel so that nothing runs.
 */
using MyData.BI.Classe;
using MyData.BI.Classe.Job;
using MyData.RUI.VueModele.Helper;
using MyData.RUI.VueModele.MyEnum;
using MyException.FW;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.MyEnum.Interface;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Moteur;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace MyData.RUI.VueModele
{
    public sealed partial class ProprieteMultiChampsVM : VueModeleBase, ISelectionAnnulable
    {
        #region Méthodes privées


        /// <summary>
        /// Builds one composite command for a type change on several fields; when type is null, a
        /// target type can instead be derived from agregation, and fields for which no target type
        /// is known get no type action.
        /// </summary>
        UndoRedoBase BuildTypeChangeUndo(List<ChampDestinationVM> champs,
            EnumTypeComposeChampVM? type,
            bool ReapplyFormule,
            bool createUndoRedo,
            EnumAgregation? agregation)
        {
            // typeFinal is captured by the ForEach lambda and shared across iterations, so once
            // one field derives a type, later fields reuse it and skip interpretation.
            var typeFinal = type;

            var undoRedoComposite = new List<UndoRedoBase>();

            // Unlike the size and custom-type builders, no confirmation is asked here; the reset
            // flag is simply queued as an undoable change from its current value to true.
            if (constructionModele.ObjetBinded.CanHasToReset())
            {
                undoRedoComposite.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, (p, valeur) => p.IsReinitialiserETL = valeur, constructionModele.ObjetBinded.IsReinitialiserETL, true, Traduction.rs_LaModificationTypeChampRecreeraTableDWProchainETL));
            }

            champs.ForEach(champ =>
            {
                // Derivation applies only when no explicit type was passed, and only for a field
                // whose aggregation differs from the requested one.
                if (!typeFinal.HasValue && agregation.HasValue)
                {
                    if (agregation.Value != champ.Agregation)
                    {
                        // The field's formula text is interpreted against the current model and
                        // project so that its return type is known before the aggregation is
                        // applied.
                        var resultatInterpreter = Interpreteur.Interpreter(champ.ObjetBinded.TexteFormule, true, new ContainerGenerateurIdentifiantChamp(constructionModele.ObjetBinded), constructionModele.ObjetBinded, projetData.ObjetBinded, null, null, null);

                        if (resultatInterpreter.IsOperationReussie)
                        {
                            // On success the return type is combined with the requested
                            // aggregation and converted to the VM type using the field's
                            // geolocation; if interpretation fails, typeFinal stays unset for this
                            // field.
                            typeFinal = TypeComposeChampVMHelper.ConvertTypeToVM(Champ.StaticTypeAvecAgregation(agregation.Value, resultatInterpreter.Retour.TypeRetour), champ.Geolocalisation);
                        }
                    }
                }


                if (typeFinal.HasValue)
                {
                    EnumGeolocalisation geolocalisation;

                    geolocalisation = champ.Geolocalisation;

                    // The current type is rebuilt from the bound BI type and the field's
                    // geolocation, giving the source of the transition compared below.
                    var typeChampVM = TypeComposeChampVMHelper.ConvertTypeToVM(champ.ObjetBinded.Type, geolocalisation);

                    var typeCibleVM = typeFinal.Value;





                    // The type change is the parent action; conversion and geolocation actions are
                    // attached to it as sub-actions so they are undone together.
                    var undoRedoBaseChangerTypeChamp = new ChampTypeChangeAction(champ, typeChampVM, typeCibleVM, "", constructionModele, true);

                    if (createUndoRedo)
                    {
                        // Formula conversion to the target BI type is attached only when
                        // createUndoRedo is true.
                        undoRedoBaseChangerTypeChamp.AddSousAction(new ConversionFormuleChampAction(champ, TypeComposeChampVMHelper.ConvertTypeToBI(typeFinal.Value), constructionModele.ObjetBinded, this));
                    }

                    // Moving into Localisation needs a geolocation reference: Point by default,
                    // replaced by the source field's non-zero reference, else by the first formula
                    // field whose reference is not Aucune.
                    if (typeChampVM != EnumTypeComposeChampVM.Localisation && typeCibleVM == EnumTypeComposeChampVM.Localisation)
                    {
                        EnumGeolocalisation geolocalisationAAppliquer;
                        geolocalisationAAppliquer = EnumGeolocalisation.Point;
                        if (champ.ObjetBinded.ChampSource != null && champ.ObjetBinded.ChampSource.ReferentielLocalisation != 0)
                        {
                            geolocalisationAAppliquer = champ.ObjetBinded.ChampSource.ReferentielLocalisation;
                        }
                        else
                        {
                            var formuleChampGeo = champ.ObjetBinded.FormuleTelbeZa?.EnumererFormulesChamp().FirstOrDefault(p => p.Champ.ReferentielLocalisation != EnumGeolocalisation.Aucune);
                            // Both the FormuleTelbeZa null case and a zero reference leave the
                            // Point default in place.
                            if (formuleChampGeo != null && formuleChampGeo.Champ.ReferentielLocalisation != 0)
                            {
                                geolocalisationAAppliquer = formuleChampGeo.Champ.ReferentielLocalisation;
                            }
                        }
                        undoRedoBaseChangerTypeChamp.AddSousAction(new RemoveGeolocalisationFormulaAction(champ, geolocalisationAAppliquer, 0, constructionModele));
                    }
                    else
                    {
                        // Moving out of Localisation attaches the removal action with the field's
                        // current geolocation, so undo can restore it.
                        if (typeChampVM == EnumTypeComposeChampVM.Localisation && typeCibleVM != EnumTypeComposeChampVM.Localisation)
                        {
                            undoRedoBaseChangerTypeChamp.AddSousAction(new RemoveGeolocalisationFormuleUndoRedo(champ, geolocalisation, constructionModele));
                        }
                    }




                    // Registers labelSection as the property to notify when this action is applied
                    // or reverted.
                    undoRedoBaseChangerTypeChamp.AjouterPropertyChanged(this, labelSection);




                    undoRedoComposite.Add(undoRedoBaseChangerTypeChamp);
                }
            });


            // Batch changes are added only for fields flagged IsTypePersonnalised, each receiving
            // the same target BI type; fields without the flag are not in the batch.
            if (ReapplyFormule && typeFinal.HasValue)
            {
                var chapmsPersonnalises = champs.Where(p => p.ObjetBinded.IsTypePersonnalised).ToList();
                var listeEtiquettes = chapmsPersonnalises.Select(p => p.Nom).ToList();
                undoRedoComposite.AddRange(PropertyBatchFactory<EnumChamp>.CreateBatch(listeEtiquettes, EnumTypeModifictation.Type, chapmsPersonnalises.Select(p => TypeComposeChampVMHelper.ConvertTypeToBI(typeFinal.Value)).ToList(), projetData));
            }



            // The fifth flag is true here, as in the custom-type builders, while the size and
            // qualification builders pass all false.
            AddChangeUndoItems(undoRedoComposite, false, false, true, false, true, false);

            // The label names the field when exactly one is selected, otherwise a generic
            // multi-field text.
            return new UndoRedoComposite(undoRedoComposite, IsUnSeulChampSelected ? string.Format(Traduction.rs_ChangerTypeChamp, SelectedChampUnique.Nom) : Traduction.rs_ChangerTypePlusieursChamps);
        }
        #endregion

        #region Propriétés

        public int? Taille
        {
            get
            {
                // With no selected fields, Distinct().Count() is 0, so null is returned and
                // First() is never reached on an empty list.
                if (GetChampsDestination().Select(p => p.ObjetBinded.Taille.Valeur).Distinct().Count() != 1)
                {
                    return null;
                }

                return GetChampsDestination().First().ObjetBinded.Taille.Valeur;
            }
            set
            {
                // Equal values, including null against mixed sizes, cause an early return and no
                // command.
                if (value == Taille)
                {
                    return;
                }

                // A null value builds no command, but labelRow is still notified.
                if (value.HasValue)
                {
                    var oCommande = BuildTailleChangeUndo(value.Value, GetChampsDestination());
                    // A null command means the user cancelled the confirmation, so nothing is
                    // pushed onto the history.
                    if (oCommande != null)
                    {
                        undoRedoManager.AjouterEtDo(oCommande);
                    }
                }
                OnPropertyChanged(labelRow);
            }
        }






        /// <summary>
        /// Returns null when the user cancels the reset confirmation; otherwise one size action per
        /// field, each holding that field's old size for undo.
        /// </summary>
        UndoRedoComposite BuildTailleChangeUndo(int taille, List<ChampDestinationVM> champs)
        {
            var undoRedoComposite = new List<UndoRedoBase>();

            if (constructionModele.ObjetBinded.CanHasToReset())
            {
                var prompt = Prompt.ShowQuestion(Traduction.rs_LaModificationTailleChampRecreeraTableDWProchainETL + Environment.NewLine + Traduction.rs_VoulezVousContinuer);
                if (prompt == GalroVik.FW.MyEnum.EnumDialogResult.Annuler)
                {
                    return null;
                }
                undoRedoComposite.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, (p, valeur) => p.IsReinitialiserETL = valeur, constructionModele.ObjetBinded.IsReinitialiserETL, true, Traduction.rs_LaModificationTypeChampRecreeraTableDWProchainETL));
                // Both the reset flag and the modified flag are recorded with their current values
                // so undo restores them exactly.
                undoRedoComposite.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, (p, valeur) => p.ItemModeleDataVM.IsModified = valeur, constructionModele.ItemModeleDataVM.IsModified, true, Traduction.rs_LaModificationTypeChampRecreeraTableDWProchainETL));
            }
            undoRedoComposite.AddRange(champs.Select(p => new ModifierTailleChampAction(p, p.ObjetBinded.Taille.Valeur, taille, p.Nom, constructionModele, false)));

            AddChangeUndoItems(undoRedoComposite, false, false, false, false, false, false);

            return new UndoRedoComposite(undoRedoComposite, IsUnSeulChampSelected ? string.Format(Traduction.rs_ModificationTailleChampX, SelectedChampUnique.Nom) : Traduction.rs_ModificationTaillePlusieursChamps);
        }


        /// <summary>
        /// Null when the selected fields disagree or when none are selected.
        /// </summary>
        public bool? IsTypePersonnalised
        {
            get
            {
                if (GetChampsDestination().Select(p => p.ObjetBinded.IsTypePersonnalised).Distinct().Count() != 1)
                {
                    return null;
                }
                return GetChampsDestination().First().ObjetBinded.IsTypePersonnalised;
            }
            set
            {
                // No equality check precedes the builder, so setting the value that is already in
                // place still produces a command and a confirmation prompt.
                if (value.HasValue)
                {
                    var oCommande = BuildTypePersonnaliseUndo(value.Value);
                    if (oCommande != null)
                    {
                        undoRedoManager.AjouterEtDo(oCommande);
                    }
                }
            }
        }

        /// <summary>
        /// For each field the command holds two actions in order: the flag change, then a label
        /// change whose target text comes from GetChampLabel.
        /// </summary>
        private UndoRedoBase BuildTypePersonnaliseUndo(bool typePersonnalised)
        {
            var liste = new List<UndoRedoBase>();
            if (constructionModele.ObjetBinded.CanHasToReset())
            {
                var prompt = Prompt.ShowQuestion(Traduction.rs_LaModificationTypeChampRecreeraTableDWProchainETL + Environment.NewLine + Traduction.rs_VoulezVousContinuer);
                if (prompt == GalroVik.FW.MyEnum.EnumDialogResult.Annuler)
                {
                    return null;
                }
                liste.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, (p, valeur) => p.IsReinitialiserETL = valeur, constructionModele.ObjetBinded.IsReinitialiserETL, true, Traduction.rs_LaModificationTypeChampRecreeraTableDWProchainETL));
                liste.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, (p, valeur) => p.ItemModeleDataVM.IsModified = valeur, constructionModele.ItemModeleDataVM.IsModified, true, Traduction.rs_LaModificationTypeChampRecreeraTableDWProchainETL));
            }
            // The setter lambda is static and receives the field from the action, so each action
            // writes to its own field.
            liste.AddRange(GetChampsDestination().Select(p => new ModifierTypePersonnaliseChamp(p, static (c, valeur) => c.ObjetBinded.IsTypePersonnalised = valeur, p.ObjetBinded.IsTypePersonnalised, typePersonnalised, p.Nom, constructionModele, false)));
            liste.AddRange(GetChampsDestination().Select(p => new CustomTypeChangeAction(p, p.ObjetBinded.TypePersonnalised, GetChampLabel(p), p.Nom, constructionModele, false)));
            AddChangeUndoItems(liste, false, false, false, false, true, false);
            return new UndoRedoComposite(liste, IsUnSeulChampSelected ? string.Format(Traduction.rs_ApplicationTypePersonnalisedSurChampX, SelectedChampUnique.Nom) : Traduction.rs_ApplicationTypePersonnalisedSurPlusieursChamps);
        }

        /// <summary>
        /// Writes the flag directly without an undo action, then notifies labelGroup.
        /// </summary>
        void ApplyTypePersonnalise(IChampModeleVM champ,
            bool typePersonnalised)
        {
            champ.ObjetBinded.IsTypePersonnalised = typePersonnalised;
            OnPropertyChanged(labelGroup);
        }

        /// <summary>
        /// Returns the field's current custom type whenever the connection cannot be loaded or has
        /// no database; only in the remaining case is the type asked from MoteurSQL.
        /// </summary>
        internal string ResolveTypeChampBdd(Champ champ,
            bool purgerApresCalcul)
        {
            var connexion = projetData.GetConnexion().ObjetBinded;
            var retour = projetData.GetSourceProjetClient().PersistanceProjet.GetPersistance().ChargerConnexion(connexion, true, false);
            if (!retour.IsOperationReussie)
            {
                // The load error is shown to the user before falling back.
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
                return champ.TypePersonnalised;
            }
            // The connection is cast to ConnexionBaseDeDonnee, so it must be of that type for this
            // method to proceed.
            var baseDeDonneeCreer = ((ConnexionBaseDeDonnee)connexion).BaseDeDonnees.FirstOrDefault();
            if (baseDeDonneeCreer == null)
            {
                return champ.TypePersonnalised;
            }
            var typePersonnalise = MoteurSQL.GetTypeChampBDD((ConnexionBaseDeDonnee)connexion, champ);

            return typePersonnalise;
        }

        public string TypePersonnalised
        {
            get
            {
                // Labels come from GetChampLabel rather than the raw TypePersonnalised, and null
                // is returned unless all labels are equal.
                var lesTypes = GetChampsDestination().Select(GetChampLabel).ToList();
                if (lesTypes.Distinct().Count() != 1)
                {
                    return null;
                }
                return lesTypes.First();
            }
            set
            {
                // Any value, null included, is passed to the builder; a null command means
                // cancellation.
                var oCommande = BuildLibelleTypeUndo(value);
                if (oCommande != null)
                {
                    undoRedoManager.AjouterEtDo(oCommande);
                }
            }
        }

        private UndoRedoBase BuildLibelleTypeUndo(string texteTypePersonnalise)
        {
            var liste = new List<UndoRedoBase>();
            if (constructionModele.ObjetBinded.CanHasToReset())
            {
                var prompt = Prompt.ShowQuestion(Traduction.rs_LaModificationTypeChampRecreeraTableDWProchainETL + Environment.NewLine + Traduction.rs_VoulezVousContinuer);
                if (prompt == GalroVik.FW.MyEnum.EnumDialogResult.Annuler)
                {
                    return null;
                }
                liste.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, (p, valeur) => p.IsReinitialiserETL = valeur, constructionModele.ObjetBinded.IsReinitialiserETL, true, Traduction.rs_LaModificationTypeChampRecreeraTableDWProchainETL));
                liste.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, (p, valeur) => p.ItemModeleDataVM.IsModified = valeur, constructionModele.ItemModeleDataVM.IsModified, true, Traduction.rs_LaModificationTypeChampRecreeraTableDWProchainETL));
            }
            // One label action per field, keeping each field's previous text for undo.
            liste.AddRange(GetChampsDestination().Select(p => new CustomTypeChangeAction(p, p.ObjetBinded.TypePersonnalised, texteTypePersonnalise, p.Nom, constructionModele, false)));
            AddChangeUndoItems(liste, false, false, false, false, true, false);

            // Unlike the other builders, the result is a ChampFormulaCompositeUndo that also
            // receives the bound fields, the new text and the TypePersonnalise scope token.
            return new ChampFormulaCompositeUndo(liste, IsUnSeulChampSelected ? string.Format(Traduction.rs_LibelleTypePersonnalisedSurChampX, SelectedChampUnique.Nom) : Traduction.rs_LibelleTypePersonnalisedPlusieursChamps, GetChampsDestination().Select(p => p.ObjetBinded), texteTypePersonnalise, ChampFormulaCompositeUndo.UndoScopeToken.TypePersonnalise);
        }

        /// <summary>
        /// Both notification hooks raise the same labelSection change.
        /// </summary>
        internal void NotifyChampsChanged()
        {
            OnPropertyChanged(labelSection);
        }

        internal void NotifyChampsRefreshed()
        {
            OnPropertyChanged(labelSection);
        }

        public ItemListeVM<EnumQualification> Qualification
        {
            get
            {
                // When the fields disagree, qualification is null and the lookup below returns the
                // list item whose Item is null, or null if there is no such item.
                var qualification = GetChampsDestination().Select(p => p.ObjetBinded.Qualification).Distinct().Count() == 1 ? (EnumQualification?)GetChampsDestination().First().ObjetBinded.Qualification : null;
                return CollectionProprieteChamp.QualificationChamp.FirstOrDefault(p => p.Item == qualification);
            }
            set
            {
                // An unchanged selection makes no command.
                if (value == Qualification)
                {
                    return;
                }

                if (value != null)
                {
                    // Setting through the property always requests the batch for custom-typed
                    // fields.
                    undoRedoManager.AjouterEtDo(BuildQualificationUndo(value.Item, true));
                }
                OnPropertyChanged(GroupePropertyName);
            }
        }

        internal UndoRedoBase BuildQualificationUndo(EnumQualification value, bool recreerTable)
        {
            // One qualification action per field, old value taken from the VM's Qualification.
            var composite = new List<UndoRedoBase>(GetChampsDestination().Select(p => new ModifierQualificationChamp(p, p.Qualification, value, p.Nom, constructionModele, false)));

            // When recreerTable is true, the batch covers only fields flagged IsTypePersonnalised,
            // all set to the same qualification; no reset flag or prompt is involved here.
            if (recreerTable)
            {
                var lesChampsRecrer = GetChampsDestination().Where(p => p.ObjetBinded.IsTypePersonnalised).ToList();
                var listeEtiquettesSelectionnees = lesChampsRecrer.Select(p => p.Nom).ToList();
                composite.AddRange(PropertyBatchFactory<EnumQualification>.CreateBatch(listeEtiquettesSelectionnees, EnumTypeModifictation.Qualification, lesChampsRecrer.Select(p => value).ToList(), projetData));
            }



            AddChangeUndoItems(composite, false, false, false, false, false, false);

            return new UndoRedoComposite(composite, IsUnSeulChampSelected ? string.Format(Traduction.rs_ChangerQualification, SelectedChampUnique.Nom) : Traduction.rs_ChangerQualificationChamps);
        }



        public string Description
        {
            get
            {
                // Agreement is checked on the VM Description while the value returned comes from
                // the bound object.
                if (GetChampsDestination().Select(p => p.Description).Distinct().Count() != 1)
                {
                    return null;
                }
                return GetChampsDestination().First().ObjetBinded.Description;
            }
            set
            {
                // Null and empty are treated as equal, so clearing an empty description makes no
                // command.
                if (value == Description || (string.IsNullOrEmpty(value) && string.IsNullOrEmpty(Description)))
                {
                    return;
                }
                // The description change is built by CreateFormuleUndo with true, then
                // descriptionPropertyName is notified.
                undoRedoManager.AjouterEtDo(CreateFormuleUndo(value, true));
                OnPropertyChanged(descriptionPropertyName);
            }
        }
        #endregion
    }
}
