/*
 * Presents an ObsoleteElement as one item in the impact analysis list. The constructor passes the
 * element and every callback straight to ItemAnalyseBaseVM. The identifier, name, description and
 * type properties then read through to that element each time they are accessed, so they always
 * show its current values rather than a copy made at construction.
 */
using System;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;

namespace App.Views;

internal sealed class ImpactedItemVM : ItemAnalyseBaseVM
{
	private readonly string _vmChamp;

	/// <summary>
	/// Casts the bound object on every access, so the base must always hold an ObsoleteElement or
	/// this throws.
	/// </summary>
	private ObsoleteElement Ori => (ObsoleteElement)ObjetBinded;

	public override string Identifiant => Ori.Identifiant;

	public override string Nom => Ori.Nom;

	public string Description => Ori.Description;

	public EnumImpactEtDependanceTypeItemImpacted Type => Ori.Type;

	internal ImpactedItemVM(ObsoleteElement item, int iemeIndex, int nombre, bool isAfficherIndexsEtCles, bool isAfficherDetailRessourceTechnique, Action<IElementObsolete> aDoubleClickItem, Action<IElementObsolete> aEditerItem, Action<Func<ItemAnalyseBaseVM>> aAddAssocie, Action<ItemAnalyseBaseVM> aAssocier, Action aListerTousLesHabilitables, Func<string, ItemAnalyseBaseVM> aAjouter, Action aSupprimerAssocie, Action aConfigurer, Action<ItemAnalyseBaseVM> aAjouterDependance)
		: base(item, iemeIndex, nombre, isAfficherIndexsEtCles, isAfficherDetailRessourceTechnique, aDoubleClickItem, aEditerItem, aAddAssocie, aAssocier, aListerTousLesHabilitables, aAjouter, aSupprimerAssocie, aConfigurer, aAjouterDependance)
	{
	}

	internal override string GetLibelleObsolete()
	{
		return _vmChamp;
	}

	/// <summary>
	/// Always returns false, so the base item treats this entry as never editable as obsolete.
	/// </summary>
	internal override bool CanModifierObsolete()
	{
		return false;
	}
}
