using MyServer.Service.Classe;

/// <summary>
/// État du projet servi par le serveur.
/// </summary>
internal static class ProjectServerState
{
    /// <summary>
    /// Tells whether projetServeur has already been set up.
    /// </summary>
    private static bool isInitialized;

    private static ProjetServeur? projetServeur;
}
