namespace MyKernel.BI.Classe;

/// <summary>
/// Constantes du jeton (écrites d'après Jeton)
/// </summary>
internal static class Constant
{
    /// <summary>
    /// Préfixe du nom d'utilisateur d'un jeton du back end, suivi du nom de la machine
    /// </summary>
    internal const string jetonBackend = "Backend_";
}
