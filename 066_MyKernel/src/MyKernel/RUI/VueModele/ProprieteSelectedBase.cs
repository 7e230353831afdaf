/*
 * Base view-model for an item that can be selected, opened and hidden, and that keeps an optional
 * selector in step with its selection. Each setter stores the value and raises PropertyChanged
 * under a name computed once from the member expression. IsSelected also adds the item to the
 * selector or removes it.
 */
using System.Linq.Expressions;
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;

namespace MyKernel.RUI.VueModele
{
    public abstract class ProprieteSelectedBase : ProprieteVueModeleIsValideBase, ISelectable, IOuvrable
    {
        #region Variables

        private readonly ISelecteur _Selecteur;
        private bool _IsSelected;

        public static readonly string IsSelectedName = ReflexionHelper<ProprieteSelectedBase>.GetNomMembreAvecAjout(_ => _.IsSelected);

        private bool _IsOuvert;
        private static readonly string _IsOuvertName = ReflexionHelper<ProprieteSelectedBase>.GetNomMembreAvecAjout(_ => _.IsOuvert);

        /// <summary>
        /// The field is private readonly and assigned only here, so IsEnabled always returns true.
        /// </summary>
        private readonly bool _IsEnabled = true;

        private bool _IsVisible = true;
        public static readonly string IsVisibleName = ReflexionHelper<ProprieteSelectedBase>.GetNomMembreAvecAjout(_ => _.IsVisible);

        #endregion Variables

        #region Constructors

        protected ProprieteSelectedBase(ISelecteur selecteur)
        {
            _Selecteur = selecteur;
        }
        #endregion


        #region Properties

        public virtual bool IsSelected
        {
            get => _IsSelected;
            // There is no equality check, so setting true twice calls AjouterSelection twice; the
            // change notification is raised before the selector is updated.
            set
            {
                _IsSelected = value;
                OnPropertyChanged(IsSelectedName);
                // A null selector is allowed; selection then affects only this item.
                if (_Selecteur != null)
                {
                    if (_IsSelected)
                    {
                        _Selecteur.AjouterSelection(this);
                    }
                    else
                    {
                        _Selecteur.RetirerSelection(this);
                    }
                }
            }
        }

        public bool IsOuvert
        {
            get => _IsOuvert;
            set
            {
                _IsOuvert = value;
                OnPropertyChanged(_IsOuvertName);
            }
        }

        public bool IsEnabled => _IsEnabled;

        public bool IsVisible
        {
            get => _IsVisible;
            set
            {
                _IsVisible = value;
                OnPropertyChanged(IsVisibleName);
            }
        }

        #endregion Properties

    }
}
