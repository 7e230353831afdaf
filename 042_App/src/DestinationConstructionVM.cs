/*
 * Builds a destination model whose fields are generated from source fields: CreerChamp asks
 * RequeteurClientBase for a destination field, then gives it the requested id, SQL name and
 * display name. ActualiserDestination empties a per-table row cache and then refreshes the
 * construction view.
 */
using MyData.RUI.Resources;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Help;
using MyData.RUI.VueModele.Interface;
using IxbeRix.RUI.VueModele.Help;
using GalroVik.RUI;
using GalroVik.RUI.Dialog;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Exception;
using MyKernel.BI.BI.Extension;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Requeteur;
using MyKernel.RUI.Dialog;
using MyKernel.RUI.Resources;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.UndoRedo.Core;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Collections.Generic;

internal partial class DestinationConstructionVM : ConstructionModeleVM
{
	#region Fields
	/// <summary>
	/// Per table, a list of rows, each row a list of values.
	/// </summary>
	private Dictionary<Table, List<List<object>>> _tableCache = new Dictionary<Table, List<List<object>>>();
	#endregion

	#region Constructeurs

	public DestinationConstructionVM(ItemModeleDataVM itemModeleData, Modele Modele, ProjetDataDC projetDataParams, UndoRedoManager undoRedoManager) : base(itemModeleData, Modele, projetDataParams, undoRedoManager)
	{

	}

	#endregion

	#region Methodes

	protected override Champ CreerChamp(string id, string nomSQL, string nom, ChampTableVM champTableVM, bool enleverCalcul)
	{
		Champ chmpCopied = champTableVM.ObjetBinded;
		MyKernel.BI.BI.Classe.ModeleRest modele = (MyKernel.BI.BI.Classe.ModeleRest)ObjetBinded;

		// An empty collection and the current generation options are passed; the bound model must
		// be a ModeleRest or the cast throws.
		Champ chmDestination = RequeteurClientBase.GenererChampDestination(chmpCopied, modele, [], ObtenirOptionsGeneration());

		// The id is set through GenerateurIdentifiant on the whole model, not by assigning the
		// property directly.
		GenerateurIdentifiant.ModifierId(ObjetBinded, chmDestination, id);
		chmDestination.NomSQL = nomSQL;
		chmDestination.Nom = nom;
		// The link to the source is kept only when the generated type matches; a field whose type
		// was changed keeps no ChampSource.
		if (chmDestination.Type == chmpCopied.Type)
		{
			chmDestination.ChampSource = chmpCopied;
		}
		return chmDestination;
	}

	/// <summary>
	/// The REST source's settings changed: the rows read with the former ones are dropped and the editor is shown again.
	/// </summary>
	internal void ActualiserDestination()
	{
		// Cleared before Actualiser, so the refresh cannot reuse rows read earlier.
		_tableCache.Clear();
		Actualiser(true);
	}
	#endregion

}
