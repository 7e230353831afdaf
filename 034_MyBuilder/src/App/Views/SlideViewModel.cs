/*
 * Holds a slide's name and its shapes for binding; both are set once in the constructor, and the
 * fields are readonly, so neither the name nor the collection reference ever changes after
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;

namespace App.Views;

internal sealed class SlideViewModel : VueModeleBase
{
	/// <summary>
	/// Nom de la propriété <see cref="NomDiapositive" />
	/// </summary>
	public static readonly string NomDiapositiveMemberName = ReflexionHelper<SlideViewModel>.GetNomMembreAvecAjout<string>((Expression<Func<SlideViewModel, string>>)((SlideViewModel x) => x.NomDiapositive));

	private readonly string _nomDiapositive;

	private readonly MyObservableCollectionSimple<ShapeVM> _shapes;

	public string NomDiapositive => _nomDiapositive;

	/// <summary>
	/// Because the field is readonly, views bound here may see items added to or removed from this
	/// one collection, but never a swap to a different collection.
	/// </summary>
	public MyObservableCollectionSimple<ShapeVM> Shapes => _shapes;

	internal SlideViewModel(string nomDiapositive, IEnumerable<ShapeVM> shapes)
	{
		_nomDiapositive = nomDiapositive;
		_shapes = new MyObservableCollectionSimple<ShapeVM>(shapes);
	}
}
