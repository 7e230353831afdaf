using System.Windows.Controls;
using System.Windows.Data;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace App.Views
{
    /// <summary>
    /// The zoom's window, in its plainest form: the zoom's fields on the left (ticked ones become
    /// columns), the rows read for the selected cell on the right, refresh and export below.
    /// </summary>
    internal sealed class FormZoom : MyWindow
    {
        internal FormZoom(ZoomBaseVM vueModele, string titre)
        {
            DataContext = vueModele;
            Title = titre;

            StackPanel boutons = new StackPanel { Orientation = Orientation.Horizontal };
            boutons.Children.Add(new Button { Content = Traduction.rs_Actualiser, Command = vueModele.ActualiserCommand });
            boutons.Children.Add(new Button { Content = Traduction.rs_Exporter, Command = vueModele.ExporterCommand });
            DockPanel.SetDock(boutons, Dock.Bottom);

            TreeView champs = new TreeView { ToolTip = Traduction.rs_Champs };
            champs.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ZoomBaseVM.ChampsDuZoom)));
            DockPanel.SetDock(champs, Dock.Left);

            DataGrid lignes = new DataGrid { IsReadOnly = true };
            lignes.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(nameof(ZoomBaseVM.Enregistrements)));
            lignes.SetBinding(DataGrid.SelectedItemProperty, new Binding(nameof(ZoomBaseVM.SelectedRow)));

            DockPanel contenu = new DockPanel();
            contenu.Children.Add(boutons);
            contenu.Children.Add(champs);
            contenu.Children.Add(lignes);
            Content = contenu;
        }

        public override string NomUniquePourSizeForm => nameof(FormZoom);
    }
}
