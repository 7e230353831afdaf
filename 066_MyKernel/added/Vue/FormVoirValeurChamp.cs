using System.Windows.Controls;
using System.Windows.Data;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// Shows a field's distinct values with their counts, filtered by the search text, and the button that shows
    /// the query that read them.
    /// </summary>
    public sealed class FormVoirValeurChamp : MyWindow
    {
        public FormVoirValeurChamp(VoirValeurChampVM voirValeurChampVM)
        {
            DataContext = voirValeurChampVM;
            SetBinding(TitleProperty, nameof(VoirValeurChampVM.Libelle));
            Width = 400;
            Height = 600;

            var recherche = new TextBox();
            recherche.SetBinding(TextBox.TextProperty, new Binding(nameof(VoirValeurChampVM.ValeurRecherche)) { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            var requete = new Button { Content = MyTranslation.FW.Traduction.rs_RequeteSQL, Command = voirValeurChampVM.AfficherRequeteSQL };
            var valeurs = new ListView { ItemsSource = voirValeurChampVM.ValeurList };
            var panneau = new DockPanel();
            DockPanel.SetDock(recherche, System.Windows.Controls.Dock.Top);
            DockPanel.SetDock(requete, System.Windows.Controls.Dock.Bottom);
            panneau.Children.Add(recherche);
            panneau.Children.Add(requete);
            panneau.Children.Add(valeurs);
            Content = panneau;
        }
    }
}
