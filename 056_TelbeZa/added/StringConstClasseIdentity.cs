namespace MyIdentity.RPC.Server.Converters;

/// <summary>
/// Textes fixes des conversions du service de persistance des licences.
/// </summary>
internal static class StringConstClasseIdentity
{
    /// <summary>
    /// Réponse dont aucun cas du oneof n'est rempli.
    /// </summary>
    internal const string InvalideCaseProto = "Cas de retour du proto invalide";
}
