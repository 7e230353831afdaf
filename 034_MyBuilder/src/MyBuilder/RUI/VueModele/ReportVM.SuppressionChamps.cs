/*
 * Decides whether a report field may be removed or deactivated, and handles the field lists,
 * property notifications and selection that go with it. CanDeleteChamp runs staged checks in a
 * fixed order: sorts, chart series overrides, dependent fields, grouping and fixed rows/columns.
 * Each stage may prompt the user and queue sub-actions on the caller's UndoRedoBase. Its result
 * says whether to go on, but sub-actions queued before a later refusal are already on
 * undoRedoBase. GetChampsUtilised supplies the fields in use for the current report type to those
 * checks.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Interface;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Ribbon;
using GalroVik.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.FW;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyCore.FW.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using MyTranslation.FW;
using GalroVik.FW.Exception;
using MyBuilder.BI.BI.RPC;
using MyBuilder.BI.Classe;
using MyBuilder.BI.Flux.Classe;
using MyBuilder.BI.BI.Execution;
using MyBuilder.Engine.MyEnum;
using MyIdentity.BI;
using GalroVik.FW.Helper;
using GalroVik.FW.Classe.Boite;
using MyBuilder.RUI.VueModele.Dialog;
using GalroVik.RUI.VueModele.Dialog;
using MyBuilder.Engine;
using MyBuilder.BI.Erreur.Exception;
using MyBuilder.RUI.Vue.Builder.Tableur;
using MyException.FW.Interface;
using MyBuilder.RUI.Vue.Classe;
using MyException.FW.Exception;
using GalroVik.RUI.VueModele.Boite;
using MyIdentity.BI.MyEnum;
using MyKernel.RPC.Client;
using MyKernel.RUI;
using MyKernel.RUI.Vue.Window;
using MyKernel.RUI.VueModele.ListeFiltree;
using GalroVik.FW.Interface.Identification;
using MyKernel.BI.Execution;
using MyBuilder.BI.Flux.Classe.Reporting;
using MyKernel.RUI.Vue.Control.RightContent;
using MyBuilder.Engine.Flux.Classe;
using MyBuilder.Engine.Interface;
using GalroVik.FW.Classe.Boite.Interface;

namespace MyBuilder.RUI.VueModele
{
    public partial class ReportVM : SelectedBaseVM<ReportExecutableBase>, INom, IFiltreGestionOwnerLight, IConteneurDraggable<IChampBaseComplementVM>, IConteneurDraggable<ChampReportVM>, IConteneurDroppable<IChampBaseComplementVM>, ISelectionAnnulable
    {
		/// <summary>
		/// Each check runs only while isOperationValide is still true, except the chart-override
		/// check. isListe only chooses the "suppression" or "desactivation" wording of the
		/// messages. Returns false as soon as the user answers anything other than Yes to a
		/// blocking question.
		/// </summary>
		internal bool CanDeleteChamp(ChampReportVM champReportVM, UndoRedoBase undoRedoBase, bool isListe)
		{
			bool isOperationValide = true;
            string message;


            // Only metric fields can be referenced by indicator sorts, so the sort check is
            // skipped for any other qualification.
            if (champReportVM.Qualification == EnumQualification.Metrique)
            {
                var isTrisUtilises = false;
                // Cross tables search both column and row fields and listings search listing
                // fields. Every other report type leaves isTrisUtilises false and never asks about
                // sorts.
                if (SelectedTypeReportVM.IsIn(EnumTypeReportVM.TableauCroise, EnumTypeReportVM.TableauCroiseTcd))
                {
                    // The cast relies on IsTriCroise fields carrying a TriSurIndicateur. A match
                    // compares the sort's indicator with the deleted field's bound object by
                    // reference, not by identifier.
                    isTrisUtilises = ListeChampsColonnes.Where(x => x.IsTriCroise)
                        .Select(x => (TriSurIndicateur)x.Tri).Any(ti => ti.Indicateurs.Any(i => i.Indicateur == champReportVM.ObjetBinded));
                    if (!isTrisUtilises)
                    {
                        isTrisUtilises = ListeChampsLignes.Where(x => x.IsTriCroise)
                            .Select(x => (TriSurIndicateur)x.Tri).Any(ti => ti.Indicateurs.Any(i => i.Indicateur == champReportVM.ObjetBinded));
                    }
                }
                else if (SelectedTypeReportVM.IsIn(EnumTypeReportVM.Listing, EnumTypeReportVM.ListingTcd))
                {
                    isTrisUtilises = ListeChampsListing.Where(x => x.IsTriCroise)
                        .Select(x => (TriSurIndicateur)x.Tri).Any(ti => ti.Indicateurs.Any(i => i.Indicateur == champReportVM.ObjetBinded));
                }

                // A No here cancels the whole deletion; no later stage runs.
                if (isTrisUtilises)
                    isOperationValide = Prompt.ShowQuestion(Traduction.rs_ConfirmerSuppressionDesTri) ==
                                        EnumDialogResult.Yes;

            }

            // Unlike the other questions, declining here does not cancel the deletion; it only
            // leaves the series override in place.
            if (isOperationValide && ProprieteGraphique.IsActiverGraphique)
            {
                var surcharges = ObjetBinded.ProprieteGraphique.SurchargeSerie;
                // The override is matched by series name against the field's display name. If
                // several match, only the last one is offered for removal.
                var surcharge = surcharges.LastOrDefault(x => x.NomSerie == champReportVM.Nom);

                if (surcharge != null && Prompt.ShowQuestion(string.Format(Traduction.rs_confirmationSuppressionSurcharge,surcharge.Nom)) == EnumDialogResult.Yes)
                    undoRedoBase.AddSousAction(new RemoveSurchargeSerieUndoRedo(surcharges, surcharge));
            }

            // Dependent-field stage: every used field whose formula references the deleted field
            // gets a ChampRemovalUndo.
            if (isOperationValide)
			{
                
					var champOperationChampList = new List<ChampRemovalUndo>();
					message = "";
					// GetChampsUtilised is enumerated again inside the loop for every item, so its
					// lists must not change during this loop.
					foreach (var item in GetChampsUtilised())
					{
						// Dependency is tested by Identifiant among the fields that item uses.
						if (item.GetChampsUtilises(ObjetBinded, GetChampsUtilised()).Any(i => i.Identifiant == champReportVM.Identifiant))
						{
							var isDesactiver = false;
							// Inactive dependents are never revalidated and get isDesactiver
							// false. Active ones are checked against the formula as it would read
							// once the field is removed.
							if (item.IsActif)
							{
                                var erreur = Interpreteur.IsFormuleValide(
	                                new TexteFormule(ChampRemovalUndo.GetFormuleForFormuleValid(item, champReportVM),
		                                champReportVM.Langue),
	                                new ContainerGenerateurIdentifiantChamp(ObjetBinded),
	                                ObjetBinded.GetProjet(), true, EnumTypeExecution.Reporting);

	                            // message is overwritten, not appended. With two invalid
	                            // dependents A then B, only B's text is shown in the single
	                            // prompt.
	                            if (!erreur.IsOperationReussie)
                                {
	                                if (isListe)
	                                {
		                                message = string.Format(Traduction.rs_SuppressionLeChampXUtilisChampYVoulezVousDesactiver + Environment.NewLine, champReportVM.Nom, item.Nom);
									}
	                                else
	                                {
		                                message = string.Format(Traduction.rs_DesactivationLeChampXUtilisChampYVoulezVousDesactiver + Environment.NewLine, champReportVM.Nom, item.Nom);
									}
                                }

								// An active dependent whose formula no longer validates is flagged
								// for deactivation rather than left broken.
								isDesactiver = !erreur.IsOperationReussie;
							}

							// Dependents that stay valid are still queued, with isDesactiver
							// false.
							champOperationChampList.Add(new ChampRemovalUndo(this, item, champReportVM, isDesactiver));
						}
					}



					// When no dependent formula becomes invalid, message stays empty and the
					// sub-actions are queued without asking.
					if (champOperationChampList.Any())
					{
						if (!string.IsNullOrEmpty(message))
							isOperationValide = Prompt.ShowQuestion(message) == EnumDialogResult.Yes;

						if (isOperationValide)
						{
							foreach (var item in champOperationChampList)
								undoRedoBase.AddSousAction(item);
						}
					}
            }



            #region  Regroupement
            // Grouping stage: ValidateGroupedChampMove fills the two lists and
            // internUndo.ChampReport. A false return means other groupings or totals are affected.
            if (isOperationValide)
			{
                var internUndo = new ChampReportTotalContextC();

				var listeRegroupementChamp = new List<ChampReport>();
				var listeRegrouepementTotal = new List<Total>();
				if (!ValidateGroupedChampMove(champReportVM, listeRegroupementChamp,
					listeRegrouepementTotal, out internUndo.ChampReport))
				{
                    if (isListe)
                    {
	                    message = string.Format(Traduction.rs_SuppressionChampDesactiveRegroupementSuivant,
		                    champReportVM.Nom);
					}
                    else
                    {
	                    message = string.Format(Traduction.rs_DesactivationChampDesactiveRegroupementSuivant,
		                    champReportVM.Nom);
					}

					// Total sub-actions are queued before the prompt below, so they are already on
					// undoRedoBase even if the user then declines.
					if (listeRegrouepementTotal.Any())
					{
						// Row fields add a row-totals line. The column-totals line is appended
						// whatever the field's function.
						if (champReportVM.Fonction == EnumFonction.Ligne)
							message += Environment.NewLine + Traduction.rs_TiretLesTotauxDesLignes;
						message += Environment.NewLine + Traduction.rs_TiretLesTotauxDesColonnes;
						foreach (var item in listeRegrouepementTotal)
							undoRedoBase.AddSousAction(new TotalUndoRedo(item));
					}

					if (listeRegroupementChamp.Any())
					{
						// Appends one dash line per field. For grouped fields X and Y the message
						// ends with newline, dash, X, newline, dash, Y.
						message = listeRegroupementChamp.Aggregate(message, (current, item) => current + (Environment.NewLine + Traduction.rs_TiretLeChampX + item.Nom));

						// Each grouped field's totals are collected through internUndo, which
						// carries the ChampReport set by the validation call.
						foreach (var item in listeRegroupementChamp.SelectMany(internUndo.GetTotals))
							undoRedoBase.AddSousAction(new TotalUndoRedo(item));
					}

					// The continue question always closes the message after a blank line.
					message += Environment.NewLine + Environment.NewLine + Traduction.rs_VoulezVousContinuer;
					
					// This prompt decides for the whole grouping stage; a No here makes the method
					// return false.
					isOperationValide = Prompt.ShowQuestion(message) ==
										EnumDialogResult.Yes;
				}
			}

			if (isOperationValide)
			{

				// Only a row field with fixed rows, or a column field with fixed columns, loses
				// its fixing; other functions skip this.
				if ((champReportVM.Fonction == EnumFonction.Ligne && ObjetBinded.ProprieteTableauCroise.IsFixerLigne ) 
					|| (champReportVM.Fonction == EnumFonction.Colonne && ObjetBinded.ProprieteTableauCroise.IsFixerColonne))
				{
					// The unfix sub-action is queued before the user confirms, exactly like the
					// totals above.
					undoRedoBase.AddSousAction(
						new FixerHierarchiqueUndo(ObjetBinded.ProprieteTableauCroise,
							champReportVM.Fonction == EnumFonction.Ligne, champReportVM.Fonction == EnumFonction.Colonne));
					// Answering No makes the method return false, but the FixerHierarchiqueUndo
					// has already been queued.
					isOperationValide = Prompt.ShowQuestion(Traduction.rs_VousAllezPerdreFixage) == EnumDialogResult.Yes;
                }

            }



            #endregion

            // True only if every question reached was answered Yes, apart from the chart-override
            // question.
            return isOperationValide;
		}

		/// <summary>
		/// Queues one RemoveTriIndicateurUndo for each indicator sort entry that points at the
		/// given field. It never prompts and always leaves the decision to the caller.
		/// </summary>
		internal void RemoveIndicateurSorts(UndoRedoBase undoRedoBase, ChampReportVM champReportVM)
        {
            // The boolean flags pass through unchanged to GetChampsReport, which selects the
            // fields to scan.
            var listeTri = GetChampsReport(true, false, false);
            foreach (var item in listeTri)
            {
                // Only fields whose sort type is Indicateur are cast to TriSurIndicateur; other
                // sort types are skipped.
                if (item.TypeTri == EnumTri.Indicateur)
                {
                    var triSurIndicateur = (TriSurIndicateur)item.ObjetBinded.Tri;
                    foreach (var tri in triSurIndicateur.Indicateurs)
                    {
                        // Matching here is by Identifiant, whereas CanDeleteChamp matches
                        // indicator sorts on the bound object.
                        if (tri.Indicateur.Identifiant == champReportVM.Identifiant)
                        {
                            // Each undo gets the owning Indicateurs collection together with the
                            // entry, so several matching entries in one sort each get their own
                            // sub-action.
                            undoRedoBase.AddSousAction(new RemoveTriIndicateurUndo(item, tri, triSurIndicateur.Indicateurs));
                        }
                    }
                }
            }
            
        }

		/// <summary>
		/// Returns a lazy concatenation, so it reflects the lists' contents at the moment it is
		/// enumerated, not when it is called. Cross tables include Ruptures and their Tcd variants
		/// include Segments instead; listings follow the same split.
		/// </summary>
		protected internal IEnumerable<ChampReportVM> GetChampsUtilised()
		{
			switch (SelectedTypeReportVM)
			{
				case EnumTypeReportVM.TableauCroise:
					return ListeChampsIndicateurs.Concat(ListeChampsColonnes).Concat(ListeChampsLignes).Concat(ListeChampsRuptures);
				case EnumTypeReportVM.TableauCroiseTcd:
					return ListeChampsIndicateurs.Concat(ListeChampsColonnes).Concat(ListeChampsLignes).Concat(ListeChampsSegments);
				case EnumTypeReportVM.Listing:
					return ListeChampsListing.Concat(ListeChampsRuptures);
				case EnumTypeReportVM.ListingTcd:
					return ListeChampsListing.Concat(ListeChampsSegments);
				case EnumTypeReportVM.Cellule:
					// For Cellule, SeuilHaut and SeuilBas count as used only when the gauge runs
					// with its graph.
					if (ObjetBinded.ProprieteJauge.IsExecuterAvecGraphe)
						return ListeChampsCellules.Concat(ListeChampsRuptures).Concat(SeuilHaut).Concat(SeuilBas);
					return ListeChampsCellules.Concat(ListeChampsRuptures);
				case EnumTypeReportVM.ListeDeroulante:
				case EnumTypeReportVM.Liste:
				case EnumTypeReportVM.SaisieLibre:
					// In condition-center mode the Ruptures fields are left out of the drop-down,
					// list and free-entry types.
					if (!IsConditionCenter)
						return ListeChampsListeDeroulante.Concat(ListeChampsRuptures);
					return ListeChampsListeDeroulante;
				case EnumTypeReportVM.Invite:
					return ListeChampsInvite.Concat(ListeChampsRuptures);
				case EnumTypeReportVM.Waterfall:
					return ListeChampsIndicateurs.Concat(ListeChampsColonnes).Concat(ListeChampsLignes);
				case EnumTypeReportVM.KPI:
					return ListeChampsCellules;
				case EnumTypeReportVM.Camembert:
				case EnumTypeReportVM.Anneau:
				case EnumTypeReportVM.Compartimente:
					return ListeChampsIndicateurs.Concat(ListeChampsLignes);
				case EnumTypeReportVM.Histogramme:
				case EnumTypeReportVM.HistogrammeEmpile:
				case EnumTypeReportVM.HistogrammeEmpile100:
				case EnumTypeReportVM.Barre:
				case EnumTypeReportVM.BarreEmpile:
				case EnumTypeReportVM.BarreEmpile100:
				case EnumTypeReportVM.Courbe:
				case EnumTypeReportVM.CourbeEmpile:
				case EnumTypeReportVM.CourbeEmpile100:
				case EnumTypeReportVM.Aire:
				case EnumTypeReportVM.AireEmpile:
				case EnumTypeReportVM.AireEmpile100:
				case EnumTypeReportVM.Radar:
				case EnumTypeReportVM.Pyramide:
					return ListeChampsIndicateursGraphiques.Concat(ListeChampsColonnes).Concat(ListeChampsLignes);
				case EnumTypeReportVM.GraphiqueCombine:
				case EnumTypeReportVM.GraphiqueCombineEmpile:
				case EnumTypeReportVM.GraphiqueCombineEmpile100:
					return ListeChampsIndicateursGraphiques.Concat(ListeChampsIndicateursGraphiquesSecondaires).Concat(ListeChampsColonnes).Concat(ListeChampsLignes);
				case EnumTypeReportVM.Carte:
					return ListeChampsIndicateursChoroplethe.Concat(ListeChampsIndicateursMarqueur).Concat(ListeChampsIndicateursInfobulle).Concat(ListeChampsLignes);
				case EnumTypeReportVM.Point:
					return ListeChampsIndicateursGraphiques.Concat(ListeChampsIndicateursGraphiquesSecondaires).Concat(ListeChampsColonnes).Concat(ListeChampsLignes).Concat(ListeChampsIndicateursInfobulle);
				case EnumTypeReportVM.Bulle:
					return ListeChampsIndicateursGraphiques.Concat(ListeChampsIndicateursGraphiquesSecondaires).Concat(ListeChampsIndicateursGraphiquesTertiaires).Concat(ListeChampsColonnes).Concat(ListeChampsLignes).Concat(ListeChampsIndicateursInfobulle);
				default:
					// Any report type not listed above throws, so a new EnumTypeReportVM value
					// needs a case here before CanDeleteChamp can run for it.
					throw new ArgumentOutOfRangeException();
			}
		}

		#region Methode static private

		/// <summary>
		/// Lazily yields property names of the cross-table settings. Both fixing flags are always
		/// yielded; Ligne then adds the column-side flags and Colonne the row-side flags. That
		/// gives 17 names for either, IsFixerColonne or IsFixerLigne appearing twice, and only 2
		/// for any other function.
		/// </summary>
		private static IEnumerable<string> GetPropertyNamesForFonction(EnumFonction enumFonction)
		{
			yield return nameof(ProprieteTableauCroise.IsFixerLigne);
			yield return nameof(ProprieteTableauCroise.IsFixerColonne);

			if (enumFonction == EnumFonction.Ligne)
			{
				yield return nameof(ProprieteTableauCroise.IsFixerColonne);
				yield return nameof(ProprieteTableauCroise.IsTotalColonnesFixer);
				yield return nameof(ProprieteTableauCroise.IsTotalColonnesCalculer);
				yield return nameof(ProprieteTableauCroise.IsTotalColonnesSurveiller);
				yield return nameof(ProprieteTableauCroise.IsTotalColonnesValorise);

				yield return nameof(ProprieteTableauCroise.IsResultatColonnesFixer);
				yield return nameof(ProprieteTableauCroise.IsResultatColonnesRepeter);
				yield return nameof(ProprieteTableauCroise.IsResultatColonnesIntegrer);
				yield return nameof(ProprieteTableauCroise.IsResultatColonnesValorise);

				yield return nameof(ProprieteTableauCroise.IsCalculIndicateursColonnesFixer);
				yield return nameof(ProprieteTableauCroise.IsCalculIndicateursColonnesCroiser);
				yield return nameof(ProprieteTableauCroise.IsCalculIndicateursValorise);

				yield return nameof(ProprieteTableauCroise.IsDimensionColonnesFixer);
				yield return nameof(ProprieteTableauCroise.IsDimensionColonnesCroiser);
				yield return nameof(ProprieteTableauCroise.IsDimensionColonnesValorise);

			}

			if (enumFonction == EnumFonction.Colonne)
			{

				yield return nameof(ProprieteTableauCroise.IsFixerLigne);
				yield return nameof(ProprieteTableauCroise.IsTotalLignesFixer);
				yield return nameof(ProprieteTableauCroise.IsTotalLignesCalculer);
				yield return nameof(ProprieteTableauCroise.IsTotalLignesSurveiller);
				yield return nameof(ProprieteTableauCroise.IsTotalLignesValorise);

				yield return nameof(ProprieteTableauCroise.IsResultatLignesFixer);
				yield return nameof(ProprieteTableauCroise.IsResultatLignesRepeter);
				yield return nameof(ProprieteTableauCroise.IsResultatLignesIntegrer);
				yield return nameof(ProprieteTableauCroise.IsResultatLignesValorise);

				yield return nameof(ProprieteTableauCroise.IsCalculIndicateursLignesFixer);
				yield return nameof(ProprieteTableauCroise.IsCalculIndicateursLignesCroiser);
				yield return nameof(ProprieteTableauCroise.IsCalculIndicateursValorise);

				yield return nameof(ProprieteTableauCroise.IsDimensionLignesFixer);
				yield return nameof(ProprieteTableauCroise.IsDimensionLignesCroiser);
				yield return nameof(ProprieteTableauCroise.IsDimensionLignesValorise);
			}


		}

		#endregion


		#region methode interne

        /// <summary>
        /// Raises change notification for every yielded name, so a duplicated name is raised twice.
        /// </summary>
        internal void NotifyFonctionChanged(EnumFonction enumFonction)
        {
            foreach (var item in GetPropertyNamesForFonction(enumFonction))
                OnPropertyChanged(item);
        }

        /// <summary>
        /// A non-null field is only set to selected, and only when it is not already. Passing null
        /// clears both selectors instead.
        /// </summary>
        internal void SelectChampReport(ChampReportVM? champReportVM)
        {
            if (champReportVM != null)
            {
                if (!champReportVM.IsSelected)
                {
                    champReportVM.IsSelected = true;
                }
            }
            else
            {
                // The same argument, true, is passed to both selectors.
                SelecteurChampReport.Deselectionner(true);
                SelecteurChampDestination.Deselectionner(true);

            }
        }



		#endregion

	}
}
