using GalroVik.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Service.Persistance;
using MyServer.Service.Classe;

/// <summary>
/// The server's persistence client of a session's project, opened for the session's user on the project's folder under the
/// server's product, whose factory registers PersistanceMySystemClientServeur.
/// </summary>
internal static class FabriquePersistanceMySystemServeur
{
    internal static RetourAvecErreur<PersistanceMySystemClientServeur> Persistance(CleSession session)
    {
        CallBackPersistanceHandler handler = PersistanceSessionRegistry.GetCallBackHandler(session);
        if (handler == null)
            return new RetourAvecErreur<PersistanceMySystemClientServeur>(MyTranslation.FW.Traduction.rs_ErreurSessionServeur);
        var retour = FabriquePersistanceMySystemClient.FabriquerEtInitialiser(new ServicePersistanceCallBackBouchon(false), handler.ObtenirConfigurationMySystemLocal(), EnumProduit.Server, handler.GetJeton().NomUtilisateur, handler.GetJeton().NomProjet);
        if (!retour.IsOperationReussie)
            return new RetourAvecErreur<PersistanceMySystemClientServeur>(retour.MessageErreur, retour.DetailErreur);
        return new RetourAvecErreur<PersistanceMySystemClientServeur>((PersistanceMySystemClientServeur)retour.Retour);
    }
}
