using GalroVik.RUI.VueModele;

namespace MyMessenger.RUI.VueModele;

/// <summary>
/// The Messenger's main window view model, to which each opened project (ProjetMessengerDC) belongs.
/// </summary>
public sealed class MessengerDC : VueModeleBase
{
}
