/// <summary>
/// Commande simple portant uniquement un libellé
/// </summary>
internal sealed class SimpleLabel : CommandBase
{
    /// <summary>
    /// Built with an empty label.
    /// </summary>
    internal SimpleLabel() : base(string.Empty)
    {
    }
}
