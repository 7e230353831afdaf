using MyException.FW.Classe;
using MyException.FW.Enum;
using MyException.FW.Interface;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.Service;
using MyIdentity.BI.Service.Interface;
using MyIdentity.BI.Service.Proxy;
using MyIdentity.BI.Static;
using ServiceSerialisation;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Service.Classe;
using MyIdentityProvider.Service.Fabrique;
using MyIdentityProvider.Service.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.ServiceModel;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Linq;
using MyIdentity.BI.MyEditeur;
using MyIdentity.BI.MyEditeur.MyEnum;
using GalroVik.FW.Service.Interface;
using MyIdentity.BI.Interceptor;
using MyIdentity.BI.Menu;
using MyIdentity.BI.Enum;
using MyIdentity.BI;
using MyIdentity.BI.Static.Interface;
using MyIdentity.BI.MyEnum;

namespace MyIdentity.Server.Service.Serialisation
{
    /// <summary>
    /// Holds no state besides persistanceLicence, so all licence data lives behind the persistence
    /// object and the remote service. Most public members return a RetourAvecErreur-family result
    /// instead of throwing, while the pass-through members without a try block let exceptions reach
    /// the caller.
    /// </summary>
    public sealed class Serialisation : ISerialisationSimple
    {

        #region Membre de la classe


        /// <summary>
        /// Set only by Initialiser and read by nearly every other member; it is null until
        /// Initialiser has run, and Fermer closes its connection without clearing the field.
        /// </summary>
        private IPersistanceLicenceSimple persistanceLicence;

        #endregion

        #region Constructeur de la classe       

        /// <summary>
        /// Does no work; the persistence object is created later by Initialiser, so constructing an
        /// instance opens nothing.
        /// </summary>
        public Serialisation()
        {


        }

        #endregion


        #region Méthode publique

        public RetourAvecErreur Initialiser()
        {
            // Any exception from FabriquePersistanceLicence is not caught here and reaches the
            // caller; otherwise the method reports success.
            persistanceLicence = FabriquePersistanceLicence.Fabriquer();
            return RetourAvecErreur.OperationReussie;
        }

        public RetourAvecErreur<string> HelloWorld(string nom, string prenom)
        {
            try
            {
                // The proxy configuration is read again from persistence and a new proxy is built
                // on every call, so nothing about the connection is kept between calls.
                var licenceProxy = ServiceProxyFactory.Fabriquer(persistanceLicence.GetConfigurationProxy().EstOperationReussieOrDefault());
                // The generated request wraps both names, and the service's answer is taken from
                // the @return member of the generated response.
                return licenceProxy.HelloWorld(new HelloWorldRequest(nom, prenom)).@return;
            }
            catch (EndpointNotFoundException ex)
            {
                // Catches the case where the licence server cannot be reached and returns the
                // translated rs_LeServeurLicenceNa text; the general catch below handles every
                // other failure without a custom message.
                return new RetourAvecErreur<string>(ex, true, Traduction.rs_LeServeurLicenceNa);
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<string>(ex);
            }
        }

        /// <summary>
        /// Makes the same call as HelloWorld but uses a configuration passed in by the caller, so a
        /// proxy setting can be tried without reading or storing the one held in persistence.
        /// </summary>
        public RetourAvecErreur<string> HelloWorldTestProxy(string nom, string prenom, ConfigurationProxy configurationProxy)
        {
            try
            {
                var licenceProxy = ServiceProxyFactory.Fabriquer(configurationProxy);
                return licenceProxy.HelloWorld(new HelloWorldRequest(nom, prenom)).@return;
            }
            catch (EndpointNotFoundException ex)
            {
                return new RetourAvecErreur<string>(ex, true, Traduction.rs_LeServeurLicenceNa);
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<string>(ex);
            }
        }

        public RetourAvecErreurEtWarning ValiderCompatibiliteVersion(Version versionClient, EnumProduit produit, string nomServeur)
        {            
            throw new NotSupportedException();
        }

        /// <summary>
        /// Pairs with Initialiser: it closes the connection of the persistence object that
        /// Initialiser created and then reports success.
        /// </summary>
        public RetourAvecErreur Fermer()
        {
            persistanceLicence.FermerConnexion();
            return RetourAvecErreur.OperationReussie;
        }

        public RetourAvecErreur<ExtensionDTO> AjouterExtension(string cleProduit, string cleLicence, string commentaire, string nomProjet, string version)
        {
            try
            {
                // Dns.GetHostName() supplies the local machine name as an extra argument, so
                // persistence receives the name of the host running this service alongside the
                // caller's values.
                return persistanceLicence.AjouterExtension(cleProduit, cleLicence, commentaire, nomProjet, Dns.GetHostName(), version);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<ExtensionDTO>(ex);
            }
        }

        /// <summary>
        /// Builds the encrypted activation request that ActiverExtensions sends. The method is also
        /// public, so the same key can be obtained without contacting the licence service.
        /// </summary>
        public RetourAvecErreur<string> ObtenirCleEnregistrementExtensions(string nomProjet, List<ExtensionDTO> extensions)
        {
            try
            {
                // Identifies this server by its full editor version (VersionComplete), the serial
                // number from NoSerieHelper and the host name, and adds the project name.
                var entreeActivate = new EntreeActivateExtensions
                {
                    Version = MyIdentity.BI.MyEditeur.Editeur.VersionComplete,
                    NumeroSeriesServeur = NoSerieHelper.GetNoSerie(),
                    NomServeur = Dns.GetHostName(),
                    NomProjet = nomProjet
                };
                // Copies only the licence key and product key of each extension. An empty list
                // produces a request that contains no EntreeExtension entries.
                foreach (var extension in extensions)
                {
                    var entreeExtension = new EntreeExtension()
                    {
                        CleLicence = extension.CleLicence,
                        CleProduit = extension.CleProduit
                    };
                    entreeActivate.Extensions.Add(entreeExtension);
                }
                // Serialises the request to JSON and then encrypts it with MyRijndael.Crypter; the
                // encrypted string itself is the key that is returned.
                return RetourAvecErreurHelper.Create<string>(MyRijndael.Crypter(JsonHelper.EcrireJSon(entreeActivate)));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<string>(ex);
            }
        }

