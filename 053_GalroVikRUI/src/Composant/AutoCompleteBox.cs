/*
 * Turns a WPF ComboBox into a search-as-you-type box driven by the TexteRecherche property, whose
 * change callback either refreshes a local filter over the items view or runs RequeteCommand to
 * fetch new items, optionally after an 800 ms pause. When a new ItemsSource arrives, its default
 * view gets the Filter predicate and the busy flag is cleared. Mouse presses then open or close
 * the drop-down depending on whether the filtered view still has items. Closing the drop-down or
 * changing the selection runs ValidationSelectionCommand and can copy the selected item's display
 * text back into TexteRecherche, guarded by _alreadyInUpdate so that write-back does not start a
 * new search.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;

namespace GalroVik.RUI.Composant;

[TemplatePart(Name = "PART_EditableTextBox", Type = typeof (TextBoxFiligrane))]
public sealed partial class AutoCompleteBox : System.Windows.Controls.ComboBox
{
  /// <summary>
  /// Editable text box found in the template by OnApplyTemplate; stays null until then, and the
  /// focus overrides and the drop-down caret step check for that.
  /// </summary>
  private TextBoxFiligrane _textBox;
  /// <summary>
  /// Text of the last search that went to RequeteCommand, or the empty value after a clear; a later
  /// text containing it is filtered locally instead of queried again.
  /// </summary>
  private string _previousRecherche;
  /// <summary>
  /// Default view of the current ItemsSource with Filter attached; null until a non-null source is
  /// set, and every use checks for that.
  /// </summary>
  private ICollectionView _itemsView;
  /// <summary>
  /// Backing field of GotFocus; this class only reads it and sets it back to false once a
  /// validation pass has run.
  /// </summary>
  private bool _gotFocus;
  /// <summary>
  /// Re-entrancy guard: true only while UpdateTexteRechercheIfNoBindAndExecuteCommand writes
  /// TexteRecherche itself, so OnTexteRechercheSet ignores that write.
  /// </summary>
  private bool _alreadyInUpdate;
  /// <summary>
  /// Timer of the most recent delayed change; kept so the next change can stop it before it fires.
  /// </summary>
  private DispatcherTimer _delaiTimer;
  /// <summary>
  /// DependencyProperty pour stocker le texte recherché
  /// </summary>
  public static readonly DependencyProperty TexteRechercheProperty;

  /// <summary>
  /// DependencyProperty pour indiquer si avec un délai avant l'enchaînement de la requête ou non (avec temps d'attente pour laisser finir de taper le texte ou non).
  /// </summary>
  public static readonly DependencyProperty IsAvecDelaiAvantEnvoiRequeteProperty;

  /// <summary>
  /// DependencyProperty pour la command source de donnée.
  /// </summary>
  public static readonly DependencyProperty RequeteCommandProperty;

  /// <summary>
  /// DependencyProperty pour le paramètre de la command source de donnée.
  /// </summary>
  public static readonly DependencyProperty RequeteCommandParameterProperty;

  /// <summary>
  /// DependencyProperty pour la commande de validation de sélection
  /// </summary>
  public static readonly DependencyProperty ValidationSelectionCommandProperty;

  /// <summary>
  /// DependencyProperty pour la commande de validation de sélection paramètre
  /// </summary>
  public static readonly DependencyProperty ValidationSelectionCommandParameterProperty;

  /// <summary>
  /// DependencyProperty pour indiquer si une recherche est en cours
  /// </summary>
  public static readonly DependencyProperty IsRechercheEnCoursProperty;

  /// <summary>
  /// DependencyProperty pour affichage de libellé lors d'une recherche.
  /// </summary>
  public static readonly DependencyProperty LibelleRechercheEnCoursProperty;

  /// <summary>
  /// DependencyProperty pour afficher le selectedValue valeur après sélection.
  /// </summary>
  public static readonly DependencyProperty IsAfficherSelectedValueApresSelectionProperty;

  /// <summary>
  /// DependencyProperty pour ajuster le nombre de caracteres mini pour commencer a charger la recherche.
  /// </summary>
  public static readonly DependencyProperty LongueurRecherchePourRequeteProperty;

  /// <summary>
  /// DependencyProperty pour style du composant TextBoxFiligrane
  /// </summary>
  public static readonly DependencyProperty TextBoxFiligraneStyleProperty;

  /// <summary>
  /// DependencyProperty pour définir l'épaisseur du popup
  /// </summary>
  public static readonly DependencyProperty PopupBorderThicknessProperty;

  /// <summary>
  /// DependencyProperty pour définir la couleur du fond du popup
  /// </summary>
  public static readonly DependencyProperty PopupBackgroundProperty;

  /// <summary>
  /// DependencyProperty pour définir la couleur des bordures du popup
  /// </summary>
  public static readonly DependencyProperty PopupBorderBrushProperty;

  /// <summary>
  /// DependencyProperty pour le texte filigrane
  /// </summary>
  public static readonly DependencyProperty FiligraneProperty;

  /// <summary>
  /// DependencyProperty pour indiquer si on affiche les pointillés autour de la popup
  /// </summary>
  public static readonly DependencyProperty IsAfficherPointillesPopupProperty;

  /// <summary>
  /// DependencyProperty pour définir le texte doit être passé à la ligne ou non dans le textbox après saisi
  /// </summary>
  public static readonly DependencyProperty TextWrappingProperty;

  /// <summary>
  /// DependencyProperty pour indiquer si le textbox accepte le retour à la ligne
  /// </summary>
  public static readonly DependencyProperty AcceptsReturnProperty;

  /// <summary>
  /// DependencyProperty pour indiquer si on force le valeur a être mis à jour avant la validation en appuyant sur entrée
  /// </summary>
  public static readonly DependencyProperty IsForcerValidationSurEntreeProperty;

  /// <summary>
  /// DependencyProperty pour  indiquer le type d'affichage de la scrollbar vertical.
  /// </summary>
  public static readonly DependencyProperty VerticalScrollBarVisibilityProperty;

  /// <summary>
  /// DependencyProperty pour le count maximum de ligne.
  /// </summary>
  public static readonly DependencyProperty MaxLinesProperty;

  /// <summary>
  /// DependencyProperty pour afficher la loupe si aucun text saisi.
  /// </summary>
  public static readonly DependencyProperty IsAfficherLoupeSiTextEmptyProperty;

  /// <summary>
  /// Registers every dependency property and points the default style key at this type so the theme
  /// style for AutoCompleteBox is picked up instead of the ComboBox one. Each registration name
  /// comes from ReflexionHelper given a lambda that selects the matching wrapper property.
  /// </summary>
  static AutoCompleteBox()
  {
    var NomPropriete_TexteRecherche       = ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.TexteRecherche);
    // TexteRecherche binds two-way by default and pushes to its source on PropertyChanged, so each
    // edit reaches the bound model at once and OnTexteRechercheSet runs for each change.
    TexteRechercheProperty                = DependencyProperty.Register(NomPropriete_TexteRecherche , typeof (string) , typeof (AutoCompleteBox) , new FrameworkPropertyMetadata(null , OnTexteRechercheSet) {BindsTwoWayByDefault = true , DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged});
    var NomPropriete_IsAvecDelaiAvantEnvoiRequete= ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.IsAvecDelaiAvantEnvoiRequete);
    // Off by default, so each change to TexteRecherche is handled immediately unless the 800 ms
    // delay is asked for.
    IsAvecDelaiAvantEnvoiRequeteProperty  = DependencyProperty.Register(NomPropriete_IsAvecDelaiAvantEnvoiRequete , typeof (bool) , typeof (AutoCompleteBox) , new PropertyMetadata(false));
    var NomPropriete_RequeteCommand       = ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.RequeteCommand);
    RequeteCommandProperty                = DependencyProperty.Register(NomPropriete_RequeteCommand , typeof (ICommand) , typeof (AutoCompleteBox) , new FrameworkPropertyMetadata(null));
    var NomPropriete_RequeteCommandParameter=ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.RequeteCommandParameter);
    RequeteCommandParameterProperty       = DependencyProperty.Register(NomPropriete_RequeteCommandParameter , typeof (object) , typeof (AutoCompleteBox) , new FrameworkPropertyMetadata(null));
    var NomPropriete_ValidationSelectionCommand=ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.ValidationSelectionCommand);
    ValidationSelectionCommandProperty    = DependencyProperty.Register(NomPropriete_ValidationSelectionCommand , typeof (ICommand) , typeof (AutoCompleteBox) , new FrameworkPropertyMetadata(null));
    var NomPropriete_ValidationSelectionCommandParameter=ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.ValidationSelectionCommandParameter);
    ValidationSelectionCommandParameterProperty= DependencyProperty.Register(NomPropriete_ValidationSelectionCommandParameter , typeof (object) , typeof (AutoCompleteBox) , new FrameworkPropertyMetadata(null));
    var NomPropriete_IsRechercheEnCours   = ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.IsRechercheEnCours);
    // The change callback opens the drop-down as soon as a search starts, so the busy label can
    // show inside it.
    IsRechercheEnCoursProperty            = DependencyProperty.Register(NomPropriete_IsRechercheEnCours , typeof (bool) , typeof (AutoCompleteBox) , new UIPropertyMetadata(false , OnIsRechercheEnCoursChanged));
    var NomPropriete_LibelleRechercheEnCours=ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.LibelleRechercheEnCours);
    LibelleRechercheEnCoursProperty       = DependencyProperty.Register(NomPropriete_LibelleRechercheEnCours , typeof (string) , typeof (AutoCompleteBox) , new UIPropertyMetadata(null));
    var NomPropriete_IsAfficherSelectedValueApresSelection= ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.IsAfficherSelectedValueApresSelection);
    IsAfficherSelectedValueApresSelectionProperty= DependencyProperty.Register(NomPropriete_IsAfficherSelectedValueApresSelection , typeof (bool) , typeof (AutoCompleteBox) , new UIPropertyMetadata(false));
    var NomPropriete_LongueurRecherchePourRequete= ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.LongueurRecherchePourRequete);
    // Two characters by default: a one-letter text neither queries nor refreshes the filter, while
    // "ab" does.
    LongueurRecherchePourRequeteProperty  = DependencyProperty.Register(NomPropriete_LongueurRecherchePourRequete , typeof (int) , typeof (AutoCompleteBox) , new UIPropertyMetadata(2));
    var NomPropriete_TextBoxFiligraneStyle= ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.TextBoxFiligraneStyle);
    TextBoxFiligraneStyleProperty         = DependencyProperty.Register(NomPropriete_TextBoxFiligraneStyle , typeof (Style) , typeof (AutoCompleteBox) , new UIPropertyMetadata(null));
    var NomPropriete_PopupBorderThickness = ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.PopupBorderThickness);
    PopupBorderThicknessProperty          = DependencyProperty.Register(NomPropriete_PopupBorderThickness , typeof (Thickness) , typeof (AutoCompleteBox) , new UIPropertyMetadata(new Thickness(1)));
    var NomPropriete_PopupBackground      = ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.PopupBackground);
    PopupBackgroundProperty               = DependencyProperty.Register(NomPropriete_PopupBackground , typeof (Brush) , typeof (AutoCompleteBox) , new UIPropertyMetadata(Brushes.White));
    var NomPropriete_PopupBorderBrush     = ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.PopupBorderBrush);
    PopupBorderBrushProperty              = DependencyProperty.Register(NomPropriete_PopupBorderBrush , typeof (Brush) , typeof (AutoCompleteBox) , new UIPropertyMetadata(Brushes.Black));
    var NomPropriete_Filigrane            = ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.Filigrane);
    FiligraneProperty                     = DependencyProperty.Register(NomPropriete_Filigrane , typeof (string) , typeof (AutoCompleteBox) , new UIPropertyMetadata(null));
    var NomPropriete_IsAfficherPointillesPopup= ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.IsAfficherPointillesPopup);
    IsAfficherPointillesPopupProperty     = DependencyProperty.Register(NomPropriete_IsAfficherPointillesPopup , typeof (bool) , typeof (AutoCompleteBox) , new UIPropertyMetadata(false));
    var NomPropriete_TextWrapping         = ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.TextWrapping);
    // TextWrapping, AcceptsReturn and MaxLines take their defaults from TextBox's own metadata, so
    // an unset value behaves like a plain TextBox.
    TextWrappingProperty                  = DependencyProperty.Register(NomPropriete_TextWrapping , typeof (TextWrapping) , typeof (AutoCompleteBox) , new UIPropertyMetadata(TextBox.TextWrappingProperty.DefaultMetadata.DefaultValue));
    var NomPropriete_AcceptsReturn        = ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.AcceptsReturn);
    AcceptsReturnProperty                 = DependencyProperty.Register(NomPropriete_AcceptsReturn , typeof (bool) , typeof (AutoCompleteBox) , new UIPropertyMetadata(TextBoxBase.AcceptsReturnProperty.DefaultMetadata.DefaultValue));
    var NomPropriete_IsForcerValidationSurEntree= ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.IsForcerValidationSurEntree);
    IsForcerValidationSurEntreeProperty   = DependencyProperty.Register(NomPropriete_IsForcerValidationSurEntree , typeof (bool) , typeof (AutoCompleteBox) , new UIPropertyMetadata(false));
    var NomPropriete_VerticalScrollBarVisibility= ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.VerticalScrollBarVisibility);
    VerticalScrollBarVisibilityProperty   = DependencyProperty.Register(NomPropriete_VerticalScrollBarVisibility , typeof (ScrollBarVisibility) , typeof (AutoCompleteBox) , new UIPropertyMetadata(ScrollBarVisibility.Auto));
    var NomPropriete_MaxLines             = ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.MaxLines);
    MaxLinesProperty                      = DependencyProperty.Register(NomPropriete_MaxLines , typeof (int) , typeof (AutoCompleteBox) , new UIPropertyMetadata(TextBox.MaxLinesProperty.DefaultMetadata.DefaultValue));
    var NomPropriete_IsAfficherLoupeSiTextEmpty= ReflexionHelper<AutoCompleteBox>.GetNomMembreSansAjout(box => box.IsAfficherLoupeSiTextEmpty);
    // The magnifier flag defaults to true, unlike the other boolean options here.
    IsAfficherLoupeSiTextEmptyProperty    = DependencyProperty.Register(NomPropriete_IsAfficherLoupeSiTextEmpty , typeof (bool) , typeof (AutoCompleteBox) , new UIPropertyMetadata(true));
    DefaultStyleKeyProperty.OverrideMetadata(typeof (AutoCompleteBox) , new FrameworkPropertyMetadata(typeof (AutoCompleteBox)));
  }

  /// <summary>
  /// Turns off the ComboBox prefix search so typing does not jump the selection to a matching item,
  /// and makes the box editable so the template's text box is used.
  /// </summary>
  public AutoCompleteBox()
  {
    base.IsTextSearchEnabled = false;
    base.IsEditable          = true;
  }

  /// <summary>
  /// Internal so other types in the assembly can set it; OnSelectionChanged and OnDropDownClosed
  /// only validate while it is true.
  /// </summary>
  internal bool GotFocus
  {
    get
    {
      return _gotFocus;
    }
    set
    {
      _gotFocus = value;
    }
  }

  /// <summary>
  /// Each generated item container is an AutoCompleteBoxItem that receives this box as its owner.
  /// </summary>
  protected override DependencyObject GetContainerForItemOverride()
  {
    return new AutoCompleteBoxItem(this);
  }

  /// <summary>
  /// Must run before the inner text box is usable; the base call builds the template, then the part
  /// is looked up by a constant name.
  /// </summary>
  public override void OnApplyTemplate()
  {
    base.OnApplyTemplate();
    _textBox = GetTemplateChild(Interne.CSharpLib.Chaine.VspaceLst_32_Espace_TextBox_Espace_EditableTextBox) as TextBoxFiligrane;
    // A missing part, or one that is not a TextBoxFiligrane, throws InterneException at once
    // rather than failing later on focus or drop-down.
    if (_textBox == null)
    {
      throw new MyCore.FW.Classe.InterneException(Interne.CSharpLib.Chaine.Espace_PART_EditableTextBox_Espace_is_Espace_required_Espace_in_Espace_the_Espace_template_Espace_for_Espace_the_Espace_AutoCompleteBox);
    }
    // The style is copied only here: the property has no change callback, so setting it after the
    // template is applied has no effect on the text box.
    if (TextBoxFiligraneStyle != null)
    {
      _textBox.Style=TextBoxFiligraneStyle;
    }
  }

  /// <summary>
  /// Pushes the inner text box's Text binding to its source when such a binding exists; with no
  /// text box or no binding nothing happens.
  /// </summary>
  private void UpdateTexteRechercheIfNoBind()
  {
    if (_textBox != null)
    {
      BindingExpressionBase bindingExpression=_textBox.GetBindingExpression(TextBox.TextProperty);
      bindingExpression?.UpdateSource();
    }
  }

  /// <summary>
  /// True for the Win32 virtual-key codes of the main-row digits (48–57), the letters (65–90) and
  /// the numeric keypad digits (96–105).
  /// </summary>
  private bool IsKeyUniqueString(Key key)
  {
    var virtualKeyFromKey=KeyInterop.VirtualKeyFromKey(key);
    if (virtualKeyFromKey is >= 48 and <= 57 or >= 65 and <= 90 or >= 96 and <= 105)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// True for Win32 virtual-key codes 186 to 225, the range holding the OEM punctuation keys.
  /// </summary>
  private bool IsKeyOfWordPoncutation(Key key)
  {
    var virtualKeyFromKey=KeyInterop.VirtualKeyFromKey(key);
    if (virtualKeyFromKey is >= 186 and <= 225)
    {
      return true;
    }
    return false;
  }

  /// <summary>
  /// Both focus overrides hand the inner text box to FocusHelper.MyFocus; before OnApplyTemplate
  /// has found it, they do nothing beyond the base call.
  /// </summary>
  protected override void OnGotFocus(RoutedEventArgs e)
  {
    base.OnGotFocus(e);
    TextBoxFiligrane textBoxFiligrane=_textBox;
    if (textBoxFiligrane == null)
    {
      return;
    }
    FocusHelper.MyFocus(textBoxFiligrane);
  }

  protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
  {
    base.OnGotKeyboardFocus(e);
    TextBoxFiligrane textBoxFiligrane=_textBox;
    if (textBoxFiligrane == null)
    {
      return;
    }
    FocusHelper.MyFocus(textBoxFiligrane);
  }

  /// <summary>
  /// Only a non-null source is wired: its default view gets Filter and the busy flag drops to
  /// false, which is how a finished query clears IsRechercheEnCours. Setting the source to null
  /// leaves _itemsView pointing at the old view.
  /// </summary>
  protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
  {
    if (newValue != null)
    {
      _itemsView=CollectionViewSource.GetDefaultView(newValue);
      _itemsView.Filter += new Predicate<object>(Filter);
      IsRechercheEnCours=false;
    }
    base.OnItemsSourceChanged(oldValue , newValue);
  }

  /// <summary>
  /// Selection changes are acted on only while GotFocus is true; the validation pass then resets it
  /// to false, so a later selection change does nothing until it is set again.
  /// </summary>
  protected override void OnSelectionChanged(SelectionChangedEventArgs e)
  {
    if (GotFocus)
    {
      UpdateTexteRechercheIfNoBindAndExecuteCommand();
    }
  }

  protected override void OnDropDownClosed(EventArgs e)
  {
    // Validation also runs when Enter is held down at the moment the drop-down closes, even with
    // GotFocus false.
    if (GotFocus || Keyboard.IsKeyDown(Key.Enter))
    {
      UpdateTexteRechercheIfNoBindAndExecuteCommand();
    }
    base.OnDropDownClosed(e);
  }

  protected override void OnDropDownOpened(EventArgs e)
  {
    base.OnDropDownOpened(e);
    if (_textBox != null)
    {
      TextBoxFiligrane textBox=_textBox;
      // A start past any text length puts the caret after the typed text when the list opens,
      // rather than leaving the text selected.
      textBox.SelectionStart=int.MaxValue;
    }
  }

  /// <summary>
  /// Re-evaluates the drop-down before the base handling of the press, so a click opens the list
  /// only if the filtered view shows something.
  /// </summary>
  protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
  {
    RefreshDropDownVisibility();
    base.OnPreviewMouseDown(e);
  }

  /// <summary>
  /// Keeps an item only if every space-separated piece of TexteRecherche appears, ignoring case, in
  /// the accent-stripped string at DisplayMemberPath. For example "jean dup" keeps an item shown as
  /// "Jean Dupont", since both "jean" and "dup" are found.
  /// </summary>
  private bool Filter(object item)
  {
    PropertyInfo propertyInfo;
    var searchText=TexteRecherche;
    var displayMemberPath=base.DisplayMemberPath;
    // An empty search text, a missing DisplayMemberPath, or a member that is not a string property
    // all fall through to false, so the view then hides every item.
    if (!string.IsNullOrEmpty(searchText) && displayMemberPath != null)
    {
      string[] poncutations;
      string   itemText;
      // Splitting on single spaces yields empty pieces for doubled or trailing spaces; an empty
      // piece is contained in any string, so it never rejects an item.
      poncutations=searchText.Split(' ');
      propertyInfo=item.GetType().GetProperty(displayMemberPath);
      if (propertyInfo != null && propertyInfo.PropertyType == typeof (string))
      {
        itemText=StringHelper.RemplaceAccents((string) propertyInfo.GetValue(item));
        // A null display value gives false, so such items stay hidden.
        return poncutations.All(searchItem => itemText?.Contains(searchItem , StringComparison.OrdinalIgnoreCase) ?? false);
      }
    }
    return false;
  }

  /// <summary>
  /// Does nothing while the control is hidden; otherwise it opens a closed list only when the view
  /// has items and closes an open one only when the view is empty. With no view yet, the state is
  /// left as is.
  /// </summary>
  private void RefreshDropDownVisibility()
  {
    if (!IsVisible)
    {
      return;
    }
    if (!base.IsDropDownOpen)
    {
      if (_itemsView != null && !_itemsView.IsEmpty)
      {
        base.IsDropDownOpen=true;
      }
    }
    else
    {
      if (_itemsView != null && _itemsView.IsEmpty)
      {
        base.IsDropDownOpen=false;
      }
    }
  }

  /// <summary>
  /// Runs the selection command first, honouring CanExecute, then optionally writes the selected
  /// item's display text into TexteRecherche, and finally clears GotFocus in every case.
  /// </summary>
  private void UpdateTexteRechercheIfNoBindAndExecuteCommand()
  {
    var validationSelectionCommand=ValidationSelectionCommand;
    var validationSelectionCommandParameter=ValidationSelectionCommandParameter;
    if (validationSelectionCommand != null && validationSelectionCommand.CanExecute(validationSelectionCommandParameter))
    {
      validationSelectionCommand.Execute(validationSelectionCommandParameter);
    }
    // The _alreadyInUpdate test stops a nested call from writing TexteRecherche a second time
    // while a write-back is in progress.
    if (IsAfficherSelectedValueApresSelection && !_alreadyInUpdate)
    {
      object obj=base.SelectedItem;
      string str=base.DisplayMemberPath;
      if (obj != null && str != null)
      {
        try
        {
          // Set before the write so OnTexteRechercheSet returns early and showing the chosen
          // item's text does not start another search.
          _alreadyInUpdate=true;
          var propertyInfo=obj.GetType().GetProperty(str);
          if (propertyInfo != null && propertyInfo.PropertyType == typeof (string))
          {
            var item=propertyInfo.GetValue(obj) as string;
            // Writing only on a difference avoids a property change when the text already matches.
            if (TexteRecherche != item)
            {
              TexteRecherche=item;
            }
          }
        }
        finally
        {
          // Cleared in finally so a throwing getter or setter cannot leave later searches ignored.
          _alreadyInUpdate=false;
        }
      }
    }
    GotFocus=false;
  }

  public string TexteRecherche
  {
    get
    {
      return (string) GetValue(TexteRechercheProperty);
    }
    set
    {
      SetValue(TexteRechercheProperty , value);
    }
  }

  /// <summary>
  /// Only a loaded, visible box reacts; changes made while it is unloaded or hidden are dropped,
  /// not deferred.
  /// </summary>
  private static void OnTexteRechercheSet(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    var DependencyObject=d as AutoCompleteBox;
    if (DependencyObject is {IsLoaded: true} && DependencyObject.IsVisible)
    {
      if (DependencyObject._alreadyInUpdate)
      {
        return;
      }
      if (DependencyObject.IsAvecDelaiAvantEnvoiRequete)
      {
        // Each change in delay mode stops the pending timer and creates its own, which fires once
        // and then stops. Only the last change is handled, about 800 ms later, with the value it carried.
        var dispatcherTimer=new DispatcherTimer
        {
          Interval=TimeSpan.FromMilliseconds(800) ,
        };
        DependencyObject._delaiTimer?.Stop();
        DependencyObject._delaiTimer=dispatcherTimer;
        dispatcherTimer.Start();
        // The handler is attached after Start; a DispatcherTimer ticks on the dispatcher thread,
        // so no tick can run before this line does.
        dispatcherTimer.Tick += delegate
        {
          dispatcherTimer.Stop();
          // The stored change arguments are used, so the search runs with the text of the change
          // that set this timer.
          OnTexteRechercheSetAfterDeclencherDelai(DependencyObject , e);
        };
      }
      else
      {
        OnTexteRechercheSetAfterDeclencherDelai(DependencyObject , e);
      }
    }
  }

  /// <summary>
  /// Decides what a settled text change means: clear, local refinement, a new query, or nothing
  /// when the text is shorter than LongueurRecherchePourRequete.
  /// </summary>
  private static void OnTexteRechercheSetAfterDeclencherDelai(AutoCompleteBox dependencyObject, DependencyPropertyChangedEventArgs e)
  {
    var str=e.NewValue as string;
    // Clearing the text closes the list, forgets the last query, removes the selection and runs
    // the validation pass so the bound model sees the empty choice.
    if (string.IsNullOrEmpty(str))
    {
      if (dependencyObject.IsDropDownOpen)
      {
        dependencyObject.IsDropDownOpen=false;
      }
      dependencyObject._previousRecherche=str;
      dependencyObject.SelectedIndex	  =-1;
      dependencyObject.UpdateTexteRechercheIfNoBindAndExecuteCommand();
      return;
    }
    if (str.Length >= dependencyObject.LongueurRecherchePourRequete)
    {
      // A text that still contains the previous query text, ignoring accents and case, only
      // refreshes the local filter: after "dup", typing "dupo" refreshes, while "du" or "dap" goes
      // on to query.
      if (dependencyObject._itemsView != null && !string.IsNullOrEmpty(dependencyObject._previousRecherche) && StringHelper.RemplaceAccents(str).Contains(StringHelper.RemplaceAccents(dependencyObject._previousRecherche) , StringComparison.CurrentCultureIgnoreCase))
      {
        dependencyObject._itemsView.Refresh();
        return;
      }
      // The query branch needs a command that allows execution; otherwise the text change has no
      // effect on the items.
      if (dependencyObject.RequeteCommand != null && dependencyObject.RequeteCommand.CanExecute(dependencyObject.RequeteCommandParameter))
      {
        // The busy flag opens the drop-down through its callback, and _previousRecherche records
        // only texts that were actually queried.
        dependencyObject.IsRechercheEnCours	=true;
        dependencyObject._previousRecherche	=str;
        // The command runs on a later dispatcher pass at Normal priority instead of inside the
        // property-change callback.
        dependencyObject.Dispatcher.BeginInvoke(DispatcherPriority.Normal , new Action<AutoCompleteBox>(lancerRechercheVersServeur) , dependencyObject);
      }
    }
  }

  /// <summary>
  /// Runs the query command queued by OnTexteRechercheSetAfterDeclencherDelai; CanExecute was
  /// checked when it was queued and is not asked again here.
  /// </summary>
  private static void lancerRechercheVersServeur(AutoCompleteBox ae)
  {
    ae?.RequeteCommand.Execute(ae.RequeteCommandParameter);
  }

  public bool IsAvecDelaiAvantEnvoiRequete
  {
    get
    {
      return (bool) GetValue(IsAvecDelaiAvantEnvoiRequeteProperty);
    }
    set
    {
      SetValue(IsAvecDelaiAvantEnvoiRequeteProperty , value);
    }
  }

  public ICommand RequeteCommand
  {
    get
    {
      return (ICommand) GetValue(RequeteCommandProperty);
    }
    set
    {
      SetValue(RequeteCommandProperty , value);
    }
  }

  [Category("Action")]
  [Bindable(true)]
  public object RequeteCommandParameter
  {
    get
    {
      return GetValue(RequeteCommandParameterProperty);
    }
    set
    {
      SetValue(RequeteCommandParameterProperty , value);
    }
  }

  public ICommand ValidationSelectionCommand
  {
    get
    {
      return (ICommand) GetValue(ValidationSelectionCommandProperty);
    }
    set
    {
      SetValue(ValidationSelectionCommandProperty , value);
    }
  }

  public object ValidationSelectionCommandParameter
  {
    get
    {
      return GetValue(ValidationSelectionCommandParameterProperty);
    }
    set
    {
      SetValue(ValidationSelectionCommandParameterProperty , value);
    }
  }

  /// <summary>
  /// True from the moment a query is queued until a new non-null ItemsSource arrives.
  /// </summary>
  public bool IsRechercheEnCours
  {
    get
    {
      return (bool) GetValue(IsRechercheEnCoursProperty);
    }
    set
    {
      SetValue(IsRechercheEnCoursProperty , value);
    }
  }

  /// <summary>
  /// Only the switch to true acts, by opening the drop-down; going back to false leaves the
  /// drop-down state alone.
  /// </summary>
  private static void OnIsRechercheEnCoursChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
  {
    if ((bool) e.NewValue)
    {
      ((AutoCompleteBox) d).IsDropDownOpen=true;
    }
  }

  public string LibelleRechercheEnCours
  {
    get
    {
      return (string) GetValue(LibelleRechercheEnCoursProperty);
    }
    set
    {
      SetValue(LibelleRechercheEnCoursProperty , value);
    }
  }

  public bool IsAfficherSelectedValueApresSelection
  {
    get
    {
      return (bool) GetValue(IsAfficherSelectedValueApresSelectionProperty);
    }
    set
    {
      SetValue(IsAfficherSelectedValueApresSelectionProperty , value);
    }
  }

  /// <summary>
  /// Minimum text length before filtering or querying; see the registration default above.
  /// </summary>
  public int LongueurRecherchePourRequete
  {
    get
    {
      return (int) GetValue(LongueurRecherchePourRequeteProperty);
    }
    set
    {
      SetValue(LongueurRecherchePourRequeteProperty , value);
    }
  }

  /// <summary>
  /// Applied to the inner text box once, in OnApplyTemplate.
  /// </summary>
  public Style TextBoxFiligraneStyle
  {
    get
    {
      return (Style) GetValue(TextBoxFiligraneStyleProperty);
    }
    set
    {
      SetValue(TextBoxFiligraneStyleProperty , value);
    }
  }

  public Thickness PopupBorderThickness
  {
    get
    {
      return (Thickness) GetValue(PopupBorderThicknessProperty);
    }
    set
    {
      SetValue(PopupBorderThicknessProperty , value);
    }
  }

  public Brush PopupBackground
  {
    get
    {
      return (Brush) GetValue(PopupBackgroundProperty);
    }
    set
    {
      SetValue(PopupBackgroundProperty , value);
    }
  }

  public Brush PopupBorderBrush
  {
    get
    {
      return (Brush) GetValue(PopupBorderBrushProperty);
    }
    set
    {
      SetValue(PopupBorderBrushProperty , value);
    }
  }

  public string Filigrane
  {
    get
    {
      return (string) GetValue(FiligraneProperty);
    }
    set
    {
      SetValue(FiligraneProperty , value);
    }
  }

  public bool IsAfficherPointillesPopup
  {
    get
    {
      return (bool) GetValue(IsAfficherPointillesPopupProperty);
    }
    set
    {
      SetValue(IsAfficherPointillesPopupProperty , value);
    }
  }

  /// <summary>
  /// TextWrapping, AcceptsReturn, VerticalScrollBarVisibility and MaxLines are plain settings on
  /// this control; the template decides how they reach the text box.
  /// </summary>
  public TextWrapping TextWrapping
  {
    get
    {
      return (TextWrapping) GetValue(TextWrappingProperty);
    }
    set
    {
      SetValue(TextWrappingProperty , value);
    }
  }

  public bool AcceptsReturn
  {
    get
    {
      return (bool) GetValue(AcceptsReturnProperty);
    }
    set
    {
      SetValue(AcceptsReturnProperty , value);
    }
  }

  public bool IsForcerValidationSurEntree
  {
    get
    {
      return (bool) GetValue(IsForcerValidationSurEntreeProperty);
    }
    set
    {
      SetValue(IsForcerValidationSurEntreeProperty , value);
    }
  }

  public ScrollBarVisibility VerticalScrollBarVisibility
  {
    get
    {
      return (ScrollBarVisibility) GetValue(VerticalScrollBarVisibilityProperty);
    }
    set
    {
      SetValue(VerticalScrollBarVisibilityProperty , value);
    }
  }

  public int MaxLines
  {
    get
    {
      return (int) GetValue(MaxLinesProperty);
    }
    set
    {
      SetValue(MaxLinesProperty , value);
    }
  }

  /// <summary>
  /// Defaults to true; the template decides what it shows.
  /// </summary>
  public bool IsAfficherLoupeSiTextEmpty
  {
    get
    {
      return (bool) GetValue(IsAfficherLoupeSiTextEmptyProperty);
    }
    set
    {
      SetValue(IsAfficherLoupeSiTextEmptyProperty , value);
    }
  }
}
