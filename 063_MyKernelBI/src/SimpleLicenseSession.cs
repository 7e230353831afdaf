/*
 * Creates a simple-license user from a server configuration when the session is built and closes
 * that user in Dispose, so each session owns exactly one user for its lifetime.
 */
using System;

using MyIdentity.BI.Service.Interface;
using MyKernel.BI.BI.Classe;

    internal sealed partial class SimpleLicenseSession : IDisposable
    {
        #region Champ privé
        private readonly IUtilisateurLicenceSimple utilisateur;
        #endregion Champ privé

        #region Constructeur
        /// <summary>
        /// The factory creates the user. The field is readonly, so this session cannot replace it.
        /// </summary>
        public SimpleLicenseSession(ConfigurationServeur configurationAccueil)
        {
            // Initialise l'utilisateur avec les services de l'accueil
            utilisateur = MyKernel.BI.Fabrique.FabriqueUtilisateurLicenceSimple.Create(configurationAccueil);
        }
        #endregion Constructeur

        #region Dispose
        public void Dispose()
        {
            // Closing the user is the only cleanup that Dispose does.
            utilisateur.Fermer();
        }
        #endregion Dispose
    }
