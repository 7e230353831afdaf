using MyException.FW.Classe;
using MyKernel.BI.Classe;
using MyServer.Service.Classe;
using GalroVik.FW.Classe;
using VelmeRex.BI.Classe;

/// <summary>
/// The dashboards of a served project whose version differs from the one a client holds (ServicePersistanceMySystemServeur.GetDashboardsModified).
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
}

namespace MyServer.RPC
{
    public sealed partial class ServicePersistanceMySystemServeur
    {
        /// <summary>
        /// The session of a call, with its token that names its project.
        /// </summary>
        private static SessionPersistance ctx(CleSession cleSession) => new(SessionRegistry3.GetCallBackHandler(cleSession).GetJeton());

        private sealed record SessionPersistance(Jeton Projet);
    }
}
