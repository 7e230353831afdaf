/*
 * Prepares and runs queries evaluated in memory rather than in SQL. CreerPreparationMoteurSQL
 * builds a preparation that lists every formula the query needs, each stored once: destination,
 * WHERE and HAVING fields, their source chains and, for calculated fields, their inner formulas.
 * CalculerFiltrerAgreger takes records whose values follow that preparation's field order. It
 * computes and filters them on WHERE, can remove duplicates, groups and aggregates when an
 * aggregate is needed, computes and filters on HAVING, and then projects the records onto the
 * columns to keep. It checks for cancellation between stages.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur.Classe;

namespace MyKernel.BI.Moteur;

public static partial class MoteurGenerationEnregistementNonSQL
{
	/// <summary>
	/// Fields are registered in three passes: destinations first, then the WHERE filter fields,
	/// then the HAVING fields. A formula that is already present is not added again.
	/// </summary>
	public static IReadOnlyPreparationMoteurNonSQL CreerPreparationMoteurSQL(IEnumerable<IFormuleExecutionBI<Champ>> champsDestination, IFiltreGroupeExecution? filtreWhere, IEnumerable<IFormuleExecutionBI<Champ>>champsHaving)
	{
		var preparation = new PreparationMoteurSQL(false);
		foreach (var champEnoncieExecution in champsDestination)
		{
			AjouterFormuleChaine(champEnoncieExecution, preparation);
		}

		if (filtreWhere is not null)
		{
			// AjouterFormuleChaine marks the first formula of each chain as a destination, so
			// WHERE and HAVING fields also get their position added to IndexChampDestDansRequete.
			foreach (var champEnoncieExecution in FabriqueFormuleExecution.GetChampsFiltre(filtreWhere))
			{
				AjouterFormuleChaine(champEnoncieExecution, preparation);
			}
		}

		foreach (var champEnoncieExecution in champsHaving)
		{
			AjouterFormuleChaine(champEnoncieExecution, preparation);
		}


		return preparation;
	}

	/// <summary>
	/// Follows the ChampSource chain until a formula has none. Only the starting formula counts as
	/// a destination. For example, if A has source B and B has no source, A is added as a
	/// destination and B as a plain used field.
	/// </summary>
	private static void AjouterFormuleChaine(IFormuleExecutionBI<Champ> champEnoncieExecution, PreparationMoteurSQL destination)
	{
		AjouterFormuleAPreparation(champEnoncieExecution, destination, true, champEnoncieExecution.Calcul != EnumCalcul.Aucun);

		while (champEnoncieExecution.FormuleBI.ChampSource is not null)
		{
			var sourceExecutionBi = FabriqueFormuleExecution.CreerChampFormuleExecutionBI(champEnoncieExecution.FormuleBI.ChampSource);
			AjouterFormuleAPreparation(sourceExecutionBi, destination, false, sourceExecutionBi.Calcul != EnumCalcul.Aucun);
			champEnoncieExecution = sourceExecutionBi;
		}
	}

	private static void AjouterFormuleAPreparation(IFormuleExecutionBI<Champ> champEnoncieExecution, PreparationMoteurSQL destination, bool isDestination, bool isCalcul)
	{
	
		// Formulas are matched on FormuleBI, so two execution wrappers around the same formula
		// share one position.
		if (!destination.ChampUtilises.Any(c => c.FormuleBI == champEnoncieExecution.FormuleBI))
		{
			destination.AjouterChampUtilise(champEnoncieExecution);
			if (isDestination)
			{
				// The field was just appended, so its position is Count - 1.
				destination.AddIndexChampDestDansRequete(destination.ChampUtilises.Count - 1);
			}

			if (isCalcul)
			{
				// The calculated field's position is recorded first, and then its inner formulas
				// are added so their values are available to it. The guard above stops a formula
				// that was already added from being processed again.
				destination.ChampCalculeTelbeZa.Add(destination.ChampUtilises.MyIndexOf(champEnoncieExecution));
				foreach (var champInterne in champEnoncieExecution.FormuleTelbeZa.EnumererFormulesChamp().Select(c => c.FormuleBI))
				{
					AjouterFormuleAPreparation(FabriqueFormuleExecution.CreerChampFormuleExecutionBI(champInterne), destination, false, champInterne.Calcul != EnumCalcul.Aucun);
				}				
			}			
		}

		else if (isDestination)
		{
			
			// Here the formula is already present, perhaps from an earlier non-destination path.
			// Its existing position is promoted to a destination unless it is already listed, so
			// no position is added twice.
			var index = destination.ChampUtilises.IndexOf<IIdentifiable>(champEnoncieExecution, ComparerCache.IdentifiableKeyComparer);
			if (destination.IndexChampDestDansRequete.Contains(index) == false)
			{
				destination.AddIndexChampDestDansRequete(index);
			}
		}
	}

	public static RetourAvecErreur<IEnumerable<RetourAvecListErreur<Enregistrement>>> CalculerFiltrerAgreger(IEnumerable<RetourAvecListErreur<Enregistrement>> enregistrements,
		IReadOnlyPreparationMoteurNonSQL preparation, IReadOnlyList<IFormuleExecutionBI<Champ>> champsDestination,
		IFiltreGroupeExecution? filtreWhere, IFiltreGroupeExecution? filtreHaving, IReadOnlyList<IFormuleExecutionBI<Champ>> champsHaving,
		bool isDistinct, bool isMultiReport, bool isRemonterProblemeFiltre, Func<bool> isDemandeAnnuler)
	{
		var enregitsretderForumle = enregistrements;
		var champsDestinationMoteur = preparation.ChampUtilises.Select(c => c.FormuleBI);
		Calculateur calculateurWhere = new Calculateur(isMultiReport, TexteHelper.Vide(nameof(CalculerFiltrerAgreger), "", ""));
		var listeChampCalculWhere = new List<ChampCalculateur>();
		foreach (var champ in preparation.ChampUtilises)
		{
			var isChampDest = champsDestinationMoteur.Contains(champ.FormuleBI);
			// Fields are flagged for calculation only in multi-report mode, and only if they are
			// not calculated themselves or if they belong to a sub-report.
			var isCalcul = isMultiReport && (champ.Calcul == EnumCalcul.Aucun || champ.FormuleBI.IsChampDeSousReport);
			var champCalcul = new ChampCalculateur(champ, champ.FormuleBI, isChampDest, isCalcul, champ.Name);
			listeChampCalculWhere.Add(champCalcul);
		}

		// This is the WHERE pass. Every later stage works on its output.
		enregitsretderForumle = calculateurWhere.CalculerEtFiltrer(enregitsretderForumle, listeChampCalculWhere, filtreWhere, false, isRemonterProblemeFiltre);

		if (isMultiReport)
		{
			enregitsretderForumle = enregitsretderForumle.EnumererAvecUneValeur(() => new RetourAvecListErreur<Enregistrement>());
		}

		if (isDemandeAnnuler())
		{
			return RetourAvecErreurHelper.CreateAnnuled<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
		}

		if (isDistinct)
		{
			// Holds the preparation positions of the destination fields. For example, with
			// preparation [A, X, B] and destinations [A, B], it becomes [0, 2].
			var indexChampDest = new int[champsDestination.Count];
			int jNouveau = 0;
			for (int i = 0; i < preparation.ChampUtilises.Count; i++)
			{				
				if (champsDestination.Select(c=>c.FormuleBI).Contains(preparation.ChampUtilises[i].FormuleBI))
				{
					indexChampDest[jNouveau++] = i;
				}
			}

			// Records count as duplicates when their Retour values are equal on those destination
			// positions only.
			enregitsretderForumle = enregitsretderForumle.Distinct(FabriqueEqualityComparer<RetourAvecListErreur<Enregistrement>>.Fabriquer(r => r.Retour, FabriqueEqualityComparer.GetEqualityComparerEnregistrement(indexChampDest)));
		}

		IndexKeyedCollection<IReadOnlyChampTriHierarchique> champsTriHierarchiqueAvecAgregation = new IndexKeyedCollection<IReadOnlyChampTriHierarchique>();
		IndexKeyedCollection<IFormuleExecutionBI<Champ>> champsAgregationHaving = new IndexKeyedCollection<IFormuleExecutionBI<Champ>>();


		//-----------------eventuel post agregation
		foreach (var itemParamAgregat in preparation.ChampUtilises.EnumererAvecIndex(0))
		{
			if (isDemandeAnnuler())
			{
				return RetourAvecErreurHelper.CreateAnnuled<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
			}
			
			// Non-aggregated destinations become grouping keys and keep their preparation index.
			// Aggregated destinations are aggregated unless they are a threshold value, or a
			// sub-report field in multi-report mode. HAVING-only fields are always aggregated.
			if (champsDestination.Select(c => c.FormuleBI).Contains(itemParamAgregat.Element.FormuleBI))
			{
				if (itemParamAgregat.Element.Agregation.IsAgreged() == false)
				{
					champsTriHierarchiqueAvecAgregation.Add(itemParamAgregat.Element.FormuleBI.ToMyIndex(itemParamAgregat.Index));
				}
				else
				{
					if (itemParamAgregat.Element.FormuleBI.IsSeuilValeur == false && (!isMultiReport|| !itemParamAgregat.Element.FormuleBI.IsChampDeSousReport))
					{
						champsAgregationHaving.Add(itemParamAgregat);
					}
				}
			}
			else
			{
				if (champsHaving.Contains(itemParamAgregat.Element))
				{
					champsAgregationHaving.Add(itemParamAgregat);
				}
			}
		
		}

			
        // Grouping and aggregation run only when at least one field needs aggregating. Otherwise
        // the records pass through as they are.
        if (champsAgregationHaving.Any())
        {
	        var erreurs = new List<RetourAvecListErreur<Enregistrement>>();
			// ToTAvecErreur moves failed records into erreurs, so only successful records are
			// grouped.
			var enregitsretderForumle2 = MoteurRegroupementEnregistrement.RegrouperEtAjouterValeurSansOccurence(enregitsretderForumle.ToTAvecErreur(erreurs),
				champsTriHierarchiqueAvecAgregation, 0, false, isDemandeAnnuler, false);
			// Any failed record or a failed grouping stops the run, and the collected error
			// records are returned instead of data.
			if (erreurs.Count != 0 || !enregitsretderForumle2.IsOperationReussie)
			{
				return erreurs;
			}

			// The preparation's field count sets the width of each aggregated record.
			enregitsretderForumle = MoteurAgregation.Agreger(enregitsretderForumle2.Retour!, champsAgregationHaving, preparation.ChampUtilises.Count, false).ToEnumerableRetourAvecListErreur();
        }

		//à faire avant de supprimer les champs inutiles
		Calculateur calculateurHaving = new Calculateur(isMultiReport, TexteHelper.Vide(nameof(CalculerFiltrerAgreger), "", ""));
		// The HAVING pass runs only when HAVING fields exist. With none, filtreHaving is not
		// applied.
		var colonneToKeepHaving = champsHaving.Select(c => c.Identifiant).ToList();
		if (colonneToKeepHaving.Any())
		{
			var listeChampCalculHaving = new List<ChampCalculateur>();
			foreach (var champ in preparation.ChampUtilises)
			{
				var isDest = isMultiReport && champ.Calcul==EnumCalcul.Aucun && !colonneToKeepHaving.Contains(champ.Identifiant) ;
				var champCalcul = new ChampCalculateur(champ, champ.FormuleBI, false, isDest, champ.Name);
				listeChampCalculHaving.Add(champCalcul);
			}
			enregitsretderForumle = calculateurHaving.CalculerEtFiltrer(enregitsretderForumle, listeChampCalculHaving, filtreHaving, false, isRemonterProblemeFiltre, false);
		}			

		if (isDemandeAnnuler())
		{
			return RetourAvecErreurHelper.CreateAnnuled<IEnumerable<RetourAvecListErreur<Enregistrement>>>();
		}

		// Projection is lazy, so it runs only when the caller enumerates the result.
		return RetourAvecErreurHelper.Create<IEnumerable<RetourAvecListErreur<Enregistrement>>>(ProjeterEnregistrements(enregitsretderForumle, preparation, champsDestination.Count));
	}

	/// <summary>
	/// Failed records are set aside while the successful ones are projected. Because erreurs fills
	/// up during that enumeration, the errors are yielded only after every projected record.
	/// </summary>
	private static IEnumerable<RetourAvecListErreur<Enregistrement>> ProjeterEnregistrements(IEnumerable<RetourAvecListErreur<Enregistrement>> enregitsretderForumle, IReadOnlyPreparationMoteurNonSQL preparation, int nbChampTotal)
	{
		var erreurs = new List<RetourAvecListErreur<Enregistrement>>();
		foreach (var enregistrement in ProjeterEnregistrements(enregitsretderForumle.ToTAvecErreur(erreurs), preparation, nbChampTotal).ToEnumerableRetourAvecListErreur())
		{
			yield return enregistrement;
		}

		foreach (var erreur in erreurs)
		{
			yield return erreur;
		}
	}

	private static IEnumerable<Enregistrement> ProjeterEnregistrements(IEnumerable<Enregistrement> enregitsretderForumle, IReadOnlyPreparationMoteurNonSQL preparation, int nbChampTotal)
	{
		// If removing unneeded columns succeeds, each record is wrapped in OptimEnregNonSql with
		// the columns to keep. Otherwise the records are returned unchanged.
		switch (preparation.SupprimerChampInutile(enregitsretderForumle, nbChampTotal, out var colonnesAConserver))
		{
			case RetourAvecErreur<List<Enregistrement>> a when a.IsOperationReussie == true:
				foreach (var enregistrement in a.Retour!.Select(enregitsretderForumle => new OptimEnregNonSql(colonnesAConserver, enregitsretderForumle)))
				{
					yield return enregistrement;
				}
				break;
			default:
				foreach (var enregistrement in enregitsretderForumle)
				{
					yield return enregistrement;
				}
				break;
		}
	}
}
