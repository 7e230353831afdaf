using System.Windows;
using System.Windows.Input;

namespace MyServer.RUI.Vue.Fenetres;

/// <summary>
/// The tools menu's key sequence and its entry whose action is in no part.
/// </summary>
public sealed partial class FormServer
{
	private readonly KeySequence _Sequence = new(Key.O, Key.U, Key.T, Key.I, Key.L, Key.S);

	private void Wizzz_OnClick(object sender, RoutedEventArgs e)
	{
	}

	/// <summary>
	/// Completed when its keys are pressed in order; a wrong key starts it again.
	/// </summary>
	private sealed class KeySequence(params Key[] touches)
	{
		private int _position;

		internal bool IsCompletedBy(Key touche)
		{
			_position = touche == touches[_position] ? _position + 1 : touche == touches[0] ? 1 : 0;
			if (_position < touches.Length)
				return false;
			_position = 0;
			return true;
		}
	}
}
