using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GalroVik.RUI.Vue.Helpers;

namespace GalroVik.RUI.Vue
{
  /// <summary>
  /// Tells whether the code runs in a XAML designer rather than in the program.
  /// </summary>
  public static class ResourceDictionaryDesign
  {
    public static bool IsInDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());
  }
}

namespace GalroVik.RUI.Vue.Resources
{
  public static partial class LoaderFileProduit
  {
    // Names of the loading animations of each product (the animation files are not in the repository).
    public const string DataLoader = nameof(DataLoader);
    public const string DataLoaderLight = nameof(DataLoaderLight);
    public const string BuilderLoader = nameof(BuilderLoader);
    public const string BuilderLoaderLight = nameof(BuilderLoaderLight);
    public const string PageLoader = nameof(PageLoader);
    public const string PageLoaderLight = nameof(PageLoaderLight);
    public const string MessengerLoader = nameof(MessengerLoader);
    public const string MessengerLoaderLight = nameof(MessengerLoaderLight);
    public const string CenterLoader = nameof(CenterLoader);
    public const string CenterLoaderLight = nameof(CenterLoaderLight);
  }
}

namespace GalroVik.RUI.Vue.Helpers
{
  public static class ScrollViewerExtension
  {
    /// <summary>The element itself when it is a ScrollViewer, else the first ScrollViewer below it.</summary>
    public static ScrollViewer GetScrollViewer(this FrameworkElement element)
    {
      return element as ScrollViewer ?? ControlHelper.FindVisualChild<ScrollViewer>(element);
    }
  }
}

namespace GalroVik.RUI.Vue.ProprietesAttacheds
{
  /// <summary>
  /// Attached properties of text and password boxes.
  /// </summary>
  public static class TextBoxAttached
  {
    public static readonly DependencyProperty SelectTextOnFocusProperty =
      DependencyProperty.RegisterAttached("SelectTextOnFocus", typeof(bool), typeof(TextBoxAttached), new PropertyMetadata(false));

    public static bool GetSelectTextOnFocus(DependencyObject element) => (bool)element.GetValue(SelectTextOnFocusProperty);

    public static void SetSelectTextOnFocus(DependencyObject element, bool value) => element.SetValue(SelectTextOnFocusProperty, value);

    /// <summary>Selects the whole text of a TextBox or PasswordBox; false for any other element.</summary>
    public static bool TrySelectAllText(object element, bool isFocused)
    {
      if (!isFocused)
        return false;
      switch (element)
      {
        case TextBox textBox:
          textBox.SelectAll();
          return true;
        case PasswordBox passwordBox:
          passwordBox.SelectAll();
          return true;
        default:
          return false;
      }
    }
  }

  /// <summary>
  /// A flag attached to any element (TabItemAttached marks a tab that a drag hovers).
  /// </summary>
  public static class UIElementAttached
  {
    public static readonly DependencyProperty BooleanProperty =
      DependencyProperty.RegisterAttached("Boolean", typeof(bool), typeof(UIElementAttached), new PropertyMetadata(false));

    public static bool GetBoolean(DependencyObject element) => (bool)element.GetValue(BooleanProperty);

    public static void SetBoolean(DependencyObject element, bool value) => element.SetValue(BooleanProperty, value);
  }
}
