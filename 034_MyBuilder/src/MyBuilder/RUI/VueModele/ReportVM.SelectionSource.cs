/*
 * Lets a report pick its data source, published folder and published model, checks licence,
 * edition and user rights before accepting a choice, and builds the undo/redo actions for these
 * choices. Selections cascade: choosing a source clears the folder, and clearing the folder clears
 * the model, so no choice from an earlier source is left behind. ValidateSource screens a source,
 * SelectionnerSource binds it to the report, and IsSelectionModeleValide loads a model and
 * rebuilds the complement view model the field pickers use. IsReportUnchanged saves the report
 * together with its table structure and compares the result with a stored group. Most methods show
 * the wait cursor and reset it in a finally block, so the cursor is restored even when a step
 * throws.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.Persistance.Helper;
using MyBuilder.BI.Persistance.Interface;
using MyBuilder.RPC.Client;
using MyBuilder.RUI.BuilderScripting.Helper;
using MyBuilder.RUI.Commun;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele.Ribbon;
using MyBuilder.RUI.Vue;
using MyCore.FW.Helper;
using MyException.FW.BI.Helper;
using MyException.FW.Classe;
using MyException.FW.Exception;
using MyException.FW.Interface;
using GalroVik.BI.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Commun;
using GalroVik.FW.FileInfoMy;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Interface;
using GalroVik.RUI.Monitor;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.MyLicence;
using MyIdentity.BI.MyLicence.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Exception;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Impl;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.BI.Reseau;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Securite.Enum;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.FW;
using MyKernel.FW.Scripting;
using MyKernel.RPC.Client;
using MyKernel.RUI;
using MyKernel.RUI.Command;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Converters;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue;
using MyKernel.RUI.Vue.AssistantAPI;
using MyKernel.RUI.Vue.ConnectionWizard;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.Vue.InstancesWizard;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.CreationProjetDescItem;
using MyKernel.RUI.VueModele.Interface;
using MyOffice.FW.ClassesAux;
using MyPersistance.FW.Exceptions;
using MyPersistance.FW.Extensions;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyTableur.FW.BI.Data.MyEnum;
using MyTableur.FW.BI.Exceptions;
using MyTableur.FW.ClassesAux;
using MyTableur.FW.Commun;
using MyTableur.FW.MyEnum;
using MyTranslation.FW;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls.Ribbon;
using MyBuilder.RUI.VueModele;

namespace MyBuilder.RUI.VueModele
{
	public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>, INom, IIdentifiable, IFiltreGestionOwnerLight, IConteneurDraggable<IChampBaseComplementVM>, IConteneurDraggable, IConteneurDraggable<ChampReportVM>, IConteneurDroppable<IChampBaseComplementVM>, IConteneurDroppable, ISelectionAnnulable
	{
		/// <summary>
		/// Returns false only when a file source's complement model fails to load; every other
		/// completed path returns true. The finally block resets the cursor and refreshes the
		/// licence banner even on failure; a source that is not a SourceProjetClientVM reaches the
		/// banner as null.
		/// </summary>
		public bool SelectionnerSource(ISourceVM<SourceBase> sourceBase)
		{
			try
			{
				WindowHelper.SetCursorWait();
				// Clears the folder first, which also clears the selected model through
				// SelectDossierPublied.
				SelectDossierPublied(null);
				this.SelectedSourceBaseVM = sourceBase;
				if (this.SelectedSourceBaseVM != null)
				{
					WindowHelper.SetCursorWait();
					BuilderDC.ManagerConfigurationVM.IsMenuAjoutSourceChecked = false;
					// When no project builder source is selected, the project preparation below is
					// skipped.
					SourceProjetClient sourceProjetClient = SelectedSourceProjetBuilder?.ObjetBinded;
					if (sourceProjetClient != null)
					{
						// Creates the project when the persistence has none, so the folders read
						// next exist.
						if (sourceProjetClient.PersistanceProjet.Projet == null)
						{
							sourceProjetClient.CreerProjet();
						}
						// Folder view models are built only while the collection is empty, so
						// selecting the same source again does not add duplicate folders.
						if (SelectedSourceProjetBuilder.Dossiers.Count == 0)
						{
							EnumerableHelper.AddRange(SelectedSourceProjetBuilder.Dossiers, from d in SelectedSourceProjetBuilder.ObjetBinded.Dossiers
																							select new DossierPubliedVM(d, sourceProjetClient));
						}
						// A publish failure is only shown to the user; the selection still goes
						// on.
						RetourAvecListErreur resultat = DossierPubliedVMHelper.Publier(SelectedSourceProjetBuilder.Dossiers, SelectedSourceProjetBuilder.ObjetBinded);
						if (!resultat.IsOperationReussie)
						{
							Prompt.ShowRetourAvecErreur(resultat.ToRetourAvecErreur());
						}
					}
					// The source is assigned before the branch below, so base.ObjetBinded.Source
					// passed to the new ComplementModeleVM is already the new source.
					base.ObjetBinded.AffecterSource(this.SelectedSourceBaseVM.ObjetBinded);
					if (this.SelectedSourceBaseVM.ObjetBinded.IsSourceFichier())
					{
						// File sources carry their own complement model; the cast relies on
						// IsSourceFichier meaning the object is a SourceLocale.
						ComplementModele complementModele = ((SourceLocale)(object)this.SelectedSourceBaseVM.ObjetBinded).ComplementModele;
						IRetourAvecErreur r = GetManagerProjetBuilder().ChargerComplementModele(complementModele, this.SelectedSourceBaseVM.ObjetBinded);
						if (!r.IsOperationReussie)
						{
							Prompt.ShowRetourAvecErreur(r);
							return false;
						}
						ComplementModeleVM nouvelObjetBinded = new ComplementModeleVM(this, complementModele, SelecteurChampDestination, BuilderDC, UndoRedoManager, base.ObjetBinded.Source, BuilderDC.ManagerReport);
						SelectDossierPublied(null);
						SelectedComplementModeleVM = nouvelObjetBinded;
					}
					else
					{
						// Any source that is not a file is cast to a project client here, and its
						// language id is copied onto the report.
						SourceProjetClient sourceProjetClient2 = (SourceProjetClient)(object)this.SelectedSourceBaseVM.ObjetBinded;
						base.ObjetBinded.IdentifiantLangueProjetEnCours = sourceProjetClient2.IdLangue;
					}
					// Only while undo is suspended, and only for file sources, is the pending
					// model source applied.
					if (IsUndoSuspended && this.SelectedSourceBaseVM.ObjetBinded.IsSourceFichier())
					{
						ApplyPendingModeleSource();
					}
				}
				else if (base.ObjetBinded.Source is SourceMultiReport sourceMultiReport)
				{
					// With no source selected, a multi-report keeps its own source and gets a
					// complement view model over that source's complement model; any other report
					// has its source cleared.
					SelectedComplementModeleVM = new ComplementModeleVM(this, sourceMultiReport.ComplementModele, SelecteurChampDestination, BuilderDC, UndoRedoManager, base.ObjetBinded.Source, BuilderDC.ManagerReport);
				}
				else
				{
					base.ObjetBinded.AffecterSource((SourceBase)null);
				}
				if (HasSourceMySystem)
				{
					IsComboDossiersOpen = true;
				}
				return true;
			}
			finally
			{
				WindowHelper.SetCursorNull();
				BuilderDC.ManagerConfigurationVM.LicenceContainer.AfficherLicence(sourceBase as SourceProjetClientVM, BuilderDC.ManagerConfigurationVM.BandeauOscillant);
			}
		}
		/// <summary>
		/// Resetting the model before setting the folder keeps the cascade: a new folder never
		/// keeps a model from the previous one.
		/// </summary>
		internal void SelectDossierPublied(DossierPubliedVM dossierPublied)
		{
			try
			{
				WindowHelper.SetCursorWait();
				SelectModelePublied(null);
				SelectedDossierPublied = dossierPublied;
			}
			finally
			{
				WindowHelper.SetCursorNull();
			}
		}
		/// <summary>
		/// Validates and also applies: on success the model becomes the report's model and a new
		/// complement view model replaces the old one. A null modele returns true and changes
		/// nothing. A CommunicationException is logged and shown, marks the project persistence
		/// invalid, and returns false.
		/// </summary>
		public virtual bool IsSelectionModeleValide(ModelePubliedVM modele)
		{
			try
			{
				WindowHelper.SetCursorWait();
				if (modele != null)
				{
					SourceProjetBuilder sourceProjetBuilder = SelectedSourceProjetBuilder.ObjetBinded;
					// Edition checks run before any state changes, so a refused model leaves
					// ModeleSource and the report untouched.
					if (!MyIdentity.BI.MyEnum.EnumEditionProduitHelper.IsAutoriseModelesNonSerialised(sourceProjetBuilder.PersistanceProjet.InfoCompte.Edition))
					{
						Prompt.ShowWarning(MyTranslation.FW.Traduction.rs_ModelesNonSerializedNonUtilisablesEditionStarter);
						return false;
					}
					// Models of type WebService or Rpc are refused when the account's edition does
					// not allow web-service models.
					if (!MyIdentity.BI.MyEnum.EnumEditionProduitHelper.IsAutoriseModelesWebService(sourceProjetBuilder.PersistanceProjet.InfoCompte.Edition) && modele.ObjetBinded.GetTypeModele().IsIn(EnumTypeModele.WebService, EnumTypeModele.Rpc))
					{
						Prompt.ShowWarning(MyTranslation.FW.Traduction.rs_ModelesWebServiceNonUtilisablesEditionStarter);
						return false;
					}
					// ModeleSource is set before the model and its connection are loaded, and it
					// is not reset if loading fails.
					ModeleSource = modele.ObjetBinded;
					IRetourAvecErreur resultat = sourceProjetBuilder.ChargerModeleEtConnexion(modele.ObjetBinded);
					if (!resultat.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(resultat);
						return false;
					}
					ApplyModeleSource(modele.ObjetBinded);
					RefreshChampsFiltresUtilises();
					SourceReportBase source = base.ObjetBinded.Source;
					Utilisateur utilisateurLogged = source.GetUtilisateurLogged();
					// For a logged user with IsGray set, each destination field of the model that
					// has no matching authorization record gets an explicit Interdit entry. For
					// example, fields A, B and C with a record only for A add two Interdit
					// entries, for B and C. Existing records are left unchanged.
					if (utilisateurLogged != null && utilisateurLogged.IsGray)
					{
						using (IEnumerator<ChampBase> enumerator = modele.ObjetBinded.ChampDestinations.EnumererArbreChamp().GetEnumerator())
						{
							while (enumerator.MoveNext())
							{
								ChampBase champ = enumerator.Current;
								if (!utilisateurLogged.AutorisationsChamp.Any((AutorisationModeleChamp a) => a.VerifierEnregistrement(modele.ObjetBinded.Identifiant, champ.Identifiant)))
								{
									utilisateurLogged.AutorisationsChamp.Add(new AutorisationModeleChamp(modele.ObjetBinded, champ.Identifiant, EnumAutorisation.Interdit));
								}
							}
						}
						// Deferred field loading runs for the user's own filters and for the
						// filters of every group the user belongs to. Errors are gathered into one
						// result and shown, but they do not stop the selection.
						RetourAvecListErreur resultat3 = new RetourAvecListErreur();
						foreach (FiltreUtilisateur item in utilisateurLogged.FiltreWhere.Enumerer().OfType<FiltreUtilisateur>())
						{
							resultat3.AddRange(item.ChargerChampsDiffere());
						}
						foreach (UtilisateurGroupe utilisateur in source.GetGestionUtilisateurs().GetGroupesDeUtilisateur(utilisateurLogged))
						{
							foreach (FiltreUtilisateur item2 in utilisateur.FiltreWhere.Enumerer().OfType<FiltreUtilisateur>())
							{
								resultat3.AddRange(item2.ChargerChampsDiffere());
							}
						}
						if (!resultat3.IsOperationReussie)
						{
							Prompt.ShowRetourAvecErreur(resultat3);
						}
					}
					ComplementModele complementModele = base.ObjetBinded.Source.GetComplementModele(modele.ObjetBinded);
					// The complement model is loaded against the project builder. A failure
					// returns before the report's model is replaced, so the report keeps its
					// previous model.
					IRetourAvecErreur result2 = GetManagerProjetBuilder().ChargerComplementModele(complementModele, sourceProjetBuilder);
					if (!result2.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(result2);
						return false;
					}
					base.ObjetBinded.Modele = modele.ObjetBinded;
					SelectedSourceProjetBuilder?.ObjetBinded.ChargerChampsInterdit((Modele)complementModele.Modele);
					// Favourites are kept only if their identifier is still a destination field of
					// the model or a calculated field. For example, favourites {X, Y} where only X
					// still exists become {X}. ToList copies the matches first, so removing them
					// does not change the collection while it is being enumerated.
					List<Champ> champ2 = new List<Champ>(complementModele.Modele.EnumererChampDest<Champ>());
					champ2.AddRange(complementModele.MesChampsCalculed.ChampsCalculed);
					foreach (ChampBase item3 in complementModele.ChampsFavoris.Where((ChampBase c) => !c.Identifiant.IsIn(from ch in champ2
																														  select ch.Identifiant)).ToList())
					{
						complementModele.ChampsFavoris.Remove(item3);
					}
					SelectedComplementModeleVM = new ComplementModeleVM(this, complementModele, SelecteurChampDestination, BuilderDC, UndoRedoManager, base.ObjetBinded.Source, BuilderDC.ManagerReport);
					DeselectionnerTout(true);
				}
				return true;
			}
			catch (CommunicationException ex)
			{
				Journal.EcrireException(ex);
				Prompt.ShowException(ex, true);
				SelectedSourceProjetBuilder?.ObjetBinded?.PersistanceProjet.Invalidate();
				return false;
			}
			finally
			{
				WindowHelper.SetCursorNull();
			}
		}
		/// <summary>
		/// Plain assignment with no cursor handling, because the callers already manage the cursor.
		/// </summary>
		internal void SelectModelePublied(ModelePubliedVM modelePublied)
		{
			SelectedModelePubliedVM = modelePublied;
		}
		/// <summary>
		/// Screens a source without binding it: each failed check shows a message and returns
		/// false, and a null source passes. The checks run in order: read-only Builder licence,
		/// freemium limits, source validity, user rights, authentication, connection count, then
		/// complement model load.
		/// </summary>
		internal bool ValidateSource(ISourceVM<SourceBase> sourceVM)
		{
			WindowHelper.SetCursorWait();
			try
			{
				if (sourceVM != null)
				{
					SourceProjetClient sourceProjetClient2;
					// A project builder source is refused when any active licence is Builder-only
					// with read permission.
					if (sourceVM.ObjetBinded is SourceProjetBuilder sourceProjetClient && sourceProjetClient.LicenceLogged != null && sourceProjetClient.LicenceLogged.GetLicencesActive().Any((IAuthLicencePermissions c) => c.IsBuilderOnly && c.PermissionBuilder == EnumPermissionBuilder.Lecture))
					{
						Prompt.ShowWarning(MyTranslation.FW.Traduction.rs_LicenceLectureBuilder);
						return false;
					}
					// In the freemium editor, project sources are refused, and so are local
					// sources whose structure is a zip project.
					if (Editeur.IsEditeurFreemium && sourceVM.ObjetBinded.IsSourceProjet())
					{
						FreemiumHelper.PrevenirFreemium(MyTranslation.FW.Traduction.rs_ProblemesNombreConnexionsProjetEdition);
						return false;
					}
					if (Editeur.IsEditeurFreemium && sourceVM.ObjetBinded is SourceLocale sourceLocal && sourceLocal.Configuration.TypeStructure == EnumStructure.ZipProjet)
					{
						FreemiumHelper.PrevenirFreemium(MyTranslation.FW.Traduction.rs_ProblemesImportationZipProjetStarter);
						return false;
					}
					RetourAvecErreur resultat5 = sourceVM.ObjetBinded.IsValide();
					if (!resultat5.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(resultat5);
						return false;
					}
					sourceProjetClient2 = sourceVM.ObjetBinded as SourceProjetClient;
					if (sourceProjetClient2 != null)
					{
						if (sourceProjetClient2.UtilisateurLogged != null && !sourceProjetClient2.GetProjet().GestionUtilisateurs.CanUtilisateurUtiliserProduitOption(BuilderDC.ManagerConfigurationVM.GetProduitsOptions(), sourceProjetClient2.UtilisateurLogged))
						{
							Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_LUtilisateurXNaPasLesDroitsCreationRapport, sourceProjetClient2.UtilisateurLogged.NomUtilisateur)));
							return false;
						}
						SourceProjetBuilderVM projet = (SourceProjetBuilderVM)(object)sourceVM;
						// Authentication runs for ordinary reports. For multi-reports or
						// sub-reports it runs only when the project is not loaded yet. The
						// callback always returns the same project view model.
						if ((!base.ObjetBinded.IsMultiReport && !base.ObjetBinded.IsSousReport) || sourceProjetClient2.PersistanceProjet.Projet == null)
						{
							MyKernel.BI.Service.Authentification.RetourAuthentification mon = ProcessusAuthentification.ProcederAuthentification(projet.ObjetBinded, GetManagerProjetBuilder(), true, (source, projetSource) => projet, false);
							if (mon.Resultat == EnumRetour.Echec)
							{
								return false;
							}
						}
						// The number of connections is checked against the edition, counting every
						// ConnexionBase found in the project's tree.
						RetourAvecErreur retourAvecErreur = StarterHelper.HasNombreDeConnexionCorrect(sourceProjetClient2.PersistanceProjet.InfoCompte.Edition, sourceProjetClient2.PersistanceProjet.Projet.Liste.EnumererArbreOfType<ConnexionBase>());
						if (!retourAvecErreur.IsOperationReussie)
						{
							Prompt.ShowRetourAvecErreur(retourAvecErreur);
							return false;
						}
					}
					// Loading a file source's complement model here means a load failure refuses
					// the source before it is selected.
					if (sourceVM.ObjetBinded.IsSourceFichier())
					{
						ComplementModele complementModele = ((SourceLocale)(object)sourceVM.ObjetBinded).ComplementModele;
						IRetourAvecErreur r = GetManagerProjetBuilder().ChargerComplementModele(complementModele, sourceVM.ObjetBinded);
						if (!r.IsOperationReussie)
						{
							Prompt.ShowRetourAvecErreur(r);
							return false;
						}
					}
				}
				return true;
			}
			finally
			{
				WindowHelper.SetCursorNull();
			}
		}
		/// <summary>
		/// Wraps a source selection in an undo action. A sub-action that clears the report is
		/// attached only while undo is not suspended, so undoing or redoing the selection also
		/// restores the report's contents.
		/// </summary>
		internal UndoRedoBase CreateSourceSelectionUndo(ISourceVM<SourceBase> source)
		{
			WindowHelper.SetCursorWait();
			try
			{
				SourceSelectionUndoRedo sousAction = new SourceSelectionUndoRedo(this, source);
				if (!IsUndoSuspended)
				{
					sousAction.AddSousAction(new ClearReportUndoRedo(this, true));
				}
				return sousAction;
			}
			finally
			{
				WindowHelper.SetCursorNull();
			}
		}
		/// <summary>
		/// Same pattern for folders. The action comes from the virtual GetSelectionnerDossier, so a
		/// derived view model can supply its own selection action.
		/// </summary>
		private UndoRedoBase CreateDossierSelectionUndo(DossierPubliedVM dossierPublied)
		{
			WindowHelper.SetCursorWait();
			try
			{
				UndoRedoBase undoRedoBase = GetSelectionnerDossier(dossierPublied);
				if (!IsUndoSuspended)
				{
					undoRedoBase.AddSousAction(new ClearReportUndoRedo(this, true));
				}
				return undoRedoBase;
			}
			finally
			{
				WindowHelper.SetCursorNull();
			}
		}
		protected virtual UndoRedoBase GetSelectionnerDossier(DossierPubliedVM dossierPublied)
		{
			return new SelectionnerDossier(this, dossierPublied);
		}
		/// <summary>
		/// Same pattern for models, with the action built by the virtual GetSelectionnerModele.
		/// </summary>
		private UndoRedoBase CreateModeleSelectionUndo(ModelePubliedVM modelePublied)
		{
			WindowHelper.SetCursorWait();
			try
			{
				UndoRedoBase undoRedoBase = GetSelectionnerModele(modelePublied);
				if (!IsUndoSuspended)
				{
					undoRedoBase.AddSousAction(new ClearReportUndoRedo(this, true));
				}
				return undoRedoBase;
			}
			finally
			{
				WindowHelper.SetCursorNull();
			}
		}
		protected virtual UndoRedoBase GetSelectionnerModele(ModelePubliedVM modelePublied)
		{
			return new SelectionnerModele(modelePublied, this);
		}
		/// <summary>
		/// Returns false whenever the report is not valid. Otherwise the title, title text and row,
		/// column and sheet break flags are saved into a structure group, the report is saved into
		/// a second group, and both are merged into a copy keyed by the report's Cle, structure
		/// entries first.
		/// </summary>
		internal bool IsReportUnchanged(GroupePersistantDico groupePersistantSource, IPersistanceReport persistanceReport)
		{
			if (IsValide().IsOperationReussie)
			{
				StructureTableau structureTableauRapport = new StructureTableau
				{
					HasTitre = base.ObjetBinded.HasTitre(),
					TitreReport = base.ObjetBinded.ProprieteGenerale.TitreReport,
					HasRuptureLigne = base.ObjetBinded.ChampRuptures.Any((ChampReport c) => c.IsRuptureLigne),
					HasRuptureColonne = base.ObjetBinded.ChampRuptures.Any((ChampReport c) => c.IsRuptureColonne),
					HasRuptureFeuille = base.ObjetBinded.ChampRuptures.Any((ChampReport c) => c.IsRuptureFeuille)
				};
				GroupePersistantDico groupePersistantStructure = new GroupePersistantDico(structureTableauRapport.Cle);
				structureTableauRapport.Enregistrer(groupePersistantStructure);
				GroupePersistantDico groupePersistant = new GroupePersistantDico(base.ObjetBinded.Cle);
				base.ObjetBinded.Enregistrer(groupePersistant);
				GroupePersistantDico copieGroupePersistantRapport = new GroupePersistantDico(base.ObjetBinded.Cle);
				foreach (DonneePersistanteBase item in groupePersistantStructure)
				{
					copieGroupePersistantRapport.Add(item);
				}
				foreach (DonneePersistanteBase item2 in groupePersistant)
				{
					copieGroupePersistantRapport.Add(item2);
				}
				// Only a clone of the caller's group is passed to the comparison, never the group
				// itself.
				return PersistanceReportHelper.IsCommentaireIdentique(persistanceReport, (GroupePersistantDico)groupePersistantSource.Clone(), copieGroupePersistantRapport);
			}
			return false;
		}
	}
}
