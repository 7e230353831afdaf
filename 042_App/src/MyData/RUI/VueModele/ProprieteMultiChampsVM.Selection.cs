/*
 * Partial view model that edits the properties of the fields and folders currently selected in a
 * model tree. Selection comes in through AddChampUndoItems(List<ChampBaseDestinationBaseVM>): it
 * swaps the per-field change subscriptions, raises a long series of property notifications and,
 * for a single field, rebuilds the quality formula state. Edits to type, name and SQL name are
 * built as composite undo actions and run through undoRedoManager. Selection predicates such as
 * IsUnSeulChampSelected, which recount the selected fields and folders on every call, decide which
 * edits apply. The isEnabled and isLoading flags keep programmatic updates from being recorded as
 * user edits.
 */
using KellermanSoftware.CompareNetObjects;
using MyCore.FW.Helper;
using MyData.RUI.VueModele.MyEnum;
using MyDatabase.Interface.Helper;
using IxbeRix.RUI.VueModele.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Access;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Utilitaire;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using MyKernel.RUI.VueModele.Regle;
using MyKernel.RUI.UndoRedo;
using System.Xml.Linq;
using MyKernel.BI.BI.Classe.ETL;
using MyKernel.BI.BI.ServiceFichierSQL;
using MyKernel.BI.BI.Classe.ETL.Source;
using MyKernel.BI.Execution.Formule;
using System.Collections.Concurrent;
using MyKernel.RUI.VueModele.Classe.Calendrier;
using MyKernel.RUI.VueModele.Command;
using GalroVik.RUI.VueModele.Interface;

namespace MyData.RUI.VueModele
{
    public sealed partial class ProprieteMultiChampsVM : VueModeleBase, ISelectionAnnulable
	{
        #region Event

        public event EventHandler PreviewSelectionChanged
		{
			add
			{
				// Lock-free subscription: read the current delegate, build the combined one, and
				// publish it only if changedHandler is unchanged, retrying if another thread
				// replaced it in between.
				EventHandler eventHandler = changedHandler;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Combine(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref changedHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				// Same compare-exchange retry loop as add, removing the handler instead, so
				// concurrent add and remove calls never lose an update.
				EventHandler eventHandler = changedHandler;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					EventHandler value2 = (EventHandler)Delegate.Remove(eventHandler2, value);
					eventHandler = Interlocked.CompareExchange(ref changedHandler, value2, eventHandler2);
				}
				while (eventHandler != eventHandler2);
			}
		}

		#endregion

        public SelecteurUnique<ItemListeSelectableVM<EnumTypeComposeChampVM>> SelecteurTypeChamp
        {
            get
            {
                return typeChampSelector;
            }
            set
            {
                typeChampSelector = value;
            }
        }

        internal void ApplyTypeChamp(EnumTypeComposeChampVM type)
		{
			// With isEnabled false, OnTypeSelectionChanged returns at once, so setting the
			// selector here records no undo entry and changes no field types.
			isEnabled = false;
			// If no item matches the type, FirstOrDefault yields null and the selector is cleared.
			SelecteurTypeChamp.SelectedItem = TypeChamps.FirstOrDefault((ItemListeSelectableVM<EnumTypeComposeChampVM> n) => n.Item == type);
            RaiseChampDisplayProperties() ;
			isEnabled = true;
		}

		private void OnTypeSelectionChanged(object sender, SelectionEventArgs args)
		{
			if (!isEnabled)
			{
				return;
			}
            ItemListeSelectableVM<EnumTypeComposeChampVM> itemListeSelectableVM = args.Element as ItemListeSelectableVM<EnumTypeComposeChampVM>;
            if (!isLoading)
            {
                // The change is built for every selected destination field at once and is recorded
                // only when allowed, so one undo restores the previous type of all of them.
                List<ChampDestinationVM> champs = GetChampsDestination();
                // The current type comes back nullable; CanChangeTypeChamp treats a null current
                // type and a non-null chosen type as different, so a change is still offered.
                EnumTypeComposeChampVM? typeActuel = EnumerableHelper.GetStructUSiTouteValeurIdentique(champs, n => n.Type);
                UndoRedoBase undoRedoBase = CreateTypeChangeUndo(champs, new EnumTypeComposeChampVM?(itemListeSelectableVM.Item), typeActuel, true, true, null);
                if (undoRedoBase != null)
                {
                    undoRedoManager.AjouterEtDo(undoRedoBase);
                }
            }
            // Runs even while loading or when the change was refused, so the displayed state is
            // refreshed from the fields in every case.
            RaiseChampDisplayProperties() ;

            RefreshAgregations();
		}

