using System.Windows;
using System.Windows.Controls;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.RUI.VueModele;
using MyTableur.FW.FW.Classe;
using MyTranslation.FW;

namespace MyKernel.RUI.Vue.Fenetres
{
    /// <summary>
    /// The choice of the cells an Excel source reads: one of the open workbook's sheets or named
    /// zones, or a range typed in, starting from the current one.
    /// </summary>
    public sealed class FormPlageExcel : MyWindow
    {
        private readonly ComboBox _Zones;
        private readonly TextBox _Plage;

        public FormPlageExcel(TableurBase tableur, string plage, bool isUniquementZone)
        {
            Title = Traduction.rs_ConfigurationSourceFichierExcel;
            Width = 420;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;

            _Zones = new ComboBox { Margin = new Thickness(0, 5, 0, 10) };
            foreach (var zone in tableur.GetZones().Where(z => !isUniquementZone || !z.IsFeuille))
            {
                var zoneVM = new NommableCategorisedZoneVM(zone, zone.IsFeuille ? Traduction.rs_FEUILLES : Traduction.rs_ZONES, z => z.Nom, null);
                _Zones.Items.Add(new ComboBoxItem { Content = zone.Nom, Tag = zoneVM });
                if (string.Equals(zone.Nom, plage, StringComparison.OrdinalIgnoreCase))
                    _Zones.SelectedIndex = _Zones.Items.Count - 1;
            }
            _Plage = new TextBox { Text = _Zones.SelectedIndex < 0 ? plage : string.Empty, Margin = new Thickness(0, 0, 0, 10) };
            // A range typed in replaces the chosen zone, and the other way round.
            _Zones.SelectionChanged += (s, e) => { if (_Zones.SelectedIndex >= 0) _Plage.Text = string.Empty; };
            _Plage.TextChanged += (s, e) => { if (!string.IsNullOrEmpty(_Plage.Text)) _Zones.SelectedIndex = -1; };

            var ok = new Button { Content = Traduction.rs_OK, IsDefault = true, MinWidth = 80, Margin = new Thickness(0, 0, 5, 0) };
            ok.Click += (s, e) => DialogResult = true;
            var annuler = new Button { Content = Traduction.rs_Annuler, IsCancel = true, MinWidth = 80 };
            var boutons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            boutons.Children.Add(ok);
            boutons.Children.Add(annuler);

            var contenu = new StackPanel { Margin = new Thickness(20) };
            contenu.Children.Add(_Zones);
            contenu.Children.Add(_Plage);
            contenu.Children.Add(boutons);
            Content = contenu;
        }

        public override string NomUniquePourSizeForm => "6C1F0B7E-2A44-4D8E-9E51-0F4B2C7D9A13";

        /// <summary>The sheet or zone chosen, or null when a range is typed in.</summary>
        public NommableCategorisedZoneVM SelectedZone => (_Zones.SelectedItem as ComboBoxItem)?.Tag as NommableCategorisedZoneVM;

        /// <summary>The range typed in.</summary>
        public string Plage => _Plage.Text;
    }
}
