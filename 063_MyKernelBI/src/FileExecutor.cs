/*
 * Runs a file configuration through ExecutionFichierBase. Its only addition is the retrieval step,
 * which waits for the result that the base class's _RecuperationFichier produces.
 */
using System;
using System.Threading.Tasks;

using MyException.FW.Interface;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.Classe;

    internal sealed class FileExecutor : ExecutionFichierBase
    {
        #region Constructeurs
        /// <summary>
        /// Every argument goes unchanged to the base constructor, and nothing else is set up here.
        /// </summary>
        public FileExecutor(ConfigurationFichier configurationFichier, GestionnaireFichierSource gestionnaireFichierSource, ConnexionWebService accesWebService, IIdentifiantConnexion identifiantConnexion, string macAdress, string aTemporaryPath, TimeSpan DurationMaximumTimeToWaiteSomeProcessLaunch)
            : base(configurationFichier, gestionnaireFichierSource, accesWebService, identifiantConnexion, macAdress, aTemporaryPath, DurationMaximumTimeToWaiteSomeProcessLaunch)
        {
        }
        #endregion Constructeurs

        #region Méthode protégée
        /// <summary>
        /// Délègue la récupération du fichier.
        /// </summary>
        /// <returns>Retourne le résultat de la récupération</returns>
        internal override async Task<IRetourAvecErreur> RecupererFichier()
        {
            // The IRetourAvecErreur from GetResultAsync is returned as it is, so retrieval errors
            // come back inside it, and exceptions reach the caller.
            return await base._RecuperationFichier.GetResultAsync();
        }

        #endregion Méthode protégée
    }
