namespace MyCore.FW
{
    /// <summary>
    ///     Racine de MyCore.FW, importée par <c>using static</c> (082) ; aucun membre n'y est appelé.
    /// </summary>
    public static partial class CoreFW
    {
    }
}
