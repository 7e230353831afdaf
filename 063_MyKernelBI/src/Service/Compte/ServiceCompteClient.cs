/*
 * Client over the account service. The constructor gets an ICompteSimple from
 * FabriqueServiceCompte, GetComptes converts the returned DTOs to InfoCompte, and Dispose disposes
 * the service.
 */
using MyKernel.BI.Helper;
namespace MyKernel.BI.Service.Compte;

public sealed class ServiceCompteClient : IDisposable
{
    private readonly ICompteSimple _compteSimple;

    public ServiceCompteClient(MyIdentity.BI.Interface.IReadOnlyConfigurationServeur configuration)
    {
        // Throws InvalidOperationException if FabriqueServiceCompte.Initialiser has not run yet.
        _compteSimple = FabriqueServiceCompte.Fabriquer(configuration);
    }

    public MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<MyKernel.BI.BI.Classe.InfoCompte>> GetComptes()
    {
        MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.List<MyIdentity.BI.DTO.InfoCompteDTO>> retour = _compteSimple.GetComptes();
        if (!MyException.FW.Classe.RetourAvecErreurHelper.TryGetRetour(retour, out var sortie))
        {
            // The failure is passed on as a result typed for the converted list.
            return MyException.FW.Classe.RetourAvecErreurHelper.ToRetour<System.Collections.Generic.List<MyKernel.BI.BI.Classe.InfoCompte>>(retour);
        }
        // Each DTO becomes one InfoCompte in the same order, and an empty list gives an empty
        // list.
        return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(sortie, (MyIdentity.BI.DTO.InfoCompteDTO x) => x.ToCompte()));
    }

    public void Dispose()
    {
        _compteSimple.Dispose();
    }
}