		private void RaisePreviewSelectionChanged()
		{
			// Raised only while the previous selection is non-empty. AddChampUndoItems calls it
			// before swapping the list, so handlers see the old selection.
			if (changedHandler != null && destinationChamps.Any())
			{
				changedHandler(this, EventArgs.Empty);
			}
		}

		internal void AddChampUndoItems(List<ChampBaseDestinationBaseVM> champs)
		{
			RaisePreviewSelectionChanged() ;
			// Unsubscribe from the outgoing fields before replacing the list; otherwise they would
			// keep notifying this view model after being deselected.
			foreach (ChampBaseDestinationBaseVM champBaseDestinationBaseVM in destinationChamps)
			{
				champBaseDestinationBaseVM.PropertyChanged -= OnChampPropertyChanged ;
			}
			destinationChamps = champs;
			foreach (ChampBaseDestinationBaseVM champBaseDestinationBaseVM2 in destinationChamps)
			{
				champBaseDestinationBaseVM2.PropertyChanged += OnChampPropertyChanged ;
			}
			OnPropertyChanged(FormulePropertyName);
			OnPropertyChanged(AgregationPropertyName);
			OnPropertyChanged(IsClePrimairePropertyName);
			OnPropertyChanged(TypeChampPropertyName);
			OnPropertyChanged(TypeChampsPropertyName);
			OnPropertyChanged(SelecteurPropertyName);
			OnPropertyChanged(ReglePlageQualitePropertyName);
			OnPropertyChanged(DestinationPropertyName);
			OnPropertyChanged(RegleValidationPropertyName);
            OnPropertyChanged(FormuleValidationPropertyName) ;
            OnPropertyChanged(QualitePropertyName) ;
            OnPropertyChanged(IsUnSeulChampPropertyName);
			OnPropertyChanged(IsListeTypeEnabledPropertyName);
			OnPropertyChanged(SelectedChampPropertyName);
			OnPropertyChanged(NomIndexPropertyName);
			// Every bound property is re-raised because all of them depend on the new selection.
			constructionModele.RaiseProprietesChampsVerrouillesPropertyChanged();

            RefreshAgregations() ;
            OnPropertyChanged(labelGroup);
			OnPropertyChanged(labelSection);
			OnPropertyChanged(IsChampTypeTextePropertyName);
			OnPropertyChanged(IndexPropertyNames);
			OnPropertyChanged(IndexClePrimairePropertyNames);
			OnPropertyChanged(IndexAucunPropertyNames);
			OnPropertyChanged(IndexPropertyNamesExtra);
			OnPropertyChanged(GohPropertyName);
			OnPropertyChanged(CanResetPropertyName);

            ClearSelectedLangue();
			ApplyCommonMasque();
			RaisePaysReferencesChanged();
			RefreshChampsReferences();
			// Single-field setup runs with isLoading set, so the type selector update and rule
			// checks made here are not treated as user edits.
			if (IsUnSeulChampSelected)
			{
                isLoading = true ;
				List<EnumTypeComposeChampVM> list = GetChampsDestination().Select(n => n.Type).Distinct().ToList();
				// ApplyTypeChamp runs only when the one field yields exactly one distinct type.
				if (list.Count == 1)
				{
					ApplyTypeChamp(list.First());
				}
				// A new formula editor is built for the single field's validation formula and
				// subscribed to OnChampsChanged.
				formulaLight = new FormuleLightDC(SelectedChampUnique.ObjetBinded.QualiteTexteFormuleValidation, EnumFormulesAllowed.Interne, new ContainerGenerateurIdentifiantChamp(constructionModele.ObjetBinded), constructionModele.ObjetBinded.GetProjet(), ListChampsFromTree, ChangeFormuleValidation, false, null, null, null);
                formulaLight.FormuleChanged += OnChampsChanged ;
				NotifyQualiteChanged(true);
				OnPropertyChanged(FormulaPropertyName);
                NotifyActionNonConforme();
                OnPropertyChanged(FormulaBoolPropertyName) ;
                RegleValidationFormuleBooleenneValide = new RegleLambda(ValidateBooleanFormula);
                RegleValidationFormuleBooleenneValide.Verifier();
				RegleNomIndexUnique.Verifier();
                isLoading = false ;
            }
			// Checked for every selection, not only single-field ones.
			ReglePlageQualite.Verifier();
		}

