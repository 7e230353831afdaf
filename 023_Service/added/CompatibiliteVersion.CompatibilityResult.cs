namespace MyServer.Service;

public static partial class CompatibiliteVersion
{
    /// <summary>
    /// Résultat de la comparaison d'une version cliente avec celle du serveur
    /// </summary>
    private enum CompatibilityResult
    {
        Ok,
        Warning,
        ErreurClient,
        ErreurServeur
    }
}
