/*
 * Code-behind for a WPF user control that exposes one bindable Boolean dependency property,
 * defaulting to false, for the advanced-option checked state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MyCore.FW.Helper;

namespace App.Search
{
    /// <summary>
    /// Logique d'interaction pour ConnecterVue.xaml.
    /// </summary>
    internal sealed partial class AdvancedOptionPanel : UserControl
    {
        /// <summary>
        /// Must stay above the registration, since static fields initialize in textual order and
        /// the name would otherwise still be null there.
        /// </summary>
        private static readonly string IsOptionAvanceeCheckedPropertyName = ReflexionHelper<AdvancedOptionPanel>.GetNomMembreSansAjout(q => q.IsOptionAvanceeChecked);
        public static readonly DependencyProperty IsOptionAvanceeCheckedProperty = DependencyProperty.Register(IsOptionAvanceeCheckedPropertyName, typeof(Boolean), typeof(AdvancedOptionPanel), new UIPropertyMetadata(false));
        /// <summary>
        /// WPF bindings bypass this wrapper, so add no logic here.
        /// </summary>
        public Boolean IsOptionAvanceeChecked { get => (Boolean)GetValue(IsOptionAvanceeCheckedProperty); set => SetValue(IsOptionAvanceeCheckedProperty, value); }

        public AdvancedOptionPanel()
        {
            InitializeComponent();
        }
    }
}
