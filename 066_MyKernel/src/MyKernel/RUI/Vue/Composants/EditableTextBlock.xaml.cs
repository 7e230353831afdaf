/*
 * Shows a TextBlock that can be swapped for a TextBox to rename its text in place, and reports the
 * result through a command. Editing starts when IsInEdition becomes true, for example from F2
 * pressed on the nearest focusable ancestor, which OnApplyTemplate hooks and forwards to the edit
 * box's key handling. EditableTextBlock_IsInEditChanged does the swap in both directions. On
 * leaving, it exposes the typed text in NomEnCoursRenommage only while the command runs. Enter,
 * Escape and loss of keyboard focus end the edit, and a disabled control is coerced out of
 * edition.
 */
using MyKernel.RUI.Vue.Extension;
using MyCore.FW.Helper;
using GalroVik.FW;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Resources;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;


namespace MyKernel.RUI.Vue.Composants;

/// <summary>
/// Both parts are required: if either is missing from the template, edition never switches the
/// views.
/// </summary>
[TemplatePart(Name = "PART_EditableTextBlock", Type = typeof(TextBlock))]
[TemplatePart(Name = "PART_EditableEditBox", Type = typeof(TextBox))]
public sealed class EditableTextBlock : Control
{
    #region PROPERTIES_STATIC

