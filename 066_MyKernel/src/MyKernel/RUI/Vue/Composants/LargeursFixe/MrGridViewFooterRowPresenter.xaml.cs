/*
 * Builds a horizontal row of cells under the list, one per column of the GridViewLargeursFixe,
 * each holding a button whose visibility follows the matching entry of the owning list's
 * IsLargeurs. The row is built when the panel is initialized and rebuilt each time the templated
 * parent MrListViewLargeurFixe raises ViewChanged. Each cell's width is bound to its column, and
 * clicking a cell's button sets IsCoched to false on the entry with the same index, which the
 * visibility binding then reflects.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyCore.FW.Helper.Log;

using MyKernel.RUI.Vue.Resources;

namespace MyKernel.RUI.Vue.Composants.LargeursFixe
{
    /// <summary>
    /// Représente un grâphique représentant l'état du bouton permettant de redimensionner la largeur de chaque colonne.
    /// </summary>
    [TemplatePart(Name = "buttonControlTemplate", Type = typeof(ControlTemplate))]
    public sealed class MrGridViewFooterRowPresenter : StackPanel
    {
        #region 1er constructeur. Répond au protocole.

        public MrGridViewFooterRowPresenter() : base()
        {
            base.Orientation = Orientation.Horizontal;
        }

        #endregion

        //Initialisation des colonnes.
        protected override void OnInitialized(EventArgs pArgs)
        {
            // The panel must sit in the template of a MrListViewLargeurFixe; otherwise no handler
            // is attached and no cells are built.
            var gridView = this.TemplatedParent as MrListViewLargeurFixe;
            if (gridView != null)
            {
                gridView.ViewChanged += GridViewSelfChanged;
            }
            base.OnInitialized(pArgs);
            this.AfficherBouton();
        }
        private void AfficherBouton()
        {
            // If the view is not a GridViewLargeursFixe, the existing children are left as they
            // are rather than cleared.
            if ((this.TemplatedParent as MrListViewLargeurFixe)?.View is GridViewLargeursFixe view)
            {
                this.colonnes = view.Columns;
                this.parent = view.Parent;
                // Clearing first keeps a rebuild triggered by ViewChanged from appending a second
                // set of cells.
                this.Children.Clear();
                //Création et remplissage de la garniture constituée.
                for (int i = 0; i < this.colonnes.Count; i++)
                {
                    //Création de la grille d'une cellule.
                    System.Windows.Controls.Grid footer = new System.Windows.Controls.Grid(), button2 = new System.Windows.Controls.Grid();
                    System.Windows.Controls.GridViewColumn column = this.colonnes[i];
                    System.Windows.Data.MultiBinding multiBinding = new System.Windows.Data.MultiBinding() { Converter = Converters.ConverterIdentity };
                    System.Windows.Controls.Button buttonColonne = new System.Windows.Controls.Button() { Template = this.FindResource("MrButtonControlTemplate") as System.Windows.Controls.ControlTemplate };
                    buttonColonne.Click += this.BoutonColonneClick;
                    buttonColonne.Cursor = Cursors.Hand;
                    // The column index is stored on the button itself so the single click handler
                    // can tell which IsLargeurs entry to change.
                    buttonColonne.SetValue(MrListViewLargeurFixe.IndexDansTableauProperty, i);
                    buttonColonne.Margin = new Thickness(0, 0, -5, 0);
                    buttonColonne.MinWidth = 0;

                    // The paths are member names of this panel but resolve against the
                    // GridViewColumn source, which has members with the same names, so the cell
                    // follows both the column's actual and declared widths.
                    multiBinding.Bindings.Add(new System.Windows.Data.Binding(this.actualWidthBindingName) { Source = column, Converter = Converters.ConverterIdentity });
                    multiBinding.Bindings.Add(new System.Windows.Data.Binding(this.widthBindingName) { Source = column, Converter = Converters.ConverterIdentity });
                    footer.SetBinding(System.Windows.Controls.Border.WidthProperty, multiBinding);
                    /*Affiche le bouton que si la valeur du tuple est coché*/
                    button2.SetBinding(VisibilityProperty, this.CreerBindingButton(i));
                    button2.Children.Add(buttonColonne);
                    footer.Children.Add(button2);
                    this.Children.Add(footer);
                }
            }
        }

        /// <summary>
        /// S'optient en mettant le container MrListViewLargeurFixe comme parent
        /// </summary>
        private MrListViewLargeurFixe parent;
        private GridViewColumnCollection colonnes;

        /// <summary>
        /// Computed when the instance is created, so they are ready when OnInitialized uses them as
        /// binding paths.
        /// </summary>
        private readonly string actualWidthBindingName = ReflexionHelper<MrGridViewFooterRowPresenter>.GetNomMembreSansAjout(x => x.ActualWidth);
        private readonly string widthBindingName = ReflexionHelper<MrGridViewFooterRowPresenter>.GetNomMembreSansAjout(x => x.Width);

        private void GridViewSelfChanged(object pSender, EventArgs pArgs)
        {
            this.AfficherBouton();
        }
        private void BoutonColonneClick(object pSender, RoutedEventArgs pArgs)
        {
            if (pArgs.Source is System.Windows.Controls.Button sourceButton)//Le bouton qui a lançé l'événement
            {
                // parent is the one taken from the view at the last rebuild; with IsCoched false
                // the visibility binding from CreerBindingButton hides the button.
                this.parent.IsLargeurs[(int)sourceButton.GetValue(MrListViewLargeurFixe.IndexDansTableauProperty)].IsCoched = false;
            }
        }

        /// <summary>
        /// Créé un binding pour les boutons de redimensionnement de colonne
        /// </summary>
        /// <param name="pPosition">Numéro de la colonne où appliquer le binding</param>
        private BindingBase CreerBindingButton(int pPosition)
        {
            // The source is the IsLargeurs entry object at build time, so IsLargeurs must hold at
            // least as many entries as there are columns, and replacing an entry later leaves this
            // binding on the old object until the next rebuild.
            return new System.Windows.Data.Binding(MyKernel.RUI.VueModele.MyTuple.IsCochedName) { Converter = GalroVik.RUI.Vue.Resources.Converters.ConverterBoolToVisibility, Source = this.parent.IsLargeurs[pPosition] };
        }
    }
}
