/// <summary>
/// Commande par défaut
/// </summary>
internal sealed class DefaultCommand2 : CommandBase
{
    /// <summary>
    /// Name only; no options or arguments are added here.
    /// </summary>
    internal DefaultCommand2() : base(ResourceStrings.GetString(-1113803185)) { }
}