		/// <summary>
		/// Validation rule for the single field's quality formula; with several fields or an empty
		/// formula text it reports success without parsing anything.
		/// </summary>
		private IRetourAvecErreur ValidateBooleanFormula()
		{
			if (!IsUnSeulChampSelected)
			{
				return RetourAvecErreur.OperationReussie;
			}
			if (string.IsNullOrEmpty(SelectedChampUnique.ObjetBinded.QualiteTexteFormuleValidation.TexteOrigine))
			{
				return RetourAvecErreur.OperationReussie;
			}
			IRetourAvecErreur<MyKernel.BI.Execution.Formule.FormuleBase> retourAvecErreur = SelectedChampUnique.ObjetBinded.GenererFormuleQualite();
			if (!retourAvecErreur.IsOperationReussie)
			{
				// A generation failure is passed through unchanged, so its own error message
				// reaches the user.
				return retourAvecErreur;
			}
			// Succeeds only when the generated formula returns Boolean; otherwise it fails with
			// the must-return-Boolean message. For example, a formula typed as Texte fails here.
			return new RetourAvecErreur(retourAvecErreur.Retour.TypeRetour == EnumChamp.Boolean, Traduction.rs_FormuleDoitRenvoyerBooleen, null, false, null) ;
		}

		/// <summary>
		/// Relays a child field's property change as the matching notification on this view model;
		/// the first matching name wins and the method returns.
		/// </summary>
		private void OnChampPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (args.PropertyName == ChampBaseDestinationBaseVM.NomPropertyName)
			{
				OnPropertyChanged(NomPropertyName);
				return;
			}
			if (args.PropertyName == ChampDestinationVM.NomSqlProperty)
			{
				OnPropertyChanged(NomSqlChangedPropertyName);
				return;
			}
			if (args.PropertyName == ChampDestinationVM.TypeProperty || args.PropertyName == ChampDestinationVM.GeolocalisationProperty)
			{
                RaiseChampDisplayProperties() ;
				return;
			}
			if (args.PropertyName == ChampDestinationVM.QualificationProperty)
			{
				OnPropertyChanged(GroupePropertyName);
				return;
			}
			if (args.PropertyName == ChampDestinationVM.MasqueName)
			{
				ApplyCommonMasque();
				return;
			}
			if (args.PropertyName == ChampDestinationVM.AgregationProperty)
			{
				OnPropertyChanged(MasquePropertyName);
				return;
			}
			if (args.PropertyName.IsIn(new string[]
			{
				ChampDestinationVM.TexteFormuleAvecNomChampProperty,
				ChampDestinationVM.LangueProperty
			}))
			{
				RefreshFormuleProperties();
				return;
			}
			if (args.PropertyName == ChampBaseDestinationBaseVM.IsChampVisiblePropertyName)
			{
				OnPropertyChanged(GohPropertyName);
			}
		}

		/// <summary>
		/// The same ProprieteMultiChampsUndo is built twice, with the last argument true and false.
		/// The false one goes to index 0 and the true one to the end, so they bracket every action
		/// already in the list.
		/// </summary>
		private void AddChangeUndoItems(IList<UndoRedoBase> undoItems, bool option1, bool option2, bool option3, bool option4, bool option5, bool option6)
		{
			undoItems.Add(new ProprieteMultiChampsUndo(this, option1, option2, option3, option4, option5, option6, constructionModele, true));
			undoItems.Insert(0, new ProprieteMultiChampsUndo(this, option1, option2, option3, option4, option5, option6, constructionModele, false));
		}

