using GalroVik.RUI.Helper;

namespace MyData.RUI.VueModele;

/// <summary>
/// The main window's answers to the server's news about the open project.
/// </summary>
public sealed partial class DataDC
{
    /// <summary>The open project, deleted on the server, is closed.</summary>
    internal void SupprimerProjetData(string nomProjet)
    {
        if (SelectedProjetData?.ObjetBinded.NomComplet == nomProjet)
        {
            DeconnecterProjet(false, false, false);
        }
    }

    /// <summary>The creation commands follow the rights that were just read again.</summary>
    internal void MettreAJourIsCreationEnabled() => SelectedProjetData?.NotifierEtatCommandes();

    /// <summary>The save command follows the project's state after another user's save.</summary>
    internal void MettreAJourIsenregistrementEnCoursEnabled() => CommandHelper.MettreAJourCanExecute();
}
