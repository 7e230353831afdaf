/*
 * Holds a single static server project reference shared across the class.
 */
using MyServer.Service.Classe;

internal static class ModeleFilters
{
    #region fields
    private static ProjetServeur _Projet;
    #endregion
}
