/*
 * Two attached properties that store an ICommand and a tooltip string on any DependencyObject.
 * They have no change callbacks, so storing a value does nothing by itself and takes effect only
 * where a template or other code reads it.
 */
using System.Windows;
using System.Windows.Input;

namespace MyKernel.RUI.Vue.ProprietesAttacheds
{
	/// <summary>
	/// Support pour les instructions
	/// </summary>
    public sealed class RibbonGroupCommandAttached
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(RibbonGroupCommandAttached), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandToolTipProperty = DependencyProperty.RegisterAttached("CommandToolTip", typeof(string), typeof(RibbonGroupCommandAttached), new PropertyMetadata(null));

        public static void SetCommand(DependencyObject element, ICommand value)
        {
            element.SetValue(CommandProperty, value);
        }

        public static ICommand GetCommand(DependencyObject element)
        {
            // Returns null when nothing was set, as the registered default is null, even though
            // the return type is not nullable.
            return (ICommand)element.GetValue(CommandProperty);
        }

        public static void SetCommandToolTip(DependencyObject element, string value)
        {
            element.SetValue(CommandToolTipProperty, value);
        }

        public static string GetCommandToolTip(DependencyObject element)
        {
            return (string)element.GetValue(CommandToolTipProperty);
        }
    }
}
