/*
 * Stores one delegate that creates IVelmeRexAutorisationProjet; Fabriquer runs it on each call.
 */
using MyCore.FW.Interface;

namespace VelmeRex.BI.Service.Interface;

public static class FabriqueServiceCenterAutorisationProjet
{
    private static Func<IVelmeRexAutorisationProjet>? _constructeur;

    /// <summary>
    /// A later call replaces the stored delegate for all subsequent Fabriquer calls.
    /// </summary>
    public static void Initialiser(Func<IVelmeRexAutorisationProjet> constructeur)
        => _constructeur = constructeur;

    /// <summary>
    /// Throws NullReferenceException when Initialiser has not been called yet.
    /// </summary>
    public static IVelmeRexAutorisationProjet Fabriquer()
        => _constructeur!.Invoke();
}
