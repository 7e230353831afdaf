using System;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Authentification;

namespace MyKernel.BI.Helper;

/// <summary>
/// Loads the projects that a server serves into its list of project sources.
/// </summary>
public static class ServeurProjetHelper
{
    /// <summary>
    /// Signs in with the server's configuration and asks it for its projects. A source that the server no
    /// longer serves is dropped, the others take the server's product rights, and a new project gets a source
    /// whose persistence file name ends with a new Guid.
    /// </summary>
    public static RetourAvecErreur Load(List<SourceProjetClient> sources, ConfigurationServeur configuration)
    {
        using var service = new ServiceAuthentificationClient(configuration, sources.FirstOrDefault()?.Produit ?? default);
        var initialise = service.Initialiser(false);
        if (!initialise.IsOperationReussie)
            return new RetourAvecErreur(initialise);

        var projets = service.GetProjets();
        if (!projets.IsOperationReussie)
            return new RetourAvecErreur(projets);

        var serveur = sources.FirstOrDefault()?.Serveur;
        var chargees = new List<SourceProjetClient>();
        foreach (var projet in projets.Retour)
        {
            var source = sources.FirstOrDefault(s => string.Compare(s.Nom, projet.Nom, false) == 0);
            if (source == null)
            {
                if (serveur == null)
                    continue;
                source = FabriqueSourceProjet.CreerAvecNomProjet(serveur, projet.Nom);
                source.NomFichierPersistance = projet.Nom + ".myProjet" + "_" + Guid.NewGuid().ToString();
            }

            source.IsMessenger = projet.IsMessenger;
            source.IsAdministrator = projet.IsAdministrator;
            source.IsBuilder = projet.IsBuilder;
            source.IsData = projet.IsData;
            source.IsCyritia = projet.IsCyritia;
            source.IsPage = projet.IsPage;
            chargees.Add(source);
        }

        sources.Clear();
        sources.AddRange(chargees);
        return RetourAvecErreur.OperationReussie;
    }
}
