/*
 * Wraps focus changes so other code can ask IsFocusEnCours whether one of these helpers is
 * currently changing focus. A static flag, guarded by one lock, is set before the focus call and
 * cleared in a finally block, so it is reset even if the call throws.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalroVik.RUI.Vue.ProprietesAttacheds;

namespace GalroVik.RUI.Helper
{
  public static class FocusHelper
  {
    private static bool blIsFocusEnCours;
    private static readonly object blFocusEnCoursLock = new object();
    public static readonly DependencyProperty FocusedElementProperty = DependencyProperty.RegisterAttached("FocusedElement", typeof (IInputElement), typeof (FocusHelper), new PropertyMetadata((PropertyChangedCallback) null));

    /// <summary>
    /// IsFocused is read before Focus is called. This way the text of a TextBox or PasswordBox is
    /// selected only when focus newly arrives and the element's SelectTextOnFocus attached value is
    /// set.
    /// </summary>
    public static void MyFocus(this UIElement element)
    {
      lock (FocusHelper.blFocusEnCoursLock)
        FocusHelper.blIsFocusEnCours = true;
      try
      {
        bool isFocused = element.IsFocused;
        element.Focus();
        if (!isFocused && (element is TextBox || element is PasswordBox) && TextBoxAttached.GetSelectTextOnFocus(element))
          TextBoxAttached.TrySelectAllText((object) element, true);
      }
      finally
      {
        lock (FocusHelper.blFocusEnCoursLock)
          FocusHelper.blIsFocusEnCours = false;
      }
    }

    public static bool IsFocusEnCours()
    {
      lock (FocusHelper.blFocusEnCoursLock)
        return FocusHelper.blIsFocusEnCours;
    }

    public static void SetFocusedElement(DependencyObject element, IInputElement value)
    {
      lock (FocusHelper.blFocusEnCoursLock)
        FocusHelper.blIsFocusEnCours = true;
      try
      {
        FocusManager.SetFocusedElement(element, value);
      }
      finally
      {
        lock (FocusHelper.blFocusEnCoursLock)
          FocusHelper.blIsFocusEnCours = false;
      }
    }

    public static IInputElement GetFocusedElement(DependencyObject element)
    {
      return FocusManager.GetFocusedElement(element);
    }

    /// <summary>
    /// Matches the IsVisibleChanged handler signature. It focuses the sender once the sender
    /// becomes visible, unless it already has focus. Senders that are not UIElements are ignored.
    /// </summary>
    public static void MyFocusOnUIElementIsVisibleChanged(
      object sender,
      DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is UIElement element))
        return;
      UIElement uiElement = element;
      bool isVisible = uiElement.IsVisible;
      if (!isVisible || uiElement.IsFocused)
        return;
      element.MyFocus();
    }
  }
}
