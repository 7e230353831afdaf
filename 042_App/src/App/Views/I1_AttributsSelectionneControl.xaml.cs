using GalroVik.RUI.Vue.Fenetres;
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace App.Views
{

    /// <summary>
    /// Fenêtre affichant une grille triable
    /// </summary>
    internal sealed partial class SortableGridWindow : MyWindow
    {
        /// <summary>
        /// Modèle
        /// </summary>
        private readonly DicoVM vueModele;

        /// <summary>
        /// Constructeur
        /// </summary>
        public SortableGridWindow(DicoVM oEtape)
        {
            this.vueModele = oEtape;
            this.InitializeComponent();
        }

        /// <summary>
        /// Pour conservé la taille dans le fichier Json
        /// </summary>
        public override string NomUniquePourSizeForm
        {
            get
            {
                // Key under which this window's size is stored; changing it loses the saved size.
                return "AttributsSelectionneControl";
            }
        }

        /// <summary>
        /// Méthode exécuter lors de l'activation de la fenêtre
        /// </summary>
        /// <param name="e"></param>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Activation fires on every focus return; the null check keeps the first assignment.
            if (this.DataContext == null)
                this.DataContext = this.vueModele;
        }

        /// <summary>
        /// Permet de trier l'affichage de la grid sur la colonne cliquée
        /// </summary>
        private void ItemsGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            DataGridColumn column = e.Column;
            // Handled stops the grid's own sort so only the custom comparer applies.
            e.Handled = true;
            // First click and any non-ascending state sort ascending; a second click toggles to
            // descending.
            column.SortDirection = column.SortDirection != ListSortDirection.Ascending
                ? ListSortDirection.Ascending : ListSortDirection.Descending;
            ((ListCollectionView)CollectionViewSource.GetDefaultView(this.ItemsGrid.ItemsSource)).CustomSort
            = new PropertyComparer((ListSortDirection)column.SortDirection, column.SortMemberPath);
        }
    }

}
