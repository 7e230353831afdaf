/*
 * Abstract base for list items whose label comes from a delegate evaluated on every read, so a
 * translation refresh can re-query it. Each instance registers itself with TraductionManager when
 * constructed. It holds an optional image, category and enabled flag, plus selection, open and
 * visibility state whose setters raise no notification.
 */
using System;
using System.Windows;
using System.Linq.Expressions;
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Traductions;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
	public abstract class ItemListeBaseVM : VueModeleBase, INommableValeurTraduisible, ISelectable, IOuvrable
	{
		private bool _isSelected;
		private bool _isOpen;
		private readonly Func<string> _libelle;
		public static readonly string LibelleName;
		public static readonly string CategorieName;
		private readonly string _categorie;
		private readonly string _image;
		private readonly bool _isEnabled;
		private bool _isVisible = true;

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				_isSelected = value;
			}
		}

		public bool IsOuvert
		{
			get
			{
				return _isOpen;
			}
			set
			{
				_isOpen = value;
			}
		}

		/// <summary>
		/// Calls the delegate each time it is read. UpdateLibelle only raises the change so
		/// bindings read it again.
		/// </summary>
		public string Libelle => _libelle();

		public void UpdateLibelle()
		{
			OnPropertyChanged(LibelleName);
		}

		public string Categorie => _categorie;

		public string Image => _image;

		public bool IsEnabled => _isEnabled;

		public bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				_isVisible = value;
			}
		}

		/// <summary>
		/// Property names are resolved once per type and shared by every instance.
		/// </summary>
		static ItemListeBaseVM()
		{
			LibelleName = ReflexionHelper<ItemListeBaseVM>.GetNomMembreAvecAjout<string>((ItemListeBaseVM item) => item.Libelle);
			CategorieName = ReflexionHelper<ItemListeBaseVM>.GetNomMembreAvecAjout<string>((ItemListeBaseVM item) => item.Categorie);
		}
	
		protected ItemListeBaseVM(Func<string> getLibelle, string image = null)
		{
			_libelle = getLibelle;
			_image = image;
			TraductionManager.Add(this);
		}

		protected ItemListeBaseVM(Func<string> getLibelle, string image, string categorie)
			: this(getLibelle, image)
		{
			_categorie = categorie;
		}

		/// <summary>
		/// Only this constructor sets _isEnabled; the other two leave it at the bool default,
		/// false.
		/// </summary>
		protected ItemListeBaseVM(Func<string> getLibelle, string image, bool isEnabled)
			: this(getLibelle, image)
		{
			_isEnabled = isEnabled;
		}
    }
}
