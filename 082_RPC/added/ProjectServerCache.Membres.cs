using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyMessenger.BI.BI.Classe;
using MyKernel.Server;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyServer.Service.Classe;
using MyServer.Service.MyEnum;
using VelmeRex.BI.Classe;

/// <summary>
/// The server's projects, loaded from the sources of the server's project manager (the project folders that its
/// configuration references) and kept by name.
/// </summary>
internal static partial class ProjectServerCache
{
    private static readonly object _CacheLockInstance = new object();

    /// <summary>
    /// The server's project manager, read from the server's data folder on first use.
    /// </summary>
    internal static ManagerProjetServer Manager
    {
        get
        {
            lock (_OrchestratorSourceProjetLockInstance)
            {
                return _ManagerProjetServer ??= new ManagerProjetServer(EnumProduit.Server);
            }
        }
    }

    /// <summary>
    /// The projects that the server serves, each loaded on first call; a project whose load fails is left out.
    /// </summary>
    internal static IEnumerable<ProjetServeur> GetProjets()
    {
        foreach (SourceProjetServeur source in Manager.Sources.ToList())
        {
            GetProjet(source.Nom);
        }

        lock (_CacheLockInstance)
        {
            return _CacheProjets.Values.Where(c => c.Etat == EnumEtatChargementProjetServeur.Charge).Select(c => c.Projet).ToList();
        }
    }

    /// <summary>
    /// The named project, loaded from its source on first call; an unknown name or a failed load is an error.
    /// </summary>
    internal static RetourAvecErreur<ProjetServeur> GetProjet(string nomProjet)
    {
        CacheProjetServeur cache;
        lock (_CacheLockInstance)
        {
            _CacheProjets.TryGetValue(nomProjet ?? string.Empty, out cache);
        }

        if (cache == null || cache.Etat != EnumEtatChargementProjetServeur.Charge)
        {
            SourceProjetServeur source = Manager.Sources.FirstOrDefault(s => s.Nom == nomProjet);
            if (source == null)
            {
                return new RetourAvecErreur<ProjetServeur>($"Le projet {nomProjet} n'est pas servi par ce serveur.");
            }

            IRetourAvecErreur retour = EnregistrerCache(source);
            if (!retour.IsOperationReussie)
            {
                return new RetourAvecErreur<ProjetServeur>(retour.MessageErreur);
            }

            lock (_CacheLockInstance)
            {
                cache = _CacheProjets[nomProjet];
            }
        }

        return cache.Projet;
    }

    /// <summary>
    /// Loads the project of the source (its content, users, ETL programs and diffusions), scans what uses its models,
    /// and keeps it under its name with its load state.
    /// </summary>
    private static IRetourAvecErreur EnregistrerCache(SourceProjetServeur source)
    {
        var chrono = Stopwatch.StartNew();
        var projet = new ProjetServeur(source.Produit) { Nom = source.Nom };
        CacheProjetServeur cache;
        lock (_CacheLockInstance)
        {
            if (!_CacheProjets.TryGetValue(source.Nom, out cache))
            {
                _CacheProjets[source.Nom] = cache = new CacheProjetServeur(projet);
            }
        }

        cache.UpdateEtatChargement(EnumEtatChargementProjetServeur.EnCoursDeChargement);
        IRetourAvecErreur retour = ChargerProjet(projet, source);
        if (!retour.IsOperationReussie)
        {
            cache.UpdateEtatChargement(retour.MessageErreur, chrono.Elapsed);
            return retour;
        }

        cache.UpdateProjet(projet, chrono.Elapsed);
        return RetourAvecErreur.OperationReussie;
    }

