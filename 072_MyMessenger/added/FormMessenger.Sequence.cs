using System.Windows;
using System.Windows.Input;
using GalroVik.RUI.Vue.Helpers;

namespace MyMessenger.RUI.Vue.Fenetres;

public sealed partial class FormMessenger
{
    /// <summary>
    /// The key sequence that shows the banner of the deactivated sources.
    /// </summary>
    private readonly SequenceTouches _Sequence = new(Key.S, Key.O, Key.U, Key.R, Key.C, Key.E, Key.S);

    private void Wizzz_OnClick(object sender, RoutedEventArgs e)
    {
    }
}
