using System.Windows;
using System.Windows.Input;
using GalroVik.RUI.Vue.Helpers;

namespace MyServer.RUI.Vue.Fenetres;

/// <summary>
/// The tools menu's key sequence and its entry whose action is in no part.
/// </summary>
public sealed partial class FormServer
{
	private readonly SequenceTouches _Sequence = new(Key.O, Key.U, Key.T, Key.I, Key.L, Key.S);

	private void Wizzz_OnClick(object sender, RoutedEventArgs e)
	{
	}
}
