/*
 * Code-behind for a frequency editing control. When IsPourProgrammation is true at load time, it
 * hides textBlock1, relabels the date picker, gives many inputs grey backgrounds and borders, and
 * lays out listBoxJours in a three-row grid. It also passes the list box's mouse-wheel scrolling
 * on to the surrounding layout.
 */
using GalroVik.RUI.Vue.Resources;
using MyTranslation.FW;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MyKernel.RUI.Vue.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserControlFrequence.xaml
    /// </summary>
    public sealed partial class UserControlFrequence : UserControl
    {
        #region Constructeur
        public UserControlFrequence()
        {
            InitializeComponent();
            // The flag is read only inside this Loaded handler, so it has to be set before the
            // control loads; the restyling runs again on each Loaded event.
            Loaded += delegate
            {
                if (IsPourProgrammation)
                {
                    textBlock1.Visibility = Visibility.Collapsed;
                    MyDateTimePicker1.LibelleZoneDate = Traduction.rs_DateDeDebut;
                    MyDateTimePicker1.LibelleZoneHeure = Traduction.rs_Heure;
                    MyDateTimePicker1.BorderBrush = Couleurs.GrisEB;
                    comboBoxType.Background = Couleurs.GrisEB;
                    comboBoxType.BorderBrush = Couleurs.GrisEB;
                    Numeric_Minutes.BorderBrush = Couleurs.GrisEB;
                    // UniformGrid with Rows set to 3 and no column count makes enough columns to
                    // fit the items: seven items give three columns.
                    FrameworkElementFactory factory = new FrameworkElementFactory(typeof(UniformGrid));
                    factory.SetValue(UniformGrid.RowsProperty, 3);
                    listBoxJours.ItemsPanel = new ItemsPanelTemplate(factory);

                    Numeric_HeureMens.BorderBrush = Couleurs.GrisEB;
                    ComboBoxMensuel.Background = Couleurs.GrisEB;
                    ComboBoxMensuel.BorderBrush = Couleurs.GrisEB;
                    ComboBoxMensuelSemaine.Background = Couleurs.GrisEB;
                    ComboBoxMensuelSemaine.BorderBrush = Couleurs.GrisEB;
                    ComboBoxMensuelJour.Background = Couleurs.GrisEB;
                    ComboBoxMensuelJour.BorderBrush = Couleurs.GrisEB;
                    Numeric_MinutesMois.BorderBrush = Couleurs.GrisEB;
                    Numeric_Heures.BorderBrush = Couleurs.GrisEB;
                    Numeric_Jours.BorderBrush = Couleurs.GrisEB;
                    Numeric_MinutesSemaine.BorderBrush = Couleurs.GrisEB;
                    Numeric_HeureSemaine.BorderBrush = Couleurs.GrisEB;
                    Numeric_MinutesAn.BorderBrush = Couleurs.GrisEB;
                    Numeric_HeureAn.BorderBrush = Couleurs.GrisEB;
                    Numeric_Mois.BorderBrush = Couleurs.GrisEB;
                    DatePicker1.Background = Couleurs.GrisEB;
                    DatePicker1.BorderBrush = Couleurs.GrisEB;
                }
            };
        }
        #endregion

        #region IsPourProgrammation
        private bool _IsPourProgrammation = false;

        /// <summary>
        /// This is a plain CLR property, not a dependency property, so it cannot be bound. Changing
        /// it after load restyles nothing.
        /// </summary>
        public bool IsPourProgrammation
        {
            get { return _IsPourProgrammation; }
            set { _IsPourProgrammation = value; }
        }

        #endregion

        private void ListBox_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Marking the preview handled stops the ListBox from using the wheel itself. A new
            // bubbling MouseWheel event, with the same device, timestamp and delta, is then raised
            // from this control so an enclosing scroll viewer scrolls instead.
            e.Handled = true;
            var eventArg = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta);
            eventArg.RoutedEvent = MouseWheelEvent;
            eventArg.Source = sender;
            RaiseEvent(eventArg);
        }
    }
}
