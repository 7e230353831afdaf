using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Service.Requeteur.Fabrique;
using MyKernel.BI.Service.Requeteur.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;


namespace MyKernel.BI.Service.Requeteur
{
    /// <summary>
    /// Requeteur Client pour les web services
    /// </summary>
    public sealed class RequeteurClientWebService : RequeteurClientBase
    {
        #region Private data or constructor 
        private readonly IRequeteurWebServiceSimple requeteurWebService;

        /// <summary>
        /// Crée du Requeteur WS depuis la config de serveur
        /// </summary>
        public RequeteurClientWebService(ConfigurationServeur configuration, TimeSpan? timeOut = null)
            : base()
        {
            // With no server configuration, or when the query engine is set to run locally,
            // requests are served in-process by a RequeteurWebService instead of a remote client.
            if (configuration == null || Diagnostics.IsMoteurRequetageLocal)
            {
                requeteurWebService = new RequeteurWebService();
                return;
            }

            // The optional timeout is passed to the factory only on the remote path; the local
            // RequeteurWebService is built without it.
            requeteurWebService = FabriqueRequeteurWebServiceSimple.Fabriquer(
                                                configuration, timeOut);
        }
        #endregion
        #region RequeteurBase
        /// <summary>
        /// Initialiser le moteur pour la requetage
        /// </summary>
        public override RetourAvecErreur InitialiserRequete(IParametreRequeteur parametre)
        {
            // The parameter must be a ParametreRequeteurWebService; any other IParametreRequeteur
            // makes the cast throw InvalidCastException.
            ParametreRequeteurWebService p = (ParametreRequeteurWebService)parametre;

            // Destination fields are saved to binary groups so they can cross the service boundary
            // along with the source manager and the model.
            List<GroupePersistantBinaire> champsDestinationBin = p.GetChamps()
                                                                  .Select(t => t.EnregistrerEnBinaire())
                                                                  .ToList();
            return requeteurWebService.InitialiserRequete(p.GetModele().Enregistrer(EnumEnregistrerArgs.CompletBinaire),
                                                                  p.GetConnexionWebService().Enregistrer(EnumEnregistrerArgs.CompletBinaire),
                                                                  champsDestinationBin);
        }

        /// <summary>
        /// Initialiser le moteur pour la requetage
        /// </summary>
        public override RetourAvecErreur InitialiserRequetePourConfiguration(IParametreRequeteur parametre)
        {
            ParametreRequeteurWebService p = (ParametreRequeteurWebService)parametre;

            // Same as InitialiserRequete, except the fields are saved through
            // EnregistrerPourConfigurationEnBinaire and the configuration entry point is called.
            List<GroupePersistantBinaire> champsDestinationBin = p.GetChamps()
                                                                  .Select(t => t.EnregistrerPourConfigurationEnBinaire())
                                                                  .ToList();

            return requeteurWebService.InitialiserRequetePourConfiguration(p.GetModele().Enregistrer(EnumEnregistrerArgs.CompletBinaire),
                                                                                   p.GetConnexionWebService().Enregistrer(EnumEnregistrerArgs.CompletBinaire),
                                                                                   champsDestinationBin);
        }

        /// <summary>
        /// Recupère les jetons du service OAuth2
        /// </summary>
        public RetourAvecErreur<TokenOAuth> GetTokensOAuth2()
        {
            return requeteurWebService.GetTokensOAuth2();
        }

        /// <summary>
        /// Recupère le texte de retour
        /// </summary>
        public RetourAvecErreur<Tuple<string, bool>> GetTexteRetour()
        {
            return requeteurWebService.GetTexteRetour();
        }

        /// <summary>
        /// Recupère les données stockées en mémoire 
        /// </summary>
        public override RetourAvecErreur<List<List<object>>> GetTableauDonneePrecharged()
        {
            return requeteurWebService.GetTableauDonneePrecharged();
        }

        /// <summary>
        /// Enumere les enregistrements du  fichier 
        /// </summary>
        public override IEnumerable<RetourAvecListErreur<Enregistrement>> EnumererEnregistrement()
        {
            // The service hands its records page by page (MoveNext/Current); a failed move or
            // page ends the enumeration as a last item in error.
            return requeteurWebService.EnumererEnregistrement();
        }

        /// <summary>
        /// Compte le nombre de lignes du requeteur pour le zoom
        /// </summary>
        public override RetourAvecErreur<int> NombreLignesZoom()
        {
            return requeteurWebService.CountValeur();

        }
        #endregion
        #region private methods
        /// <summary>
        /// Liste des Colonnes présentes dans le requeteur une fois celui-ci initialiser
        /// </summary>
        internal override RetourAvecErreur<List<string>> Colonnes()
        {
            return requeteurWebService.Colonnes();
        }

        /// <summary>
        /// Fermeur de connexion
        /// </summary>
        protected override void FermerConnexion()
        {
            // The null check keeps closing from throwing when the field was never assigned.
            requeteurWebService?.FermerConnexion();
        }

        /// <summary>
        /// Crée le groupe persistant  des champs sources ( Colonne )
        /// </summary>
        protected override RetourAvecErreur<GroupePersistantBinaire> CreerChampsSource(GroupePersistantBinaire gTable)
        {
            return requeteurWebService.CreerChampsSource(gTable);
        }

        /// <summary>
        /// Vérifie que la connexion est possible sur le fichier
        /// </summary>
        public override Task<IRetourAvecErreur> TesterConnexion()
        {
            return requeteurWebService.TesterConnexion();
        }
        #endregion
        /// <summary>
        /// Recupere le tableau de donnée depuis soit le fichier soit le cache  
        /// </summary>
        /// <param name="nbRowsToDisplay">Nb rows to display in the calling API</param>
        /// <returns>Tableau de donnée retourner formater pour Tabulator</returns>
        public RetourAvecErreur<InfoGetDonnees> GetTableDonnee(int nbRowsToDisplay)
        {
            return requeteurWebService.GetTableDonnee(nbRowsToDisplay);
        }
        /// <summary>
        /// Asks the service whether the source file still matches the one the model was built from.
        /// </summary>
        public override RetourAvecErreur<bool> IsFichierSourceIdentique()
        {
            return requeteurWebService.IsFichierSourceIdentique();
        }
    }
}
