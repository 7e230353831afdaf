/*
 * Deletes a set of destination fields from a model by composing sub-actions. Each field gets a
 * deletion and an update of the other models, and each WHERE or HAVING filter built on a deleted
 * field gets a filter removal. The action's own do and undo bodies are empty. The post-do and
 * post-undo hooks keep the model's transformed-field list, its formula text and the update manager
 * in step with the deletion or its reversal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.BI.Classe.ExportDataDestination;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

/// <summary>
///     Action supprimant des champs destination d'un modèle
/// </summary>
internal partial class SupprimerChampsDestination : UndoRedoBase
{
	private readonly IEnumerable<ChampBaseDestinationBaseVM> _ListChampsVM;
	private readonly string _Message;
	private readonly ConstructionModeleVM _ModeleVM;
	private readonly List<ItemModeleDataVM> _ListeModelesVM;

	public SupprimerChampsDestination
	(
		IEnumerable<ChampBaseDestinationBaseVM> fils
		, ConstructionModeleVM modele
		, ProjetDataDC projetData
		, string msg = ""
	)
	{
		_Message = msg;
		_ModeleVM = modele;
		// The given fields are expanded with EnumererArbreChamp, deduplicated and sorted by
		// CompterSousNiveau in descending order. ToList fixes that set for the label, the post
		// steps and the usefulness check.
		_ListChampsVM = fils.EnumererArbreChamp().Distinct().OrderBy(p => p.CompterSousNiveau()).Reverse().ToList();

		var modelesVM = projetData.EnumererTousModelesDataItem();
		// Every project model except this one, matched by bound object, is handed to each
		// fields-update sub-action.
		_ListeModelesVM = modelesVM.Where(p => p.ObjetBinded != modele.ObjetBinded).ToList();

		foreach (var champ in _ListChampsVM)
		{
			champ.IsSelected = false;
			AddSousAction(new SupprimerChampDestinationAction(champ
				, _ModeleVM.ChampsDestinations, modele.ObjetBinded, modele.ObjetBinded));
			AddSousAction(new ModelFieldsUpdateAction(champ, _ModeleVM.ObjetBinded, _ListeModelesVM, projetData));
		}

		foreach (var filtre in _ModeleVM.FiltreGestionWhereData.FiltreGroupe.Enumerer().OfType<FiltreVM>()
			.Concat(_ModeleVM.FiltreGestionHavingData.FiltreGroupe.Enumerer().OfType<FiltreVM>())
			.ToList())
		{
			// A filter is removed when its field is the bound object of any deleted field.
			if (_ListChampsVM.Any(p => Equals(p.ObjetBinded, filtre.ObjetBinded.Champ)))
			{
				AddSousAction(new SupprimerFiltre(filtre, new List<IFiltreGestion> { _ModeleVM.FiltreGestionWhereData }, true, null, _ModeleVM.ItemModeleDataVM.GetFilterUpdateAction()));
			}
		}
	}

	protected override void InternalDo()
	{
	}

	protected override void InternalPostDo()
	{
		base.InternalPostDo();
		// Each deleted field is reported to the update manager as a removed transformation and
		// taken out of the transformed list. This happens before the remaining formulas are
		// re-rendered with field names.
		foreach (var champ in _ListChampsVM.OfType<ChampDestinationVM>())
		{
			_ModeleVM.ProjetDataDC.MiseAJourManagerVM.MiseAJourDuModeleParComposant(_ModeleVM.ItemModeleDataVM, champ.ObjetBinded, EnumActionDeMiseAJour.EnleverTransformation);
			if (_ModeleVM.ChampsTransformed.Contains(champ))
			{
				_ModeleVM.ChampsTransformed.Remove(champ);
			}
		}

		foreach (var champTransformed in _ModeleVM.ChampsTransformed)
		{
			champTransformed.MettreAJourTexteFormuleAvecNomChamp();
		}

		_ModeleVM.GererListeChampsTransformed();

		MajChampsFormulesRecursif();
	}

	protected override void InternalUnDo()
	{
	}

	protected override void InternalPostUnDo()
	{
		base.InternalPostUnDo();
		// Only transformed (calculated) fields go back into the transformed list, without
		// duplicates.
		foreach (var champ in _ListChampsVM.OfType<ChampDestinationVM>().Where(
			         ChampDestinationFilter.Instance.EstChampTransforme)
		)
		{
			if (!_ModeleVM.ChampsTransformed.Contains(champ))
			{
				_ModeleVM.ChampsTransformed.Add(champ);
			}
		}

		_ModeleVM.GererListeChampsTransformed();

		// The manager is told of the re-added fields only after the transformed list has been
		// rebuilt, the reverse of the order used in post-do.
		foreach (var champ in _ListChampsVM.OfType<ChampDestinationVM>())
		{
			_ModeleVM.ProjetDataDC.MiseAJourManagerVM.MiseAJourDuModeleParComposant(_ModeleVM.ItemModeleDataVM, champ.ObjetBinded, EnumActionDeMiseAJour.Ajout);
		}

		MajChampsFormulesRecursif();
	}

	protected override bool InternalIsUtile()
	{
		// The action is reported useful only when at least one deleted field is a Champ whose
		// FormuleTelbeZa is set.
		return _ListChampsVM.Any(p => (p.ObjetBinded as Champ)?.FormuleTelbeZa != null);
	}

	public override string GetLibelle()
	{
		// The count is taken after tree expansion, so one group with children gets the passed
		// message, which defaults to empty.
		if (_ListChampsVM.Count() == 1)
			return string.Format(Traduction.rs_SupprimerChamp, _ListChampsVM.First().Nom);
		return _Message;
	}
}
