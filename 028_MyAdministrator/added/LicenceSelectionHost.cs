using System.Windows;

namespace App.Views
{
    /// <summary>
    /// The licence users' control resource "FiltreVM": it holds the selector of the bound view model for the
    /// bindings that sit outside the control's tree.
    /// </summary>
    internal sealed class LicenceSelectionHost : Freezable
    {
        public static readonly DependencyProperty SelecteurProperty = DependencyProperty.Register(nameof(Selecteur), typeof(object), typeof(LicenceSelectionHost));

        public object Selecteur
        {
            get => GetValue(SelecteurProperty);
            set => SetValue(SelecteurProperty, value);
        }

        internal void SetSelecteur(object selecteur) => Selecteur = selecteur;

        protected override Freezable CreateInstanceCore() => new LicenceSelectionHost();
    }
}
