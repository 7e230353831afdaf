/*
 * Wraps one tab of a glossary item as a checkbox that starts checked. Each real change of the
 * check state updates the field, is passed to the owning ItemGlossaireVM through
 * AjouterEtDoCkeckOnglet, and is then notified to the view. The name is read from the tab on every
 * get.
 */
using System;
using System.Linq.Expressions;
using VelmeRex.BI.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyPage.Mod.Const;

namespace MyPage.RUI.VueModele
{
    public sealed class ItemGlossaireOngletVM : VueModeleBase<Onglet>, INom
    {
        private readonly ItemGlossaireVM _itemGlossaireVM;

        private static readonly string nomProprieteIsChecked;

        private bool _isChecked = true;

        internal ItemGlossaireOngletVM(Onglet onglet, ItemGlossaireVM itemGlossaireVM)
            : base(onglet)
        {
            _itemGlossaireVM = itemGlossaireVM;
        }

        static ItemGlossaireOngletVM()
        {
            {
                ParameterExpression __param = Expression.Parameter(typeof(ItemGlossaireOngletVM), Lambdas.Etbf0);

                nomProprieteIsChecked = ReflexionHelper<ItemGlossaireOngletVM>.GetNomMembreAvecAjout(Expression.Lambda<Func<ItemGlossaireOngletVM, bool>>(Expression.Property(__param, typeof(ItemGlossaireOngletVM).GetMethod("get_IsChecked", new Type[] { })), __param));

            }
        }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                // Setting the same value is ignored, so the owner is not told twice.
                if (_isChecked == value)
                {
                    return;
                }

                _isChecked = value;

                // The field is set before this call, so the owner reading IsChecked sees the new
                // state.
                _itemGlossaireVM.AjouterEtDoCkeckOnglet(this, _isChecked);

                OnPropertyChanged(nomProprieteIsChecked);
            }
        }

        public string Nom
        {
            get
            {
                return ObjetBinded.Nom;
            }
        }
    }
}