		/// <summary>
		/// Appends one ChampDestinationUndoAction per selected field to the caller's list.
		/// </summary>
		private void AddChampUndoItems(List<UndoRedoBase> undoItems)
		{
			undoItems.AddRange(from n in GetChampsDestination()
			select new ChampDestinationUndoAction(n));
		}

		/// <summary>
		/// Builds a new list on each call, filtering destinationChamps to fields. The selection
		/// properties below call it repeatedly, so each call recounts the current selection.
		/// </summary>
		internal List<ChampDestinationVM> GetChampsDestination()
		{
			return (from n in destinationChamps.OfType<ChampDestinationVM>()
			select n).ToList<ChampDestinationVM>();
		}

		private List<ChampGroupeDestinationVM> GetChampsGroupe()
		{
			return (from n in destinationChamps.OfType<ChampGroupeDestinationVM>()
			select n).ToList<ChampGroupeDestinationVM>();
		}

		public ChampDestinationVM SelectedChampUnique
		{
			get
			{
				// Null unless exactly one field and no folder is selected, so callers must check
				// IsUnSeulChampSelected first.
				if (!IsUnSeulChampSelected)
				{
					return null;
				}
				
				return GetChampsDestination().First<ChampDestinationVM>();
			}
		}

		private ChampGroupeDestinationVM GetUniqueGroupe()
		{
			if (!(IsUniqueGroupeSelected()))
			{
				return null;
			}
			return GetChampsGroupe().First();
		}

		public bool IsSelectionHomogene
		{
			get
			{
				// True when the selection holds only fields or only folders. It is false when
				// empty or mixed; for example, two fields and one folder give false.
				return (GetChampsDestination().Count > 0 && GetChampsGroupe().Count == 0) || (GetChampsGroupe().Count > 0 && GetChampsDestination().Count == 0);
			}
		}

		public bool IsSelectionUniqueHomogene
		{
			get
			{
				return IsUnSeulChampSelected || IsUniqueGroupeSelected();
			}
		}

		public bool IsPlusieursSelectedChamps
		{
			get
			{
				// Several fields with no folder; one field alone gives false.
				return GetChampsDestination().Count > 1 && GetChampsGroupe().Count == 0;
			}
		}

		public bool IsAnySelectedChamps
		{
			get
			{
				return GetChampsDestination().Count > 0;
			}
		}

		public bool IsUnSeulChampSelected
		{
			get
			{
				return GetChampsDestination().Count == 1 && GetChampsGroupe().Count == 0;
			}
		}

		private bool IsUniqueGroupeSelected() => GetChampsGroupe().Count == 1 && GetChampsDestination().Count == 0 ;

        public bool IsSelectionChampLocalisation
		{
			get
			{
				// False when nothing is selected in the type selector.
				return SelecteurTypeChamp.SelectedItem != null && SelecteurTypeChamp.SelectedItem.Item == EnumTypeComposeChampVM.Localisation;
			}
		}

		public bool IsDataBasName
		{
			get
			{
				return GetChampsDestination().Any(n => n.ObjetBinded.IsDataBaseName);
			}
		}

		private string GetChangeTypeMessage() => changeTypeMessage ;
        
		private void SetChangeTypeMessage(string message) => changeTypeMessage = message ;

