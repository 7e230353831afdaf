/*
 * Base view model without a bound object that tracks selection, open state and visibility, and
 * reports selection changes to an optional ISelecteur given at construction.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
    public abstract class SelectedEnabledBaseVM : VueModeleBase,ISelectable,IOuvrable
    {
        #region Fields
        private readonly GalroVik.RUI.VueModele.Interface.ISelecteur selecteur;
		#endregion Fields

		#region Constructeurs
		protected SelectedEnabledBaseVM(GalroVik.RUI.VueModele.Interface.ISelecteur selecteur)
		{
			this.selecteur = selecteur;
		}
		#endregion Constructeurs

		#region Propriétés
		private bool isSelected;
		private static readonly string IsSelectedName = ReflexionHelper<SelectedEnabledBaseVM>.GetNomMembreAvecAjout(_ => _.IsSelected);

		/// <summary>
		/// The notification is raised first, then a non-null selecteur is told to add or remove
		/// this object. There is no equality guard, so setting true twice calls AjouterSelection
		/// twice.
		/// </summary>
		public virtual bool IsSelected
		{
			get => this.isSelected;
			set
			{
				this.isSelected = value;
				this.OnPropertyChanged(IsSelectedName);
				if (selecteur is not null)
				{
					if (this.isSelected)
					{
						selecteur.AjouterSelection(this);
					}
					else
					{
						selecteur.RetirerSelection(this);
					}
				}

			}
		}

		private bool isOuvert;
		private static readonly string IsOuvertName = ReflexionHelper<SelectedEnabledBaseVM>.GetNomMembreAvecAjout(_ => _.IsOuvert);

		/// <summary>
		/// IsOuvert and IsVisible notify on every assignment, even an unchanged one.
		/// </summary>
		public bool IsOuvert
		{
			get => this.isOuvert;
			set
			{
				this.isOuvert = value;
				this.OnPropertyChanged(IsOuvertName);
			}
		}
		/// <summary>
		/// Readonly and never changed here, so IsEnabled is always true and never raises a
		/// notification.
		/// </summary>
		private readonly bool isEnabled = true;

		public bool IsEnabled => this.isEnabled;

		private bool isVisible = true;
		private static readonly string IsVisibleName = ReflexionHelper<SelectedEnabledBaseVM>.GetNomMembreAvecAjout(_ => _.IsVisible);

		public bool IsVisible
		{
			get => this.isVisible;
			set 
            {
                this.isVisible = value;
                this.OnPropertyChanged(IsVisibleName);
            }
		}
		#endregion Propriétés
	}
}
