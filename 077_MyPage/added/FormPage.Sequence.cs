using System.Windows;
using System.Windows.Input;
using GalroVik.RUI.Vue.Helpers;

namespace MyPage.RUI.Vue.Fenetres;

public sealed partial class FormPage
{
    /// <summary>
    /// The key sequence that shows the diagnostics banner.
    /// </summary>
    private readonly SequenceTouches _Sequence = new(Key.D, Key.I, Key.A, Key.G);

    private void Wizzz_OnClick(object sender, RoutedEventArgs e)
    {
    }
}
