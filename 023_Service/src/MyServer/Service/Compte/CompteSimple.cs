/*
 * Lists license accounts from a persistence object that a factory builds at construction. Each
 * account is mapped to an InfoCompteDTO carrying only its name and id, with every other field left
 * at default. On failure, the error is passed on as a return of the target type. Dispose does
 * nothing.
 */
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyKernel.BI.Service.Compte;

namespace MyServer.Service.Compte;

public sealed class CompteSimple : ICompteSimple, IDisposable
{
    private readonly MyIdentity.Server.ServicePersistanceLicence.IPersistanceLicenceSimple _persistance =
        MyIdentity.Server.ServicePersistanceLicence.FabriquePersistanceLicence.Fabriquer();

    public RetourAvecErreur<List<InfoCompteDTO>> GetComptes()
    {
        var retourResultatRequete = _persistance.GetComptes();
        if (!retourResultatRequete.TryGetRetour(out var comptes))
            return retourResultatRequete.ToRetour<List<InfoCompteDTO>>();

        return new(comptes.Select(p => new InfoCompteDTO(p.NomCompte, p.Id, default, default, default, default)).ToList());
    }

    public void Dispose()
    {
    }
}
