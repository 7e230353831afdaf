namespace MyMessenger.RPC.Client;

public sealed partial class ServiceExpeditionGRPC
{
    /// <summary>
    /// IExpeditionSimple demande les noms des diffusions, mais aucun appel d'ExpeditionService ne les porte (le serveur n'en a pas).
    /// </summary>
    public IEnumerable<string> GetNomsDiffusions()
    {
        throw new NotSupportedException(nameof(GetNomsDiffusions));
    }
}