        public bool IsListeTypeEnabled
		{
			get
			{
				// Getter with side effects: each outcome stores a reason in changeTypeMessage and
				// re-checks InformationChangerType, so the information rule shows why the type
				// list is locked. Checks run in order: database name, aggregation, then
				// consolidated fields with sources.
				if (IsDataBasName)
				{
					SetChangeTypeMessage(Traduction.rs_ImpossibleChangerTypeChampDatabaseName);
					InformationChangerType.Verifier();
					return false;
				}
				if (Agregation != null && EnumAgregationHelper.IsAgreged(Agregation.Valeur))
				{
					SetChangeTypeMessage(Traduction.rs_ImpossibleChangerTypeChampAgreged);
					InformationChangerType.Verifier();
					return false;
				}
				if (constructionModele.IsModeleConso)
				{
					// In a consolidation model, a non-computed ChampConso field with at least one
					// source locks the type list; computed fields are skipped.
					foreach (ChampDestinationVM champInfos in GetChampsDestination())
					{
						if (!champInfos.IsChampCalcule())
						{
							ChampConso champConso = champInfos.ObjetBinded as ChampConso;
							if (champConso != null && champConso.ChampSources.Count > 0)
							{
								SetChangeTypeMessage(Traduction.rs_ImpossibleChangerTypeChampConso);
								InformationChangerType.Verifier();
								return false;
							}
						}
					}
				}
				// Clearing the message when nothing blocks keeps an earlier reason from lingering
				// after the selection changes.
				SetChangeTypeMessage(string.Empty);
				InformationChangerType.Verifier();
				return true;
			}
		}

		public bool IsChampTypeTexteUnique
		{
			get
			{
				// Localisation counts as text here, unlike IsAllChampTypeTexte.
				return IsUnSeulChampSelected && SelectedChampUnique.Type.IsIn(new EnumTypeComposeChampVM[]
				{
					EnumTypeComposeChampVM.Texte,
					EnumTypeComposeChampVM.Localisation
				});
			}
		}

		public bool IsAllChampTypeTexte
		{
			get
			{
				// Requires every field to be Texte and none to be computed. With no fields
				// selected, both All calls return true.
				return GetChampsDestination().All<ChampDestinationVM>(n => n.Type == EnumTypeComposeChampVM.Texte) && GetChampsDestination().All<ChampDestinationVM>(n => !n.IsChampCalcule());
			}
		}

		public bool IsAllChampTypeTexteOuLocalisation
		{
			get
			{
				// True when all fields share Texte or all share Localisation; a mix of the two
				// gives false.
				return GetChampsDestination().All<ChampDestinationVM>(n => n.Type == EnumTypeComposeChampVM.Texte) || GetChampsDestination().All<ChampDestinationVM>(n => n.Type == EnumTypeComposeChampVM.Localisation);
			}
		}

