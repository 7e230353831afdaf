using GalroVik.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Interface;
using MyPersistance.FW.Persistance.Interface;

internal sealed partial class ProgrammationRunner
{
    /// <summary>
    /// Opens the scheduling client whose stream brings the run's progress back to the callback.
    /// </summary>
    private void Initialize(IServiceProgrammationCallBack callback, ConfigurationServeur configuration)
    {
        programmationService = new ProgrammationGrpcClient(configuration, callback);
        programmationService.Initialiser(true);
    }

    /// <summary>
    /// Sends the whole schedule to the server, which loads it and runs it at once; a refusal is shown.
    /// </summary>
    internal async void LancerExecution(string nomProjet, IEnregistrable programmation, string launcherId, string launcherName)
    {
        RetourAvecErreur retour = await programmationService.LancerProgrammation(nomProjet, programmation.Enregistrer(EnumEnregistrerArgs.Complet), launcherId, launcherName);
        if (!retour.IsOperationReussie)
            Prompt.ShowRetourAvecErreur(retour);
    }
}
