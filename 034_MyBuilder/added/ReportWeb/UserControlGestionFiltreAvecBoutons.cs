using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MyKernel.RUI.Vue.UserControls
{
    /// <summary>
    /// Whether the filter manager shows its buttons.
    /// </summary>
    public enum EnumBoutonsVisiblesDansGestionFiltre
    {
        Afficher,
        Cacher
    }

    /// <summary>
    /// A filter manager (FiltreGestionBaseDC as data context): its filters as they are shown, joined by their operators,
    /// with the buttons that add, edit, move and remove them.
    /// </summary>
    public sealed class UserControlGestionFiltreAvecBoutons : UserControl
    {
        private readonly StackPanel _boutons = new() { Orientation = Orientation.Horizontal };

        public UserControlGestionFiltreAvecBoutons()
        {
            filtreTreeView = new ListView();
            filtreTreeView.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("FiltreGroupe.ArbreAvecAffiche"));
            AjouterBouton("+", "NouveauFiltreCommand");
            AjouterBouton("...", "ModifierFiltreCommand");
            AjouterBouton("^", "MonterFiltreCommand");
            AjouterBouton("v", "DescendreFiltreCommand");
            AjouterBouton("x", "SupprimerFiltreCommand");
            var panneau = new DockPanel();
            DockPanel.SetDock(_boutons, Dock.Top);
            panneau.Children.Add(_boutons);
            panneau.Children.Add(filtreTreeView);
            Content = panneau;
        }

        /// <summary>
        /// The list of the filters, where fields are dropped.
        /// </summary>
        public ListView filtreTreeView { get; }

        public EnumBoutonsVisiblesDansGestionFiltre BoutonsVisiblesDansGestionFiltre
        {
            get => _boutons.Visibility == Visibility.Visible ? EnumBoutonsVisiblesDansGestionFiltre.Afficher : EnumBoutonsVisiblesDansGestionFiltre.Cacher;
            set => _boutons.Visibility = value == EnumBoutonsVisiblesDansGestionFiltre.Afficher ? Visibility.Visible : Visibility.Collapsed;
        }

        private void AjouterBouton(string texte, string commande)
        {
            var bouton = new Button { Content = texte };
            bouton.SetBinding(Button.CommandProperty, new Binding(commande));
            _boutons.Children.Add(bouton);
        }
    }
}
