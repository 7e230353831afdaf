/*
 * Registry for the ICompteSimple constructor. Initialiser stores the delegate, and Fabriquer uses
 * it to build an instance from a read-only server configuration.
 */
#nullable enable
namespace MyKernel.BI.Service.Compte;

public static class FabriqueServiceCompte
{
    private static Func<MyIdentity.BI.Interface.IReadOnlyConfigurationServeur, ICompteSimple>? _constructeur;

    public static void Initialiser(Func<MyIdentity.BI.Interface.IReadOnlyConfigurationServeur, ICompteSimple> constructeur)
    {
        _constructeur = constructeur;
    }

    public static ICompteSimple Fabriquer(MyIdentity.BI.Interface.IReadOnlyConfigurationServeur configurationServeur)
    {
        // Calling Fabriquer before Initialiser, or after Initialiser received null, ends here with
        // an InvalidOperationException.
        if (_constructeur == null)
        {
            throw new InvalidOperationException("Il faut d'abord initialiser le constructeur.");
        }
        return _constructeur(configurationServeur);
    }
}
