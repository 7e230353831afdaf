/*
 * Time entry control built from three template text boxes for hours, minutes and seconds, kept in
 * sync with the nullable TimeSpanValue. Typed characters are filtered before they land, Up and
 * Down step a field with wrap-around, and Space moves focus to the next field. Every accepted text
 * change rebuilds TimeSpanValue from that field plus the other components of the current value,
 * and each TimeSpanValue change writes back to the fields that lack focus. The isTbxNotModif flag
 * marks text written by the code itself so TextChanged does not feed it back into the value. The
 * hour and minute parts are dereferenced without checks, while the seconds part may be absent.
 */
#region Imports

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;

#endregion

namespace GalroVik.RUI.Composant;

/// <summary>
///     MyTimePicker est un composant graphique qui affiche un timepicker .
/// </summary>
[TemplatePart(Name = PART_tbxHeure, Type = typeof(TextBox))]
[TemplatePart(Name = PART_tbxMinute, Type = typeof(TextBox))]
[TemplatePart(Name = PART_tbxSeconde, Type = typeof(TextBox))]
public sealed class MyTimePicker : Control
{
    #region Members

    /// <summary>
    ///     Heure
    /// </summary>
    private TextBox? tbxHeure;
    private const string PART_tbxHeure = "PART_tbxHeure";

    /// <summary>
    ///     Minute
    /// </summary>
    private TextBox? tbxMinute;
    private const string PART_tbxMinute = "PART_tbxMinute";

    /// <summary>
    ///     Seconde
    /// </summary>
    private TextBox? tbxSeconde;
    private const string PART_tbxSeconde = "PART_tbxSeconde";

    /// <summary>
    ///     Modification des textbox par le code (pas de mise à jour de la valeur)
    /// </summary>
    private bool isTbxNotModif;
    #endregion

