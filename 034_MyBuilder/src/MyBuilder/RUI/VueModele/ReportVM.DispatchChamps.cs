/*
 * This part of the report view-model does two jobs. The first runs when a report opens: it selects
 * the report's source, published folder and published model, and picks which view to show. If the
 * model cannot be reached, it explains why in a prompt. The second places a dropped complement
 * field into the field list that matches the report type and the field's qualification, wrapped as
 * an undoable action executed through UndoRedoManager. Each dispatch ends by re-checking the
 * report rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.Enum;
using MyBuilder.BI.BI.Helper;
using MyBuilder.BI.BI.Interface;
using MyBuilder.Engine.Client;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.Vue.Composant;
using MyBuilder.RUI.VueModele.Interface;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.VueModele.Ribbon;
using MyCore.FW.Helper;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using GalroVik.RUI.Vue.Interface;
using GalroVik.RUI.VueModele.Interface;
using MyIdentity.BI.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Enum;
using MyKernel.BI.BI.Exception.ExceptionArbre;
using MyKernel.BI.BI.Exception.Securite;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Interface.Securite;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Enum;
using MyKernel.BI.BI.Securite;
using MyKernel.FW;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.Trier;
using MyKernel.RUI.VueModele.VueModeleSpecifique;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele;

public partial class ReportVM: SelectedBaseVM<ReportExecutableBase>, INom, IIdentifiable,IFiltreGestionOwnerLight,IConteneurDraggable<IChampBaseComplementVM>,IConteneurDraggable, IConteneurDraggable<ChampReportVM>, IConteneurDroppable<IChampBaseComplementVM>, IConteneurDroppable, ISelectionAnnulable
{
	/// <summary>
	/// Resolves the stored source to its view-model and selects it, then tries folder and model.
	/// Success leaves the VueChamp view. Any later failure leaves VueSources and usually one
	/// information prompt. A failed source validation or a multi-report stops early.
	/// </summary>
	private void SelectDefaultSourceAndModele()
	{

		ISourceVM<SourceBase>? sourceVM = BuilderDC.ManagerConfigurationVM.GetSourceVM(ObjetBinded.Source.GetSource());
		if (!ValidateSource(sourceVM)) return;

		SelectionnerSource(sourceVM);


		// Multi-reports stop once the source is selected, so EtatVisualisationBuilder keeps
		// whatever value it had.
		if (ObjetBinded.IsMultiReport) return;
		// With no source project or no model there is nothing to resolve, so the field view is
		// shown directly.
		if (SelectedSourceProjetBuilder== null || ObjetBinded.Modele== null)
		{
			EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueChamp;
			return;
		}

		// Set before the lookups so that every early return below leaves the user on the source
		// view.
		EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueSources;
		Modele modele = (Modele)ObjetBinded.Modele!;

		// Stays null when the report has no published folder; SelectDossierPublied is still
		// called, with null.
		DossierPubliedVM? dossierPubliedVM=null;
		if (ObjetBinded.DossierPublied != null)
		{
			dossierPubliedVM = SelectedSourceProjetBuilder.Dossiers.FirstOrDefault(IsSameDossierPublied);
		}

		SelectDossierPublied(dossierPubliedVM);

		if (SelectedDossierPublied != null)
		{
			// The model is matched by its Identifiant among the authorised models of the selected
			// folder only.
			ModelePubliedVM? sev = SelectedDossierPublied.ModelesAutorised.GetByNomOrDefault(modele.Identifiant,n=>n.ObjetBinded.Identifiant);
			// An invalid selection returns silently, with no prompt and the view still VueSources.
			if (!IsSelectionModeleValide(sev)) return;

            SelectModelePublied(sev);

			if (SelectedModelePubliedVM != null)
			{
				EtatVisualisationBuilder = EnumEtatVisualisationBuilder.VueChamp;
				return;
			}
			
		}


		
		
        // Reached when no folder was selected, no matching model was found, or selecting it left
        // SelectedModelePubliedVM null. The checks run in order: user rights, then licence, then a
        // generic message. Only the first matching one is shown.
        if (SelectedSourceProjetBuilder.ObjetBinded.PersistanceProjet.Projet.GestionUtilisateurs
                .CanUtilisateurLoggedUtiliserModele(modele, SelectedSourceProjetBuilder.ObjetBinded.UtilisateurLogged) ==
            EnumAutorisation.Deny)
        {
            Prompt.ShowInformation(string.Format(Traduction.rs_modeleConsommation, modele.NomComplet));
            return ;
        }

        if (SelectedSourceProjetBuilder.ObjetBinded.LicenceLogged != null &&
            !SelectedSourceProjetBuilder.ObjetBinded.LicenceLogged.IsAutoriserAfficherElement(modele))
        {
            string message;

            // The licence message names the extension only when the model has a non-empty
            // extension name.
            if (string.IsNullOrEmpty(modele.InfoExtension.NomExtension))
            {
                message = string.Format(Traduction.rs_VotreLicenceNePermetPasAccesModeleX, modele.NomComplet);
            }
            else
            {
                message = string.Format(Traduction.rs_VotreLicenceNePermetPasAccesModeleXDeLExtensionY,
                    modele.NomComplet, modele.InfoExtension.NomExtension);
            }


            Prompt.ShowInformation(message);
            return ;
        }

        Prompt.ShowInformation(string.Format(Traduction.rs_ModeleNonPubliedOuNonAccessible, modele.NomComplet));
    }







	/// <summary>
	/// Maps the report type and field qualification to the function the new field will take. Chart
	/// and crosstab types give Indicateurs for indicators. Other fields get Colonnes when the flag
	/// is false and Lignes when it is true. Example: Histogramme, non-indicator, flag true gives
	/// Lignes.
	/// </summary>
	private EnumFonction GetFonctionForQualification(EnumQualification qualificationEtendue, bool isAvecChampDynamique)
	{
        // Lignes is the fallback kept by chart types when the flag is true, and by the pie-like
        // types for non-indicators.
        EnumFonction fonction = EnumFonction.Lignes;


        switch (SelectedTypeReportVM)
        {
            case EnumTypeReportVM.TableauCroise:
            case EnumTypeReportVM.TableauCroiseTcd:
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
            case EnumTypeReportVM.GraphiqueCombine:
            case EnumTypeReportVM.GraphiqueCombineEmpile:
            case EnumTypeReportVM.GraphiqueCombineEmpile100:
            case EnumTypeReportVM.Radar:
            case EnumTypeReportVM.Pyramide:
                case EnumTypeReportVM.Bulle:
                case EnumTypeReportVM.Point:
                case EnumTypeReportVM.Waterfall:

                    if (qualificationEtendue == EnumQualification.Indicateurs)
                    {
                        fonction = EnumFonction.Indicateurs;
                    }
                    else if(!isAvecChampDynamique)
                    {
                        fonction = EnumFonction.Colonnes;
                    }
                    break;
                case EnumTypeReportVM.Listing:
                case EnumTypeReportVM.ListingTcd:
                    fonction = EnumFonction.Listing;
                    break;
                case EnumTypeReportVM.Cellule:
                case EnumTypeReportVM.KPI:
                    fonction = EnumFonction.Cellule;
                    break;
                case EnumTypeReportVM.ListeDeroulante:
                case EnumTypeReportVM.Liste:
                case EnumTypeReportVM.SaisieLibre:
                    fonction = EnumFonction.ListeDeroulante;
                    break;
                case EnumTypeReportVM.Invite:
                    fonction = EnumFonction.Invite;
                    break;
                // These four types ignore the flag, so non-indicators always get Lignes.
                case EnumTypeReportVM.Camembert:
                case EnumTypeReportVM.Anneau:
                case EnumTypeReportVM.Compartimente:
                case EnumTypeReportVM.Carte:
                    if (qualificationEtendue == EnumQualification.Indicateurs)
                    {
                        fonction = EnumFonction.Indicateurs;
                    }
                    else
                    {
                        fonction = EnumFonction.Lignes;
                    }
                    break;
                default:
                    // Any report type not listed makes the caller fail, so a new EnumTypeReportVM
                    // value must be added here and in DispatchChampToReport.
                    throw new ArgumentOutOfRangeException();
            }

        return fonction;

	}




	
	/// <summary>
	/// Creates the report field from the complement field with the given function. Aggregation is
	/// recomputed only when the selected published model's ETL loading is in one of the two
	/// already-present states.
	/// </summary>
	private ChampReport CreateChampReport(ChampComplementVM champComplementVM, EnumFonction fonction)
	{
        ChampReport champReport = ObjetBinded.CreerChampReport(champComplementVM.ObjetBinded, fonction);

        if (SelectedModelePubliedVM != null && SelectedModelePubliedVM.ObjetBinded.ChargementETL.IsIn(EnumChargementETL.DejaPresentSiModifieIlFautRecommencerCalcul, EnumChargementETL.DejaPresentMaisIsModifiePourMaj))
        {
            // Aggregation comes from the new field's function, qualification and type, combined
            // with the source field's own aggregation.
            champReport.Agregation = ChampReportHelper.GetAgregation(champReport.Fonction, champReport.Qualification, champReport.Type, champComplementVM.ObjetBinded.Agregation);

        }

        return champReport;
    }



	
	/// <summary>
	/// Two inputs are accepted. A plain complement field becomes a new ChampReport with a computed
	/// function. A calculated field reuses its existing ChampReport through
	/// AddCalculatedChampAction. Any other type leaves champReport null, so nothing is added, but
	/// the rules are still verified.
	/// </summary>
	internal void DispatchChampToReport(IChampBaseComplementVM champcomplement, bool isPasDeDynamique)
	{

		ChampReport? champReport = null;
		UndoRedoBase undoRedoBase;

		ChampCalculedReport? champ = null;
		MyObservableChampReportCollection liste;
		if (champcomplement is ChampComplementVM champComplement)
		{

			
			EnumFonction fonction = GetFonctionForQualification(champComplement.Qualification, isPasDeDynamique);
			champReport = CreateChampReport(champComplement, fonction);



		}
		else if (champcomplement is ChampCalculedReportComplementVM champCalculedComplement)
		{
			champ = champCalculedComplement.ObjetBinded;

			champReport = champ.ChampReport;

		}

		// Outside a sub-report the field is detached from any parent before it is added.
		if ( !IsSousReport && champReport != null) champReport.Parent = null;
		if (champReport != null)
		{ switch (SelectedTypeReportVM)
		  {
			  case EnumTypeReportVM.TableauCroise:
			  case EnumTypeReportVM.TableauCroiseTcd:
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
			  case EnumTypeReportVM.GraphiqueCombine:
			  case EnumTypeReportVM.GraphiqueCombineEmpile:
			  case EnumTypeReportVM.GraphiqueCombineEmpile100:
			  case EnumTypeReportVM.Radar:
			  case EnumTypeReportVM.Pyramide:
			  case EnumTypeReportVM.Camembert:
			  case EnumTypeReportVM.Anneau:
			  case EnumTypeReportVM.Compartimente:
			  case EnumTypeReportVM.Carte:
			  case EnumTypeReportVM.Bulle:
			  case EnumTypeReportVM.Point:
			  case EnumTypeReportVM.Waterfall:
				  // Indicators go to the graph list, the choropleth list or the plain indicator
				  // list, tested in that order. Calculated indicators are inserted at index 0; the
				  // others use AjouterChamp's default index.
				  if (champReport.Qualification == EnumQualification.Indicateurs)
				  {

					  if (IsGraphiqueOuPointCenter)
					  {
						  liste = ListeChampsIndicateursGraphiques;

					  }
					  else if (IsTypeCarte)
					  {
						  liste = ListeChampsIndicateursChoroplethe;
					  }
					  else
					  {
						  liste = ListeChampsIndicateurs;

					  }

					  if (champ != null)
					  {
						  undoRedoBase = new AddCalculatedChampAction(this, champ, ObjetBinded, 0, EnumFonction.Indicateurs, liste);
					  }
					  else
					  {
						  // The last argument marks the new field as in edition when its report
						  // name differs from the dropped complement's name.
						  undoRedoBase = AjouterChamp(champReport, EnumFonction.Indicateurs, liste, champReport.Nom!=champcomplement.Nom);

					  }

					  UndoRedoManager.AjouterEtDo(undoRedoBase);
				  }
				  else
				  {
					  // A field with no sort gets a fresh TriAucun instance.
					  if (champReport.Tri.TypeTri == EnumTri.Aucun)
					  {
						  champReport.Tri = new TriAucun();
					  }

					  // A true flag sends non-indicators to the row list, a false flag to the
					  // column list, as GetFonctionForQualification does.
					  if (isPasDeDynamique)
					  {
                        if (champ != null)
                        {
                            //Dans notre zone principale, si la qualification n'est pas un indicateur, ça représente la ligne
                            undoRedoBase = new AddCalculatedChampAction(this, champ, ObjetBinded, -1, EnumFonction.Lignes, ListeChampsLignes);
                        }
                        else
						{
							undoRedoBase = AjouterChamp(champReport, EnumFonction.Lignes, ListeChampsLignes, champReport.Nom!=champcomplement.Nom);

                        }

                        UndoRedoManager.AjouterEtDo(undoRedoBase);
					  }
					  else
					  {
						  if (champ != null)
						  {
							  undoRedoBase = new AddCalculatedChampAction(this, champ, ObjetBinded, -1, EnumFonction.Colonnes, ListeChampsColonnes);
						  }
						  else
						  {
							  undoRedoBase = AjouterChamp(champReport, EnumFonction.Colonnes, ListeChampsColonnes, champReport.Nom!=champcomplement.Nom);

						  }

						  UndoRedoManager.AjouterEtDo(undoRedoBase);
					  }
				  }
				  break;
			  case EnumTypeReportVM.Listing:

			  case EnumTypeReportVM.ListingTcd:

				  if (champ != null)
				  {
					  undoRedoBase = new AddCalculatedChampAction(this, champ, ObjetBinded, -1, EnumFonction.Listing, ListeChampsListing);
				  }
				  else
				  {
					  undoRedoBase = AjouterChamp(champReport, EnumFonction.Listing, ListeChampsListing, champReport.Nom!=champcomplement.Nom);

				  }

				  UndoRedoManager.AjouterEtDo(undoRedoBase);
				  break;
			  case EnumTypeReportVM.Cellule:
			  case EnumTypeReportVM.KPI:

				  if (champ != null)
				  {
					  undoRedoBase = new AddCalculatedChampAction(this, champ, ObjetBinded, -1, EnumFonction.Cellule, ListeChampsCellules);
				  }
				  else
				  {
					  undoRedoBase = AjouterChamp(champReport, EnumFonction.Cellule, ListeChampsCellules, champReport.Nom!=champcomplement.Nom);

				  }

				  UndoRedoManager.AjouterEtDo(undoRedoBase);

				  break;

			  // Calculated fields take the plain AjouterChamp path here, because only champReport
			  // is used.
			  case EnumTypeReportVM.ListeDeroulante:
			  case EnumTypeReportVM.Liste:
			  case EnumTypeReportVM.SaisieLibre:



					  undoRedoBase = AjouterChamp(champReport, EnumFonction.ListeDeroulante, ListeChampsListeDeroulante, champReport.Nom!=champcomplement.Nom);
					  // Outside a condition center, two sub-actions are added to the same undo
					  // entry: clearing the drop-down list and naming the report after the field.
					  // One undo then reverts all three.
					  if (!IsConditionCenter)
					  {
						  undoRedoBase.AddSousAction(new ViderListeChamp(this, ListeChampsListeDeroulante, false, true));

						  undoRedoBase.AddSousAction(new ReportNameUndo(ProprieteGenerale, champReport.Nom, SelectedTypeReportVM));

					  }
					  UndoRedoManager.AjouterEtDo(undoRedoBase);
				  

				  break;

			  // Invite always adds both sub-actions, whatever IsConditionCenter is.
			  case EnumTypeReportVM.Invite:

				  undoRedoBase = AjouterChamp(champReport, EnumFonction.Invite, ListeChampsInvite, champReport.Nom!=champcomplement.Nom);
                  undoRedoBase.AddSousAction(new ViderListeChamp(this, ListeChampsInvite, false, true));

                  undoRedoBase.AddSousAction(new ReportNameUndo(ProprieteGenerale, champReport.Nom, SelectedTypeReportVM));

                  UndoRedoManager.AjouterEtDo(undoRedoBase);
                  break;

              default:
				  break;
			  }



			
		  }
        
		// Runs after every dispatch, including when no field was added.
		GetReportRules().Verifier();



    }

    /// <summary>
    /// Builds the field view-model, lets ParametrerChampAAjouter adjust it, and wraps it in
    /// AddChampUndo at the given index (-1 by default). Nothing is executed here; callers pass the
    /// result to UndoRedoManager.AjouterEtDo.
    /// </summary>
    protected internal virtual UndoRedoBase AjouterChamp(ChampReport champ, EnumFonction fonction, MyObservableChampReportCollection liste, bool isInEdition, int index = -1)
    {
        ChampReportVM champludiqueReportVM = new(champ, fonction, UndoRedoManager, liste, SelecteurChampReport,false,this) { IsInEdition = isInEdition };

		ParametrerChampAAjouter(champludiqueReportVM,liste);

        AddChampUndo undoRedoBase = new AddChampUndo(champludiqueReportVM, index, this, null);

        // Every used field sorted by cross aggregation gets a sub-action, so that its sort also
        // takes the new field into account. These sub-actions are undone with the addition.
        foreach (ChampReportVM champUtilise in GetChampsUtilised())
        {
            if (((Champ)champUtilise.ObjetBinded).Tri.TypeTri == EnumTri.AgregationCroisee)
            {
                undoRedoBase.AddSousAction(new AddIndicatorSortAction(champUtilise.ObjetBinded, champ));
            }
        }

		return undoRedoBase;
    }

	/// <summary>
	/// Empty hook, called before the undo action is built, so an override can configure the field
	/// before it is added.
	/// </summary>
	protected virtual void ParametrerChampAAjouter(ChampReportVM champAAjouter, MyObservableChampReportCollection listeChamps)
	{

	}



    /// <summary>
    /// Returns the fields that act as values for the current report type. Listing, cell, drop-down
    /// and invite lists are filtered by function. Chart types concatenate their indicator lists.
    /// Unknown types throw as soon as the method is called.
    /// </summary>
    internal IEnumerable<ChampReportVM> GetChampsSelonTypeReport()
    {
        switch (SelectedTypeReportVM)
        {
            case EnumTypeReportVM.TableauCroise:
            case EnumTypeReportVM.TableauCroiseTcd:
            case EnumTypeReportVM.Waterfall:
                return ListeChampsIndicateurs;
                case EnumTypeReportVM.Listing:
            case EnumTypeReportVM.ListingTcd:
                // Where and Concat are lazy, so the result reflects the collections at the time it
                // is enumerated, not at the time of the call.
                return ListeChampsListing.Where(e => e.Fonction == EnumFonction.Listing);
                case EnumTypeReportVM.Cellule:
            case EnumTypeReportVM.KPI:
                return ListeChampsCellules.Where(e => e.Fonction == EnumFonction.Cellule);
                case EnumTypeReportVM.ListeDeroulante:
            case EnumTypeReportVM.Liste:
            case EnumTypeReportVM.SaisieLibre:
                return ListeChampsListeDeroulante.Where(e => e.Fonction == EnumFonction.ListeDeroulante);
                case EnumTypeReportVM.Invite:
                return ListeChampsInvite.Where(e => e.Fonction == EnumFonction.Invite);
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
                return ListeChampsIndicateursGraphiques;
            case EnumTypeReportVM.GraphiqueCombine:
            case EnumTypeReportVM.GraphiqueCombineEmpile:
            case EnumTypeReportVM.GraphiqueCombineEmpile100:
                // Combined charts add the secondary indicator list after the primary one.
                return ListeChampsIndicateursGraphiques.Concat(ListeChampsIndicateursGraphiquesSecondaires);
            case EnumTypeReportVM.Carte:
                // Maps chain the choropleth, marker and tooltip indicators, in that order.
                return ListeChampsIndicateursChoroplethe.Concat(ListeChampsIndicateursMarqueur).Concat(ListeChampsIndicateursInfobulle);
                case EnumTypeReportVM.Point:
                return ListeChampsIndicateursGraphiques.Concat(ListeChampsIndicateursGraphiquesSecondaires).Concat(ListeChampsIndicateursInfobulle);
            case EnumTypeReportVM.Bulle:
                // Bubbles add a tertiary list before the tooltip indicators; Point uses the same
                // chain without it.
                return ListeChampsIndicateursGraphiques.Concat(ListeChampsIndicateursGraphiquesSecondaires).Concat(ListeChampsIndicateursGraphiquesTertiaires).Concat(ListeChampsIndicateursInfobulle);
            case EnumTypeReportVM.Camembert:
            case EnumTypeReportVM.Anneau:
            case EnumTypeReportVM.Compartimente:
                // These types share the plain indicator list with crosstabs and waterfall, not the
                // graph list.
                return ListeChampsIndicateurs;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
