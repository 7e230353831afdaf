namespace TelbeZa.RPC.RS;

/// <summary>
/// Les textes des services du serveur que leurs erreurs nomment (ServiceRequeteurWebServiceServeur).
/// </summary>
internal static class TRADUCTION_RPC
{
    internal const string rF_SessionReportNonTrouvee = "La session du requêteur n'est pas trouvée : initialisez la requête d'abord.";
}
