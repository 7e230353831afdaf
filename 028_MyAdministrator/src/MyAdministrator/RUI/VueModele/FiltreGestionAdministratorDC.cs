/*
 * Provides the view model for editing one user's filter tree in the administration screen, built
 * on FiltreGestionBaseDC. The constructor wraps the user's FiltreWhere in FiltreGroupe.
 * LoadGroupeFiltres builds a second, disabled tree from the filters of the groups the user belongs
 * to. Both trees pass through ChargerEtVerifierFiltres, which loads each filter's model and fields
 * and then starts rule checks. The new and modify commands open a FiltreWindow, while delete
 * pushes SupprimerFiltre actions onto the shared undo/redo manager; the new and modify commands
 * then call UpdateListesFiltresEtVerifier. The group tab label and HasFiltresDesGroupes report
 * nothing until LoadGroupeFiltres has run.
 */
using App.Views;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Droits;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.RUI;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MyAdministrator.RUI.VueModele
{
	public sealed class FiltreGestionAdministratorDC
	:
		FiltreGestionBaseDC<UtilisateurBase, Interface.IProprietesUtilisateurBaseVM>
	{
		#region Fields

		/// <summary>
		/// Property names are resolved once from lambda expressions and reused by the
		/// OnPropertyChanged calls below.
		/// </summary>
		private static readonly string _NomFiltresDesGroupes = ReflexionHelper<FiltreGestionAdministratorDC>.GetNomMembreAvecAjout(e => e.FiltresDesGroupes);
		private static readonly string _NomHasFiltresDesGroupes = ReflexionHelper<FiltreGestionAdministratorDC>.GetNomMembreAvecAjout(e => e.HasFiltresDesGroupes);
		private static readonly string _NomFiltresDesGroupesLibelleOnglet = ReflexionHelper<FiltreGestionAdministratorDC>.GetNomMembreAvecAjout(e => e.FiltresDesGroupesLibelleOnglet);

		private readonly List<DossierPublied> _dossiers;
		private readonly SourceProjetClient _Source;
		private readonly WorkerManager _WorkerManagerModele;
		/// <summary>
		/// Stays null until LoadGroupeFiltres runs; HasFiltresDesGroupes and
		/// FiltresDesGroupesLibelleOnglet both handle the null.
		/// </summary>
		private FiltreGroupeVM _FiltresDesGroupes;

		#endregion

		#region Constructors

		internal FiltreGestionAdministratorDC(UtilisateurBase @object, ManagerProjetClient manager, List<DossierPublied> dossiers, Interface.IProprietesUtilisateurBaseVM proprietes, SourceProjetClient source, WorkerManager workerManagerModele, UndoRedoManager undoRedoManager, SelecteurUnique<IFiltreBaseVM> selecteurFiltre)
		:
		base(@object, proprietes, manager, undoRedoManager, false, selecteurFiltre, ((PersistanceProjetBase)source.PersistanceProjet).Projet)
		{
            this._dossiers              = dossiers;
            this._Source                = source;
            this._WorkerManagerModele   = workerManagerModele;
			// The user's own tree gets the undo/redo manager and the filter selector; the group
			// tree built in LoadGroupeFiltres gets null for both.
			this.FiltreGroupe           = new FiltreGroupeVM(this.ObjetBinded.FiltreWhere, _Manager, _UndoRedoManager, this.SelecteurFiltre, UpdateListesFiltresEtVerifier, _Projet);
		}

		#endregion

		#region Methods

		internal void LoadGroupeFiltres(GestionUtilisateurs gestionUtilisateurs)
		{
			// Membership is tested with Contains on each group's user list. A user in no group
			// gets an empty root, so HasFiltresDesGroupes is false.
			var lesgroupesDeCetUtilisateurs = gestionUtilisateurs.Groupes.Where(e => e.Utilisateurs.Contains(this.ObjetBinded)).ToList();
			this.FiltresDesGroupes = new FiltreGroupeVM(new FiltreGroupe(), _Manager, null, null, this.UpdateListesFiltresEtVerifier, _Projet);
			// Only groups whose FiltreWhere reports IsFonctionSQLPossible contribute filters.
			foreach (var groupe in lesgroupesDeCetUtilisateurs.Where(e => e.FiltreWhere.IsFonctionSQLPossible))
			{
				FiltreGroupe filtre = Cloneur.Cloner(groupe.FiltreWhere);
				// Each clone is appended at the current end of the list (index = Liste.Count), so
				// groups keep their enumeration order. Each one carries a header naming its group.
				this.FiltresDesGroupes.AjouterFiltre(new FiltreGroupeVM(filtre, _Manager, null, null, this.UpdateListesFiltresEtVerifier, _Projet, entête: "Filtres du groupe " + groupe.Nom + " :"), this.FiltresDesGroupes.Liste.Count);
			}
			// Every leaf filter in the group tree is disabled; group nodes are left as they are.
			foreach (var f in this.FiltresDesGroupes.Enumerer().OfType<FiltreVM>())
				f.IsEnabled =false;

			// The label and HasFiltresDesGroupes have no setter and are computed from this tree,
			// so both are notified after it is built.
			this.ChargerEtVerifierFiltres(this.FiltresDesGroupes);
			this.OnPropertyChanged(_NomFiltresDesGroupesLibelleOnglet);
			this.OnPropertyChanged(_NomHasFiltresDesGroupes);
		}

		internal void RefreshGroupeFiltres()
		{
			// Reloads and rechecks the user's own tree (FiltreGroupe), not FiltresDesGroupes.
			this.ChargerEtVerifierFiltres(this.FiltreGroupe);
		}

		private void ChargerEtVerifierFiltres(FiltreGroupeVM filtreGroupe)
		{
			// Only leaf filters whose owner is a Modele are loaded and checked; leaves with any
			// other owner are skipped.
			foreach (var filtre in filtreGroupe.Enumerer().OfType<FiltreVM>())
			{
				var modele = filtre.ObjetBinded.Owner as Modele;
				if (modele != null)
				{
					if (!modele.IsCharged)
					{
						IRetourAvecErreur retourChargement = this._Source.ChargerModeleEtConnexion(modele, false);
						if (!retourChargement.IsOperationReussie)
						{
							Prompt.ShowRetourAvecErreur(retourChargement, string.Empty);
							// A model that fails to load shows its error and ends the method. The
							// remaining leaves and all group-level checks below are not run.
							return;
						}
					}
					RetourAvecListErreur retourChamps = filtre.ObjetBinded.ChargerChampsDiffere();
					// A field-loading failure is only reported; the header update and rule checks
					// still run for this filter.
					if (!retourChamps.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(retourChamps, string.Empty);
					}
					filtre.MettreAJoutEntete();
					// These checks are started without awaiting, so the method returns before they
					// finish.
					filtre.RegleFiltreVM.VerifierAsync();
					RegleHelper.VerifierAsync(filtre.Regles);
				}
			}
			// After the leaves, each nested group's compatibility rules and own rules are checked,
			// then the root's.
			foreach (var groupe in filtreGroupe.Enumerer().OfType<FiltreGroupeVM>())
			{
				groupe.RegleCompatiblitesFiltres.VerifierAsync();
				RegleHelper.VerifierAsync(groupe.Regles);
			}
			filtreGroupe.RegleCompatiblitesFiltres.VerifierAsync();
			RegleHelper.VerifierAsync(filtreGroupe.Regles);
		}

		#endregion

		#region Properties

		public FiltreGroupeVM FiltresDesGroupes
		{
			get
			{
				return this._FiltresDesGroupes;
			}
            private set
            {
                this._FiltresDesGroupes = value;
                OnPropertyChanged(_NomFiltresDesGroupes);
            }
		}
        public bool HasFiltresDesGroupes
        {
            get
            {
                // Counts only leaf FiltreVM items, so a tree containing only empty groups gives
                // false.
                return this.FiltresDesGroupes != null && this.FiltresDesGroupes.Enumerer().OfType<FiltreVM>().Any();
            }
        }
        public string FiltresDesGroupesLibelleOnglet
        {
            get
            {
                string res = Traduction.rs_FiltresDesGroupesDeUtilisateur;
                if (this.FiltresDesGroupes != null)
                {
                    // For example, three leaf filters turn the translated label into "<label>
                    // (Groupes) (3)"; zero leaves the label unchanged.
                    int count = this.FiltresDesGroupes.Enumerer().OfType<FiltreVM>().Count();
                    if (count != 0)
                    {
						res += " (Groupes) (" + count + ")";
                    }
                }
                return res;
            }
        }
        #endregion

        #region Commands

        #region NouveauFiltre

        /// <summary>
        /// Picks the insertion point. With nothing selected, the filter goes at the end of the
        /// group bound to the user's FiltreWhere. With a group selected, it goes at that group's
        /// end. With a leaf selected, it goes right after that leaf in its parent (IndexOf + 1).
        /// </summary>
        public override void NouveauFiltre_Execute(Champ select)
		{
			int index;
			FiltreGroupeVM filtreGroupe;
			if (this.SelectedFiltre == null)
			{
				if (this.FiltreGroupe.ObjetBinded == this.ObjetBinded.FiltreWhere)
					filtreGroupe = this.FiltreGroupe;
				else
				{
					// When the root is not bound to FiltreWhere, only its direct children are
					// searched. If none matches, a new view model wrapping FiltreWhere is created
					// here.
					filtreGroupe = this.FiltreGroupe.Liste.OfType<FiltreGroupeVM>().FirstOrDefault(e => e.ObjetBinded == this.ObjetBinded.FiltreWhere);
					if(filtreGroupe == null)
					{
						filtreGroupe = new FiltreGroupeVM(this.ObjetBinded.FiltreWhere, _Manager, _UndoRedoManager, SelecteurFiltre, UpdateListesFiltresEtVerifier, _Projet);
					}
				}
				index = filtreGroupe.Liste.Count;
			}
			else
			{
				var filtregrp = this.SelectedFiltre as FiltreGroupeVM;
				if (filtregrp != null)
				{
					filtreGroupe = filtregrp;
					index = filtreGroupe.Liste.Count;
				}
				else
				{
					filtreGroupe = this.SelectedFiltre.Parent;
					index = filtreGroupe.Liste.IndexOf(this.SelectedFiltre as IFiltreBaseVM<FiltreBase>) + 1;
				}
			}
			string identifiant = GenerateurIdentifiant.GenererIdentifiant(_Owner, false, Filtre.IdentifiantParDefaut);

			var vm = FabriqueFiltreVM.CreerFiltreVM(new FiltreUtilisateur(((PersistanceProjetBase)this._Source.PersistanceProjet).Projet, identifiant, filtreGroupe.ObjetBinded), this._Manager, _UndoRedoManager, SelecteurFiltre, UpdateListesFiltresEtVerifier, null, _Projet);
			var modeles = this._dossiers.SelectMany(dossier => dossier.Modeles);
			// The models of all folders are flattened into one array for field identifier
			// generation; true marks this as a new filter at the computed index.
			ChampFiltreVM ajFiltre = new ChampFiltreVM(vm, filtreGroupe, this._dossiers, index,true, new ContainerGenerateurIdentifiantChamp(modeles.ToArray()), this._UndoRedoManager, _WorkerManagerModele, this._Source,_Owner,SelecteurFiltre, UpdateListesFiltresEtVerifier);
			WindowManager.ShowWindow(new FiltreWindow(ajFiltre), ajFiltre, true, true);
			// The lists are refreshed after ShowWindow returns.
			UpdateListesFiltresEtVerifier();
		}

		#endregion

		#region ModifierFiltre

		protected override void ModifierFiltre_Execute()
		{
			// Assumes a selected filter that has a parent group. The filter keeps its current
			// index and is passed with false, unlike the new-filter path.
			FiltreGroupeVM filtreGroupe = this.SelectedFiltre.Parent;
			int index = filtreGroupe.Liste.IndexOf(this.SelectedFiltre as IFiltreBaseVM<FiltreBase>);

			var modeles = this._dossiers.SelectMany(dossier => dossier.Modeles);

			ChampFiltreVM ajFiltre = new ChampFiltreVM(this.SelectedFiltre as FiltreVM, filtreGroupe, this._dossiers, index,false, new ContainerGenerateurIdentifiantChamp(modeles.ToArray()), this._UndoRedoManager, _WorkerManagerModele, this._Source,_Owner,SelecteurFiltre, UpdateListesFiltresEtVerifier);
			WindowManager.ShowWindow(new FiltreWindow(ajFiltre), ajFiltre, true, true);
			UpdateListesFiltresEtVerifier();
		}

		#endregion

		#region Delete

		/// <summary>
		/// These overrides supply the base class with a generated group identifier, local
		/// synchronization as the execution type, and SQL functions always allowed.
		/// </summary>
		protected override string GetIdentifiantGroupe()
		{
			return GenerateurIdentifiant.GenererIdentifiant(_Owner, false, MyKernel.BI.BI.Classe.FiltreGroupe.IdentifiantParDefaut);
		}

		protected override EnumTypeExecution GetTypeExecution()
		{
			return EnumTypeExecution.SYNCHRONIZE_LOCALY;
		}

		protected override bool GetIsFonctionSQLPossible()
		{
			return true;
		}

		#endregion

		#region SupprimerFiltre

		protected override void SupprimerFiltre_Execute()
		{
			// The selection is captured before the confirmation prompt.
			IFiltreBaseVM select = this.SelectedFiltre;
			if (Prompt.ShowQuestion(Traduction.rs_VoulezVousSupprimerLeFiltre, Traduction.rs_SupprimerFiltre) == EnumDialogResult.Yes)
			{
				// A filter or group is removed with a single undoable SupprimerFiltre. A
				// FiltreAfficheVM is not removed itself; instead its previous and next neighbours,
				// each only if present, are removed as two separate undo entries.
				if (select is IFiltreBaseVM<FiltreBase> filtreBaseVM)
				{
					SupprimerFiltre undo = new SupprimerFiltre(filtreBaseVM, new List<MyKernel.RUI.VueModele.Interface.IFiltreGestion>() { this }, true);
					this._UndoRedoManager.AjouterEtDo(undo);
				}
				else if(select is FiltreAfficheVM fav)
				{
					var filtreAffichePrecedent = fav.Precedent() as IFiltreBaseVM<FiltreBase>;
					var filtreAfficheSuivant = fav.Suivant() as IFiltreBaseVM<FiltreBase>;
					if (filtreAffichePrecedent != null)
					{
						SupprimerFiltre undo = new SupprimerFiltre(filtreAffichePrecedent, new List<MyKernel.RUI.VueModele.Interface.IFiltreGestion>() { this }, true);
						this._UndoRedoManager.AjouterEtDo(undo);
					}
					if (filtreAfficheSuivant != null)
					{
						SupprimerFiltre undo2 = new SupprimerFiltre(filtreAfficheSuivant, new List<IFiltreGestion>() { this }, true);
						this._UndoRedoManager.AjouterEtDo(undo2);
					}

				}
				// The selection is cleared after any Yes answer, whichever branch ran; No leaves
				// everything unchanged.
				this.SelecteurFiltre.Deselectionner(true);
			}
		}

		#endregion

		#region SupprimerToutFiltre

		protected override bool SupprimerToutFiltreCanExecute()
		{
			// Enabled as soon as the user's tree enumerates any item, including empty groups.
			return FiltreGroupe.Enumerer().Any();
		}

		#endregion

		#endregion
	}
}
