/*
 * Holds one factory delegate for IVelmeRexApi, set by Initialiser and invoked again on every
 * Fabriquer call.
 */
using MyCore.FW.Interface;
using MyCore.FW.ManagerClasse;

namespace VelmeRex.BI.Service.Interface;

public static class FabriqueServiceCenterApi
{
    private static Func<IVelmeRexApi>? _constructeur;

    public static void Initialiser(Func<IVelmeRexApi> constructeur)
        => _constructeur = constructeur;

    /// <summary>
    /// Initialiser must run first, or invoking the null delegate throws.
    /// </summary>
    public static IVelmeRexApi Fabriquer()
        => _constructeur!.Invoke();
}
