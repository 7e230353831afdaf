/*
 * Edits a nullable date and time through three day, month and year text blocks, three hour, minute
 * and second boxes, and a calendar in a popup. DateTimeValue is the single value that all of these
 * read and write. Typing, arrow keys and calendar picks each rebuild DateTimeValue by replacing
 * only the part they edit, starting from the current clock time when no value is set yet. Changes
 * to DateTimeValue flow back to the texts through DateTimeValueChanged, which leaves a focused box
 * untouched so typing is not overwritten. The m_evenement flag marks writes the class makes
 * itself, so that TextBoxChanged does not turn them back into value changes.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;
using Calendar = System.Windows.Controls.Calendar;

namespace GalroVik.RUI.Composant
{
    [TemplatePart(Name = "PART_tbJour", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_tbMois", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_tbAn", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PART_tbxHeure", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_tbxMinute", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_tbxSeconde", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_Calendar", Type = typeof(Calendar))]
    [TemplatePart(Name = "PART_GridDate", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_Popup", Type = typeof(Popup))]
    public class MyDateTimePicker : Control
    {
        private TextBlock m_tbJour;
        private TextBlock m_tbMois;
        private TextBlock m_tbAn;
        private TextBox m_tbxHeure;
        private TextBox m_tbxMinute;
        private TextBox m_tbxSeconde;
        private Calendar m_date;
        private Grid m_gridDate;
        private Popup m_popup;

        /// <summary>
        /// True while this class writes into the hour, minute or second box. TextBoxChanged returns
        /// early then, so those writes are not fed back into DateTimeValue through it.
        /// </summary>
        private bool m_evenement = false;

        /// <summary>
        /// Registers each dependency property under a name obtained from the helper given a lambda
        /// that selects it. Only DateTimeValue gets a change callback, and the three display flags
        /// default to true.
        /// </summary>
        static MyDateTimePicker()
        {
            Expression<Func<MyDateTimePicker, DateTime?>> expDateTimeValue = a => a.DateTimeValue;
            DateTimeValuePropertyName = ReflexionHelper<MyDateTimePicker>.GetNomMembreSansAjout(expDateTimeValue);

            DateTimeValueProperty = DependencyProperty.Register(
            name: DateTimeValuePropertyName,
            propertyType: typeof(DateTime?),
            ownerType: typeof(MyDateTimePicker),
            typeMetadata: new UIPropertyMetadata(defaultValue: null, propertyChangedCallback: (sender, e) => DateTimeValueChanged(sender, e)));

            Expression<Func<MyDateTimePicker, string>> expLibelleZoneDate = a => a.LibelleZoneDate;
            LibelleZoneDatePropertyName = ReflexionHelper<MyDateTimePicker>.GetNomMembreSansAjout(expLibelleZoneDate);

            LibelleZoneDateProperty = DependencyProperty.Register(
            name: LibelleZoneDatePropertyName,
            propertyType: typeof(string),
            ownerType: typeof(MyDateTimePicker),
            typeMetadata: new UIPropertyMetadata(null));

            Expression<Func<MyDateTimePicker, string>> expLibelleZoneHeure = a => a.LibelleZoneHeure;
            LibelleZoneHeurePropertyName = ReflexionHelper<MyDateTimePicker>.GetNomMembreSansAjout(expLibelleZoneHeure);

            LibelleZoneHeureProperty = DependencyProperty.Register(
            name: LibelleZoneHeurePropertyName,
            propertyType: typeof(string),
            ownerType: typeof(MyDateTimePicker),
            typeMetadata: new UIPropertyMetadata(null));

            Expression<Func<MyDateTimePicker, bool>> expIsAfficherDate = a => a.IsAfficherDate;
            IsAfficherDatePropertyName = ReflexionHelper<MyDateTimePicker>.GetNomMembreSansAjout(expIsAfficherDate);

            IsAfficherDateProperty = DependencyProperty.Register(
            name: IsAfficherDatePropertyName,
            propertyType: typeof(bool),
            ownerType: typeof(MyDateTimePicker),
            typeMetadata: new UIPropertyMetadata(defaultValue: true));

            Expression<Func<MyDateTimePicker, bool>> expIsAfficherHeure = a => a.IsAfficherHeure;
            IsAfficherHeurePropertyName = ReflexionHelper<MyDateTimePicker>.GetNomMembreSansAjout(expIsAfficherHeure);

            IsAfficherHeureProperty = DependencyProperty.Register(
            name: IsAfficherHeurePropertyName,
            propertyType: typeof(bool),
            ownerType: typeof(MyDateTimePicker),
            typeMetadata: new UIPropertyMetadata(defaultValue: true));

            Expression<Func<MyDateTimePicker, bool>> expIsAfficherSeconde = a => a.IsAfficherSeconde;
            IsAfficherSecondePropertyName = ReflexionHelper<MyDateTimePicker>.GetNomMembreSansAjout(expIsAfficherSeconde);

            IsAfficherSecondeProperty = DependencyProperty.Register(
            name: IsAfficherSecondePropertyName,
            propertyType: typeof(bool),
            ownerType: typeof(MyDateTimePicker),
            typeMetadata: new UIPropertyMetadata(defaultValue: true));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(MyDateTimePicker), new FrameworkPropertyMetadata(typeof(MyDateTimePicker)));
        }

        public MyDateTimePicker()
        {
        }

        /// <summary>
        /// Looks up every template part and wires handlers only on the parts found. It then pushes
        /// the current value into them, because the property callback does nothing before the
        /// control is loaded.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_tbJour = Template.FindName("PART_tbJour", this) as TextBlock;
            m_tbMois = Template.FindName("PART_tbMois", this) as TextBlock;
            m_tbAn = Template.FindName("PART_tbAn", this) as TextBlock;
            m_tbxHeure = Template.FindName("PART_tbxHeure", this) as TextBox;
            if (m_tbxHeure != null)
            {
                m_tbxHeure.PreviewTextInput += PreviewTextInput_Heure;
                m_tbxHeure.TextChanged += TextBoxChanged_Heure;
                m_tbxHeure.LostFocus += TextBox_LostFocus;
                m_tbxHeure.PreviewKeyDown += TextBox_PreviewKeyDown;
            }

            m_tbxMinute = Template.FindName("PART_tbxMinute", this) as TextBox;
            if (m_tbxMinute != null)
            {
                m_tbxMinute.PreviewTextInput += PreviewTextInput_MinuteSeconde;
                m_tbxMinute.TextChanged += TextBoxChanged_Minutes;
                m_tbxMinute.LostFocus += TextBox_LostFocus;
                m_tbxMinute.PreviewKeyDown += TextBox_PreviewKeyDown;
            }

            m_tbxSeconde = Template.FindName("PART_tbxSeconde", this) as TextBox;
            if (m_tbxSeconde != null)
            {
                m_tbxSeconde.PreviewTextInput += PreviewTextInput_MinuteSeconde;
                m_tbxSeconde.TextChanged += TextBoxChanged_Seconde;
                m_tbxSeconde.LostFocus += TextBox_LostFocus;
                m_tbxSeconde.PreviewKeyDown += TextBox_PreviewKeyDown;
            }

            m_date = Template.FindName("PART_Calendar", this) as Calendar;
            if (m_date != null)
            {
                m_date.SelectedDatesChanged += Date_SelectedDatesChanged;
            }

            m_gridDate = Template.FindName("PART_GridDate", this) as Grid;
            if (m_gridDate != null)
            {
                m_gridDate.MouseUp += gridDate_MouseUp;
            }

            m_popup = Template.FindName("PART_Popup", this) as Popup;

            IsVisibleChanged += MyDateTimePicker_IsVisibleChanged;

            // Calls the overload that writes the texts directly, without the IsLoaded check, so a
            // value set before the template was applied is shown.
            DateTimeValueChanged(this, DateTimeValue);
        }

        # region Event

        void MyDateTimePicker_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only becoming visible refreshes the texts from DateTimeValue; hiding changes
            // nothing.
            if ((bool) e.NewValue)
            {
                DateTimeValueChanged(this, DateTimeValue);
            }
        }

        /// <summary>
        /// Shared by the three boxes. Space is marked handled and moves focus. Up and Down step the
        /// sending box with wrap-around: up uses a range of 24 or 60 values, down a maximum of 23
        /// or 59.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Espace
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                // Passing true lets Space also wrap from the last shown box back to the hour box.
                TextBoxNext(true);
            }
            // Flèche du haut
            else if (e.Key == Key.Up)
            {
                e.Handled = true;
                if (sender == m_tbxHeure)
                {
                    TextBoxNext(m_tbxHeure, 24);
                }
                else if (sender == m_tbxMinute)
                {
                    TextBoxNext(m_tbxMinute, 60);
                }
                else if (sender == m_tbxSeconde)
                {
                    TextBoxNext(m_tbxSeconde, 60);
                }
            }
            // Flèche du bas
            else if (e.Key == Key.Down)
            {
                e.Handled = true;
                if (sender == m_tbxHeure)
                {
                    TextBoxPrevious(m_tbxHeure, 23);
                }
                else if (sender == m_tbxMinute)
                {
                    TextBoxPrevious(m_tbxMinute, 59);
                }
                else if (sender == m_tbxSeconde)
                {
                    TextBoxPrevious(m_tbxSeconde, 59);
                }
            }
        }

        /// <summary>
        /// Increments the box value and wraps to 0 once it reaches conditionSuivant; unparsable or
        /// empty text counts as 0. Example: hour "23" with 24 gives 24, which wraps to "00", and an
        /// empty minute box gives "01".
        /// </summary>
        private void TextBoxNext(TextBox tbx, int conditionSuivant)
        {
            int.TryParse(tbx.Text, out int nbMinute);
            nbMinute++;
            if (nbMinute >= conditionSuivant)
                nbMinute = 0;

            // The write is made with m_evenement set, so stepping with the arrow keys changes the
            // box text without going through TextBoxChanged; AppliquerFleche then sets DateTimeValue.
            m_evenement = true;
            // Values below 10 are padded to two digits, so 7 becomes "07".
            if (nbMinute < 10)
                tbx.Text = "0" + nbMinute;
            else
                tbx.Text = nbMinute.ToString();
            m_evenement = false;
            AppliquerFleche(tbx, nbMinute);
        }

        /// <summary>
        /// Decrements and wraps below 0 to conditionPrecedent, the highest allowed value, so "00"
        /// in the hour box becomes "23". Empty text gives 0 - 1, which also becomes that maximum.
        /// </summary>
        private void TextBoxPrevious(TextBox tbx, int conditionPrecedent)
        {
            int.TryParse(tbx.Text, out int nbMinute);
            nbMinute--;
            if (nbMinute < 0)
                nbMinute = conditionPrecedent;

            m_evenement = true;
            if (nbMinute < 10)
                tbx.Text = "0" + nbMinute;
            else
                tbx.Text = nbMinute.ToString();
            m_evenement = false;
            AppliquerFleche(tbx, nbMinute);
        }

        /// <summary>
        /// Rebuilds DateTimeValue from the stored value, or from the current clock time when none
        /// is set. Only the component belonging to the given box is replaced, and the date part is
        /// kept.
        /// </summary>
        private void AppliquerFleche(TextBox tbx, int nb)
        {
            DateTime valeur = DateTimeValue ?? DateTime.Now;
            DateTimeValue = new DateTime(
                valeur.Year,
                valeur.Month,
                valeur.Day,
                tbx == m_tbxHeure ? nb : valeur.Hour,
                tbx == m_tbxMinute ? nb : valeur.Minute,
                tbx == m_tbxSeconde ? nb : valeur.Second);
        }

        /// <summary>
        /// Moves focus forward: hour to minute, and minute to second only when seconds are shown.
        /// With focusPrevious true, the last shown box (minute when seconds are hidden, otherwise
        /// second) goes back to hour, which gives a cycle; with false, focus stays there. The hour
        /// and minute boxes are read directly, so both template parts must be present.
        /// </summary>
        private void TextBoxNext(bool focusPrevious)
        {
            if (m_tbxHeure.IsFocused)
            {
                FocusHelper.MyFocus(m_tbxMinute);
            }
            else if (IsAfficherSeconde && m_tbxMinute.IsFocused)
            {
                FocusHelper.MyFocus(m_tbxSeconde);
            }
            else if (focusPrevious)
            {
                if (m_tbxMinute.IsFocused)
                {
                    FocusHelper.MyFocus(m_tbxHeure);
                }
                else if (IsAfficherSeconde && m_tbxSeconde.IsFocused)
                {
                    FocusHelper.MyFocus(m_tbxHeure);
                }
            }
        }

        /// <summary>
        /// Pads a single digit to two when the box loses focus, so "7" becomes "07". The flag keeps
        /// this write from rebuilding DateTimeValue. Empty text fails the parse and is left as is.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox tb)
            {
                // S'il y a juste 1 carctère on rajoute un 0 devant
                if (tb.Text.Length < 2 && Int32.TryParse(tb.Text, out int nb))
                {
                    if (nb < 10)
                    {
                        m_evenement = true;
                        tb.Text = "0" + tb.Text;
                        m_evenement = false;
                    }
                }
            }
        }

        /// <summary>
        /// Preselects the stored date so the calendar opens on it.
        /// </summary>
        private void gridDate_MouseUp(object sender, RoutedEventArgs e)
        {
            if (DateTimeValue != null)
                m_date.SelectedDate = DateTimeValue.Value;
            // Opening comes after the selection because setting SelectedDate raises
            // SelectedDatesChanged, and that handler closes the popup.
            m_popup.IsOpen = true;
        }

        /// <summary>
        /// Takes only a single selected DateTime. Its day replaces the date part, while the hour,
        /// minute and second of the stored value are kept, or taken from the current clock time
        /// when no value exists. Example: a stored 14:05:30 stays 14:05:30 on the newly picked day.
        /// The popup closes and focus goes to the hour box in every case.
        /// </summary>
        private void Date_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            m_popup.IsOpen = false;

            if (e.AddedItems.Count == 1)
            {
                object select = e.AddedItems[0];
                if (select is DateTime time)
                {
                    if (DateTimeValue.HasValue)
                    {
                        DateTime anciennesDonneesHeure = (DateTime) DateTimeValue;

                        // On garde les infos de l'heure
                        DateTimeValue = new DateTime(time.Year, time.Month, time.Day, (int) anciennesDonneesHeure.Hour, (int) anciennesDonneesHeure.Minute, (int) anciennesDonneesHeure.Second);
                    }
                    // Pas encore de DateTimeValue donc on prend l'heure actuelle
                    else
                    {
                        DateTime heureActuelle = DateTime.Now;
                        // On garde les infos de l'heure
                        DateTimeValue = new DateTime(time.Year, time.Month, time.Day, (int) heureActuelle.Hour, (int) heureActuelle.Minute, (int) heureActuelle.Second);
                    }
                }
            }

            FocusHelper.MyFocus(m_tbxHeure);
        }

        private void PreviewTextInput_Heure(object sender, TextCompositionEventArgs e)
        {
            PreviewTextInput(sender as TextBox, e, true);
        }

        private void PreviewTextInput_MinuteSeconde(object sender, TextCompositionEventArgs e)
        {
            PreviewTextInput(sender as TextBox, e, false);
        }

        /// <summary>
        /// Builds the text the box would hold after the input, replacing the selection or inserting
        /// at the caret. The input passes only if that text has at most two characters and parses
        /// to a number below 24 for hours, or below 60 otherwise; any other input is marked handled
        /// and dropped. Example: an hour box holding "2" with the caret at the end accepts "3" (23)
        /// and rejects "5" (25), and a minute box holding "6" rejects "0" (60).
        /// </summary>
        private static void PreviewTextInput(TextBox tbx, TextCompositionEventArgs e, bool isHeure)
        {
            if (tbx != null)
            {
                string newText = e.Text;

                string texte = tbx.Text;
                string texteFinal;
                if (tbx.SelectionLength > 0)
                {
                    texteFinal = texte.Remove(tbx.SelectionStart, tbx.SelectionLength);
                    texteFinal = texteFinal.Insert(tbx.SelectionStart, newText);
                }
                else
                {
                    texteFinal = texte.Insert(tbx.CaretIndex, newText);
                }

                if (texteFinal.Length <= 2 && Int32.TryParse(texteFinal, out int nb))
                {
                    if (isHeure && nb < 24)
                        return;

                    if (!isHeure && nb < 60)
                        return;
                }
            }
            // Also reached when the box is null, which blocks the input.
            e.Handled = true;
        }

        private void TextBoxChanged_Heure(object sender, TextChangedEventArgs e)
        {
            TextBoxChanged(sender as TextBox, true, false, false);
        }

        private void TextBoxChanged_Minutes(object sender, TextChangedEventArgs e)
        {
            TextBoxChanged(sender as TextBox, false, true, false);
        }

        private void TextBoxChanged_Seconde(object sender, TextChangedEventArgs e)
        {
            TextBoxChanged(sender as TextBox, false, false, true);
        }

        /// <summary>
        /// Returns at once while m_evenement is set. Otherwise a parsable text replaces the
        /// matching component of DateTimeValue, starting from the current clock time when no value
        /// exists; unparsable or empty text leaves the value unchanged. The resulting property
        /// change rewrites the other boxes but skips this one while it has focus.
        /// </summary>
        private void TextBoxChanged(TextBox tbx, bool isHeur, bool isMinute, bool isSeconde)
        {
            if (m_evenement)
                return;

            if (tbx != null)
            {
                if (Int32.TryParse(tbx.Text, out int nb))
                {
                    if (DateTimeValue != null)
                    {
                        DateTimeValue = new DateTime(
                            DateTimeValue.Value.Year,
                            DateTimeValue.Value.Month,
                            DateTimeValue.Value.Day,
                            isHeur ? nb : DateTimeValue.Value.Hour,
                            isMinute ? nb : DateTimeValue.Value.Minute,
                            isSeconde ? nb : DateTimeValue.Value.Second);
                    }
                    else
                    {
                        DateTime actuelle = DateTime.Now;

                        DateTimeValue = new DateTime(
                            actuelle.Year,
                            actuelle.Month,
                            actuelle.Day,
                            isHeur ? nb : actuelle.Hour,
                            isMinute ? nb : actuelle.Minute,
                            isSeconde ? nb : actuelle.Second);
                    }

                    // The hour box moves focus on after two characters or a first digit above 2,
                    // since "3" can only start an hour of 30 or more, while "1" or "2" waits for a
                    // second digit. The minute box moves on after two characters or a digit above
                    // 6, and only when seconds are shown. The seconds box never moves focus.
                    if (isHeur)
                    {
                        if (tbx.Text.Length == 2 || nb > 2)
                        {
                            TextBoxNext(false);
                        }
                    }

                    if (isMinute)
                    {
                        if (tbx.Text.Length == 2 || nb > 6)
                        {
                            TextBoxNext(false);
                        }
                    }
                }
            }
        }

        # endregion

        /// <summary>
        /// Changement de la date en interface
        /// </summary>
        private static void DateTimeValueChanged(MyDateTimePicker sender, DateTime? value)
        {
            // A null value leaves the texts as they are. Nothing is written unless the day text
            // block was found; the month, year, hour and minute parts are then used directly,
            // while the seconds box may be absent. Parts are written as two digits and the year as
            // four, and a focused time box is skipped so text being typed is not replaced.
            if (value != null)
            {
                if (sender.m_tbJour != null)
                {
                    DateTime date = (DateTime) value;
                    sender.m_tbJour.Text = date.Day.ToString("00");
                    sender.m_tbMois.Text = date.Month.ToString("00");
                    sender.m_tbAn.Text = date.Year.ToString("0000");

                    if (!sender.m_tbxHeure.IsFocused)
                        sender.m_tbxHeure.Text = date.Hour.ToString("00");

                    if (!sender.m_tbxMinute.IsFocused)
                        sender.m_tbxMinute.Text = date.Minute.ToString("00");

                    if (sender.m_tbxSeconde != null && !sender.m_tbxSeconde.IsFocused)
                        sender.m_tbxSeconde.Text = date.Second.ToString("00");
                }
            }
        }

        /// <summary>
        /// Property callback that refreshes the texts only once the control is loaded. Earlier
        /// changes are shown by OnApplyTemplate and the visibility handler.
        /// </summary>
        private static void DateTimeValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is MyDateTimePicker picker && picker.IsLoaded)
            {
                DateTimeValueChanged(picker, e.NewValue as DateTime?);
            }
        }

        public static readonly DependencyProperty DateTimeValueProperty;
        private static readonly string DateTimeValuePropertyName;

        public static readonly DependencyProperty LibelleZoneDateProperty;
        private static readonly string LibelleZoneDatePropertyName;

        public static readonly DependencyProperty LibelleZoneHeureProperty;
        private static readonly string LibelleZoneHeurePropertyName;

        public static readonly DependencyProperty IsAfficherDateProperty;
        private static readonly string IsAfficherDatePropertyName;

        public static readonly DependencyProperty IsAfficherHeureProperty;
        private static readonly string IsAfficherHeurePropertyName;

        public static readonly DependencyProperty IsAfficherSecondeProperty;
        private static readonly string IsAfficherSecondePropertyName;

        #region Proprietés

        /// <summary>
        /// The value all parts of the control read and write. A null value leaves the texts
        /// unchanged and is replaced by the current clock time as soon as any part edits a
        /// component.
        /// </summary>
        public DateTime? DateTimeValue
        {
            get => (DateTime?) GetValue(DateTimeValueProperty);
            set => SetValue(DateTimeValueProperty, value);
        }

        public string LibelleZoneDate
        {
            get => (string) GetValue(LibelleZoneDateProperty);
            set => SetValue(LibelleZoneDateProperty, value);
        }

        public string LibelleZoneHeure
        {
            get => (string) GetValue(LibelleZoneHeureProperty);
            set => SetValue(LibelleZoneHeureProperty, value);
        }

        public bool IsAfficherDate
        {
            get => (bool) GetValue(IsAfficherDateProperty);
            set => SetValue(IsAfficherDateProperty, value);
        }

        public bool IsAfficherHeure
        {
            get => (bool) GetValue(IsAfficherHeureProperty);
            set => SetValue(IsAfficherHeureProperty, value);
        }

        /// <summary>
        /// Read by the focus moves: when false, focus never goes from the minute box to the seconds
        /// box.
        /// </summary>
        public bool IsAfficherSeconde
        {
            get => (bool) GetValue(IsAfficherSecondeProperty);
            set => SetValue(IsAfficherSecondeProperty, value);
        }

        #endregion
    }
}