    private static IRetourAvecErreur ChargerProjet(ProjetServeur projet, SourceProjetServeur source)
    {
        projet.SetSourceProjet(source);
        IRetourAvecErreur retour = source.PersistanceProjet.CreerProjet(projet);
        if (!retour.IsOperationReussie) return retour;
        bool isFichierUtilisateur = source.Configuration.IsFichierUtilisateurExiste();
        retour = projet.RechargerGestionUtilisateur();
        // A project that has no users file yet is served with no users.
        if (!retour.IsOperationReussie && isFichierUtilisateur) return retour;
        retour = projet.ChargerEtlDansProjetData();
        if (!retour.IsOperationReussie) return retour;
        retour = projet.ChargerDiffusionsProjet();
        if (!retour.IsOperationReussie) return retour;

        foreach (Dashboard dashboard in projet.Dashboards.EnumererDashboards())
        {
            projet.ScanProjet.ScanDashboard(dashboard, projet.GestionUtilisateurs);
        }

        foreach (DiffusionLocal diffusion in projet.ProjetMessenger.Diffusions.EnumererDiffusion())
        {
            projet.ScanProjet.ScanDiffusion(diffusion, source);
        }

        projet.ScanProjet.ScanFiltreUtilisateurGroupe(projet.GestionUtilisateurs, source);
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Loads every project of the manager that is not loaded yet, two at a time.
    /// </summary>
    private static void ProgrammerChargement()
    {
        lock (_CacheLockInstance)
        {
            foreach (SourceProjetServeur source in Manager.Sources.Where(s => !_CacheProjets.ContainsKey(s.Nom)))
            {
                _CacheProjets[source.Nom] = new CacheProjetServeur(new ProjetServeur(source.Produit) { Nom = source.Nom });
                _CacheProjets[source.Nom].UpdateEtatChargement(EnumEtatChargementProjetServeur.ChargementPlanifie);
            }
        }

        InitProjetsAsync();
    }

    /// <summary>
    /// The project as its store holds it, for the clients that open it.
    /// </summary>
    private static RetourAvecErreur<GroupePersistantBinaire> GetGroupePersistantBinaireCache(ProjetServeur projet)
    {
        var groupe = new GroupePersistantDico(projet.Cle);
        lock (projet.LockInstance)
        {
            projet.Enregistrer(groupe, EnumEnregistrerArgs.Enregistrable);
        }

        return groupe.ToGroupePersistantBinaire();
    }

    /// <summary>
    /// The folder of the project named groupName, as its store holds it; projectName and serverName name the project
    /// for the error.
    /// </summary>
    private static RetourAvecErreur<GroupePersistantBinaire> GetGroupePersistanceDossier(ProjetServeur projet, string projectName, string groupName, string serverName)
    {
        Dossier dossier = projet.EnumererArbreDossier().FirstOrDefault(d => d.Nom == groupName || d.Identifiant == groupName);
        if (dossier == null)
        {
            return new RetourAvecErreur<GroupePersistantBinaire>($"{serverName}/{projectName} : {groupName} ?");
        }

        var groupe = new GroupePersistantDico(dossier.Cle);
        dossier.Enregistrer(groupe, EnumEnregistrerArgs.Enregistrable);
        return groupe.ToGroupePersistantBinaire();
    }

    /// <summary>
    /// The identifiers of the project's dashboards whose version differs from the one given, or that none is given for.
    /// </summary>
    private static RetourAvecErreur<IEnumerable<string>> ListNames(ProjetServeur projet, IDictionary<string, IdVersion> versions)
    {
        lock (projet.LockInstance)
        {
            return projet.Dashboards.EnumererDashboards()
                .Where(d => !versions.TryGetValue(d.Identifiant, out IdVersion version) || !Equals(version, d.IdVersion))
                .Select(d => d.Identifiant)
                .ToList();
        }
    }

    /// <summary>
    /// Serves the project of a source added to the server, loaded at once.
    /// </summary>
    internal static IRetourAvecErreur AjouterProjet(ConfigurationMySystemLocal configuration, SourceProjetServeur source)
    {
        lock (_OrchestratorSourceProjetLockInstance)
        {
            if (Manager.Sources.All(s => s.Nom != source.Nom))
            {
                Manager.Sources.Add(source);
            }
        }

        return EnregistrerCache(source);
    }

    /// <summary>
    /// Replaces the source of the project of the same name (its configuration changed) and loads the project again.
    /// </summary>
    internal static IRetourAvecErreur ChargerModifierProjetAssocier(ConfigurationMySystemLocal configuration, SourceProjetServeur source)
    {
        lock (_OrchestratorSourceProjetLockInstance)
        {
            Manager.Sources.RemoveAll(s => s.Nom == source.Nom);
        }

        ViderCacheProjet(source.Nom);
        return AjouterProjet(configuration, source);
    }

    /// <summary>
    /// Stops serving the project of the folder, which the server's configuration no longer references.
    /// </summary>
    internal static void SupprimerProjet(string cheminProjet)
    {
        List<SourceProjetServeur> sources;
        lock (_OrchestratorSourceProjetLockInstance)
        {
            sources = Manager.Sources.Where(s => s.Configuration.CheminMySystem == cheminProjet).ToList();
            Manager.Sources.RemoveAll(sources.Contains);
        }

        sources.ForEach(s => ViderCacheProjet(s.Nom));
    }

    /// <summary>
    /// Loads the named project again from its store.
    /// </summary>
    internal static IRetourAvecErreur ActualiserProjet(string nomProjet)
    {
        ViderCacheProjet(nomProjet);
        return GetProjet(nomProjet);
    }

    /// <summary>
    /// Forgets the loaded project: the next call that names it loads it again.
    /// </summary>
    internal static void ViderCacheProjet(string nomProjet)
    {
        lock (_CacheLockInstance)
        {
            _CacheProjets.Remove(nomProjet ?? string.Empty);
        }
    }

    /// <summary>
    /// Forgets every loaded project.
    /// </summary>
    internal static RetourAvecErreur ViderCacheProjets()
    {
        lock (_CacheLockInstance)
        {
            _CacheProjets.Clear();
        }

        return RetourAvecErreur.OperationReussie;
    }
}
