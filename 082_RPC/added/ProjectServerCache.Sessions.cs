using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Classe;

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

    /// <summary>
    /// The project attached to an account, loaded (or loaded again) from its source; a failed load is journaled.
    /// </summary>
    internal static void ChargerModifierProjetAssocier(ConfigurationMySystemLocal configuration, SourceProjetServeur source)
    {
        var retour = EnregistrerCache(source);
        if (!retour.IsOperationReussie)
            GalroVik.FW.Helper.Journal.EcrireErreur(retour.MessageErreur);
    }
}
