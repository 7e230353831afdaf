using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.VueModele.MyEnum;
using System.Windows;
using System.Windows.Controls;

using MyKernel.RUI.Vue.Resources;

using MyCore.FW.Helper;
using MyCore.FW.Helper.Log;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// Lookless control: its template and visuals come from a style outside this class, so only the
    /// dependency properties below define its surface.
    /// </summary>
    public sealed class IconeChamp : Control
    {
        #region TypeChamp

        /// <summary>
        /// Type du champ
        /// </summary>
        public EnumTypeComposeChampVM TypeChamp
        {
            get { return (EnumTypeComposeChampVM)GetValue(TypeChampProperty); }
            set { SetValue(TypeChampProperty, value); }
        }

        /// <summary>
        /// Default metadata is the enum's default value, so the getter's cast holds even before a
        /// value has been set.
        /// </summary>
        public static readonly DependencyProperty TypeChampProperty = DependencyProperty.Register(ReflexionHelper<IconeChamp>.GetNomMembreSansAjout(x => x.TypeChamp), typeof(EnumTypeComposeChampVM), typeof(IconeChamp), new UIPropertyMetadata(default(EnumTypeComposeChampVM)));
        #endregion

        #region QualificationChamp

        /// <summary>
        /// Qualification du champ
        /// </summary>
        public EnumQualification  QualificationChamp
        {
            get { return (EnumQualification)GetValue(QualificationChampProperty); }
            set { SetValue(QualificationChampProperty, value); }
        }

        /// <summary>
        /// Same enum default as TypeChamp, so the getter works before QualificationChamp is
        /// assigned.
        /// </summary>
        public static readonly DependencyProperty QualificationChampProperty = DependencyProperty.Register(ReflexionHelper<IconeChamp>.GetNomMembreSansAjout(x => x.QualificationChamp), typeof(EnumQualification), typeof(IconeChamp), new UIPropertyMetadata(default(EnumQualification)));
        #endregion

        #region IsIndex

        /// <summary>
        /// Indique si le champ est un index
        /// </summary>
        public bool IsIndex
        {
            get { return (bool)GetValue(IsIndexProperty); }
            set { SetValue(IsIndexProperty, value); }
        }

        /// <summary>
        /// IsIndex and IsClePrimaire are independent flags; nothing here stops both being true at
        /// once.
        /// </summary>
        public static readonly DependencyProperty IsIndexProperty = DependencyProperty.Register(ReflexionHelper<IconeChamp>.GetNomMembreSansAjout(x => x.IsIndex), typeof(bool), typeof(IconeChamp), new UIPropertyMetadata(false));
        #endregion

        #region IsClePrimaire

        /// <summary>
        /// Indique si le champ est la clé primaire
        /// </summary>
        public bool IsClePrimaire
        {
            get { return (bool)GetValue(IsClePrimaireProperty); }
            set { SetValue(IsClePrimaireProperty, value); }
        }

        public static readonly DependencyProperty IsClePrimaireProperty = DependencyProperty.Register(ReflexionHelper<IconeChamp>.GetNomMembreSansAjout(x => x.IsClePrimaire), typeof(bool), typeof(IconeChamp), new UIPropertyMetadata(false));
        #endregion

        #region IsAfficherIndexEtCle

        /// <summary>
        /// Indique si les symboles d'index et de clé doivent être affichés
        /// </summary>
        public bool IsAfficherIndexEtCle
        {
            get { return (bool)GetValue(IsAfficherIndexEtCleProperty); }
            set { SetValue(IsAfficherIndexEtCleProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so index and key symbols show unless a caller turns them off.
        /// </summary>
        public static readonly DependencyProperty IsAfficherIndexEtCleProperty = DependencyProperty.Register(ReflexionHelper<IconeChamp>.GetNomMembreSansAjout(x => x.IsAfficherIndexEtCle), typeof(bool), typeof(IconeChamp), new UIPropertyMetadata(true));
        #endregion
    }
}
