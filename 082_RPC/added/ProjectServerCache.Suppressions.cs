using System.Collections.Generic;

/// <summary>
/// A deleted dashboard or dashboard folder leaves the served project's cache.
/// </summary>
internal static partial class ProjectServerCache
{
    internal static void SupprimerEtModifierReferencesDashboard(string identifiant, string nomProjet)
    {
        if (GetProjet(nomProjet).TryGetRetour(out var projet))
            lock (projet.LockInstance)
                projet.OnSupprimerDashboard(identifiant);
    }

    internal static void SupprimerEtModifierReferencesDashboard(string nomProjet, string parent, List<string> listIdentifiants, string identifiantDashboardDossier)
    {
        if (GetProjet(nomProjet).TryGetRetour(out var projet))
            lock (projet.LockInstance)
                projet.OnSupprimerDashboardGroupe(identifiantDashboardDossier, parent, listIdentifiants);
    }
}