    static MyTimePicker()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MyTimePicker),
            new FrameworkPropertyMetadata(typeof(MyTimePicker)));
    }

    #region Constructeurs

    public MyTimePicker()
    {
    }

    #endregion

    #region Overrides of Control

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Init Heure
        tbxHeure = Template.FindName(PART_tbxHeure, this) as TextBox;
        if (tbxHeure != null)
        {
            // The hour box gets the input filter without the below-60 limit.
            tbxHeure.PreviewTextInput += OnPreviewTextInput;
            tbxHeure.TextChanged += OnTextChanged;
            tbxHeure.LostFocus += OnTextBoxLostFocus;
            tbxHeure.PreviewKeyDown += OnPreviewKeyDown;
        }

        // Init Minute
        tbxMinute = Template.FindName(PART_tbxMinute, this) as TextBox;
        if (tbxMinute != null)
        {
            // Minutes and seconds share the filter that rejects values of 60 or more.
            tbxMinute.PreviewTextInput += OnPreviewTextInputMinute;
            tbxMinute.TextChanged += OnTextChangedMinute;
            tbxMinute.LostFocus += OnTextBoxLostFocus;
            tbxMinute.PreviewKeyDown += OnPreviewKeyDown;
        }

        // Init Seconde
        tbxSeconde = Template.FindName(PART_tbxSeconde, this) as TextBox;
        if (tbxSeconde != null)
        {
            tbxSeconde.PreviewTextInput += OnPreviewTextInputMinute;
            tbxSeconde.TextChanged += OnTextChangedSeconde;
            tbxSeconde.LostFocus += OnTextBoxLostFocus;
            tbxSeconde.PreviewKeyDown += OnPreviewKeyDown;
        }

        // Pushes the current value into the boxes now, because the property callback skips the
        // update until the control is loaded.
        ChangementValeur(this, TimeSpanValue);
    }
    #endregion

    #region PreviewKeyDown

    /// <summary>
    ///     Gestion des touches haut, bas et espace
    /// </summary>
    private void OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Space is swallowed, so it never reaches the text, and moves focus forward instead.
        if (e.Key == Key.Space)
        {
            e.Handled = true;
            GererTab(true);
        }
        else if (e.Key == Key.Up)
        {
            e.Handled = true;
            if (sender == tbxHeure)
            {
                // Up passes the exclusive bound (24 or 60) and Down the inclusive maximum (23 or
                // 59), matching how each helper tests its wrap.
                UpTextBox(tbxHeure, 24);
            }
            else if (sender == tbxMinute)
            {
                UpTextBox(tbxMinute, 60);
            }
            else if (sender == tbxSeconde)
            {
                UpTextBox(tbxSeconde, 60);
            }
        }
        else if (e.Key == Key.Down)
        {
            e.Handled = true;
            if (sender == tbxHeure)
            {
                DownTextBox(tbxHeure, 23);
            }
            else if (sender == tbxMinute)
            {
                DownTextBox(tbxMinute, 59);
            }
            else if (sender == tbxSeconde)
            {
                DownTextBox(tbxSeconde, 59);
            }
        }
    }

    /// <summary>
    ///     Incrément textbox
    /// </summary>
    private void UpTextBox(TextBox tbx, int max)
    {
        // Unparsable or empty text leaves valeur at 0, so Up on an empty box shows 01. At the
        // bound it wraps: hour 23 becomes 24, which is not below 24, so it shows 00.
        int.TryParse(tbx.Text, out var valeur);
        valeur++;
        if (valeur >= max)
        {
            valeur = 0;
        }

        // The flag stops TextChanged from reacting while the padded text is written; TimeSpanValue
        // is then updated once from the new text.
        isTbxNotModif = true;
        if (valeur < 10)
        {
            tbx.Text = "0" + valeur;
        }
        else
        {
            tbx.Text = valeur.ToString();
        }

        isTbxNotModif = false;
        TextChanged(tbx, tbx == tbxHeure, tbx == tbxMinute, tbx == tbxSeconde);
    }

    /// <summary>
    ///     Décrément textbox
    /// </summary>
    private void DownTextBox(TextBox tbx, int max)
    {
        // Empty or unparsable text parses as 0 and steps to -1, so Down wraps straight to max: 00
        // in the hour box becomes 23.
        int.TryParse(tbx.Text, out var valeur);
        valeur--;
        if (valeur < 0)
        {
            valeur = max;
        }

        isTbxNotModif = true;
        if (valeur < 10)
        {
            tbx.Text = "0" + valeur;
        }
        else
        {
            tbx.Text = valeur.ToString();
        }

        isTbxNotModif = false;
        TextChanged(tbx, tbx == tbxHeure, tbx == tbxMinute, tbx == tbxSeconde);
    }

    /// <summary>
    ///     Gestion du focus entre les différetnes texbox
    /// </summary>
    /// <param name="isUp"> true pour revenir à l'heure depuis le dernier champ</param>
    private void GererTab(bool isUp)
    {
        // Focus order is hour, minute, then seconds when IsAfficherSeconde is true. With isUp the
        // last field wraps back to hour, so Space, its only caller here, cycles through the
        // fields.
        if (tbxHeure!.IsFocused)
        {
            FocusHelper.MyFocus(tbxMinute!);
            return;
        }

        if (IsAfficherSeconde && tbxMinute!.IsFocused)
        {
            FocusHelper.MyFocus(tbxSeconde!);
            return;
        }

        // Without isUp, focus stops at the last field instead of wrapping.
        if (!isUp)
        {
            return;
        }

        // Reached with minute focused only when seconds are hidden, since the earlier check
        // already moved focus from minute to seconds otherwise.
        if (tbxMinute!.IsFocused)
        {
            FocusHelper.MyFocus(tbxHeure);
            return;
        }

        if (IsAfficherSeconde && tbxSeconde!.IsFocused)
        {
            FocusHelper.MyFocus(tbxHeure);
        }
    }
    #endregion

    #region PreviewTextEvent

    private void OnTextBoxLostFocus(object? sender, RoutedEventArgs e)
    {
        // Pads a lone digit when a box loses focus, so 5 becomes 05. The guard keeps this from
        // re-running TextChanged, whose numeric result would be the same. Empty text fails the
        // parse and stays empty.
        if (sender is TextBox txt && txt.Text.Length < 2 && int.TryParse(txt.Text, out var valeur) && valeur < 10)
        {
            isTbxNotModif = true;
            txt.Text = "0" + txt.Text;
            isTbxNotModif = false;
        }
    }

    /// <summary>
    ///     Sécurisation de la saisis
    /// </summary>
    private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        PreviewTextInput(sender as TextBox, e, true);
    }

    /// <summary>
    ///     Sécurisation de la saisis
    /// </summary>
    private void OnPreviewTextInputMinute(object sender, TextCompositionEventArgs e)
    {
        PreviewTextInput(sender as TextBox, e, false);
    }

    private static void PreviewTextInput(TextBox? tbx, TextCompositionEventArgs e, bool isHeure)
    {
        if (tbx != null)
        {
            var saisi = e.Text;
            var element = tbx.Text;

            string inserted;
            if (tbx.SelectionLength > 0)
            {
                // Rebuilds the text as it would read after this input: a selection is replaced,
                // otherwise the characters go in at the caret.
                inserted = element.Remove(tbx.SelectionStart, tbx.SelectionLength);
                inserted = inserted.Insert(tbx.SelectionStart, saisi);
            }
            else
            {
                inserted = element.Insert(tbx.CaretIndex, saisi);
            }

            // Accepts only results of at most two characters that parse as an integer, and also
            // below 60 outside the hour box. In a minute box holding 5, typing 9 at the end gives
            // 59 and passes; in one holding 6, typing 7 gives 67 and is rejected.
            if (inserted.Length <= 2 && int.TryParse(inserted, out var number) && (isHeure || number < 60))
            {
                return;
            }
        }

        // Marking the event handled drops the input, including when the sender is not a TextBox.
        e.Handled = true;
    }
    #endregion

    #region TexteCHange

    /// <summary>
    ///     Changement de valeur
    /// </summary>
    private void OnTextChanged(object sender, TextChangedEventArgs e)
    {
        TextChanged(sender as TextBox, true, false, false);
    }

    /// <summary>
    ///     Changement de valeur
    /// </summary>
    private void OnTextChangedMinute(object sender, TextChangedEventArgs e)
    {
        TextChanged(sender as TextBox, false, true, false);
    }

    /// <summary>
    ///     Changement de valeur
    /// </summary>
    private void OnTextChangedSeconde(object sender, TextChangedEventArgs e)
    {
        TextChanged(sender as TextBox, false, false, true);
    }

    /// <summary>
    ///     Changement de valeur
    /// </summary>
    private void TextChanged(TextBox? sender, bool isHeure, bool isMinute, bool isSeconde)
    {
        if (isTbxNotModif)
        {
            return;
        }

        // Text that is not an integer, such as an emptied box, leaves TimeSpanValue unchanged.
        if (sender != null && int.TryParse(sender.Text, out var saisie))
        {
            var maModif = TimeSpanValue;
            if (maModif != null)
            {
                var heures = 0;
                if (!isHeure)
                {
                    // Hours come from truncated TotalHours, so whole days fold into the hour field
                    // and new TimeSpan normalises them back. With value 1.02:30:15 and minutes set
                    // to 45, hours is 26 and new TimeSpan(0, 26, 45, 15) equals 1.02:45:15.
                    heures = (int)Math.Truncate(maModif.Value.TotalHours);
                }
                else
                {
                    heures = saisie;
                }

                var minutes = 0;
                if (!isMinute)
                {
                    minutes = maModif.Value.Minutes;
                }
                else
                {
                    minutes = saisie;
                }

                var seconds = 0;
                if (!isSeconde)
                {
                    seconds = maModif.Value.Seconds;
                }
                else
                {
                    seconds = saisie;
                }

                // Assigning the property runs ChangementValeur, which rewrites only the unfocused
                // boxes, so the box being edited keeps its text.
                TimeSpanValue = new TimeSpan(0, heures, minutes, seconds);
            }
            else
            {
                // With no value yet, the other components come from zero: typing 7 in the minute
                // box gives 00:07:00.
                var heure = TimeSpan.Zero;
                TimeSpanValue = new TimeSpan(0, isHeure ? saisie : (int)Math.Truncate(heure.TotalHours),
                    isMinute ? saisie : heure.Minutes, isSeconde ? saisie : heure.Seconds);
            }
        }
    }

    #endregion

    #region TimeSpanValue

    // Using a DependencyProperty as the backing store for TimeSpan.  This enables animation, styling, binding, etc...
    private static readonly string nomTimeSpanValue =
        MyCore.FW.Helper.ReflexionHelper<MyTimePicker>.GetNomMembreSansAjout<TimeSpan?>(x => x.TimeSpanValue);

    public static readonly DependencyProperty TimeSpanValueProperty = DependencyProperty.Register(nomTimeSpanValue,
        typeof(TimeSpan?), typeof(MyTimePicker), new UIPropertyMetadata(null, ChangementValeur));

    public TimeSpan? TimeSpanValue
    {
        get => (TimeSpan?)GetValue(TimeSpanValueProperty);
        set => SetValue(TimeSpanValueProperty, value);
    }

    private static void ChangementValeur(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is MyTimePicker time)
        {
            // Changes made before the control is loaded are not written to the boxes here;
            // OnApplyTemplate syncs the value it finds at that time.
            if (time.IsLoaded)
            {
                var valeur = e.NewValue as TimeSpan?;
                ChangementValeur(time, valeur);
            }
        }
    }

    /// <summary>
    ///     Changement de la valeur dans les textbox
    /// </summary>
    private static void ChangementValeur(MyTimePicker time, TimeSpan? valeur)
    {
        // A null value leaves the boxes as they are. Focused boxes are skipped so an edit in
        // progress is not overwritten.
        if (valeur != null)
        {
            var valeurTime = valeur.Value;
            if (!time.tbxHeure!.IsFocused)
            {
                // The format 0# pads to at least two digits: 5 gives 05, 26 stays 26, and hours
                // beyond 99 keep all their digits.
                time.tbxHeure.Text = Math.Truncate(valeurTime.TotalHours).ToString("0#");
            }

            if (!time.tbxMinute!.IsFocused)
            {
                time.tbxMinute.Text = valeurTime.Minutes.ToString("0#");
            }

            if (time.tbxSeconde != null && !time.tbxSeconde.IsFocused)
            {
                time.tbxSeconde.Text = valeurTime.Seconds.ToString("0#");
            }
        }
    }

    #endregion

    #region LibelleZoneHeure

    private static readonly string nomLibelleZoneHeure =
        MyCore.FW.Helper.ReflexionHelper<MyTimePicker>.GetNomMembreSansAjout<string>(x => x.LibelleZoneHeure);

    public static readonly DependencyProperty LibelleZoneHeureProperty = DependencyProperty.Register(
        nomLibelleZoneHeure, typeof(string), typeof(MyTimePicker), new UIPropertyMetadata(default(PropertyChangedCallback)));

    public string LibelleZoneHeure
    {
        get => (string)GetValue(LibelleZoneHeureProperty);
        set => SetValue(LibelleZoneHeureProperty, value);
    }
    #endregion

    #region IsAfficherSeconde

    private static readonly string nomIsAfficherSeconde =
        MyCore.FW.Helper.ReflexionHelper<MyTimePicker>.GetNomMembreSansAjout<bool>(x => x.IsAfficherSeconde);

    /// <summary>
    /// Defaults to true. In this class it is read only by GererTab to steer focus, while the
    /// seconds box is still filled whenever it exists.
    /// </summary>
    public static readonly DependencyProperty IsAfficherSecondeProperty = DependencyProperty.Register(
        nomIsAfficherSeconde, typeof(bool), typeof(MyTimePicker), new UIPropertyMetadata(true));

    public bool IsAfficherSeconde
    {
        get => (bool)GetValue(IsAfficherSecondeProperty);
        set => SetValue(IsAfficherSecondeProperty, value);
    }

    #endregion
}
