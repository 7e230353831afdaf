using System;

namespace MyKernel.BI.BI.Classe;

/// <summary>
/// Fabrique de source de projet.
/// </summary>
public static class FabriqueSourceProjet
{
    /// <summary>
    /// Both delegates are null until Initialiser runs; the create methods invoke them without
    /// checking.
    /// </summary>
    private static Func<ServeurProjet, SourceProjetClient> faqueCreer;
    private static Func<ServeurProjet, string, SourceProjetClient> faqueCreerAvecNomProjet;

    /// <summary>
    /// Initialiser les fabriques.
    /// </summary>
    /// <param name="create">Fabrique de création.</param>
    /// <param name="createAvecNomProjet">Fabrique de création avec nom projet.</param>
    public static void Initialiser(Func<ServeurProjet, SourceProjetClient> create, Func<ServeurProjet, string, SourceProjetClient> createAvecNomProjet)
    {
        // Initialiser replaces both delegates together; a later call overrides the earlier ones.
        faqueCreer = create;
        faqueCreerAvecNomProjet = createAvecNomProjet;
    }

    /// <summary>
    /// Créer.
    /// </summary>
    /// <param name="serveur">Le serveur.</param>
    /// <returns>Source de projet.</returns>
    internal static SourceProjetClient CreateSourceProjet(ServeurProjet serveur) => faqueCreer(serveur);

    /// <summary>
    /// Créer.
    /// </summary>
    /// <param name="serveur">Le serveur.</param>
    /// <param name="nomProjet">Le nom de projet.</param>
    /// <returns>Source de projet.</returns>
    public static SourceProjetClient CreerAvecNomProjet(ServeurProjet serveur, string nomProjet) => faqueCreerAvecNomProjet(serveur, nomProjet);
}
