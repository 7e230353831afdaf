/*
 * Wraps one CategorieSysteme value as a named, selectable list item whose count is never stored
 * but asked of the supplied countGetter on each read. Because nothing here tracks changes, the
 * owner must call RaiseCountChanged so bindings read Count again.
 */
using MyCore.FW.Helper;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEnum;
using MyKernel.RUI.VueModele;
using System;

namespace MyAdministrator.RUI.VueModele
{
	public sealed class TypeLicenceUtilisateurItemVM : NommableValeurVM<CategorieSysteme>
	{
		private readonly Func<CategorieSysteme, Int32> countGetter;
		private static readonly string nomCount = ReflexionHelper<TypeLicenceUtilisateurItemVM>.GetNomMembreAvecAjout(tu => tu.Count);

		internal TypeLicenceUtilisateurItemVM(CategorieSysteme valeur, Func<CategorieSysteme, String> nomGetter, Func<CategorieSysteme, Int32> countGetter, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur) : base(valeur, nomGetter, selecteur) => this.countGetter = countGetter;

		/// <summary>
		/// Computed on every access, so its cost and freshness depend entirely on the function
		/// given to the constructor.
		/// </summary>
		public Int32 Count => countGetter(Valeur);
		internal void RaiseCountChanged() => OnPropertyChanged(nomCount);
		public EnumInside Inside => Valeur.Inside;
	}
}
