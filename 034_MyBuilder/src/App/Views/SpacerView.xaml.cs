/*
 * Code-behind for a spacer user control that only loads its XAML content.
 */
namespace App.Views {

    using System.Windows.Controls;

    internal sealed partial class SpacerView : UserControl
    {

        /// <summary>
        /// Constructeur
        /// </summary>
        public SpacerView()
        {
            InitializeComponent();
        }
    }
}
