using System.Windows;
using System.Windows.Input;
using GalroVik.RUI.Vue.Helpers;

namespace MyData.RUI.Vue.Fenetres;

public sealed partial class FormData
{
    /// <summary>
    /// The key sequence that shows the busy button and the scrolling banner.
    /// </summary>
    private readonly SequenceTouches _Sequence = new(Key.A, Key.D, Key.M, Key.I, Key.N);

    private void OnTestOneClick(object sender, RoutedEventArgs e)
    {
    }

    private void OnTestTwoClick(object sender, RoutedEventArgs e)
    {
    }

    private void Wizzz_OnClick(object sender, RoutedEventArgs e)
    {
    }
}
