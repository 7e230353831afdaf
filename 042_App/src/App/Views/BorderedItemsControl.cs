/*
 * Items control whose generated item containers are CalloutArrowControl instances, each built with
 * the DraggableListBox and Border handed in earlier through SetLayout and SetBorder. Both setters
 * must run before items are generated, because GetContainerForItemOverride reads the fields at
 * that moment and passes null for any not yet set. ItemWidth is a double dependency property that
 * defaults to 1.0.
 */
using System.Windows;
using System.Windows.Controls;

namespace App.Views
{
    #region Programme C#

    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(CalloutArrowControl))]
    internal sealed class BorderedItemsControl : ItemsControl
    {
        #region Attributes
        private DraggableListBox m_Layout;
        private Border Card;
        /// <summary>
        /// Registration name for ItemWidthProperty, computed from the ItemWidth member through the
        /// helper. Static initializers run in textual order, so this field is set before
        /// ItemWidthProperty, which depends on it.
        /// </summary>
        private static readonly string NameProprerty = MyCore.FW.Helper.ReflexionHelper<BorderedItemsControl>.GetNomMembreAvecAjout(s => s.ItemWidth);

        /// <summary>
        /// DependencyProperty ItemWidth
        /// </summary>
        public static readonly DependencyProperty ItemWidthProperty = DependencyProperty.Register(NameProprerty, typeof(double), typeof(BorderedItemsControl), new PropertyMetadata(1.0d));
        #endregion Attributes

        #region Constructor
        /// <summary>
        /// Constructeur de la classe BorderedItemsControl
        /// </summary>
        public BorderedItemsControl()
        {
        }
        #endregion Constructor

        #region Method
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new CalloutArrowControl(GetLayout(), GetBorder());
        }

       
        #region ItemWidth
        public double ItemWidth
        {
            get { return (double)GetValue(ItemWidthProperty); }
            set { SetValue(ItemWidthProperty, value); }
        }
        #endregion ItemWidth

        private DraggableListBox GetLayout()
        {
            return this.m_Layout;
        }

        public void SetLayout(DraggableListBox e)
        {
            this.m_Layout = e;
        }

        private Border GetBorder()
        {
            return this.Card;
        }

        public void SetBorder(Border e)
        {
            this.Card = e;
        }
        #endregion Method
    }
    #endregion Programme C#
}
