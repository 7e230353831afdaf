/*
 * Backs the project view model's publication tab, its language list and its project tree commands.
 * ChargerLanguesProjet rebuilds the sorted language list. Each ICommand property builds its
 * DelegateCommand on first read and caches it in its commandeNN field, so every later read returns
 * the same instance. The guards read hierarchieSelector.SelectedItem, SelectedItemProjet and the
 * isPublicationVerrouilled flag. Folder and publication changes go through
 * GetUndoRedoManager().AjouterEtDo so that each one can be undone, and creating, renaming or
 * deleting a folder is then followed by EnregistrerElementsPublication.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using App.Views;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.BI.Persistance.Classe;
using MyData.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.Service.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.Commun.Regle;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

namespace MyData.RUI.VueModele
{
	public sealed partial class ProjetDataDC : VueModeleBase<ProjetData>, IDossierVM<ProjetData>, IDossierVM,
		IItemProjetVM, IElementArborscentRecherchable, IElementBringIntoView, IElementRecherchable,
		IRecherchable, IPartageVM, IAccesVM, INom, IMyCompositeVM<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>,
		IMyComposite<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>, IMyComposite, IMyCompositeVM, IOuvrable, ISelectable,
		INotifyPropertyChanged, IModifiable, IIdentifiable, IMyGroupe<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>,
		IMyGroupe, IReadOnlyCollection<IItemProjetVM>, IEnumerable<IItemProjetVM>,
		IEnumerable, IMyGroupeVM, IItemProjetVM<ProjetData>, IVueModeleBase<ProjetData>, IMyCompositeVMAvecSetParent<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>, IMyCompositeAvecSetParent<IItemProjetVM, IDossierVM<Dossier>, MyObservableItemProjetCollection>, IConteneurDraggable<IItemProjetVM<ItemProjetBase>>, IConteneurDraggable, IConteneurDraggable<HierarchieVM>, IConteneurDroppable<IList<IItemProjetVM<ItemProjetBase>>>, IConteneurDroppable, IDroppablePreview, IConteneurDroppablePosition,
		IAuthentificationPersistanceMySystemCallback, IPersistanceMySystemServiceContractCallBack, IServicePersistanceMySystemCallBack, IServiceAuthentificationCallBack
	{
		/// <summary>
		/// Returns the langues field itself, so clearing or filling it here changes the very
		/// collection that bindings observe.
		/// </summary>
		public ObservableCollection<NommableValeurVM<TraductionLangue>> LanguesProjet => langues;

		/// <summary>
		/// Computed from the count and raises no change notice of its own; ChargerLanguesProjet
		/// raises it once the list is refilled.
		/// </summary>
		public bool HasLangueProjet => LanguesProjet.Count > 0;

		/// <summary>
		/// Rebuilds the list from scratch each call, so repeated calls never leave duplicates.
		/// </summary>
		internal void ChargerLanguesProjet()
		{
			LanguesProjet.Clear();
			// Sorting by Identifiant ignores case: "FR", "en", "de" come out as "de", "en", "FR".
			var languesProjet = ((Projet)ObjetBinded).InternationalisationProjet.GetLangues().OrderBy(item => item.Identifiant, StringComparer.OrdinalIgnoreCase);
			// Each lambda captures its own langue, so every entry's command switches to that
			// entry's language; the other two selectors read Langue and Identifiant.
			LanguesProjet.AddRange(languesProjet.Select(langue => new NommableValeurCommandeVM<TraductionLangue>(() => ChangerLangueProjet(langue),

				() => langue, langu => langu.Langue, langu => langu.Identifiant)));

			// Raised only after the refill, because HasLangueProjet depends on the new count; the
			// multi-field properties are reinitialised only when a construction model cache
			// exists.
			OnPropertyChanged(HasLangueProjetPropertyName);
			constructionModeleCache?.ProprieteMultiChamps?.InitialiserProprietes();
		}

		internal ConnexionItemVM GetConnexion()
		{
			return connexionItem;
		}

		private void SetConnexion(ConnexionItemVM value)
		{
			connexionItem = value;
		}

		internal MyObservableItemProjetCollection GetItems()
		{
			return listeFiltree;
		}

		private void SetItems(MyObservableItemProjetCollection value)
		{
			listeFiltree = value;
		}

		#region ICommand

		internal PersistanceMySystemClientLecture GetPersistance()
		{
			// The cast requires the client's PersistanceProjet to derive from
			// PersistanceProjetBase, otherwise an InvalidCastException is thrown.
			return ((PersistanceProjetBase)GetSourceProjetClient().PersistanceProjet).GetPersistance();
		}

		public ICommand NouveauDossierPubliedCommand {
			get { return commande01 ?? (commande01 = new DelegateCommand(NouveauDossierPublied, CanNouveauDossierPublied)); }
		}

		/// <summary>
		/// Enabled only when publication is not locked and the publication tab is shown.
		/// </summary>
		private bool CanNouveauDossierPublied()
		{
			if (isPublicationVerrouilled)
			{
                return false;
			}

			return IsAfficherOngletPublication;
		}

		private void NouveauDossierPublied()
		{
			// Picks a name based on rs_NouveauDossier that no existing publication folder already
			// has.
			var nom = NomHelper.NouveauNom(DossiersPublied.Select(item => item.Nom), Traduction.rs_NouveauDossier, false);

			var dossierPublied = new DossierPublied(ObjetBinded, nom);
            var dossierPubliedHierarchieVM = new DossierPubliedHierarchieVM(dossierPublied, this, GetUndoRedoManager(), hierarchieSelector);

			// AjouterEtDo records and performs the add as one undoable step; sorting and saving
			// follow so the stored order matches the display.
			GetUndoRedoManager().AjouterEtDo(new AddPublicationFolderUndoRedo(DossiersPublied, dossierPubliedHierarchieVM, this));
			DossiersPublied.TrierDossiers();
            EnregistrerElementsPublication();

			// Edit mode is set last, so the new folder opens for renaming after it has moved to
			// its sorted place.
			dossierPubliedHierarchieVM.IsInEdition = true;
		}

        public ICommand PublierCommand
        {
            get { return commande02 ?? (commande02 = new DelegateCommand(Publier, CanPublier)); }
        }

        public ICommand RenommerDossierPubliedCommand
        {
            get { return commande03 ?? (commande03 = new DelegateCommand(RenommerDossierPublied, CanRenommerDossierPublied)); }
        }

        private bool CanRenommerDossierPublied()
        {
            if (isPublicationVerrouilled)
            {
                return false;
            }

            return hierarchieSelector.SelectedItem is DossierPubliedHierarchieVM;
        }

        private void RenommerDossierPublied()
        {
            var dossierPublied = hierarchieSelector.SelectedItem as DossierPubliedHierarchieVM;

            if (dossierPublied != null)
            {
                dossierPublied.IsInEdition = true;
            }
        }

        /// <summary>
        /// Commits an inline rename once editing has ended, and only when the pending name is
        /// non-empty and differs from the current name; otherwise it just clears the pending name.
        /// </summary>
        internal void RenommerDossierPublied(DossierPubliedHierarchieVM dossierPublied)
        {
            if (!dossierPublied.IsInEdition && !string.IsNullOrEmpty(dossierPublied.NomEnCoursRenommage) && dossierPublied.NomEnCoursRenommage != dossierPublied.Nom)
            {
                // The new name is checked against the names of all publication folders.
                var res = NomFichierValide.VerifierNom(dossierPublied.NomEnCoursRenommage, false, DossiersPublied.Select(item => item.Nom).ToList());
                if (!res.IsOperationReussie)
                {
                    // On a rejected name nothing is recorded: the pending name is cleared and the
                    // error is shown.
                    dossierPublied.NomEnCoursRenommage = string.Empty;
                    Prompt.ShowRetourAvecErreur(res);
                    return;
                }

                // The rename needs writable persistence, so the reader returned by GetPersistance
                // is cast to its read-write type.
                GetUndoRedoManager().AjouterEtDo(new DossierRenameUndo(dossierPublied, dossierPublied.NomEnCoursRenommage, this, (PersistanceMySystemClientLectureEcriture)GetPersistance()));
                DossiersPublied.TrierDossiers();
                EnregistrerElementsPublication();
            }

            // Cleared on every path that gets past the validation, so the next edit starts empty.
            dossierPublied.NomEnCoursRenommage = string.Empty;
		}

		public ICommand SupprimerDossierPubliedCommand
		{
			get { return commande04 ?? (commande04 = new DelegateCommand(SupprimerDossierPublied, CanSupprimerDossierPublied)); }
		}

		private bool CanSupprimerDossierPublied()
		{
			if (isPublicationVerrouilled)
			{
				return false;
			}

			return hierarchieSelector.SelectedItem is DossierPubliedHierarchieVM;
		}

		private void SupprimerDossierPublied()
		{
			var dossierPubliedSupprime = (DossierPubliedHierarchieVM)hierarchieSelector.SelectedItem;

			// Builds one composite action: each publication in the folder becomes a removal
			// sub-action, so a single undo restores the folder together with its publications.
			var sousActions = new RemoveDossierPublishedUndoRedo(DossiersPublied, dossierPubliedSupprime, this);
			if (dossierPubliedSupprime != null)
			{
				foreach (var hierarchie in dossierPubliedSupprime.Hierarchies)
				{
					sousActions.AddSousAction(new UndoRedoIModifiable(new PublicationRemovalUndoRedo(hierarchie, this), true, hierarchie.Modele));
				}
			}

			GetUndoRedoManager().AjouterEtDo(sousActions);

			EnregistrerElementsPublication();

		}

		public ICommand RetirerPublicationCommand
		{
			get { return commande05 ?? (commande05 = new DelegateCommand(RetirerPublication, CanRetirerPublication)); }
		}

		/// <summary>
		/// Besides the lock and a selection, requires write rights on the publication's model and a
		/// valid commercial licence.
		/// </summary>
		private bool CanRetirerPublication()
		{
			if (isPublicationVerrouilled)
			{
				return false;
			}

			if (SelectedHierarchie == null)
				return false;

			if (!DroitChecker.CanEcriture(SelectedHierarchie.Modele.DroitUtilisateurLogued))
				return false;

			if (SelectedHierarchie.Modele.ItemExtensionVM.IsLicenceCommercialeInvalide)
				return false;

			return true;
		}

		private void RetirerPublication()
		{
			if (SelectedHierarchie == null)
				return;

			// When more than one of the parent's hierarchies is selected, only this publication is
			// removed; otherwise its parent folder is removed as well, as a second, separate undo
			// entry.
			if (SelectedHierarchie.GetParent().Hierarchies.Count(item => item.IsSelected) > 1)
			{
				GetUndoRedoManager().AjouterEtDo(new UndoRedoIModifiable(new PublicationRemovalUndoRedo(SelectedHierarchie, this), true,
					SelectedHierarchie.Modele));

			}
			else
			{
				// The parent is read before the publication is removed, so the folder removal
				// targets the right folder.
				var dossierPublied = SelectedHierarchie.GetParent();

				GetUndoRedoManager().AjouterEtDo(new UndoRedoIModifiable(new PublicationRemovalUndoRedo(SelectedHierarchie, this), true,
					SelectedHierarchie.Modele));

				GetUndoRedoManager().AjouterEtDo(new RemoveDossierPublishedUndoRedo(DossiersPublied, dossierPublied, this));
			}
		}

		public ICommand TraduireLibelleCommand
		{
			get { return commande06 ?? (commande06 = new DelegateCommand(TraduireLibelle, CanTraduireLibelle)); }
		}

		/// <summary>
		/// Needs project languages plus a label to translate: a model's short name for a hierarchy,
		/// or a name for a publication folder.
		/// </summary>
		private bool CanTraduireLibelle()
		{
			if (isPublicationVerrouilled)
			{
				return false;
			}

			if (!((Projet)ObjetBinded).InternationalisationProjet.HasLangue)
				return false;

			switch (hierarchieSelector.SelectedItem)
			{
				case HierarchieVM hierarchieVm: return !string.IsNullOrEmpty(hierarchieVm.NomModeleCourt);
				case DossierPubliedHierarchieVM dossierPublied: return !string.IsNullOrEmpty(dossierPublied.Nom);
				default: return false;
			}
		}

		private void TraduireLibelle()
		{
			var traductionLangueGenealogieVM = new TraductionsEditorVM(this, GetUndoRedoManager());

			// Uses the hierarchy's short name and falls back to the folder name, then seeds the
			// selected language's text with it before opening the editor.
			var libelle = ((hierarchieSelector.SelectedItem as HierarchieVM)?.NomModeleCourt);
			if (string.IsNullOrEmpty(libelle))
			{
				libelle = ((hierarchieSelector.SelectedItem as DossierPubliedHierarchieVM)?.Nom);
			}

			if (!string.IsNullOrEmpty(libelle))
			{
				traductionLangueGenealogieVM.SetLangueParDefautPapa(traductionLangueGenealogieVM.SelectedTraductionLangue.Identifiant, libelle);

				WindowManager.ShowWindow(new TraductionWindow(traductionLangueGenealogieVM), traductionLangueGenealogieVM);
			}
		}

		public ICommand TraduireDescriptionCommand
		{
			get { return commande07 ?? (commande07 = new DelegateCommand(TraduireDescription, CanTraduireDescription)); }
		}

		private bool CanTraduireDescription()
		{
			if (isPublicationVerrouilled)
			{
				return false;
			}

			if (!((Projet)ObjetBinded).InternationalisationProjet.HasLangue)
				return false;

			return !string.IsNullOrEmpty((hierarchieSelector.SelectedItem as HierarchieVM)?.Modele?.Description);
		}

		private void TraduireDescription()
		{
			var traductionLangueGenealogieVM = new TraductionsEditorVM(this, GetUndoRedoManager());

			// The direct cast relies on CanTraduireDescription having confirmed a HierarchieVM
			// selection.
			var hierarchieVM = ((HierarchieVM)hierarchieSelector.SelectedItem);
			traductionLangueGenealogieVM.SetLangueParDefautPapa(traductionLangueGenealogieVM.SelectedTraductionLangue.Identifiant, hierarchieVM.Modele.Description);

			WindowManager.ShowWindow(new TraductionWindow(traductionLangueGenealogieVM), traductionLangueGenealogieVM);
		}

		public ICommand ExporterTraductionsModeleCommand
		{
			get { return commande08 ?? (commande08 = new DelegateCommand(ExporterTraductionsModele, CanExporterTraductionsModele)); }
		}

		private bool CanExporterTraductionsModele()
		{
			if (isPublicationVerrouilled)
			{
				return false;
			}

			if (!((Projet)ObjetBinded).InternationalisationProjet.HasLangue)
				return false;

			return hierarchieSelector.SelectedItem is HierarchieVM;
		}

		private void ExporterTraductionsModele()
		{
			// The wait cursor is reset in finally, so it is restored even if ScannerModele throws.
			try
			{
				WindowHelper.SetCursorWait();
				var traductionLangueGenealogieVM = new TraductionsEditorVM(this, GetUndoRedoManager());

				var modele = ((HierarchieVM)hierarchieSelector.SelectedItem).Modele;
				
				traductionLangueGenealogieVM.ScannerModele(modele);
			}
			finally
			{
				WindowHelper.SetCursorNull();
			}
		}

        #endregion ICommand

        #region ICommand

		public ICommand SupprimerItemProjetCommand
		{
			get { return commande09 ?? (commande09 = new DelegateCommand<IItemProjetVM<ItemProjetBase>>(SupprimerItemProjet, CanSupprimerItemProjet)); }
		}

		/// <summary>
		/// Rejects null items and missing write rights first, then applies one rule per item type;
		/// item types without a case are allowed.
		/// </summary>
		private bool CanSupprimerItemProjet(IItemProjetVM<ItemProjetBase> itemProjetVM)
		{
			if (itemProjetVM == null)
				return false;

			if (!DroitChecker.CanEcriture(itemProjetVM.DroitUtilisateurLogued))
				return false;
			
			switch (itemProjetVM.ItemProjetType)
			{
				case EnumItemProjetType.Modele:
					var modele = (Modele)itemProjetVM.ObjetBinded;
					// A model cannot be deleted while it is collaboratively blocked or in use.
					if(modele.Collaboratif.IsBloqued || modele.Collaboratif.IsUtilised)
						return false;

					var dossierPubliedModele = GetDossierPubliedFromModele(modele.Identifiant);
					if (modele.IsVerrouilled || modele.InfoExtension.Heritage.IsItemVerrouilled)
					{
						// Because && binds tighter than ||, a locked model is refused if it uses
						// models, or if its publication folder uses models or metadata.
						if (modele.ModelesUtilised.Any() || dossierPubliedModele != null && dossierPubliedModele.ModelesUtilised().Any() || dossierPubliedModele != null && dossierPubliedModele.MetadonneesUtilised().Any())
							return false;
					}

					// When publication is locked, a model that appears in any publication folder
					// cannot be deleted.
					if(isPublicationVerrouilled && DossiersPublied.Any(dossierPublied => dossierPublied.Hierarchies.Any(hierarchie => hierarchie.Modele.ObjetBinded == modele)))
						return false;

					break;
				case EnumItemProjetType.Dossier:
					var dossier = (Dossier)itemProjetVM.ObjetBinded;

					// Precedence makes this (logged in, not admin and folder not empty) or folder
					// locked: a logged-in non-admin cannot delete a non-empty folder, and nobody
					// can delete a locked one.
					if (GetSourceProjetClient().UtilisateurLogged != null && !GetSourceProjetClient().IsUtilisateurLoggedAdmin && dossier.Liste.Any() || dossier.InfoExtension.IsVerrouilled)
						return false;
					break;
				case EnumItemProjetType.Connexion:
					var connexion = (ConnexionBase)itemProjetVM.ObjetBinded;

					// Datawarehouse connections and locked connections cannot be deleted.
					if (connexion.IsDatawarehouse || connexion.InfoExtension.IsVerrouilled)
						return false;

					break;
			}

			return true;
		}

		public ICommand EtlSurOrdreCommand
		{
			get { return commande10 ?? (commande10 = new DelegateCommand<bool>(EtlSurOrdre, CanEtlSurOrdre)); }
		}

		/// <summary>
		/// The flag is ignored here and only passed to EtlSurOrdre; at least one model must be
		/// selected in the hierarchy.
		/// </summary>
		private bool CanEtlSurOrdre(bool isPermissionTest)
		{
			if (GetModeleSelectionnesHierarchie().Count == 0)
				return false;

			var modeleDataVM = SelectedItemProjet as ItemModeleDataVM;
			if (modeleDataVM != null && modeleDataVM.ItemExtensionVM.IsLicenceCommercialeInvalide)
				return false;

			return true;
		}

		private void EtlSurOrdre(bool isPermissionTest)
		{
			EtlSurOrdre(isPermissionTest, GetModeleSelectionnesHierarchie());
		}

		public ICommand EtlProjetCommand
		{
			// Built with no can-execute delegate.
			get { return commande11 ?? (commande11 = new DelegateCommand<bool>(EtlProjet, null)); }
		}

		public ICommand EtlModeleUtilisantCommand
		{
			get { return commande12 ?? (commande12 = new DelegateCommand<bool>(EtlModeleUtilisant, CanEtlModeleUtilisant)); }
		}

		private bool CanEtlModeleUtilisant(bool isPermissionTest)
		{
			var modele = SelectedItemProjet as ItemModeleDataVM;
			if (modele != null && modele.ItemExtensionVM.IsLicenceCommercialeInvalide)
				return false;

			return GetModeleSelectionnesHierarchie().Count > 0;
		}

		private void EtlModeleUtilisant(bool isPermissionTest)
		{
			EtlModeleUtilisant(isPermissionTest, GetModeleSelectionnesHierarchie());
		}

		/// <summary>
		/// Yields depth-first: if B uses A and C uses B, the result for A is B, then C.
		/// </summary>
		private IEnumerable<ItemModeleDataVM> GetModeleUtilisantRecursif(ItemModeleDataVM modeleDataVM)
		{
			foreach (var modeleUtilisantVM in GetModeleUtilisantVM(modeleDataVM.Identifiant))
			{
				yield return modeleUtilisantVM;

				foreach (var recursif in GetModeleUtilisantRecursif(modeleUtilisantVM))
				{
					yield return recursif;
				}
			}
		}

		public ICommand MettreAJourIndexCommand
		{
			get { return commande13 ?? (commande13 = new DelegateCommand(MettreAJourIndex, CanMettreAJourIndex)); }
		}

		/// <summary>
		/// Requires exactly one selected model, which must also be the selected item, with a valid
		/// licence, a datawarehouse destination and a load mode other than AuPrealableIndex.
		/// </summary>
		private bool CanMettreAJourIndex()
		{
			if (GetModeleSelectionnesHierarchie().Count > 1)
				return false;

			if (GetModeleSelectionnesHierarchie().Count == 0)
				return false;

			var modeleDataVM = SelectedItemProjet as ItemModeleDataVM;
			if (modeleDataVM == null)
				return false;

			if (modeleDataVM.ItemExtensionVM.IsLicenceCommercialeInvalide)
				return false;

			if (!modeleDataVM.ObjetBinded.IsDestinationDW)
				return false;

			if (modeleDataVM.ChargementETL == EnumChargementETL.AuPrealableIndex)
				return false;

			return true;
		}

		private void MettreAJourIndex()
		{
			WindowManager.ShowWindow(new IndexUpdateWindow(this), null);
		}

		public ICommand MettreAJourDescriptionCommand
		{
			get { return commande14 ?? (commande14 = new DelegateCommand(MettreAJourDescription)); }
		}

		/// <summary>
		/// Asks each ETL of the selected models to refresh its description from the database, one
		/// after another.
		/// </summary>
		private async void MettreAJourDescription()
		{
			var etls = GetEtlModeleSelectionnesHierarchie();
			
			foreach (var etl in etls)
			{
				etl.MajDescriptionDepuisBase();
			}
		}

		#endregion ICommand


		#region ICommand

		/// <summary>
		/// With nothing selected a logged-in user may add anywhere; otherwise the selection must be
		/// unlocked and the user an admin or holding write rights.
		/// </summary>
		internal bool CanAjouterItemProjet()
		{
			if (GetSourceProjetClient().UtilisateurLogged == null)
				return false;

			if (SelectedItemProjet != null && SelectedItemProjet.IsVerrouilled)
				return false;

			return SelectedItemProjet == null || (GetSourceProjetClient().IsUtilisateurLoggedAdmin || DroitChecker.CanEcriture(SelectedItemProjet.DroitUtilisateurLogued));
		}

        	public ICommand RenommerItemProjetCommand
		{
			get { return commande15 ?? (commande15 = new DelegateCommand(RenommerItemProjet, CanRenommerItemProjet)); }
		}

		/// <summary>
		/// Checks run from cheapest to most specific: selection, rights, datawarehouse connection,
		/// publication lock, then the item's own locks.
		/// </summary>
		internal bool CanRenommerItemProjet()
		{
			if (SelectedItemProjet == null)
				return false;

			if (!DroitChecker.CanEcriture(SelectedItemProjet.DroitUtilisateurLogued))
				return false;

			if (SelectedItemProjet is ConnexionItemVM connexion && connexion.ObjetBinded.IsDatawarehouse)
				return false;

			if (isPublicationVerrouilled)
			{
				// Dans l'utilisation d'un répertoire, il ne faut pas que l'utilisateur renomme un modèle de données publié
				if (SelectedItemProjet.ItemProjetType == EnumItemProjetType.Modele)
				{
					var modele = (Modele)SelectedItemProjet.ObjetBinded;
					// Models are matched by Identifiant against every publication folder's
					// hierarchies.
					if (DossiersPublied.Any(item => item.Hierarchies.Any(elem => elem.Modele.Identifiant == modele.Identifiant)))
						return false;
				}
				else
				{
					// A folder is blocked if any model anywhere in its subtree is published.
					if (SelectedItemProjet.ObjetBinded is Dossier dossier && ItemProjetHelper.EnumererArbreModele(dossier).Any(EstDansDossierPublie))
						return false;
				}
			}

			if (SelectedItemProjet.ObjetBinded.InfoExtension.IsVerrouilled)
				return false;

			// Models also need a valid licence, no lock, and inheritance that allows changes;
			// other item types only need to be unlocked.
			if (SelectedItemProjet.ItemProjetType == EnumItemProjetType.Modele)
			{
				var modele = (ItemModeleDataVM)SelectedItemProjet;
				if (modele.ItemExtensionVM.IsLicenceCommercialeInvalide || modele.IsVerrouilled)
					return false;

				return modele.ObjetBinded.InfoExtension.Heritage.IsItemModifiable;
			}

			return !SelectedItemProjet.IsVerrouilled;
		}

		private void RenommerItemProjet()
		{
			if (SelectedItemProjet != null)
			{
				SelectedItemProjet.IsInEdition = true;
			}
		}

        /// <summary>
        /// Only builds the rename action; the caller decides when to record and run it.
        /// </summary>
        internal UndoRedoBase GetRenommerItemProjetAction(IItemProjetVM<ItemProjetBase> itemProjetVM, string nom)
        {
            return new RenommageUndo(itemProjetVM, nom, GetSourceProjetClient(), this, true);
        }

		/// <summary>
		/// True when both items are models or both are not: Modele with Modele gives true, Modele
		/// with Dossier gives false.
		/// </summary>
		private bool InverserDossierSuivant(IItemProjetVM itemProjetVM1, IItemProjetVM itemProjetVM2)
	    {
		    if (itemProjetVM1.ItemProjetType == EnumItemProjetType.Modele && itemProjetVM2.ItemProjetType == EnumItemProjetType.Modele)
				return true;

		    return itemProjetVM1.ItemProjetType != EnumItemProjetType.Modele && itemProjetVM2.ItemProjetType != EnumItemProjetType.Modele;
	    }

		#endregion ICommand
		}
	}
