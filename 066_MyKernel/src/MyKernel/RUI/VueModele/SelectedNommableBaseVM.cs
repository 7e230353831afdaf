/*
 * Generic base view model for a bound object whose label comes from a supplied delegate and can be
 * translated. The constructor registers the instance with TraductionManager, and UpdateLibelle
 * raises PropertyChanged for Libelle so that bindings read getLibelle again. It also tracks
 * selection and forwards it to an optional public Selecteur. The open, enabled, visible and public
 * flags are all overridable and notify on every assignment.
 */
using System;
using MyCore.FW.Helper;
using GalroVik.RUI.Traductions;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
    public abstract class SelectedNommableBaseVM<T> : VueModeleBase<T>, INommableValeurTraduisible, ISelectable,IOuvrable
    {
        #region Fields
        private bool isPublic = true;
        private readonly Func<string> getLibelle;
        /// <summary>
        /// Public field set once by the constructor; when it is null, IsSelected reports selection
        /// to no one.
        /// </summary>
        public readonly GalroVik.RUI.VueModele.Interface.ISelecteur Selecteur;
        #endregion Fields

        #region Constructeurs
        protected SelectedNommableBaseVM(T objetbinded, Func<string> getLibelle, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur) : base(objetbinded)
        {
            this.Selecteur = selecteur;
            this.getLibelle = getLibelle;
            // Registration comes after getLibelle is stored, so Libelle can already be read by the
            // time the instance is registered.
            TraductionManager.Add(this);
        }
        #endregion Constructeurs

        #region Propriétés d'interface INommableValeurTraduisible

        private bool isSelected;
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each T computes its own
        /// copy of these member names.
        /// </summary>
        public static readonly string IsSelectedName = ReflexionHelper<SelectedNommableBaseVM<T>>.GetNomMembreAvecAjout(_ => _.IsSelected);

        /// <summary>
        /// Unlike SelectedEnabledBaseVM, the Selecteur is updated before the notification is
        /// raised. There is no equality guard, so assigning true again calls AjouterSelection
        /// again.
        /// </summary>
        public virtual bool IsSelected
        {
            get => this.isSelected;
            set
            {
                this.isSelected = value;
                if (Selecteur != null)
                {
                    if (this.isSelected)
                    {
                        Selecteur.AjouterSelection(this);

                    }
                    else
                    {
                        Selecteur.RetirerSelection(this);
                    }
                }
                this.OnPropertyChanged(IsSelectedName);
            }
        }

        private bool isOuvert;
        private static readonly string IsOuvertName = ReflexionHelper<SelectedNommableBaseVM<T>>.GetNomMembreAvecAjout(_ => _.IsOuvert);

        public virtual bool IsOuvert
        {
            get => this.isOuvert;
            set
            {
                this.isOuvert = value;
                this.OnPropertyChanged(IsOuvertName);
            }
        }

        private bool isEnabled = true;
        private static readonly string IsEnabledName = ReflexionHelper<SelectedNommableBaseVM<T>>.GetNomMembreAvecAjout(_ => _.IsEnabled);

        public virtual bool IsEnabled
        {
            get => this.isEnabled; 
            set
            {
                this.isEnabled = value;
                this.OnPropertyChanged(IsEnabledName);
            }
        }

        private bool isVisible = true;
        protected static readonly string _IsVisibleName = ReflexionHelper<SelectedNommableBaseVM<T>>.GetNomMembreAvecAjout(_ => _.IsVisible);

        public virtual bool IsVisible
        {
            get => this.isVisible; 
            set
            {
                this.isVisible = value;
                this.OnPropertyChanged(_IsVisibleName);
            }
        }

		public virtual bool IsPublic
		{
			get => this.isPublic;
			set
			{
				isPublic = value;
				// The member name is computed by ReflexionHelper on every set, instead of being
				// cached in a static field as it is for the other flags.
				OnPropertyChanged(ReflexionHelper<SelectedNommableBaseVM<T>>.GetNomMembreAvecAjout(_ => _.IsPublic));
			}
		}


		/// <summary>
		/// Calls the delegate on each read, so the text is whatever getLibelle returns at that
		/// moment; nothing is cached.
		/// </summary>
		public string Libelle => this.getLibelle();
        #endregion Propriétés d'interface INommableValeurTraduisible

        #region Méthodes d'interface INommableValeurTraduisible
        public void UpdateLibelle()
        {
            this.OnPropertyChanged(ReflexionHelper<SelectedNommableBaseVM<T>>.GetNomMembreAvecAjout(_ => _.Libelle));
        }

		#endregion Méthodes d'interface INommableValeurTraduisible

	
	}
}
