/*
 * Moves destination fields, singly or in a batch, into a target group or the model's top level at
 * one index, and reverses that move. The constructor records each field's original parent and
 * index and one shared target, and remembers whether the target group was open. Do and undo both
 * first detach every field from its current place in the view tree and the model table. They then
 * reinsert each field, select it and re-check the rules of every field in the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyCore.FW.Interface;
using MyData.BI.Classe;
using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;

/// <summary>
/// Action déplaçant des champs destination
/// </summary>
internal partial class DeplacerChamps : UndoRedoBase
{
	private readonly IList<ChampBaseDestinationBaseVM> _ChampsDestination;
	private readonly ConstructionModeleVM _ConstructionModele;
	private readonly ChampGroupeDestinationVM _ChampGroupeDestinationCible;
	private readonly bool _IsFirstLevel;

	private readonly Dictionary<ChampBaseDestinationBaseVM, Tuple<ChampGroupeDestinationVM, int>> _ChampsInitialPosition;
	private readonly Dictionary<ChampBaseDestinationBaseVM, Tuple<ChampGroupeDestinationVM, int>> _ChampsFinalPosition;
	private readonly bool _IsParentExpanded;

	internal DeplacerChamps(IList<ChampBaseDestinationBaseVM> champDestination, ConstructionModeleVM modele, ChampGroupeDestinationVM groupeDsCible, int position, bool isFirstLevel)
	{
		_ConstructionModele = modele;
		_ChampGroupeDestinationCible = groupeDsCible;
		_IsFirstLevel = isFirstLevel;
		// Sorted in descending order of TrouverPositionsChamp. Do inserts every field at the same
		// index, so each later insert lands before the previous one and the batch keeps its
		// original relative order. With fields at 2 and 5 moved to index 0, 5 goes in first, then
		// 2 before it.
		_ChampsDestination = champDestination.OrderBy((item) => TrouverPositionsChamp(item)).Reverse().ToList();

		_ChampsInitialPosition = new Dictionary<ChampBaseDestinationBaseVM, Tuple<ChampGroupeDestinationVM, int>>();
		_ChampsFinalPosition = new Dictionary<ChampBaseDestinationBaseVM, Tuple<ChampGroupeDestinationVM, int>>();

		int position1;
		if (isFirstLevel)
		{
			position1 = position;
		}
		else
		{
			// Inside a group, the requested position is converted with TrouverPositionsChamp
			// against the target group; at the top level it is used as given.
			position1 = TrouverPositionsChamp(groupeDsCible, position);
		}

		// Dictionary.Add throws if the same field occurs twice in the input.
		foreach (var champ in _ChampsDestination)
		{
			_ChampsInitialPosition.Add(champ, Tuple.Create(champ.Parent, TrouverPositionsChamp(champ)));
			_ChampsFinalPosition.Add(champ, Tuple.Create(groupeDsCible, position1));
		}

		// This is true when there is no target group. Undo collapses the target group only when it
		// was closed before the move.
		_IsParentExpanded = groupeDsCible == null || groupeDsCible.IsOuvert;

		GererFiltreEtAction(modele, groupeDsCible, position);
	}

	protected override void InternalDo()
	{
		// Enlever les champs du modele pour les descendre de 1 puis les monter tous en même temps ensuite
		foreach (var champ in _ChampsDestination)
		{
			// Enleve le champ de champ destination
			if (champ.Parent == null)
			{
				_ConstructionModele.ChampsDestinations.Remove(champ);
			}
			else
			{
				champ.Parent.Liste.Remove(champ);
			}

			// The field is detached from the model and table as well as from the view tree, and is
			// attached back below with its new parent and index.
			_ConstructionModele.GetModeleEtTableDW().RetirerChampBase(champ.ObjetBinded);
		}

		foreach (var champ in _ChampsDestination)
		{
			var actionDestinationChampInfo = _ChampsFinalPosition[champ];
			if (actionDestinationChampInfo.Item1 == null)
			{
				_ConstructionModele.ChampsDestinations.Insert(actionDestinationChampInfo.Item2, champ);
			}
			else
			{
				actionDestinationChampInfo.Item1.Liste.Insert(actionDestinationChampInfo.Item2, champ);
			}

			_ConstructionModele.GetModeleEtTableDW().AjouterChampBase(champ.ObjetBinded, actionDestinationChampInfo.Item1 != null ? actionDestinationChampInfo.Item1.ObjetBinded : null, actionDestinationChampInfo.Item2);
			champ.SetParent(actionDestinationChampInfo.Item1);

			// Forcer la selection
			champ.IsSelected = true;
		}

		if (_ChampGroupeDestinationCible != null)
		{
			_ChampGroupeDestinationCible.IsOuvert = true;
		}

		// Rules are re-checked for every field of the model's tree, not only the moved ones.
		foreach (var champ in _ConstructionModele.ChampsDestinations.EnumererArbreChamp())
		{
			RegleHelper.Verifier(champ.Regles);
		}
	}
	protected override void InternalUnDo()
	{
		foreach (var champ in _ChampsDestination)
		{
			// Enleve le champ de champ destination
			if (champ.Parent == null)
			{
				// SetParent in do made Parent the target group, so this detaches each field from
				// where do placed it.
				_ConstructionModele.ChampsDestinations.Remove(champ);
			}
			else
			{
				champ.Parent.Liste.Remove(champ);
			}

			_ConstructionModele.GetModeleEtTableDW().RetirerChampBase(champ.ObjetBinded);
		}

		foreach (var champ in _ChampsDestination.OrderBy(c => _ChampsInitialPosition[c].Item2))
		{
			// Initial indexes were taken before the move; undo inserts in ascending order of those
			// indexes, so each one is valid when its field goes back.
			var actionDestinationChampInfo = _ChampsInitialPosition[champ];
			if (actionDestinationChampInfo.Item1 == null)
			{
				_ConstructionModele.ChampsDestinations.Insert(actionDestinationChampInfo.Item2, champ);
			}
			else // Si le champ était dans un groupe
			{
				actionDestinationChampInfo.Item1.Liste.Insert(actionDestinationChampInfo.Item2, champ);
			}

			_ConstructionModele.GetModeleEtTableDW().AjouterChampBase(champ.ObjetBinded, actionDestinationChampInfo.Item1 != null ? actionDestinationChampInfo.Item1.ObjetBinded : null, actionDestinationChampInfo.Item2);
			champ.SetParent(actionDestinationChampInfo.Item1);

			// Forcer la selection
			champ.IsSelected = true;
		}

		if (!_IsParentExpanded && _ChampGroupeDestinationCible != null)
		{
			_ChampGroupeDestinationCible.IsOuvert = false;
		}

		foreach (var champ in _ConstructionModele.ChampsDestinations.EnumererArbreChamp())
		{
			RegleHelper.Verifier(champ.Regles);
		}
	}

	protected override bool InternalIsUtile()
	{
		return true;
	}

	public override string GetLibelle()
	{
		// A single moved field gets a label naming it, worded for a field when it is an
		// IChampModeleVM and for a group otherwise.
		if (_ChampsInitialPosition.Count == 1)
		{
			var champVM = _ChampsInitialPosition.First().Key;

			if (champVM is IChampModeleVM)
			{
				return string.Format(Traduction.rs_DeplacerChamp, champVM.Nom);
			}
			return string.Format(Traduction.rs_DeplacerGroupe, champVM.Nom);
		}
		return Traduction.rs_DeplacementDUneListeDeChamps;
	}
}