		public string Nom
		{
			get
			{
				// A single field takes precedence, then a single folder; any other selection has
				// no name to show.
				if (IsUnSeulChampSelected)
				{
					return SelectedChampUnique.ObjetBinded.Nom;
				}
				if (IsUniqueGroupeSelected())
				{
					return GetUniqueGroupe().ObjetBinded.Nom;
				}
				return null;
			}
			set
			{
				// Unchanged or blank values are ignored. A value that DebuteEtFiniParCrochet flags
				// is rejected with an error prompt instead of being applied.
				if (value != Nom && !string.IsNullOrWhiteSpace(value))
				{
					if (MyCore.FW.Helper.StringHelper.DebuteEtFiniParCrochet(value))
					{
						Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_NomChampInvalide, null, false, null), string.Empty);
					}
					else
					{
						UndoRedoBase undoRedoBase = CreateNameChangeUndo(value, true);
						if (undoRedoBase != null)
						{
							undoRedoManager.AjouterEtDo(undoRedoBase);
						}
					}
				}
				// Raised even when the edit was ignored or rejected, so the bound editor reloads
				// the stored name.
				OnPropertyChanged(NomPropertyName);
			}
		}

		/// <summary>
		/// A rename applies only to exactly one folder or exactly one field; any other selection
		/// yields null and nothing is recorded.
		/// </summary>
		internal UndoRedoBase CreateNameChangeUndo(string nom, bool synchroniser)
		{
			if (IsUniqueGroupeSelected())
			{
				return CreateFolderRenameUndo(nom);
			}
			if (IsUnSeulChampSelected)
			{
				return CreateChampRenameUndo(nom, synchroniser);
			}
			return null;
		}

		private UndoRedoBase CreateFolderRenameUndo(string nom)
		{
			// The folder rename is a single SynchroniserChampsGroupeAction, wrapped by the
			// property-refresh undo pair.
			List<UndoRedoBase> undoredoboaseCollection = new List<UndoRedoBase>
			{
				new SynchroniserChampsGroupeAction(GetUniqueGroupe(), nom, projetData, null)
			};
			AddChangeUndoItems(undoredoboaseCollection, false, false, false, false, false, false);
			// The description reads the folder name before the composite runs, so it shows the old
			// and the new name.
			return new UndoRedoComposite(undoredoboaseCollection, string.Format(Traduction.rs_RenommageDuDossierXenY, GetUniqueGroupe().ObjetBinded.Nom, nom), null);
		}

		private UndoRedoBase CreateChampRenameUndo(string nom, bool synchroniser)
		{
			List<UndoRedoBase> list = new List<UndoRedoBase>
			{
				new NameChangeAction(SelectedChampUnique, SelectedChampUnique.Nom, nom, string.Empty, constructionModele, false)
			};
			// Computed fields have no source column, so synchronising the label is skipped for
			// them.
			if (synchroniser && !SelectedChampUnique.IsChampCalcule())
			{
				// The batch key joins the owning table's name and the source column's SQL name;
				// the cast assumes the source's owner is a Table. A null result adds nothing.
				UndoRedoBase undoRedoBase = PropertyBatchFactory<string>.CreateSingle(((Table)SelectedChampUnique.ObjetBinded.ChampSource.Owner).Nom + StringDecoder.GetText(-1034664065) + SelectedChampUnique.ObjetBinded.ChampSource.NomSQL, EnumTypeModifictation.Libelle, nom, projetData);
				if (undoRedoBase != null)
				{
					list.Add(undoRedoBase);
				}
			}
			// The first flag is true only for the field rename, unlike the folder and SQL-name
			// renames.
			AddChangeUndoItems(list, true, false, false, false, false, false);
			return new UndoRedoComposite(list, string.Format(Traduction.rs_RenommageDuChampXenY, SelectedChampUnique.ObjetBinded.Nom, nom), null);
		}

		public string NomSQL
		{
			get
			{
				if (!IsUnSeulChampSelected)
				{
					return null;
				}
				return SelectedChampUnique.ObjetBinded.NomSQL;
			}
			set
			{
				// Same guard as Nom: unchanged or blank values are ignored, and the notification
				// is raised in every case.
				if (value != NomSQL && !string.IsNullOrWhiteSpace(value))
				{
					UndoRedoBase undoRedoBase = CreateSqlNameUndo(value);
					if (undoRedoBase != null)
					{
						undoRedoManager.AjouterEtDo(undoRedoBase);
					}
				}
				OnPropertyChanged(NomSqlChangedPropertyName);
			}
		}

		private UndoRedoBase CreateSqlNameUndo(string nomSql)
		{
			if (!IsUnSeulChampSelected)
			{
				return null;
			}
			List<UndoRedoBase> list = new List<UndoRedoBase>();
			// The questions below are asked only when the model reports CanHasToReset.
			if (constructionModele.ObjetBinded.CanHasToReset())
			{
				// For a primary key, answering No cancels the rename and returns null.
				if (!isSelectionEnabled && SelectedChampUnique.IsClePrimaire && Prompt.ShowQuestion(Traduction.rs_LaModificationNomSQLRecreeraTableDWProchainETL + Environment.NewLine + Traduction.rs_VoulezVousContinuer, null) == EnumDialogResult.No)
				{
					return null;
				}
				// For other fields, answering Yes sets isSelectionEnabled and records two property
				// changes, setting the model's reset-ETL flag and its modified state to true, with
				// their old values kept for undo. Once isSelectionEnabled is set, later SQL
				// renames ask no question.
				if (!isSelectionEnabled && !SelectedChampUnique.IsClePrimaire && Prompt.ShowQuestion(Traduction.rs_VoulezVousRecreerTableDWExistanteProchainETL, null) == EnumDialogResult.Yes)
				{
					isSelectionEnabled = true;
					list.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, new Action<ConstructionModeleVM, bool>((n, valeur) => n.ObjetBinded.IsReinitialiserETL = valeur), constructionModele.ObjetBinded.IsReinitialiserETL, true, string.Empty, false));
					list.Add(new ChangerPropriete<ConstructionModeleVM, bool>(constructionModele, new Action<ConstructionModeleVM, bool>((n, valeur) => n.ItemModeleDataVM.IsModified = valeur), constructionModele.ItemModeleDataVM.IsModified, true, string.Empty, false));
				}
			}
			// The field is captured once so the action and the description refer to the same
			// instance.
			ChampDestinationVM champDestinationVM = SelectedChampUnique;
			list.Add(new SqlNameChange(champDestinationVM, champDestinationVM.NomSQL, nomSql, string.Empty, constructionModele, false));
			AddChangeUndoItems(list, false, false, false, false, false, false);
			// The description is formatted before the composite runs, so it still holds the old
			// SQL name.
			return new ChampFormulaCompositeUndo(list, string.Format(Traduction.rs_ModificationNomSQLXDuChampY, champDestinationVM.ObjetBinded.NomSQL, champDestinationVM.ObjetBinded.Nom), champDestinationVM.ObjetBinded.ToEnumerable<Champ>(), nomSql, ChampFormulaCompositeUndo.UndoScopeToken.ChampNormal);
		}

		/// <summary>
		/// Re-raises the properties that depend on the selected fields' type and display state;
		/// called after a type change, a selector update or a child field change.
		/// </summary>
		internal void RaiseChampDisplayProperties()
		{
			OnPropertyChanged(RaiseChampsPropertyName);
			OnPropertyChanged(IsUnSeulChampPropertyName);
			OnPropertyChanged(IsListeTypeEnabledPropertyName);
			OnPropertyChanged(RegleValidationPropertyName);
            OnPropertyChanged(FormuleValidationPropertyName) ;
            OnPropertyChanged(SelectedChampPropertyName);
			OnPropertyChanged(NomIndexPropertyName);
			OnPropertyChanged(CanResetPropertyName);

			RaisePaysReferencesChanged();
			RefreshChampsReferences();
		}

		internal UndoRedoBase CreateTypeChangeUndo(List<ChampDestinationVM> champs, EnumTypeComposeChampVM? type, EnumTypeComposeChampVM? typeActuel, bool option1, bool option2, EnumAgregation? agregation)
		{
			// Null means the change was refused, either because nothing changes or because the
			// user declined; callers must skip recording it.
			if (!CanChangeTypeChamp(champs, type, typeActuel))
			{
				return null;
			}
			return BuildTypeChangeUndo(champs, type, option1, option2, agregation);
		}

		private bool CanChangeTypeChamp(List<ChampDestinationVM> champs, EnumTypeComposeChampVM? type, EnumTypeComposeChampVM? typeActuel)
		{
			EnumTypeComposeChampVM? enumTypeComposeChampVM = type;
			EnumTypeComposeChampVM? enumTypeComposeChampVM2 = typeActuel;
			// Compares the two nullable types, including whether each has a value. For example,
			// Texte against Texte returns false, while Texte against null, the value the helper
			// yields for mixed selections, counts as a change.
			if (!((enumTypeComposeChampVM.GetValueOrDefault() == enumTypeComposeChampVM2.GetValueOrDefault()) && (enumTypeComposeChampVM != null == (enumTypeComposeChampVM2 != null))))
			{
				foreach (ChampDestinationVM champInfos in champs)
				{
					// Any non-computed ChampConso with sources blocks the whole change, matching
					// the lock in IsListeTypeEnabled.
					if (!champInfos.IsChampCalcule())
					{
						ChampConso champConso = champInfos.ObjetBinded as ChampConso;
						if (champConso != null && champConso.ChampSources.Count > 0)
						{
							return false;
						}
					}
				}
				// When the model can be reset, the user must confirm that the table will be
				// recreated; only an explicit No refuses.
				return !constructionModele.ObjetBinded.CanHasToReset() || Prompt.ShowQuestion(string.Format(Traduction.rs_LaModificationTypeChampRecreeraTableDWProchainETL, constructionModele.NomComplet) + Environment.NewLine + Traduction.rs_VoulezVousContinuer, null) != EnumDialogResult.No;
			}
			return false;
		}
	}
}
