/// <summary>
/// Commande par défaut
/// </summary>
internal sealed class DefaultCommand : CommandBase
{
    /// <summary>
    /// Constructeur
    /// </summary>
    internal DefaultCommand()
        : base(string.Empty)
    {
    }
}