    /// <summary>
    /// Command runs when an edit ends, and its CanExecute also gates F2 from the parent. Each
    /// property's registered name is taken from its lambda through ReflexionHelper.
    /// </summary>
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlock>.GetNomMembreSansAjout(g => g.Command), typeof(ICommand), typeof(EditableTextBlock), new FrameworkPropertyMetadata(null));
    public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlock>.GetNomMembreSansAjout(g => g.CommandParameter), typeof(object), typeof(EditableTextBlock), new FrameworkPropertyMetadata(null));
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlock>.GetNomMembreAvecAjout(g => g.Text), typeof(string), typeof(EditableTextBlock), new PropertyMetadata(null));
    /// <summary>
    /// Two-way by default, so a bound source receives the typed name. It holds a value only during
    /// the command call at the end of an edit and is null otherwise.
    /// </summary>
    public static readonly DependencyProperty NomEnCoursRenommageProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlock>.GetNomMembreAvecAjout(g => g.NomEnCoursRenommage), typeof(string), typeof(EditableTextBlock), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None) { BindsTwoWayByDefault = true });
    /// <summary>
    /// Two-way by default. CalcIsInEdition coerces it to false while the control is disabled, and
    /// IsInEditionPropertyChanged performs the view swap.
    /// </summary>
    public static readonly DependencyProperty IsInEditionProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlock>.GetNomMembreAvecAjout(g => g.IsInEdition), typeof(bool), typeof(EditableTextBlock), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None, IsInEditionPropertyChanged, CalcIsInEdition) { BindsTwoWayByDefault = true });
    public static readonly DependencyProperty TextDecorationForTextBlockProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlock>.GetNomMembreSansAjout(g => g.TextDecorationForTextBlock), typeof(TextDecorationCollection), typeof(EditableTextBlock), new UIPropertyMetadata(null));
    /// <summary>
    /// Edit box appearance defaults: theme brushes for caret and selection, with a selection
    /// opacity of 0.4.
    /// </summary>
    public static readonly DependencyProperty CaretBrushProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlock>.GetNomMembreSansAjout(g => g.CaretBrush), typeof(Brush), typeof(EditableTextBlock), new UIPropertyMetadata(Couleurs.Gris32Foreground));
    public static readonly DependencyProperty SelectionBrushProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlock>.GetNomMembreSansAjout(g => g.SelectionBrush), typeof(Brush), typeof(EditableTextBlock), new UIPropertyMetadata(Couleurs.GrisBA));
    public static readonly DependencyProperty SelectionOpacityProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlock>.GetNomMembreSansAjout(g => g.SelectionOpacity), typeof(double), typeof(EditableTextBlock), new UIPropertyMetadata(0.4));
    public static readonly DependencyProperty IsGriserOnDisabledProperty = DependencyProperty.Register(ReflexionHelper<EditableTextBlock>.GetNomMembreSansAjout(g => g.IsGriserOnDisabled), typeof(bool), typeof(EditableTextBlock), new UIPropertyMetadata(true));

    #endregion PROPERTIES_STATIC

    #region CONSTRUCTOR

    public EditableTextBlock()
    {
        ;
    }

    #endregion CONSTRUCTOR

    #region PROPERTIES__MEMBERS

    private TextBlock textBlock;
    private TextBox editBox;
    /// <summary>
    /// Set while EditableTextBlock_IsInEditChanged runs, so that the IsInEdition assignment inside
    /// it, which re-enters through the property callback, is ignored.
    /// </summary>
    private bool isLocked;

    #endregion PROPERTIES__MEMBERS

    #region METHODS_OVERRIDE

    /// <summary>When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.</summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        var win = Window.GetWindow(this);
        DragFlags.AddWindowActif(win);
        // Parts are looked up only until both are found, so the edit box handlers are attached
        // once per located template.
        if (textBlock == null || editBox == null)
        {
            textBlock = Template.FindName("PART_EditableTextBlock", this) as TextBlock;
            editBox = Template.FindName("PART_EditableEditBox", this) as TextBox;
            if (editBox != null)
            {
                editBox.PreviewKeyDown += EditableTextBlock_PreviewKeyDown;
                editBox.PreviewLostKeyboardFocus += this.EditableTextBlock_PreviewLostKeyboardFocus;
            }
        }

        //ajout un evenement pour rediriger sur le parent
        var parent = ParentActionSurTexte();
        // Keys pressed while focus is on that ancestor, for example F2 on a selected list item,
        // reach EditableTextBlock_KeyDown.
        if (parent != null) parent.KeyDown += EditableTextBlock_KeyDown;
        // If IsInEdition was set before the template existed, the swap was skipped then because
        // the parts were null, so it is applied now.
        if (IsInEdition) EditableTextBlock_IsInEditChanged(IsInEdition);
    }

    private void EditableTextBlock_KeyDown(object sender, KeyEventArgs e)
    {
        // When a command exists but cannot execute with CommandParameter, the whole key is
        // ignored, so F2 cannot start an edit.
        if (Command != null)
        {
            if (!Command.CanExecute(CommandParameter)) return;
        }
        if (e.Key == Key.F2)
        {
            IsInEdition = true;
            e.Handled = true;
        }
        //injecte sur l'alement texte
        EditableTextBlock_PreviewKeyDown(sender, e);
    }

    #endregion METHODS_OVERRIDE



    #region METHODS_ACTION_SUR_TEXTE

    /// <summary>
    /// Walks up the visual tree and returns the first focusable UIElement ancestor. An ancestor
    /// that is not a UIElement ends the walk, and null is returned when no focusable one is found.
    /// </summary>
    private UIElement ParentActionSurTexte()
    {
        UIElement parent = this;
        while ((parent = System.Windows.Media.VisualTreeHelper.GetParent(parent) as UIElement) != null)
            if (parent.Focusable) return parent;

        return null;
    }

    [Bindable(true)]
    [Category("Action")]
    public ICommand Command
    {
        get { return (ICommand)GetValue(CommandProperty); }
        set { SetValue(CommandProperty, value); }
    }

    [Bindable(true)]
    [Category("Action")]
    public object CommandParameter
    {
        get { return GetValue(CommandParameterProperty); }
        set { SetValue(CommandParameterProperty, value); }
    }

    #endregion

    #region METHODS_FORMAT_TEXTE

    public string Text
    {
        get { return (string)GetValue(TextProperty); }
        set { SetValue(TextProperty, value); }
    }

    public string NomEnCoursRenommage
    {
        get { return (string)GetValue(NomEnCoursRenommageProperty); }
        set { SetValue(NomEnCoursRenommageProperty, value); }
    }

    #endregion

    #region METHODS_ISINEDIT

    public bool IsInEdition
    {
        get { return (bool)GetValue(IsInEditionProperty); }
        set { SetValue(IsInEditionProperty, value); }
    }
    /// <summary>
    /// Coercion callback: a disabled control always reads false, whatever value was requested.
    /// </summary>
    private static object CalcIsInEdition(DependencyObject d, object basevalue)
    {
        var textbox = d as EditableTextBlock;
        if (textbox != null)
        {
            if (!textbox.IsEnabled) return false;
        }
        return basevalue;
    }

    private static void IsInEditionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var textbox = d as EditableTextBlock;
        if (textbox != null)
        {
            // A disabled control keeps its value without swapping the views.
            if (textbox.IsEnabled) textbox.EditableTextBlock_IsInEditChanged((bool)e.NewValue);
        }
    }
    public TextDecorationCollection TextDecorationForTextBlock
    {
        get { return (TextDecorationCollection)GetValue(TextDecorationForTextBlockProperty); }
        set { SetValue(TextDecorationForTextBlockProperty, value); }
    }
    public Brush CaretBrush
    {
        get { return (Brush)GetValue(CaretBrushProperty); }
        set { SetValue(CaretBrushProperty, value); }
    }
    public Brush SelectionBrush
    {
        get { return (Brush)GetValue(SelectionBrushProperty); }
        set { SetValue(SelectionBrushProperty, value); }
    }
    public double SelectionOpacity
    {
        get { return (double)GetValue(SelectionOpacityProperty); }
        set { SetValue(SelectionOpacityProperty, value); }
    }
    public bool IsGriserOnDisabled
    {
        get { return (bool)GetValue(IsGriserOnDisabledProperty); }
        set { SetValue(IsGriserOnDisabledProperty, value); }
    }

    #endregion METHODS_ISINEDIT


    private void EditableTextBlock_IsInEditChanged(bool newValue)
    {
        // The lock makes the nested call caused by the IsInEdition assignment below return
        // immediately.
        if (isLocked) return;
        // Without template parts, IsInEdition is left as the caller set it and nothing changes on
        // screen.
        if (textBlock == null || editBox == null) return;

        isLocked = true;
        // Resyncs the property when this method is called directly, as Escape does. The callback
        // this raises stops at the lock.
        IsInEdition = newValue;

        if (newValue)
        {
            editBox.Visibility = Visibility.Visible;
            textBlock.Visibility = Visibility.Collapsed;

            // The edit box starts from the displayed text, fully selected, so typing replaces it.
            editBox.Text = textBlock.Text;
            editBox.Width = textBlock.Width;
            editBox.SelectAll();
            FocusHelper.MyFocus(editBox);
            DragFlags.RemoveWindowActif(this);
        }
        else
        {
            editBox.Visibility = Visibility.Collapsed;
            textBlock.Visibility = Visibility.Visible;
            DragFlags.AddWindowActif(this);


            // The command reads the new name from NomEnCoursRenommage during Execute. It is
            // cleared right after, so the value exists only for that call.
            NomEnCoursRenommage = editBox.Text;
            if (Command != null)
            {
                object parameter = CommandParameter;
                if (Command.CanExecute(parameter))
                {
                    Command.Execute(parameter);
                }
            }
            NomEnCoursRenommage = null;
        }

        isLocked = false;
    }
    private void EditableTextBlock_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Up and Down are marked handled in every state, edition or not, so they go no further
        // along the event route.
        if (e.Key.IsIn(Key.Down, Key.Up)) e.Handled = true;

        //pas de modif si pas en edit - important car on pourrait modif du text sans le vouloir
        if (!IsInEdition) return;
        // Enter goes through the property so that its callback performs the commit.
        if (e.Key == Key.Enter)
        {
            IsInEdition = false;
            e.Handled = true;
        }
        if (e.Key.IsIn(Key.Escape))
        {
            // Escape restores the displayed text before ending the edit. The command still runs,
            // but NomEnCoursRenommage carries the unchanged text.
            editBox.Text = textBlock.Text;
            EditableTextBlock_IsInEditChanged(false);
            e.Handled = true;
        }
    }

    private void EditableTextBlock_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        if (IsInEdition)
        {
            // Focus moving to a ContextMenu, for example the edit box's right-click menu, keeps
            // the edit open. Any other focus loss commits it.
            if (!(e.NewFocus is ContextMenu)) IsInEdition = false;
        }
    }
}
