/*
 * Stores a typed item and forwards the label delegate, image, and optionally a category or enabled
 * flag to the matching base constructor. The sealed object variant passes a null image.
 */
using System;

namespace MyKernel.RUI.VueModele
{
	public sealed class ItemListeVM : ItemListeVM<object>
	{
		public ItemListeVM(object item, Func<string> libelle)
			: base(item, libelle, null)
		{
		}
	}

	public class ItemListeVM<T> : ItemListeBaseVM
	{
		private readonly T item;

		public T Item => item;

		public ItemListeVM(T item, Func<string> getLibelle, string image = null)
			: base(getLibelle, image)
		{
			this.item = item;
		}

		public ItemListeVM(T item, Func<string> getLibelle, string image, string categorie)
			: base(getLibelle, image, categorie)
		{
			this.item = item;
		}

		public ItemListeVM(T item, Func<string> getLibelle, string image, bool isEnabled)
			: base(getLibelle, image, isEnabled)
		{
			this.item = item;
		}
	}
}
