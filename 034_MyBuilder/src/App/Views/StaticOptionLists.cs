/*
 * Provides two shared, fixed lists of choices for binding: three format assignments and three
 * table header layouts, each entry pairing an enum value with a lambda that fetches its label from
 * the matching helper, and each passing no selector.
 */
using System.Collections.ObjectModel;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;

namespace App.Views;

internal static class StaticOptionLists
{
	/// <summary>
	/// This list is static and shared by every user of the class, so adding or removing items here
	/// changes it for all bound controls at once.
	/// </summary>
	public static readonly ObservableCollection<NommableAffectationFormat> AffectationFormats = new ObservableCollection<NommableAffectationFormat>
	{
		new NommableAffectationFormat(EnumAffectationFormat.Libelle, (EnumAffectationFormat x) => MyBuilder.BI.BI.MyEnum.EnumAffectationFormatHelper.GetLibelle(x), null),
		new NommableAffectationFormat(EnumAffectationFormat.Valeur, (EnumAffectationFormat x) => MyBuilder.BI.BI.MyEnum.EnumAffectationFormatHelper.GetLibelle(x), null),
		new NommableAffectationFormat(EnumAffectationFormat.ValeurEtoile, (EnumAffectationFormat x) => MyBuilder.BI.BI.MyEnum.EnumAffectationFormatHelper.GetLibelle(x), null)
	};

	/// <summary>
	/// Entries appear in a bound list in the order written here; casting null to ISelecteur picks
	/// which constructor overload is used.
	/// </summary>
	public static readonly ObservableCollection<NommableValeurTraduisibleVM<EnumDispositionEnteteTableau>> DispositionHeaderOptions = new ObservableCollection<NommableValeurTraduisibleVM<EnumDispositionEnteteTableau>>
	{
		new NommableValeurTraduisibleVM<EnumDispositionEnteteTableau>(EnumDispositionEnteteTableau.AucuneTraduction, (EnumDispositionEnteteTableau x) => EnumDispositionEnteteTableauHelper.GetLibelle(x), (ISelecteur)null),
		new NommableValeurTraduisibleVM<EnumDispositionEnteteTableau>(EnumDispositionEnteteTableau.EnteteColonne, (EnumDispositionEnteteTableau x) => EnumDispositionEnteteTableauHelper.GetLibelle(x), (ISelecteur)null),
		new NommableValeurTraduisibleVM<EnumDispositionEnteteTableau>(EnumDispositionEnteteTableau.EnteteLigne, (EnumDispositionEnteteTableau x) => EnumDispositionEnteteTableauHelper.GetLibelle(x), (ISelecteur)null)
	};
}
