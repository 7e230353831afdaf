/*
 * Client-side facade that implements IETLSimple by forwarding each call to the engine that
 * FabriqueETLSimple builds from the server configuration. Besides the engine reference, it keeps a
 * session flag: subscribing is done once, and the flag is cleared again by Desabonner,
 * SupprimerSession or Fermer. Closing goes through Fermer, which first deletes the session, then
 * closes the engine and drops it; Dispose only calls Fermer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MyException.FW.Classe;

using MyKernel.Engine.Moteur.Classe;
using MyKernel.BI.Service;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.Engine.Fabrique;
using MyKernel.BI.Service.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;

namespace IxbeRix.RUI.Service
{
    /// <summary>
    /// Wraps the engine built by FabriqueETLSimple, none without a configuration. Forwarding
    /// methods need an engine. Fermer and ClearEtlService set it to null; the constructor, Fermer
    /// (so Dispose), Desabonner and SupprimerSession tolerate that.
    /// </summary>
    public sealed class ServiceETLClient : IDisposable, IETLSimple
    {

        private IETLSimple moteur;

        /// <summary>
        /// Set when a call to the server failed: the client is to be closed.
        /// </summary>
        public bool IsAFermer { get; set; }
        /// <summary>
        /// True once AbonnerService has succeeded, so further calls return success without reaching
        /// the engine.
        /// </summary>
        private bool session;
        public ServiceETLClient(MyKernel.BI.Service.Interface.IServiceETLCallBack callback, ConfigurationServeur configuration, MyKernel.BI.Classe.Jeton jeton)
        {
            if (configuration != null)
            {
                _fabriquer(callback, configuration);
            }
            // Null-conditional because no engine exists when the configuration is null; the token
            // is then not passed anywhere.
            this.moteur?.Initialiser(jeton);
        }

        #region Méthodes internes
        /// <summary>
        /// Drops the engine reference without calling the engine's Fermer. When desabonner is true,
        /// Desabonner then runs with no engine, so it only resets the session flag.
        /// </summary>
        internal void ClearEtlService(bool desabonner)
        {
            moteur = null;

            if (desabonner)
            {
                Desabonner();
            }
        }
        private void _fabriquer(MyKernel.BI.Service.Interface.IServiceETLCallBack callback, MyKernel.BI.BI.Classe.ConfigurationServeur configuration)
        {
            // The factory builds the engine from the configuration and hands it the callback.
            moteur = FabriqueETLSimple.Fabriquer(configuration, callback);
        }
        #endregion

        public void Initialiser(MyKernel.BI.Classe.Jeton jeton)
        {
            // Unlike the constructor, this call assumes an engine exists.
            moteur.Initialiser(jeton);
        }

        public string GetVersion()
        {
            return moteur.GetVersion();
        }

        public MyException.FW.Classe.RetourAvecErreur AbonnerService()
        {
            // Example: a first successful call sets session, so a second call returns
            // OperationReussie at once. A failed call leaves session false, so the next call asks
            // the engine again.
            if (session)
            {
                return RetourAvecErreur.OperationReussie;
            }

            RetourAvecErreur erreurOuverture = moteur.AbonnerService();
            if (erreurOuverture.IsOperationReussie)
            {
                session = true;
            }
            return erreurOuverture;
        }

        public Task<RetourAvecErreur> AbonnerEcouteur()
        {
            // This keeps no flag, unlike AbonnerService, so every call reaches the engine.
            return moteur.AbonnerEcouteur();
        }

        /// <summary>
        /// Permet de désabonner l'écouteur du moteur (et donc la remontée des informations sur l'avancement des traitement)
        /// </summary>
        public void Desabonner()
        {
            moteur?.Desabonner();
            // The session is cleared even when there is no engine, so a later AbonnerService will
            // contact the engine again.
            session = false;
        }

        public void SupprimerSession()
        {
            moteur?.SupprimerSession();
            session = false;
        }

        public MyException.FW.Classe.RetourAvecErreur<int> InitialiserETL(int idEtl, RecuperateurValeurs recuperateur,
            EnumParallelisation parallelisation, string nomConfiguration, GroupePersistantBinaire gpConfiguration,
            string launcherId, string launcherName, string launcherMachine, string programId, string programName,
            string schedulesId, string schedulesName, DateTime? schedulesStartDateTime, string cheminLogErreurSecondaire,
            EnumProduit produit, bool isAvecBOM, bool isSimulation, int nbLigneALire, GroupePersistantBinaire? gpIdentifiantConnexion,
            bool isCreerTablesAVide, string dossierDestinationServeur)
        {
            return moteur.InitialiserETL(idEtl, recuperateur, parallelisation, nomConfiguration, gpConfiguration, launcherId,
            launcherName, launcherMachine, programId, programName, schedulesId, schedulesName, schedulesStartDateTime, cheminLogErreurSecondaire,
            produit, isAvecBOM, isSimulation, nbLigneALire, gpIdentifiantConnexion, isCreerTablesAVide, dossierDestinationServeur);
        }

        public MyException.FW.Classe.RetourAvecErreur AjouterDossier(
            GroupePersistantBinaire gDossier, string idParent)
        {
            return moteur.AjouterDossier(gDossier, idParent);
        }

        public MyException.FW.Classe.RetourAvecErreur AjouterConnexion(
            GroupePersistantBinaire gConnexion, string idParent)
        {
            return moteur.AjouterConnexion(gConnexion, idParent);
        }

        public MyException.FW.Classe.RetourAvecErreur AjouterConnexionWebService(GroupePersistantBinaire gConnexion, string idParent)
        {
            return moteur.AjouterConnexionWebService(gConnexion, idParent);
        }

        public MyException.FW.Classe.RetourAvecErreur AjouterModele(int idETL, string nom, 
            GroupePersistantBinaire modele, string idModele, string idConnexion)
        {
            return moteur.AjouterModele(idETL, nom, modele, idModele, idConnexion);
        }

        public MyException.FW.Classe.RetourAvecErreur AjouterOneDrive(GroupePersistantBinaire gOneDrive)
        {
            return moteur.AjouterOneDrive(gOneDrive);
        }

        public RetourAvecErreur<List<JetonEtatTraitement>> PreparerETL(IEnumerable<string> idModeleETL)
        {
            return moteur.PreparerETL(idModeleETL);
        }

        /// <summary>
        /// Lancement de l'ETL
        /// </summary>
        /// <returns></returns>
        public Task<RetourAvecErreur> LancerETLAsync(int idETL)
        {
            return moteur.LancerETLAsync(idETL);
        }

        public RetourAvecErreur LancerMiseAJourIndex(int idETL)
        {
            return moteur.LancerMiseAJourIndex(idETL);
        }

        /// <summary>
        /// Met en pause l'ETL
        /// </summary>
        /// <returns></returns>
        public Task<RetourAvecErreur> PauseETL(int idETL)
        {
            return moteur.PauseETL(idETL);
        }

        /// <summary>
        /// Reprend l'ETL si il était en état de pause
        /// </summary>
        /// <returns></returns>
        public Task<RetourAvecErreur> ReprendreETL(int idETL)
        {
            return moteur.ReprendreETL(idETL);
        }

        /// <summary>
        /// Annule l'ETL
        /// </summary>
        /// <returns></returns>
        public Task<RetourAvecErreur> AnnulerETL(int idETL)
        {
            return moteur.AnnulerETL(idETL);
        }

        /// <summary>
        /// Retourne l'état du moteur au niveau des traitements ETL
        /// </summary>
        public RetourAvecErreur<OperationsEnCours> IsOperationEnCours()
        {
            return moteur.IsOperationEnCours();
        }

        public RetourAvecErreur Fermer()
        {
            // The session is deleted before the engine is closed. With no engine the result is
            // OperationReussie.
            SupprimerSession();
            RetourAvecErreur retour = moteur?.Fermer() ?? RetourAvecErreur.OperationReussie;
            // Cleared after closing, so a second Fermer, for example through Dispose, does not
            // close the engine twice.
            moteur = null;
            return retour;
        }
        public void Dispose()
        {
            Fermer();
        }
    }
}
