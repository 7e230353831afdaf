using MyException.FW.Classe;
using MyKernel.BI.Classe;
using MyServer.Service.Classe;
using GalroVik.FW.Classe;
using VelmeRex.BI.Classe;

/// <summary>
/// The dashboards of a served project whose version differs from the one a client holds, and a dashboard's new identifier
/// (ServicePersistanceMySystemServeur.GetDashboardsModified, MettreAJourIdDashboard).
/// </summary>
internal static partial class ProjectServerCache
{
    /// <summary>
    /// The identifiers, among those sent, of the dashboards whose served version differs or that the project no longer holds.
    /// </summary>
    internal static Task<RetourAvecErreur<IEnumerable<string>>> GetDashboardsModified(string nomProjet, Dictionary<string, string> versions)
    {
        RetourAvecErreur<ProjetServeur> projet = GetProjet(nomProjet);
        if (!projet.IsOperationReussie)
            return Task.FromResult(new RetourAvecErreur<IEnumerable<string>>(projet));

        var servis = projet.Retour.Dashboards.EnumererDashboards().ToDictionary(d => d.Identifiant, d => d.IdVersion.Version);
        IEnumerable<string> modifies = versions.Where(v => !servis.TryGetValue(v.Key, out string version) || version != v.Value).Select(v => v.Key).ToList();
        return Task.FromResult(new RetourAvecErreur<IEnumerable<string>>(modifies));
    }

    /// <summary>
    /// The served project's dashboard (by its former identifier, else by its name) takes the identifier that a client gave it.
    /// </summary>
    internal static void MettreAJourIdDashboard(string nomProjet, string ancienIdentifiant, string nouvelIdentifiant, string nomDashboard)
    {
        if (!GetProjet(nomProjet).TryGetRetour(out ProjetServeur projet))
            return;

        var dashboards = projet.Dashboards.EnumererDashboardBase().ToList();
        DashboardBase dashboard = dashboards.FirstOrDefault(d => d.Identifiant == ancienIdentifiant) ?? dashboards.FirstOrDefault(d => d.Nom == nomDashboard);
        dashboard?.SetIdentifiant(nouvelIdentifiant);
    }
}

namespace MyServer.RPC
{
    public sealed partial class ServicePersistanceMySystemServeur
    {
        /// <summary>
        /// The session of a call, with its token that names its project.
        /// </summary>
        private static SessionPersistance ctx(CleSession cleSession) => new(PersistanceSessionRegistry.GetCallBackHandler(cleSession).GetJeton());

        private sealed record SessionPersistance(Jeton Projet);
    }
}