        public RetourAvecErreur<string> GetCleDemandeDesactivationExtensions(string nomProjet, List<string> licencesId)
        {
            try
            {
                // Mirrors the activation key but carries the licence ids, passed to the
                // EntreeDesactivateExtensions constructor, instead of extension entries.
                var entreeDeactivate = new EntreeDesactivateExtensions(licencesId)
                {
                    Version = MyIdentity.BI.MyEditeur.Editeur.VersionComplete,
                    NumeroSeriesServeur = NoSerieHelper.GetNoSerie(),
                    NomServeur = Dns.GetHostName(),
                    NomProjet = nomProjet,
                };
                return RetourAvecErreurHelper.Create<string>(MyRijndael.Crypter(JsonHelper.EcrireJSon(entreeDeactivate)));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<string>(ex);
            }
        }

        public RetourAvecErreur ModifierExtensions(List<ExtensionDTO> extensions)
        {
            try
            {
                // Thin wrappers like this one only forward to persistence; the catch logs to
                // Journal and wraps the exception, so the caller gets a result object rather than
                // an exception.
                return persistanceLicence.ModifierExtensions(extensions);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Online activation: builds the key, sends it with ActivateConnector and passes the
        /// encrypted reply to ActiverExtensionsManuel, so online and manual activation share one
        /// validation path.
        /// </summary>
        public RetourAvecErreur<SortieActivateExtensions> ActiverExtensions(string nomProjet, List<ExtensionDTO> extensions)
        {
            try
            {
                var cle = ObtenirCleEnregistrementExtensions(nomProjet, extensions);
                // If building the key fails, the error is converted to the activation result type
                // with ToRetour and nothing is sent to the service.
                if (!cle.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.ToRetour<SortieActivateExtensions>(cle);
                }

                var configurationProxy = persistanceLicence.GetConfigurationProxy();
                var proxy = ServiceProxyFactory.Fabriquer(configurationProxy.EstOperationReussieOrDefault());
                // The request carries the encrypted key and Editeur.Version.ToString(), the full
                // version string, while the key itself embeds VersionComplete.
                var response = proxy.ActivateConnector(new ServiceSerialisation.ActivateConnectorRequest(cle.Retour, Editeur.Version.ToString()));
                return ActiverExtensionsManuel(response.@return);
            }
            catch (EndpointNotFoundException ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieActivateExtensions>(ex, true, Traduction.rs_LeServeurLicenceNa);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // The second constructor argument true is passed on every failure path of the
                // activation, deactivation, licence-info and version-update calls, unlike the
                // simple persistence wrappers.
                return new RetourAvecErreur<SortieActivateExtensions>(ex, true);
            }
        }

        /// <summary>
        /// Validates an encrypted activation reply in order: decrypt, parse, check the Erreur code,
        /// then check the reply's NumeroSeriesServeur through TestSerialServer. Nothing is written
        /// to persistence here; the parsed reply is only returned.
        /// </summary>
        public RetourAvecErreur<SortieActivateExtensions> ActiverExtensionsManuel(string cleActivation)
        {
            try
            {
                var sortie= JsonHelper.LireJSon<SortieActivateExtensions>(MyRijndael.DeCrypter(cleActivation));
                // A non-zero Erreur is returned at once inside a result built by Create, without
                // the serial check, so callers must read sortie.Erreur as well as the result flag.
                // For example, Erreur 3 comes back immediately, while Erreur 0 goes on to the
                // serial test.
                if (sortie.Erreur != 0)
                {
                    return RetourAvecErreurHelper.Create(sortie);
                }
                // TestSerialServer has two outcomes to handle: the call itself failing, which is
                // forwarded with ToRetour, and a false answer, which is reported with
                // rs_UneIncoherenceDetecteAuthentification.
                var resultatCompare=persistanceLicence.TestSerialServer(sortie.NumeroSeriesServeur);
                if (!resultatCompare.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.ToRetour<SortieActivateExtensions>(resultatCompare);
                }
                if (!resultatCompare.Retour)
                {
                    return new RetourAvecErreur<SortieActivateExtensions>( Traduction.rs_UneIncoherenceDetecteAuthentification);
                }

                return RetourAvecErreurHelper.Create(sortie);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieActivateExtensions>(ex, true);
            }
        }

        /// <summary>
        /// Deactivation follows the activation path up to the remote call, but
        /// LireSortieDesactivateExtension only decrypts and parses the reply; no Erreur check or
        /// serial check is made on it.
        /// </summary>
        public RetourAvecErreur<SortieDesactivateExtensions> DesactiverExtensions(string nomProjet, List<string> licencesId)
        {
            try
            {
                var cle = GetCleDemandeDesactivationExtensions(nomProjet, licencesId);
                if (!cle.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.ToRetour<SortieDesactivateExtensions>(cle);
                }

                var configurationProxy = persistanceLicence.GetConfigurationProxy();
                var proxy = ServiceProxyFactory.Fabriquer(configurationProxy.EstOperationReussieOrDefault());
                var response = proxy.DeactivateConnector(new DeactivateConnectorRequest(cle.Retour, Editeur.Version.ToString()));
               
                return LireSortieDesactivateExtension(response.@return);
            }
            catch (EndpointNotFoundException ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieDesactivateExtensions>(ex, true, Traduction.rs_LeServeurLicenceNa);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieDesactivateExtensions>(ex, true);
            }
        }

        /// <summary>
        /// Private helper with its own catch, so a reply that fails to decrypt or parse is logged
        /// and returned as an error. The parsed object becomes the result through the implicit
        /// conversion to RetourAvecErreur.
        /// </summary>
        RetourAvecErreur<SortieDesactivateExtensions> LireSortieDesactivateExtension(string cleActivation)
        {
            try
            {
                return JsonHelper.LireJSon<SortieDesactivateExtensions>(MyRijndael.DeCrypter(cleActivation));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieDesactivateExtensions>(ex, true);
            }
        }


        public RetourAvecErreur SupprimerExtensions(List<ExtensionDTO> extensions)
        {
            try
            {
                return persistanceLicence.SupprimerExtensions(extensions);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        public RetourAvecErreur<bool> HasExtensionActive(int idCompte)
        {
            try
            {
                return persistanceLicence.HasExtensionActive(idCompte);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex);
            }
        }

        /// <summary>
        /// Asks the licence service about one licence key. The request holds only VersionComplete
        /// and the key, and the decrypted reply is parsed as SortieGetAccountInfoV2 without
        /// checking an error code or the serial number.
        /// </summary>
        public RetourAvecErreur<SortieGetAccountInfoV2> GetLicenceInfo(string cleLicence)
        {
            try
            {
                var entreeGetAccountInfo = new EntreeGetAccountInfo(MyIdentity.BI.MyEditeur.Editeur.VersionComplete, cleLicence);
                var cle = MyRijndael.Crypter(JsonHelper.EcrireJSon(entreeGetAccountInfo));

                var configurationProxy = persistanceLicence.GetConfigurationProxy();
                var proxy = ServiceProxyFactory.Fabriquer(configurationProxy.EstOperationReussieOrDefault());
                var response = proxy.GetAccountInfo(new ServiceSerialisation.GetAccountInfoRequest(cle, Editeur.Version.ToString()));				

                return JsonHelper.LireJSon<SortieGetAccountInfoV2>(MyRijndael.DeCrypter(response.@return));
            }
            catch (EndpointNotFoundException ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieGetAccountInfoV2>(ex, true, Traduction.rs_LeServeurLicenceNa);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieGetAccountInfoV2>(ex, true);
            }
        }

        public RetourAvecErreur<SortieGetAccountInfo> GetAccountAndLicenceInfo(string cleLicence)
        {
            // Delegates to the static ExtensionKeyService without a try block, so exceptions reach
            // the caller; the same holds for the other ExtensionKeyService and publication
            // pass-throughs below.
            return ExtensionKeyService.GetAccountAndLicenceInfo(cleLicence);
        }


        public RetourAvecErreur<string> EntreeProcessLicenceManuel(EntreeTraitementLicenceDTO entree)
        {
            return ExtensionKeyService.EntreeProcessLicenceManuel(entree);
        }

        /// <summary>
        /// The four publication members here forward to the persistence methods of the same names,
        /// keyed by account name, and add no handling of their own.
        /// </summary>
        public RetourAvecErreur SetPublicationManuelleEnAttente(string nomCompte, string cleActivation)
        {
            return persistanceLicence.SetPublicationManuelleEnAttente(nomCompte, cleActivation);
        }
        public RetourAvecErreur<bool> GetIsPublicationManuelleEnAttente(string nomCompte)
        {
            return persistanceLicence.GetIsPublicationManuelleEnAttente(nomCompte);
        }

        public RetourAvecErreur<string> GetClePublicationManuelleEnAttente(string nomCompte)
        {
            return persistanceLicence.GetClePublicationManuelleEnAttente(nomCompte);
        }
        public RetourAvecErreur UnsetPublicationManuelleEnAttente(string nomCompte)
        {
            return persistanceLicence.UnsetPublicationManuelleEnAttente(nomCompte);
        }


        public RetourAvecErreur<SortieTraitementLicence> SortieProcessLicenceManuel(string cleTraitement)
        {
            return ExtensionKeyService.SortieProcessLicenceManuel(cleTraitement);
        }

        /// <summary>
        /// Decrypts and parses the processing key, then checks only its CleSecrete with
        /// ExtensionKeyService.EstCleTraitementValide. A key that fails decryption or parsing ends
        /// in the catch instead of producing false.
        /// </summary>
        public RetourAvecErreur<bool> CleTraitementValide(string cleTraitement)
        {
            try
            {
                var cle = JsonHelper.LireJSon<SortieTraitementLicence>(MyRijndael.DeCrypter(cleTraitement));
                // Builds the result from the validity flag, true and the
                // rs_CetteCleTraitementPasValide text; how a false flag is reported is left to the
                // RetourAvecErreur constructor.
                return new RetourAvecErreur<bool>(ExtensionKeyService.EstCleTraitementValide(cle.CleSecrete), true, Traduction.rs_CetteCleTraitementPasValide);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex);
            }
        }

        public RetourAvecErreur<SortieTraitementLicence> ProcessLicence(EntreeTraitementLicenceDTO entree)
        {
            return ExtensionKeyService.ProcessLicenceSimpleServeur(entree);
        }

        public RetourAvecErreur<List<CompteDTO>> GetComptes()
        {
            try
            {
                // Unlike the neighbouring wrappers, returns the Retour of the persistence result
                // rather than the result itself.
                return persistanceLicence.GetComptes().Retour;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<CompteDTO>>(ex);
            }
        }

        /// <summary>
        /// Fetches the account DTO through GetCompteSystemeById; GetComptePresentation below calls
        /// the persistence method GetCompteLightById instead.
        /// </summary>
        public RetourAvecErreur<CompteSystemeDTO> GetCompteSysteme(int idCompte)
        {
            try
            {
                return persistanceLicence.GetCompteSystemeById(idCompte);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<CompteSystemeDTO>(ex);
            }
        }

        public RetourAvecErreur<CompteDTO> GetComptePresentation(int idCompte)
        {
            try
            {
                return persistanceLicence.GetCompteLightById(idCompte);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<CompteDTO>(ex);
            }
        }

        public RetourAvecErreur<List<LicenceProErreurDTO>> GetLicencesByIds(List<string> ids)
        {
            try
            {
                return persistanceLicence.GetLicencesByIds(ids);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<LicenceProErreurDTO>>(ex);
            }
        }

        public async Task<RetourAvecErreur<CompteDTO>> AjouterCompteAsync(string cleLicence, string nomCompte, EnumEditionProduit edition, IConfigurationIdentityProvider configurationIdentityProvider, bool isSynchroAuto)
        {
            try
            {                
                // The await sits inside the try, so exceptions raised while the persistence task
                // runs are caught here as well as those thrown before it starts.
                return await persistanceLicence.AjouterCompteAsync(cleLicence, nomCompte, edition, configurationIdentityProvider, isSynchroAuto);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<CompteDTO>(ex);
            }
        }

        public RetourAvecErreur<List<MyIdentity.BI.DTO.CategorieDTO>> GetCategoriesDuCompte(int idCompte)
        {
            try
            {
                return persistanceLicence.GetCategoriesDuCompte(idCompte);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<MyIdentity.BI.DTO.CategorieDTO>>(ex);
            }
        }

        public RetourAvecErreur<bool> MettreAJourCategoriesEtGroupesSystemes(int idCompte, List<CategorieDTO> categories)
        {
            try
            {
                return persistanceLicence.MettreAJourCategoriesEtGroupesSystemes(idCompte, categories);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex);
            }
        }

        public async Task<List<RetourAvecErreur<UserLicenceDTO>>> AjouterUtilisateursAsync(IEnumerable<UserDTO> users)
        {
            try
            {
                var retour = await persistanceLicence.AjouterUtilisateursAsync(users);
                return retour;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // On any exception the caller gets a list holding a single error entry instead of
                // one result per user.
                return [new RetourAvecErreur<UserLicenceDTO>(ex)];
            }
        }

        public async Task<RetourAvecErreur> SupprimerUtilisateursAsync(IEnumerable<int> idUserToDelete)
        {
            try
            {
                var retour =await persistanceLicence.SupprimerUtilisateursAsync(idUserToDelete);
                return retour;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        public async Task<RetourAvecErreur<List<int>>> SupprimerUtilisateursInactifsAsync(int idCompte)
        {
            try
            {
                var retour = await persistanceLicence.SupprimerUtilisateursInactifsAsync(idCompte);
                return retour;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<int>>(ex);
            }
        }
        public async Task<RetourAvecErreur> ModifierUtilisateurAsync(int idUser,UserDTO user)
        {
            try
            {
                // MettreAJourUtilisateurAsync calls the same persistence method directly during
                // synchronisation, without this wrapper's catch.
                var retour = await persistanceLicence.ModifierUtilisateurAsync(idUser,user);
                return retour;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        public async Task<RetourAvecErreur> ModifierCompteAsync(CompteDTO compte)
        {
            try
            {
                var token = await persistanceLicence.ModifierCompte(compte);
                return token;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        public RetourAvecErreur AjouterRetirerGroupeUtilisateur(int idUser, int idGroupe, bool valeur)
        {
            try
            {
                // valeur sets the direction, as SynchroniserAsync uses it: true adds the user to
                // the group and false removes the user.
                return persistanceLicence.AjouterRetirerGroupeUtilisateur(idUser, idGroupe, valeur);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        public RetourAvecErreur<int> AjouterGroupe(string nomGroupe, string sid, int idCompte)
        {
            try
            {
                return persistanceLicence.AjouterGroupe(nomGroupe, sid, idCompte);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<int>(ex);
            }
        }

        public RetourAvecErreur RetirerGroupe(int idGroupe)
        {
            try
            {
                return persistanceLicence.RetirerGroupe(idGroupe);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        public RetourAvecErreur ModifierLicenceGroupe(int idCompte, int idGroupe, EnumLicence type, bool isLocatif, bool isAjout, EnumInside inside, string cleEditeurInside)
        {
            try
            {
                return persistanceLicence.ModifierLicenceGroupe(idCompte, idGroupe, type, isLocatif, isAjout, inside, cleEditeurInside);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        public RetourAvecErreur BloquerUtilisateur(int idUser, bool valeur)
        {
            try
            {
                return persistanceLicence.BloquerUtilisateur(idUser, valeur);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        public RetourAvecErreur ModifierIsActifUtilisateur(int idUser, bool isActif)
        {
            try
            {
                return persistanceLicence.ModifierIsActifUtilisateur(idUser, isActif);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }
        public async Task<RetourAvecErreur> SupprimerCompteAsync(CompteDTO compte)
        {
            try
            {
                var token = await persistanceLicence.SupprimerCompteAsync(compte);
                return token;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        #endregion

        #region Manipulation des sessions/connexions        
        public RetourAvecErreur AbonnerEcouteur()
        {
            throw new NotSupportedException();
        }

        public RetourAvecErreur DesabonnerEcouteur()
        {
            throw new NotSupportedException();
        }

        public RetourAvecErreur<List<LicenceJetonsDTO>> GetLicencesConnected()
        {
            throw new NotSupportedException();
        }

        public RetourAvecErreur DeconnecterLicence(Jeton jeton)
        {
            throw new NotSupportedException();
        }

        public async Task<RetourAvecErreur> SupprimerSessionLicence(int userId, string machine, string session, bool isTSE)
        {
            try
            {
                var token = await persistanceLicence.SupprimerSessionLicence(userId, machine, session, isTSE);
                return token;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Builds the encrypted version-update request from the ids of the active licences, and
        /// returns a failed lookup as it is. The Version field carries only the major number, for
        /// example "5" for editor version 5.2.1.0.
        /// </summary>
        public async Task<RetourAvecErreur<string>> GetCleDemandeMettreAJourVersionAsync()
        {
            try
            {
                var cles = await persistanceLicence.GetIdLicencesActives();
                if (!cles.IsOperationReussie)
                {
                    return new RetourAvecErreur<string>(cles);
                }
                return RetourAvecErreurHelper.Create<string>(MyRijndael.Crypter(JsonHelper.EcrireJSon(new EntreeUpdateLicensesVersion()
                {
                    Version = Editeur.Version.Major.ToString(),
                    NumeroSeriesServeur = NoSerieHelper.GetNoSerie(),
                    NomServeur = Dns.GetHostName(),
                    LicensesId = cles.Retour
                })));
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<string>(ex);
            }
        }

        /// <summary>
        /// Updates licence versions online; the remote service is contacted only when at least one
        /// active licence exists.
        /// </summary>
        public async Task<RetourAvecErreur<SortieUpdateLicensesVersion>> MettreAJourVersionAsync()
        {
            try
            {
                var cles = await persistanceLicence.GetIdLicencesActives();
                if (!cles.IsOperationReussie)
                {
                    return new RetourAvecErreur<SortieUpdateLicensesVersion>(cles);
                }
                if (cles.RetourOrDefault.Count == 0)
                {
                    //pas de licences actives dans le compte
                    //on met juste à jour la version dans la base de données
                    var retour = await persistanceLicence.SyncLicensesVersionAsync(Editeur.Version.Major.ToString());
                    if (!retour.IsOperationReussie)
                    {
                        return new RetourAvecErreur<SortieUpdateLicensesVersion>(retour);
                    }
                    // An empty SortieUpdateLicensesVersion is returned because this branch has no
                    // remote reply to pass on.
                    return RetourAvecErreurHelper.Create<SortieUpdateLicensesVersion>(new SortieUpdateLicensesVersion());
                }
                // GetCleDemandeMettreAJourVersionAsync reads the active licence ids again, so the
                // ids placed in the key come from a second query and not from cles.
                var cle = await GetCleDemandeMettreAJourVersionAsync();
                if (!cle.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.ToRetour<SortieUpdateLicensesVersion>(cle);
                }
                var configurationProxy = persistanceLicence.GetConfigurationProxy();
                var proxy = ServiceProxyFactory.Fabriquer(configurationProxy.EstOperationReussieOrDefault());
                var response = proxy.UpdateLicenseVersion(new ServiceSerialisation.UpdateLicenseVersionRequest(cle.Retour, Editeur.Version.ToString()));
                // Passes the reply through the manual path, so online and manual updates apply the
                // same checks and the same sync.
                return await MettreAJourVersionManualAsync(response.@return);
            }
            catch (EndpointNotFoundException ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieUpdateLicensesVersion>(ex, true, Traduction.rs_LeServeurLicenceNa);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieUpdateLicensesVersion>(ex, true);
            }
        }        

        /// <summary>
        /// Applies an encrypted version-update reply in order: decrypt, parse, filter by Erreur,
        /// verify the server serial number, then sync the stored licence version to the Version
        /// given in the reply.
        /// </summary>
        public async Task<RetourAvecErreur<SortieUpdateLicensesVersion>> MettreAJourVersionManualAsync(string cle)
        {

            try
            {

                var cleDecrypter =MyRijndael.DeCrypter(cle);

                SortieUpdateLicensesVersion sortieUpdateLicensesVersion = JsonHelper.LireJSon<SortieUpdateLicensesVersion>(cleDecrypter);

                // Erreur 0 and Erreur 2 both continue to the serial check and the sync. Any other
                // code, for example 1, is returned unchanged inside a result and nothing is
                // synced.
                if(sortieUpdateLicensesVersion.Erreur != 0 && sortieUpdateLicensesVersion.Erreur != 2)
                {
                    return RetourAvecErreurHelper.Create(sortieUpdateLicensesVersion);
                }

                var resultatCompare = persistanceLicence.TestSerialServer(sortieUpdateLicensesVersion.NumeroSeriesServeur);
                if (!resultatCompare.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.ToRetour<SortieUpdateLicensesVersion>(resultatCompare);
                }
                if (!resultatCompare.Retour)
                {
                    return new RetourAvecErreur<SortieUpdateLicensesVersion>( Traduction.rs_UneIncoherenceDetecteAuthentification);
                }                

                // The version written here comes from the reply, not from Editeur as in the
                // zero-licence branch of MettreAJourVersionAsync.
                var retour = await persistanceLicence.SyncLicensesVersionAsync(sortieUpdateLicensesVersion.Version);

                if (!retour.IsOperationReussie)
                {
                    return new RetourAvecErreur<SortieUpdateLicensesVersion>(retour);
                }


                return RetourAvecErreurHelper.Create<SortieUpdateLicensesVersion>(sortieUpdateLicensesVersion);
            }
            catch (System.FormatException ex)
            {

                // Placed before the general catch so that a FormatException from any step is
                // reported with rs_LaCleEstPasValide.
                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieUpdateLicensesVersion>(ex, true, Traduction.rs_LaCleEstPasValide);
            }

            catch (Exception ex)
            {

                Journal.EcrireException(ex);
                return new RetourAvecErreur<SortieUpdateLicensesVersion>(ex, true);
            }
        }

        /// <summary>
        /// Compares only the major numbers, as strings ignoring case, and returns whether they
        /// match together with the local major; for example, local 5.2 against a server version of
        /// 4.9 gives (false, "5"). There is no try block, so exceptions from persistence reach the
        /// caller.
        /// </summary>
        public async Task<RetourAvecErreur<Tuple<bool, string>>> ComparerVersionServeurAsync()
        {
            var version = await persistanceLicence.GetVersionServeur();
            if (!version.IsOperationReussie)
            {
                return RetourAvecErreurHelper.ToRetour<Tuple<bool, string>>(version);
            }
            return RetourAvecErreurHelper.Create(Tuple.Create(string.Equals(Editeur.Version.Major.ToString(), version.Retour.Major.ToString(), StringComparison.OrdinalIgnoreCase), Editeur.Version.Major.ToString()));
        }

        #endregion Gestion des licences
        #region Fonctionnalités Client     

        #region Gestion embedded

        /// <summary>
        /// The embedded members below forward to persistence by group or account id and wrap
        /// exceptions the same way as the other wrappers.
        /// </summary>
        public RetourAvecErreur<EmbeddedLicenceDTO> ActiverEmbedded(int idGroupe)
        {
            try
            {
                return persistanceLicence.ActiverEmbedded(idGroupe);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<EmbeddedLicenceDTO>(ex);
            }
        }

        public RetourAvecErreur ModifierAffectationGroupeEmbedded(List<int> idsEmbeddeds, int idGroupe, bool isAjouter)
        {
            try
            {
                return persistanceLicence.ModifierAffectationGroupeEmbedded(idsEmbeddeds, idGroupe, isAjouter);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        /// <summary>
        /// Takes a SortieTraitementLicence, the type that SortieProcessLicenceManuel and
        /// ProcessLicence return, and passes it to persistence with the account id.
        /// </summary>
        public RetourAvecErreur<List<EmbeddedLicenceDTO>> MettreAJourLicencesEmbedded(SortieTraitementLicence sortie, int idCompte)
        {
            try
            {
                return persistanceLicence.MettreAJourLicencesEmbedded(sortie, idCompte);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<EmbeddedLicenceDTO>>(ex);
            }
        }

        /// <summary>
        /// Set returns a DateTime, while the Get below returns a nullable one, so an account may
        /// have no evaluation end date.
        /// </summary>
        public RetourAvecErreur<DateTime> SetDateFinEvaluationEmbedded(int idCompte)
        {
            try
            {
                return persistanceLicence.SetDateFinEvaluationEmbedded(idCompte);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<DateTime>(ex);
            }
        }

        public RetourAvecErreur<DateTime?> GetDateFinEvaluationEmbedded(int idCompte)
        {
            try
            {
                return persistanceLicence.GetDateFinEvaluationEmbedded(idCompte);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<DateTime?>(ex);
            }
        }

        public RetourAvecErreur<NombreLicenceEmbedded> GetNombreLicencesEmbedded(int idCompte)
        {
            try
            {
                return persistanceLicence.GetNombreLicencesEmbedded(idCompte);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<NombreLicenceEmbedded>(ex);
            }
        }

        public RetourAvecErreur<NombreConsultationEmbedded> GetNombreConsultationsDuMois(int idCompte, int mois, int annee)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Compares the given string with the value from GetPasswordAdministrationServeur using
        /// OrdinalIgnoreCase. A failed lookup is forwarded with ToRetour, and the bool becomes the
        /// result through implicit conversion.
        /// </summary>
        public RetourAvecErreur<bool> IsMotDePasseAdminSystemValide(string mdpCryp)
        {
            try
            {
                var mdp = persistanceLicence.GetPasswordAdministrationServeur();
                if (!mdp.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.ToRetour<bool>(mdp);
                }
                return string.Equals(mdpCryp, mdp.Retour, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex);
            }
        }

        #endregion Gestion embedded
        #endregion Fonctionnalités Client


        #region Gestion Projet     

        public RetourAvecErreur<List<ProjectDTO>> GetProjectsWithoutAccount()
        {
            try
            {
                return persistanceLicence.GetProjectsWithoutAccount();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<ProjectDTO>>(ex);
            }          
        }

        public RetourAvecErreur<string> SetIdCompteAProjet(int idCompte, string nomProjet)
        {
            try
            {
                return persistanceLicence.SetIdCompteAProjet(idCompte, nomProjet);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<string>(ex);
            }
        }

        #endregion Gestion Projet

        #region Gestion du NFR et de la configuration proxy
        /// <summary>
        /// The configuration members forward straight to persistence without try blocks.
        /// </summary>
        public RetourAvecErreur<bool> GetIsNFR()
        {
            return persistanceLicence.GetIsNFR();
        }

        public RetourAvecErreur<ConfigurationProxy> GetConfigurationProxy()
        {
            return persistanceLicence.GetConfigurationProxy();
        }

        /// <summary>
        /// Stores the configuration that HelloWorld and the activation, deactivation, licence-info
        /// and version-update calls read from persistence each time they run.
        /// </summary>
        public RetourAvecErreur SetConfigurationProxy(ConfigurationProxy configurationProxy)
        {
            return persistanceLicence.SetConfigurationProxy(configurationProxy);
        }

        #endregion Gestion Configuration

        #region Gestion Synchro
        public RetourAvecErreur ModifierProjet(ProjectDTO sourceDto)
        {
            try
            {
                return persistanceLicence.ModifierSource(sourceDto);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }

        public RetourAvecErreur<List<UserLicenceDTO>> GetUtilisateursDuCompte(int idCompte)
        {
            try
            {
                return persistanceLicence.GetUtilisateursDuCompte(idCompte);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<UserLicenceDTO>>(ex);
            }
        }       

        /// <summary>
        /// Loads the account's users and groups as one tuple, builds an identity provider service
        /// from the server configuration with the ServiceIdentityProviderCallBackBouchon callback,
        /// and runs SynchroniserAsync with it.
        /// </summary>
        public async Task<RetourAvecListErreur> SynchroniserUtilisateurAsync(int idCompte, IConfigurationIdentityProvider configurationIdentityProvider)
        {
            try
            {
                var usersEtGroupes = persistanceLicence.GetUsersEtGroupesDuCompte(idCompte);
                if (!usersEtGroupes.IsOperationReussie)
                {
                    // A failed load is wrapped into a RetourAvecListErreur holding that single
                    // error, so the return type matches.
                    return new RetourAvecListErreur(RetourAvecErreurHelper.ToRetourAvecErreur(usersEtGroupes));
                }

                var configuration = ApplicationServeurDedieIdentity.GetConfiguration();
                // using var keeps the service alive until SynchroniserAsync has completed, because
                // the await on the next line is in the same scope; the service is disposed when
                // this method returns.
                using var serviceIdentityProvider = FabriqueServiceIdentityProvider.Fabriquer(configuration, new ServiceIdentityProviderCallBackBouchon());
                // Item1 is the user list and Item2 the group list; the null-forgiving operators
                // assume both are set whenever the load succeeded.
                return await SynchroniserAsync(usersEtGroupes.RetourOrDefault.Item1!, usersEtGroupes.RetourOrDefault.Item2!, serviceIdentityProvider, idCompte, configurationIdentityProvider);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecListErreur(ex);
            }
        }

        /// <summary>
        /// Reconciles stored users and groups with the identity provider in two passes and collects
        /// lookup failures into one RetourAvecListErreur. A failure for one user or group is
        /// recorded and skipped, so the rest still sync. Results of the persistence update and
        /// membership calls are not added to the list.
        /// </summary>
        private async Task<RetourAvecListErreur> SynchroniserAsync(List<UserLicenceDTO> users, IEnumerable<GroupeLicenceDTO> groupes, IServiceIdentityProviderSimple serviceIdentityProvider, int idCompte, IConfigurationIdentityProvider configurationIdentityProvider)
        {
            var retour = new RetourAvecListErreur();
            //parcours des licences actives et des comptes existant en base
            //cela permet de mettre a jours les infos des users (email,...)
            //ainsi que de desactiver les comptes inactifs dans ad
            foreach (var user in users.Where(a => a.IsActive))
            {
                // Only users flagged IsActive are looked up, matched by Sid; inactive stored users
                // are left untouched in this pass.
                var infoUser = serviceIdentityProvider.GetInfoUtilisateurBySid(user.Sid!, false, configurationIdentityProvider);
                if (!infoUser.IsOperationReussie)
                {
                    // The error message names the user's login and the InfoConfiguration text, so
                    // the list shows which user and which directory failed.
                    retour.Add(new RetourAvecErreur(false, string.Format(Traduction.rs_UtilisateurPortantLoginXExistePasSurDomaineY, user.Login, configurationIdentityProvider.InfoConfiguration())));
                    continue;
                }
                await MettreAJourUtilisateurAsync(user.Id, infoUser.Retour!);
            }
            foreach (var groupe in groupes.Where(a => a.IsActive))
            {
                // Inactive groups are skipped entirely. For an active group the member list is
                // fetched first, and if that fails the whole group is left as it is.
                var usersGroupe = serviceIdentityProvider.GetInfosUtilisateursBySidGroupe(groupe.Sid!, configurationIdentityProvider, false);
                if (!usersGroupe.IsOperationReussie)
                {
                    retour.Add(RetourAvecErreurHelper.ToRetourAvecErreur(usersGroupe));
                    continue;
                }
                // A failed group lookup is not reported; the group simply keeps its stored name.
                var groupeAd = serviceIdentityProvider.GetInfoGroupeBySid(groupe.Sid!, configurationIdentityProvider);
                if (groupeAd.IsOperationReussie)
                {
                    persistanceLicence.ModifierNomGroupe(groupe.Id, groupeAd.Retour!.Nom);
                }                

                // Removal pass: an active stored user who belongs to this group locally, tested
                // with the group type's Equals, but whose Sid is missing from the directory member
                // list (compared ignoring case) is taken out of the group.
                foreach (var user in users.Where(a => a.IsActive))
                {
                    if (user.Groupes.Any(y => y.Equals(groupe)) && usersGroupe.Retour.All(a => !string.Equals(a.Sid, user.Sid, StringComparison.OrdinalIgnoreCase)))
                    {
                        persistanceLicence.AjouterRetirerGroupeUtilisateur(user.Id, groupe.Id, false);
                    }
                }
                // Addition pass over the directory members. For example, S1 (stored, active, not
                // yet in the group) is updated and added, and S2 (unknown, active in the
                // directory) is created with IsAD true and added. A stored active member S3
                // missing from the directory list was already removed above.
                foreach (var infoUser in usersGroupe.Retour)
                {
                    var existingUser = users.FirstOrDefault(a => string.Equals(a.Sid, infoUser.Sid, StringComparison.OrdinalIgnoreCase));
                    // Unknown Sids are created only when they are active in the directory; an
                    // unknown inactive member falls through to the next check and is skipped.
                    if (existingUser == null && infoUser.IsActif)
                    {
                        var nouvelUtilisateur = new UserDTO()
                        {
                            IdCompte = idCompte,
                            Email = infoUser.Email,
                            Login = infoUser.Login,
                            Prenom = infoUser.Prenom,
                            Nom = infoUser.Nom,
                            IsAD =  true,
                            Sid = infoUser.Sid,
                            IsActif = true
                        };
                        var utilisateur = persistanceLicence.AjouterUtilisateur(nouvelUtilisateur);
                        persistanceLicence.AjouterRetirerGroupeUtilisateur(utilisateur.Retour!.Id, groupe.Id, true);
                        continue;
                    }
                    if (existingUser == null)
                    {
                        continue;
                    }
                    // Updates the stored user from the directory before the membership checks
                    // below, which still read IsActive and Groupes from the list loaded at the
                    // start.
                    await MettreAJourUtilisateurAsync(existingUser.Id, infoUser);
                    //si le groupe n'existait pas on l'ajoute (cas d'une première synchro)
                    if (existingUser.IsActive && !existingUser.Groupes.Contains(groupe))
                    {
                        persistanceLicence.AjouterRetirerGroupeUtilisateur(existingUser.Id, groupe.Id, true);
                        continue;
                    }
                    //si le user d'ad n'est pas activé dans l'extension
                    if (!existingUser.IsActive)
                    {
                        //on le met hors de ce groupe
                        persistanceLicence.AjouterRetirerGroupeUtilisateur(existingUser.Id, groupe.Id, false);
                        continue;
                    }
                }
            }
            return retour;
        }

        /// <summary>
        /// Copies only email, login, names and IsActif from the directory record into a new UserDTO
        /// and passes it to ModifierUtilisateurAsync for the given stored id. The result is
        /// returned, but SynchroniserAsync does not inspect it.
        /// </summary>
        private async Task<RetourAvecErreur> MettreAJourUtilisateurAsync(int idUtilisateurSql, InfoUtilisateurIdentityProvider utilisateurAD)
        {
            var user = new UserDTO()
            {
                Email = utilisateurAD.Email,
                Login = utilisateurAD.Login,
                Prenom = utilisateurAD.Prenom,
                Nom = utilisateurAD.Nom,
                IsActif = utilisateurAD.IsActif
            };
            var token = await persistanceLicence.ModifierUtilisateurAsync(idUtilisateurSql, user);
            return token;
        }

        /// <summary>
        /// Before importing, refreshes each user flagged IsAD from the identity provider by login,
        /// overwriting its login, names, email, Sid and IsActif in the caller's objects; other
        /// users are imported as given.
        /// </summary>
        public async Task<RetourAvecErreur<string>> ImporterUtilisateurs(List<UserDTO> users, bool isMettreAJourExistants, IConfigurationIdentityProvider configurationIdentityProvider)
        {
            try
            {
                foreach (var user in users)
                {
                    if(user.IsAD ==true)

                    {
                    var configurationServeurIdentityProvider = ApplicationServeurDedieIdentity.GetConfiguration();
                    // A new identity provider service is built for each IsAD user and disposed at
                    // the end of that if block.
                    using var serviceIdentityProvider = FabriqueServiceIdentityProvider.Fabriquer(configurationServeurIdentityProvider, new ServiceIdentityProviderCallBackBouchon());
                    var infSerIdendityProvider = serviceIdentityProvider.GetInfoUtilisateurByLogin(user.Login, configurationIdentityProvider);
                    if (infSerIdendityProvider.IsOperationReussie)
                    {
                        var info = infSerIdendityProvider.Retour;
                        user.Login = info.Login;
                        user.Nom = info.Nom;
                        user.Prenom = info.Prenom;
                        user.Email = info.Email;
                        user.Sid = info.Sid;
                        user.IsActif = info.IsActif;
                    }
                    else
                    {
                        // The first failed lookup stops the whole import, so nothing reaches
                        // persistence, though users refreshed earlier keep their changed fields.
                        return new RetourAvecErreur<string>(infSerIdendityProvider);
                    }
                    }
                }
                // Passes isMettreAJourExistants to persistence unchanged, together with the list
                // as refreshed above.
                var retour = await persistanceLicence.ImporterUtilisateurs(users, isMettreAJourExistants);
                return retour;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<string>(ex);
            }
        }

        public RetourAvecErreur UpdateGroupName(string idGroup, string newName)
        {
            try
            {
                // Here idGroup is a string, unlike the int group ids used by the other group
                // members; it is forwarded to persistence unchanged.
                return persistanceLicence.UpdateGroupName(idGroup, newName);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }
        }
        #endregion Gestion Synchro

    }
}
