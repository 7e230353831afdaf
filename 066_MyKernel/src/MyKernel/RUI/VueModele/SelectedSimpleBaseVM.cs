/*
 * Base view model with no bound object and no selector, holding selection, open, enabled and
 * visible flags for binding.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
	public abstract class SelectedSimpleBaseVM : VueModeleBase, ISelectable,IOuvrable
	{
		#region Propriétés
		private bool isSelected;
		public static readonly string IsSelectedName = ReflexionHelper<SelectedSimpleBaseVM>.GetNomMembreAvecAjout(_ => _.IsSelected);

		/// <summary>
		/// Only IsSelected compares before assigning, so it notifies only on real changes; the
		/// other flags notify on every assignment. This class reports selection solely through
		/// PropertyChanged.
		/// </summary>
		public bool IsSelected 
		{
			get => this.isSelected;
			set 
			{ 
				if (this.isSelected != value)
				{
					this.isSelected = value;
					this.OnPropertyChanged(IsSelectedName);
				}
			} 
		}

		private bool isOuvert;
		private static readonly string IsOuvertPropertyName = ReflexionHelper<SelectedSimpleBaseVM>.GetNomMembreAvecAjout(_ => _.IsOuvert);
		public bool IsOuvert
		{
			get => this.isOuvert;
			set
			{
				this.isOuvert = value;
				this.OnPropertyChanged(IsOuvertPropertyName);
			}
		}
		/// <summary>
		/// Enabled and visible both start true, while open and selected start false.
		/// </summary>
		private bool isEnabled = true;
		private static readonly string IsEnabledPropertyName = ReflexionHelper<SelectedSimpleBaseVM>.GetNomMembreAvecAjout(_ => _.IsEnabled);
		public bool IsEnabled 
		{
			get => this.isEnabled;
			set
			{
				this.isEnabled = value;
				this.OnPropertyChanged(IsEnabledPropertyName);
			}
		}

		private bool isVisible = true;
		private static readonly string IsVisiblePropertyName = ReflexionHelper<SelectedSimpleBaseVM>.GetNomMembreAvecAjout(_ => _.IsVisible);
		public bool IsVisible
		{
			get => this.isVisible;
			set
			{
				this.isVisible = value;
				this.OnPropertyChanged(IsVisiblePropertyName);
			}
		}
		#endregion Propriétés
	}
}
