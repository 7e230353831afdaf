/*
 * Check, enable and visibility state; only IsEnabled is read-only.
 */
namespace MyAdministrator.RUI.VueModele
{
    public interface IICheckable
    {
        #region Properties

        bool IsChecked { get; set; }

        bool IsEnabled { get; }

        bool IsVisible { get; set; }

        #endregion
    }
}
