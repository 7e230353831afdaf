/*
 * Pairs a display name with an arbitrary value for a selection list. Nom can change and raises a
 * property-change notification, while the value is fixed at construction and read back through
 * GetValeur.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.VueModele;
using System;
using System.Linq.Expressions;

namespace MyKernel.RUI.Vue.Fenetres.Dialogs
{
    public sealed class SelectionBoxValeur : VueModeleBase
    {
        #region Membres

        private readonly Object _valeur;

        private String nom;

        public static readonly String NomName;
        // static constructeur : initialisation des membres static
        static SelectionBoxValeur()
        {
            // Builds the expression t => t.Nom from the getter by reflection, once per type, so
            // the notification name is computed a single time rather than on every set.
            var t = Expression.Parameter(typeof(SelectionBoxValeur), "t");
            NomName = ReflexionHelper<SelectionBoxValeur>.GetNomMembreAvecAjout(Expression.Lambda<Func<SelectionBoxValeur, String>>(Expression.Property(t, typeof(SelectionBoxValeur).GetMethod("get_Nom", new Type[] { })), t));

        }
        #endregion

        #region Constructeurs

        public SelectionBoxValeur(String nom, Object valeur)
        {
            Nom = nom;
            _valeur = valeur;
        }
        #endregion

        #region Fonctions private

        internal Object GetValeur()
        {
            return _valeur;
        }
        #endregion

        #region Properties Public

        public String Nom
        {
            get => nom;
            set
            {
                nom = value;

                OnPropertyChanged(NomName);
            }
        }
        #endregion
    }
}
