using GalroVik.RUI.VueModele;

namespace MyMessenger.RUI.VueModele;

/// <summary>
/// The Messenger's main window view model: the project manager and the opened project.
/// </summary>
public sealed class MessengerDC : VueModeleBase
{
}
