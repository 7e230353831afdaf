/*
 * Runs a file-based execution. The constructor forwards the configuration, source manager,
 * connection identifier, file name, alias name and alias duration to ExecutionFichierBase, passing
 * null in the third slot. ExecuteAsync then awaits the inherited _RecuperationFichier and returns
 * its result.
 */
using System;
using System.Threading.Tasks;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.Classe;
using GalroVik.FW.Interface;

/// <summary>
/// Exécution pour fichier
/// </summary>
internal sealed class FileExecution : ExecutionFichierBase
{
    public FileExecution(ConfigurationFichier parConfiguration, GestionnaireFichierSource parGestionnaire, IIdentifiantConnexion parIdentifiant, string parNomFichier, string parNomFichierAlias, TimeSpan parDureeAlias)
        : base(parConfiguration, parGestionnaire, null, parIdentifiant, parNomFichier, parNomFichierAlias, parDureeAlias)
    {
    }

    #region Methodes
    public async Task<MyException.FW.Interface.IRetourAvecErreur> ExecuteAsync()
    {

        return await _RecuperationFichier.GetResultAsync();
    }
    #endregion
}
