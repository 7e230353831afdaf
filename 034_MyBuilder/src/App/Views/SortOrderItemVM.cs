/*
 * Wraps a report field for a sort-order list, showing the field's name together with a text label
 * for its sort type, and raises a change notice whenever that label is replaced.
 */
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele;

namespace App.Views;

internal sealed class SortOrderItemVM : NommableValeurVM<ChampReportVM>
{
	private string _tri;

	private static readonly string TriPropertyName;

	public string Tri
	{
		get
		{
			return _tri;
		}
		set
		{
			_tri = value;
			OnPropertyChanged(TriPropertyName);
		}
	}

	static SortOrderItemVM()
	{
		// The property name is computed once for the whole type, so every set of Tri reuses the
		// same string.
		TriPropertyName = ReflexionHelper<SortOrderItemVM>.GetNomMembreAvecAjout<string>((SortOrderItemVM item) => item.Tri);
	}

	internal SortOrderItemVM(ChampReportVM champ, ISelecteur selecteur)
		: base(champ, (ChampReportVM x) => x.Nom, selecteur)
	{
		_tri = EnumTriHelper.GetLibelle(champ.TypeTri, true);
	}
}
