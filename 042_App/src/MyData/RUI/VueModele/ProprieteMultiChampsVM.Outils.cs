/*
 * Works out the longest value a field produces, runs a long task behind a wait window, and decides
 * whether a change of field type in the selection list must be cancelled. It also holds smaller
 * helpers that match display masks, filter eligible fields, record formula edits for undo and
 * redo, and raise change notifications. The value-length path is ordered: formulas are generated,
 * dependent fields are gathered, the value retriever is filled, correspondence tables are loaded,
 * and then the values are refreshed and measured.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MyCore.FW.Helper;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.Engine.Moteur;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.Engine.Moteur.Helper;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Helper;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Helper;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyTranslation.FW;

namespace MyData.RUI.VueModele;

public sealed partial class ProprieteMultiChampsVM : VueModeleBase, ISelectionAnnulable
{
	#region Methods

	/// <summary>
	/// Each failing step returns its error converted to an Int32 result at once, so later steps
	/// never run on a partial setup. The retriever is filled with attributes, then variables, then
	/// the database name, then correspondence tables, and only after that are the values refreshed
	/// and measured.
	/// </summary>
	private RetourAvecErreur<int> ComputeMaxValueLength(CancellationTokenSource cancellation, Champ champ, Modele modele, IReadOnlyBaseDeDonnee baseDeDonnee)
	{
		List<Champ> champsUtilises;
		RecuperateurValeurs recuperateur = new ();
		Int32 maxLongueur;
		SourceProjetClient sourceProjet = projetData.GetSourceProjetClient();
		RetourAvecErreur retourChampsUtilises;
		PersistanceMySystemClientLectureEcriture persistance = (PersistanceMySystemClientLectureEcriture)((PersistanceProjetBase)sourceProjet.PersistanceProjet).GetPersistance();
		RetourAvecErreur retourTables;
		Boolean isTraductionSqlPossible = modele.IsTraductionSQLPossible(EnumTypeExecution.Normal);
		ExecutionHelper.GenererFormulesChampsCalculed(champ, false, true, false, projetData.ObjetBinded, isTraductionSqlPossible, EnumTypeExecution.Normal);
		champsUtilises = new List<Champ>();
		// Collects the fields that this field depends on. The calculated formulas must already
		// exist at this point, because they come from the generation call just before.
		retourChampsUtilises = champ.RemplirChampUtilise(champsUtilises, champ.Owner, true);
		if (!retourChampsUtilises.IsOperationReussie)
		{
			return RetourAvecErreurHelper.ToRetour<Int32>(retourChampsUtilises);
		}

		// The field itself is added after its dependencies, so the retriever helpers below fill
		// values for both.
		champsUtilises.Add(champ);
		RecuperateurValeursAttributsInitialisationHelper.RemplirRecuperateurValeursAttributs(recuperateur, projetData.GetSourceProjetClient().UtilisateurLogged, champsUtilises, null, null);
		RecuperateurValeursAttributsUtilisationHelper.AffecterValeursAttributs(recuperateur, null, null, champsUtilises);
		RecuperateurValeursVariablesInitialisationHelper.RemplirRecuperateurValeursVariables(recuperateur, champsUtilises, baseDeDonnee, null, null);
		RecuperateurValeursVariablesUtilisationHelper.AffecterValeursVariables(recuperateur, null, null, champsUtilises);
		RecuperateurValeursNomBaseDeDonneeUtilisationHelper.RecupererValeursNomBaseDeDonnee(baseDeDonnee?.Nom, null, null, champsUtilises);
		// The tables must load before the correspondence-table filling that follows, because that
		// step reads what was loaded here.
		retourTables = PersistanceProjetHelper.ChargerTableDeCorrespondance(champsUtilises, null, null, persistance);
		if (!retourTables.IsOperationReussie)
		{
			return RetourAvecErreurHelper.ToRetour<Int32>(retourTables);
		}

		RecuperateurValeursTablesDeCorrespondancesInitialisationHelper.RemplirTableDeCorrespondances(recuperateur, champsUtilises, null, null);
		RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> retourValeurs = GenerateurRafraichirValeurChampKernel.RafraichirValeurChamp(modele, baseDeDonnee, champ, null, true, false, false, null, sourceProjet.Configuration, EnumTypeExecution.Normal);
		if (!retourValeurs.IsOperationReussie)
		{
			return RetourAvecErreurHelper.ToRetour<Int32>(retourValeurs);
		}

		maxLongueur = 0;
		// Only the first value of each record is measured, and records whose first value reads as
		// null or empty are skipped. For example, values "ab", "" and "abcd" give 4.
		foreach (RetourAvecListErreur<Enregistrement> retourEnregistrement in retourValeurs.Retour.Where(retour => !string.IsNullOrEmpty(retour.Retour[0].ToSecureString())))
		{
			maxLongueur = Math.Max(retourEnregistrement.Retour[0].ToSecureString().Length, maxLongueur);
			// Cancellation is checked after each record. It returns the largest length seen so far
			// as a normal result rather than an error.
			if (cancellation.IsCancellationRequested)
			{
				return maxLongueur;
			}
		}

		return maxLongueur;
	}

	/// <summary>
	/// Polls the task in a loop and calls DoEvents on each turn so the interface keeps handling
	/// events. The wait window opens only after two seconds, so short tasks show nothing. The
	/// window shares the token source so it can request cancellation, and it is closed once the
	/// task ends.
	/// </summary>
	private static void ShowWaitWindowUntilDone(Task task, CancellationTokenSource cancellation, String titre, String message)
	{
		DateTime debut = DateTime.Now;
		FormAttente formAttente = null;

		while (!task.IsCompleted && !task.IsCanceled && !task.IsFaulted)
		{
			if (formAttente == null && DateTime.Now - debut > TimeSpan.FromSeconds(2))
			{
				formAttente = new FormAttente(cancellation, titre, message);
				WindowManager.ShowWindow(formAttente, formAttente, true, false);
			}

			ThreadingHelper.DoEvents();
		}

		if (formAttente != null)
		{
			WindowManager.CloseWindow(formAttente, true, true);
		}
	}

	/// <summary>
	/// Editing is allowed only when no work is running, exactly one field is selected, and every
	/// selected field is of text or localisation type.
	/// </summary>
	private Boolean CanEditSelection() => !isBusy && IsUnSeulChampSelected && IsAllChampTypeTexteOuLocalisation;

	/// <summary>
	/// Acts only on a single new item that wraps a compound field type; any other selection returns
	/// false and is not cancelled. The current type and localisation count as common only when
	/// every destination field shares them. Otherwise the localisation falls back to Aucun and the
	/// old type becomes null. The selection is cancelled when CanChangeTypeChamp refuses the
	/// change.
	/// </summary>
	public bool IsAnnulerSelection(IList nouveauxItems)
	{
		if (nouveauxItems.Count == 1
		    && nouveauxItems[0] is ItemListeVM<EnumTypeComposeChampVM> item)
		{
			EnumGeolocalisation localisation = GetChampsDestination().Select(champ => champ.ObjetBinded.ReferentielLocalisation).Distinct().Count() == 1
				                                   ? GetChampsDestination()
					                                   .First()
					                                   .ObjetBinded.ReferentielLocalisation
				                                   : EnumGeolocalisation.Aucun;
			EnumChamp? typeChamp = GetChampsDestination().Select(champ => champ.ObjetBinded.TypeAvecAgregation).Distinct().Count() == 1
				                       ? GetChampsDestination()
					                       .First()
					                       .ObjetBinded.TypeAvecAgregation
				                       : null;
			List<ChampDestinationVM> champs = GetChampsDestination();
			EnumTypeComposeChampVM? nouveauType = item.Item;
			EnumTypeComposeChampVM? ancienType = typeChamp == null ? null : TypeComposeChampVMHelper.ConvertTypeToVM(typeChamp.Value, localisation);

			return !CanChangeTypeChamp(champs,
				nouveauType,
				ancienType);
		}

		return false;
	}

	#endregion

	#region Properties

	public ObservableCollection<ItemListeSelectableVM<EnumTypeComposeChampVM>> TypeChamps
	{
		get => selectableTypeChamps;
		// The change notification is raised under the name held in labelTypeChamp.
		set
		{
			selectableTypeChamps = value;
			OnPropertyChanged(labelTypeChamp);
		}
	}

	#endregion

	/// <summary>
	/// The view model argument is ignored; the label is the shared change-type message.
	/// </summary>
	private String GetChampsLabel(ProprieteMultiChampsVM vueModele) => GetChangeTypeMessage();

	private void ChangeFormuleValidation(String ancienneValeur, String nouvelleValeur)
	{
		// Sending the change through the undo manager applies it now and records the old and new
		// formula text, so undo and redo replay the same setter.
		var changement = new ChangerPropriete<ProprieteMultiChampsVM, String>(this, (o, p) => o.FormuleValidation.SetEffectifTextFormule(p), ancienneValeur, nouvelleValeur, Traduction.rs_ModificationFormuleValidation, true);
		undoRedoManager.AjouterEtDo(changement);
	}

	/// <summary>
	/// Flattens the destination-field tree and keeps only the nodes that are Champ instances.
	/// </summary>
	private List<Champ> ListChampsFromTree() => constructionModele.ObjetBinded.ChampDestinations.EnumererArbreChamp().OfType<Champ>().ToList();

	/// <summary>
	/// Re-checks the validation rule when it exists, then refreshes the quality-range and
	/// default-value bindings and the selected field's data-quality display.
	/// </summary>
	private void OnChampsChanged(Object sender, EventArgs args)
	{
		RegleValidationFormuleBooleenneValide?.Verifier();
		OnPropertyChanged(QualiteIsDansPlagePropertyNames);
		OnPropertyChanged(IsCanSetValeurParDefautPropertyNames);
		SelectedChampUnique.NotifierQualiteDonnee();
	}

	private String GetChampLabel(ChampDestinationVM champ) => ResolveTypeChampBdd(champ.ObjetBinded, false);

	private bool IsMasqueCategorieMatch(NommableValeurVM<EnumMasqueCategorie> valeur) => valeur.Valeur == GetCommonMasque()
		                                                                                      .ToEnumMasqueCategorie(EditeurRUI.Produit);

	private bool IsMasqueDecimaleMatch(NommableValeurVM<EnumMasqueDecimale> valeur)
	{
		MasqueAffichage masque = GetCommonMasque();
		// When the fields share no mask, this becomes null and matches only an entry whose value
		// is null; the currency check below works the same way.
		EnumMasqueDecimale? masqueDecimale = masque == null ? null : ConversionMasqueAffichageHelper.ToEnumMasqueDecimale(masque.TypeMasque);
		return valeur.Valeur == masqueDecimale;
	}

	private bool IsMasqueDeviseMatch(NommableValeurVM<EnumMasqueDevise> valeur)
	{
		MasqueAffichage masque = GetCommonMasque();
		EnumMasqueDevise? masqueDevise = masque == null ? null : ConversionMasqueAffichageHelper.ToEnumMasqueDevise(masque.TypeMasque);
		return valeur.Valeur == masqueDevise;
	}

	/// <summary>
	/// A field qualifies only if it is visible, is not the selected field, and has a localisation
	/// referential other than Aucun or Geographique.
	/// </summary>
	private Boolean IsChampEligible(Champ champ) => champ != SelectedChampUnique.ObjetBinded
	                                                && champ.ReferentielLocalisation != EnumGeolocalisation.Aucun
	                                                && champ.ReferentielLocalisation != EnumGeolocalisation.Geographique
	                                                && champ.IsVisible;

	/// <summary>
	/// The view model argument is ignored; only the flag is forwarded.
	/// </summary>
	private void RefreshFromFlag(ProprieteMultiChampsVM vueModele, Boolean flag) => RefreshFormuleValidation(flag);
}
