using System;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Controls;
using MyCore.FW.Helper;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// Classe IconeAllChampGroupe
    /// </summary>
    public sealed class IconeAllChampGroupe : Control
    {
        #region constructors
        /// <summary>
        /// Constructeur statique
        /// </summary>
        static IconeAllChampGroupe()
        {
            // The names are derived from getter lambdas, as in the other components. Both
            // properties default to false, which means no group indicator and not a table field.
            ParameterExpression param;
            // affectation
            param = Expression.Parameter(typeof(IconeAllChampGroupe), "info");
            // The visibility of the group indicator is exposed as a plain boolean, for the
            // control's template to use.
            IsChampGroupeVisibleProperty = DependencyProperty.Register(ReflexionHelper<IconeAllChampGroupe>.GetNomMembreSansAjout(Expression.Lambda<Func<IconeAllChampGroupe, bool>>(Expression.Property(param, typeof(IconeAllChampGroupe).GetMethod("get_IsChampGroupeVisible")), param)), typeof(bool), typeof(IconeAllChampGroupe), new UIPropertyMetadata(false));
            param = Expression.Parameter(typeof(IconeAllChampGroupe), "info");
            // This property marks the field as coming from a table. It is a separate flag from
            // group visibility, so both can be true at once.
            IsChampTableProperty = DependencyProperty.Register(ReflexionHelper<IconeAllChampGroupe>.GetNomMembreSansAjout(Expression.Lambda<Func<IconeAllChampGroupe, bool>>(Expression.Property(param, typeof(IconeAllChampGroupe).GetMethod("get_IsChampTable")), param)), typeof(bool), typeof(IconeAllChampGroupe), new UIPropertyMetadata(false));
        }
        #endregion //constructors

        #region public properties
        /// <summary>
        /// Est-ce que le champ de groupe est visible
        /// </summary>
        public bool IsChampGroupeVisible { get => (bool)GetValue(IsChampGroupeVisibleProperty); set => SetValue(IsChampGroupeVisibleProperty, value); }
        /// <summary>
        /// Est-ce que l'on est un champ de table
        /// </summary>
        public bool IsChampTable { get => (bool)GetValue(IsChampTableProperty); set => SetValue(IsChampTableProperty, value); }
        #endregion //public properties
        
        #region fields
        /// <summary>
        /// Propriété de dépendance contenant la boolléen de visibilté
        /// </summary>
        public static readonly DependencyProperty IsChampGroupeVisibleProperty;
        /// <summary>
        /// Propriété de dépendance indiquant si l'on est un champ de table
        /// </summary>
        public static readonly DependencyProperty IsChampTableProperty;
        #endregion //fields
    }
}
