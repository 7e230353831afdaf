using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalroVik.FW.MyEnum;
using GalroVik.RUI.Vue.Fenetres;
using MyTranslation.FW;

namespace App.Views
{
    /// <summary>
    /// The selection box of the message service (MyMessageBox.ShowSelectionBox): a label, a list of values
    /// shown by their labels with the default value chosen, and OK and Cancel.
    /// </summary>
    internal sealed class SelectionDialogWindow : MyWindow
    {
        private readonly ComboBox _Valeurs;
        private EnumDialogResult _DialogResult = EnumDialogResult.Cancel;

        internal SelectionDialogWindow(string titre, string libelleSaisie, string libelleBoutonOk, int width, Func<object, string> getLibelle,
            object valeurParDefaut, IEnumerable<object> values)
        {
            Title = titre;
            Width = width;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;

            List<object> valeurs = values.ToList();
            _Valeurs = new ComboBox { Margin = new Thickness(0, 5, 0, 10) };
            foreach (object valeur in valeurs)
            {
                _Valeurs.Items.Add(new ComboBoxItem { Content = getLibelle(valeur), Tag = valeur });
            }
            _Valeurs.SelectedIndex = valeurs.IndexOf(valeurParDefaut);

            var ok = new Button { Content = string.IsNullOrEmpty(libelleBoutonOk) ? Traduction.rs_OK : libelleBoutonOk, IsDefault = true, MinWidth = 80, Margin = new Thickness(0, 0, 5, 0) };
            ok.Click += (s, e) =>
            {
                _DialogResult = EnumDialogResult.Ok;
                Close();
            };
            var annuler = new Button { Content = Traduction.rs_Annuler, IsCancel = true, MinWidth = 80 };
            var boutons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            boutons.Children.Add(ok);
            boutons.Children.Add(annuler);

            var contenu = new StackPanel { Margin = new Thickness(20) };
            contenu.Children.Add(new TextBlock { Text = libelleSaisie, TextWrapping = TextWrapping.Wrap });
            contenu.Children.Add(_Valeurs);
            contenu.Children.Add(boutons);
            Content = contenu;
        }

        /// <summary>
        /// The chosen value, or null when none is chosen.
        /// </summary>
        internal object ValeurSelectionnee => (_Valeurs.SelectedItem as ComboBoxItem)?.Tag;

        internal EnumDialogResult GetDialogResult() => _DialogResult;

        internal void SetOwner(Window owner)
        {
            Owner = owner;
            WindowStartupLocation = Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
        }
    }
}
