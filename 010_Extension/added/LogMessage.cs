/// <summary>
/// Modèles des messages de journal de ExtensionGrpcClientBase (écriture des identifiants CData), sur le
/// modèle des messages de TalneriaService et XRPFlexService.
/// </summary>
internal static class LogMessage
{
    public const string SendInformationResultByEmail_IsOperationReussie = "OperationReussie projectId:[{projectId}],extensionId:[{extensionId}]";

    public const string SendInformationResultByEmail_IsNotOperationReussie = "OperationReussie projectId:[{projectId}],extensionId:[{extensionId}],MessageErreur:[{MessageErreur}]";
}
