/*
 * Keeps a typed item next to the selection-aware labelled base, and offers a sealed object-typed
 * variant that forwards the same three arguments unchanged.
 */
using System;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
	public sealed class ItemListeSelectableVM : ItemListeSelectableVM<object>
	{
		public ItemListeSelectableVM(object item, Func<string> getLibelle, ISelecteur selecteur)
			: base(item, getLibelle, selecteur)
		{
		}
	}

	public class ItemListeSelectableVM<T> : SelectedNommableBaseVM<T>
	{
		private readonly T item;

		public T Item => item;

		public ItemListeSelectableVM(T item, Func<string> getLibelle, ISelecteur selecteur)
			: base(item, getLibelle, selecteur)
		{
			this.item = item;
		}
	}
}
