using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

/// <summary>
/// The account changes that the administration sessions make, carried to the loaded projects.
/// </summary>
internal static partial class ProjectServerCache
{
    /// <summary>
    /// The loaded projects of the account take its new values.
    /// </summary>
    internal static void MettreAJourCompte(InfoCompte compte)
    {
        foreach (var projet in GetProjets())
        {
            var infoCompte = projet.SourceProjet?.PersistanceProjet?.InfoCompte;
            if (infoCompte != null && infoCompte.Id == compte.Id)
                infoCompte.Copy(compte, CopyArgs.Defaut);
        }
    }
}
