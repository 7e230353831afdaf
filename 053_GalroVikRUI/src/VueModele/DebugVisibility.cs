using System.Windows;

namespace GalroVik.RUI.VueModele;

/// <summary>
/// Classe contenant des variables pour pouvoir binder lors de la conception de vues des valeurs
///  pour rendre visible quelqun en mode Debug et invisible en mode Release et vice versa
/// </summary>
public static class DebugVisibility
{
	/// <summary>
	/// Fixed values: debug-only elements are hidden, release-only elements are shown.
	/// </summary>
	public static Visibility DebugOnly { get { return Visibility.Collapsed; } }
	public static Visibility ReleaseOnly { get { return Visibility.Visible; } }
}
