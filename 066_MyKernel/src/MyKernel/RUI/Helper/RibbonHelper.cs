/*
 * Provides commands that expand or collapse a WPF Ribbon, plus an attached boolean property,
 * IsContenuRubanVisible, whose default is true.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using GalroVik.RUI.VueModele;

namespace MyKernel.RUI.Helper
{
    public static class RibbonHelper
    {
        public static readonly DependencyProperty IsContenuRubanVisibleProperty =
            DependencyProperty.RegisterAttached("IsContenuRubanVisible", typeof(bool), typeof(RibbonHelper),
                new PropertyMetadata(true));

        private static ICommand _agrandirCommand;
        /// <summary>
        /// The command is created on first access and then shared. A null ribbon is ignored.
        /// Expanding keeps the current tab unless none is selected (SelectedIndex -1), in which
        /// case the first visible RibbonTab is selected.
        /// </summary>
        public static ICommand AgrandirCommand => _agrandirCommand ??= new DelegateCommand<Ribbon>(t =>
        {
            if (t != null)
            {
                t.IsMinimized = false;
                if (t.SelectedIndex == -1)
                {
                    var tab = t.Items.OfType<RibbonTab>().FirstOrDefault(r => r.Visibility == Visibility.Visible);
                    if (tab != null)
                    {
                        tab.IsSelected = true;
                    }
                }
            }
        });

        private static ICommand _minimiserCommand;
        public static ICommand MinimiserCommand => _minimiserCommand ??= new DelegateCommand<Ribbon>(t =>
        {
            if (t != null)
            {
                t.IsMinimized = true;
            }
        });

        /// <summary>
        /// Get and Set follow the attached-property naming pattern so the property can be set from
        /// XAML.
        /// </summary>
        public static void SetIsContenuRubanVisible(DependencyObject element, bool value)
        {
            element.SetValue(IsContenuRubanVisibleProperty, value);
        }

        public static bool GetIsContenuRubanVisible(DependencyObject element)
        {
            return (bool) element.GetValue(IsContenuRubanVisibleProperty);
        }
    }
}
