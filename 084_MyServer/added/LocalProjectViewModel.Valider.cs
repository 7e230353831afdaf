using System.IO;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyException.FW.Interface;

/// <summary>
/// The project dialog's validation: the service's console adds the project (from the copy made at
/// the migration's destination when one is asked) or points the edited project at its folder.
/// </summary>
internal sealed partial class LocalProjectViewModel
{
    private Task<RetourAvecListErreur> ManagerProjetServeurVM_ValiderExecuteAsync()
        => this.ManagerProjetServeurVM_ProjetLocalValiderConfigurationExecuteAsync();

    private async Task<RetourAvecListErreur> ManagerProjetServeurVM_ProjetLocalValiderConfigurationExecuteAsync()
    {
        this.IsValidating = true;
        try
        {
            return new RetourAvecListErreur(await this.SauvegarderModifications());
        }
        finally
        {
            this.IsValidating = false;
        }
    }

    internal Task<IRetourAvecErreur> SauvegarderModifications() => Task.Run<IRetourAvecErreur>(() =>
    {
        string chemin = this.CheminDestinationMigration.Trim();
        if (this.IsMigrationDemanded)
        {
            string source = this.CheminMySystem.Trim();
            foreach (string fichier in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
            {
                string copie = Path.Combine(chemin, Path.GetRelativePath(source, fichier));
                Directory.CreateDirectory(Path.GetDirectoryName(copie)!);
                File.Copy(fichier, copie, false);
            }
        }

        var console = this.serverVM.GetServiceConsole();
        if (console == null)
        {
            return new RetourAvecErreur(false, MyTranslation.FW.Traduction.rs_AucunService);
        }

        return this.ajout ? console.AjouterProjet(chemin, null) : console.ModifierProjet(this.nomConfigUtilise, chemin);
    });
}
