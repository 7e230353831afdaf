/*
 * Asynchronous wrappers around the server project cache. Each lookup wrapper first resolves the
 * project with GetProjet from a project key. If that fails, it returns the lookup's error
 * converted to its own result type. Otherwise it runs the synchronous counterpart on the thread
 * pool. InitProjetsAsync builds an orchestrator over the manager's project sources, with one job
 * per source that records its cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyServer.Service.Classe;
using MyKernel.Server;

/// <summary>
/// Serveur RPC
/// </summary>
internal static partial class ProjectServerCache
{
    #region Fields

    /// <summary>
    /// Must be set before InitProjetsAsync runs, since that method reads its sources.
    /// </summary>
    private static ManagerProjetServer _ManagerProjetServer = null;
    private static Orchestrator<SourceProjetServeur, IRetourAvecErreur> _OrchestratorSourceProjet = null;
    private static readonly object _OrchestratorSourceProjetLockInstance = new object();

    /// <summary>
    /// Cached server projects, looked up by string key.
    /// </summary>
    private static IDictionary<string, CacheProjetServeur> _CacheProjets = new Dictionary<string, CacheProjetServeur>();

    #endregion Fields

    #region Classes

    private static async Task ProgrammerChargementAsync()
    {
        await Task.Run(() => ProgrammerChargement());
    }

    private async static Task<RetourAvecErreur<GroupePersistantBinaire>> GetGroupePersistanceDossierAsync(string projectName, string groupName, string serverName, string projectKey)
    {
        var monRetourProjet = GetProjet(projectKey);
        // A failed lookup yields no project, so the work is skipped.
        if (!monRetourProjet.TryGetRetour(out ProjetServeur monProjet))
        {
            // Only the result type changes, so the caller receives the lookup's error.
            return monRetourProjet.ToRetour<GroupePersistantBinaire>();
        }

        return await Task.Run(() => GetGroupePersistanceDossier(monProjet, projectName, groupName, serverName));
    }

    private async static Task<RetourAvecErreur<GroupePersistantBinaire>> GetGroupePersistantBinaireCacheAsync(string projectKey)
    {
        var monRetourProjet = GetProjet(projectKey);
        if (!monRetourProjet.TryGetRetour(out ProjetServeur monProjet))
        {
            return monRetourProjet.ToRetour<GroupePersistantBinaire>();
        }

        return await Task.Run(() => GetGroupePersistantBinaireCache(monProjet));
    }

    private async static void InitProjetsAsync()
    {
        // Each source is paired with a closure that calls EnregistrerCache for that source; the
        // field keeps the orchestrator reachable after creation.
        _OrchestratorSourceProjet = new Orchestrator<SourceProjetServeur, IRetourAvecErreur>(_ManagerProjetServer.Sources.Select(s => (s, (Func<IRetourAvecErreur>)(() => EnregistrerCache(s)))), 2);
        // Completes once the orchestrator reports it has finished.
        await _OrchestratorSourceProjet.Fini();
    }

    private async static Task<RetourAvecErreur<IEnumerable<string>>> ListNamesAsync(IDictionary<string, IdVersion> versions, string projectKey)
    {
        var monRetourProjet = GetProjet(projectKey);
        if (!monRetourProjet.TryGetRetour(out ProjetServeur monProjet))
        {
            return monRetourProjet.ToRetour<IEnumerable<string>>();
        }

        // The version map is passed through unchanged to ListNames for the resolved project.
        return await Task.Run(() => ListNames(monProjet, versions));
    }

    #endregion Classes
}
