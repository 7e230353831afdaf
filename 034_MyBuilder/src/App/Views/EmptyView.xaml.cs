/*
 * Code-behind for an empty user control that only loads its XAML content.
 */
namespace App.Views {

    using System.Windows.Controls;

    internal sealed partial class EmptyView : UserControl
    {

        /// <summary>
        /// Constructeur
        /// </summary>
        public EmptyView()
        {
            InitializeComponent();
        }
    }
}
