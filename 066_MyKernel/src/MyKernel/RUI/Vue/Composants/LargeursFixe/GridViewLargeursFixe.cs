using System.Windows.Controls;

namespace MyKernel.RUI.Vue.Composants.LargeursFixe
{
    /// <summary>
    /// Représente une GridView contenant un en-tête qui peut être spécifié par une ligne de la source de la liste.
    /// </summary>
    public sealed class GridViewLargeursFixe : GridView
    {
        /// <summary>
        /// Public parameterless constructor so the view can be created from XAML.
        /// </summary>
        public GridViewLargeursFixe()
        {
        }
        private MrListViewLargeurFixe parent;
        /// <summary>
        /// Link back to the owning list view; the footer presenter reads it to reach IsLargeurs.
        /// </summary>
        public MrListViewLargeurFixe Parent
        {
            get { return this.parent; }
            set { this.parent = value; }
        }
    }
}
