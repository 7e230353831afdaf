using MyAdministrator.BI.Persistance;
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Service.Persistance;
using MyServer.Service.Classe;
using VelmeRex.BI.Classe;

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

    /// <summary>
    /// Each dashboard of the token's served project takes a new identifier, as a dashboard's own regeneration gives it,
    /// and is saved in the project; the project's Center cache is emptied.
    /// </summary>
    internal static RetourAvecErreur RegenerateIds(Jeton jeton)
    {
        RetourAvecErreur<ProjetServeur> projet = ProjectServerCache.GetProjet(jeton.NomProjet);
        if (!projet.TryGetRetour(out ProjetServeur servi))
            return new RetourAvecErreur(projet);

        using var persistance = FabriquePersistanceMySystemClient.FabriquerEtInitialiser(new ServicePersistanceCallBackBouchon(false), servi.SourceProjet.Configuration, EnumProduit.Server, jeton.NomUtilisateur, jeton.NomProjet);
        if (!persistance.TryGetRetour(out var client))
            return new RetourAvecErreur(persistance);

        foreach (Dashboard dashboard in servi.Dashboards.EnumererDashboards().ToList())
        {
            dashboard.SetIdentifiant(DashboardBase.GenererId());
            var retour = ((PersistanceMySystemClientAdministrator)client).EnregistrerDashboardBase(dashboard);
            if (!retour.IsOperationReussie)
                return new RetourAvecErreur(retour);
        }

        MyServer.Service.DispatcherCenterAPIHelper.ViderCacheProjetAsync(jeton.NomProjet);
        return RetourAvecErreur.OperationReussie;
    }
}
