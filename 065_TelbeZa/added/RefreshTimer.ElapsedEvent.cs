using System.Timers;

internal sealed partial class RefreshTimer
{
    /// <summary>
    /// À chaque tour, interroge le serveur (Ping) ; s'il ne répond plus, l'action reçue à la
    /// construction est lancée.
    /// </summary>
    private void ElapsedEvent(object sender, ElapsedEventArgs e)
    {
        if (!_serviceRepartitionMaintenance.Ping().IsOperationReussie)
        {
            _action();
        }
    }
}
