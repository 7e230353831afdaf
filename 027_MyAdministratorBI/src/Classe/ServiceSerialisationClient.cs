/*
 * Wraps one serialisation channel to a licensing and identity server for an administration client.
 * Almost every operation forwards to a single ISerialisationSimple instance built from the server
 * configuration, and several then reconcile the server's answer with local business objects.
 * Extension activation and deactivation send local Extension objects as DTOs and translate numeric
 * server error codes into localized messages. On success they write licence ids and options back
 * onto the same objects and save them. Licence processing builds one request from the pending
 * attributions and liberations of users or embedded licences, sends it online or obtains the
 * answer from a manual key, then applies the returned attributions and liberations to those
 * objects.
 */
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyIdentity.BI;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyIdentity.BI.Service.Interface;
using MyIdentity.BI.Service.Proxy;
using MyIdentity.Service.Interface;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Service.Abstraction;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyAdministrator.BI.Classe
{
    public sealed partial class ServiceSerialisationClient : IDisposable
    {
        /// <summary>
        /// Host name from the configuration, used only in the version error messages and passed to
        /// the server's compatibility check.
        /// </summary>
        private readonly string _serveurSpecifie;
        /// <summary>
        /// The single channel that the public methods forward to; it is created once in the
        /// constructor and Dispose calls Fermer on it.
        /// </summary>
        private readonly MyIdentity.BI.Service.Interface.ISerialisationSimple _serialisationSimple;

        /// <summary>
        /// Constructeur pour lequel on doit préciser le serveur sur lequel on va communiquer.
        /// </summary>
        /// <param name="serveur">Serveur</param>
        /// <param name="port">Port</param>
        /// <param name="isSSL">Dois on utiliser une connexion SSL</param>
        /// <param name="callBack">Classe en charge de monitorer quand le serveur indique que sa base de données n'est pas à jour</param>
        public ServiceSerialisationClient(string serveur, int port, bool isSSL, MyIdentity.Service.Interface.IServiceSerialisationCallBack callBack) : this(new ConfigurationServeur("51371"){ Serveur = serveur, Port = port, IsSSL = isSSL}, callBack)
        {

        }

        /// <summary>
        /// Constructeur pour lequel on doit préciser le serveur sur lequel on va communiquer.
        /// </summary>
        /// <param name="configuration">Configuration du serveur</param>
        /// <param name="callBack">Classe en charge de monitorer quand le serveur indique que sa base de données n'est pas à jour</param>
        public ServiceSerialisationClient(ConfigurationServeur configuration, MyIdentity.Service.Interface.IServiceSerialisationCallBack callBack)
        {
            // Only the host name is kept here; port, SSL flag and callback reach the channel
            // through the factory call below.
            _serveurSpecifie = configuration.Serveur;
            // The factory receives the whole configuration and the callback, so the concrete
            // channel and how it reports server events are decided there, not in this class.
            _serialisationSimple = MyAdministrator.BI.Service.Interface.FabriqueSerialisationSimple.CreateSerialisation( configuration, callBack);
        }

        /// <summary>
        /// Teste si le service est disponible et valide qu'on soit en mesure de pouvoir communiquer avec le serveur.
        /// </summary>
        /// <param name="produit">Type de produit</param>
        /// <returns>Résultat de l'opération</returns>
        public RetourAvecErreur Initialiser(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit produit, bool validerCompatibiliteVersion = true)
        {
            // Only the first exchange is guarded; an exception thrown by the compatibility check
            // further down propagates to the caller.
            try
            {
                // A failed result from the channel, as opposed to an exception, is returned
                // unchanged with its own message and detail, and the version check is skipped.
                RetourAvecErreur retour = _serialisationSimple.Initialiser();
                if (!retour.IsOperationReussie)
                {
                    return retour;
                }
            }
            catch
            {
                return new RetourAvecErreur(false, string.Format(MyTranslation.FW.Traduction.rs_ServeurTropAncien, MyIdentity.BI.MyEditeur.Editeur.GetNomProduit( MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Server, true, MyIdentity.BI.MyEditeur.MyEnum.EnumGamme.Aucun), _serveurSpecifie, MyIdentity.BI.MyEditeur.Editeur.Version.ToString(3)), null);
            }
            // Passing false skips the compatibility round trip and reports success as soon as the
            // channel has answered.
            if (validerCompatibiliteVersion)
            {
                RetourAvecErreurEtWarning retour = _serialisationSimple.ValiderCompatibiliteVersion(MyIdentity.BI.MyEditeur.Editeur.Version, produit, _serveurSpecifie);
                // The three-level result is collapsed into pass or fail. Only OperationReussie
                // counts as success, so an Attention or Information answer makes initialisation
                // fail while its message and detail are kept.
                return new RetourAvecErreur( retour.Resultat == EnumRetour.OperationReussie,  retour.Message, retour.Detail);
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Connectivity test forwarded unchanged; the returned string comes from the server.
        /// </summary>
        public RetourAvecErreur<string> HelloWorld(string nom, string prenom)
        {
            return _serialisationSimple.HelloWorld(nom, prenom);
        }

        /// <summary>
        /// Same test as HelloWorld, but the proxy settings to use are sent along; the stored proxy
        /// is read and written separately through GetConfigurationProxy and SetConfigurationProxy.
        /// </summary>
        public RetourAvecErreur<string> HelloWorldTestProxy(string nom, string prenom, ConfigurationProxy configurationProxy)
        {
            return _serialisationSimple.HelloWorldTestProxy(nom, prenom, configurationProxy);
        }

        /// <summary>
        /// Registers an extension from its product and licence keys; the server's DTO is returned
        /// as is and no local object is updated.
        /// </summary>
        public RetourAvecErreur<ExtensionDTO> AjouterExtension(string cleProduit, string cleLicence, string commentaire, string nomProjet, string version)
        {
            return _serialisationSimple.AjouterExtension(cleProduit, cleLicence, commentaire, nomProjet, version);
        }

        public RetourAvecErreur ModifierExtensions(List<Extension> extensions)
        {
            // Business objects are converted with ToDTO before sending; a null list throws here
            // before any server call.
            return _serialisationSimple.ModifierExtensions(extensions.Select(e=>e.ToDTO()).ToList());
        }

        /// <summary>
        /// Unlike the activation calls, the extensions already arrive as DTOs, and the returned key
        /// string is handed back untouched.
        /// </summary>
        public RetourAvecErreur<string> ObtenirCleEnregistrementExtensions(string nomProjet, List<ExtensionDTO> extensions)
        {
            return _serialisationSimple.ObtenirCleEnregistrementExtensions(nomProjet, extensions);
        }

        /// <summary>
        /// Online activation: the extensions are sent as DTOs, and the server's answer is then
        /// applied to these same objects by the activation overload of UpdateExtensions.
        /// </summary>
        public RetourAvecErreurEtWarning<SortieActivateExtensions> ActiverExtensions(string nomProjet, List<Extension> extensions)
        {
            RetourAvecErreur<SortieActivateExtensions> retour = _serialisationSimple.ActiverExtensions( nomProjet, extensions.Select(e=>e.ToDTO()).ToList());
            // A transport or service failure is wrapped into the warning-capable result type, and
            // no local object is touched.
            if (!retour.IsOperationReussie)
            {
                return new RetourAvecErreurEtWarning<SortieActivateExtensions>(retour);
            }
            // The original list is passed rather than the DTOs, so licence ids and options are
            // written onto the caller's objects.
            return UpdateExtensions(extensions, retour.Retour);
        }
        /// <summary>
        /// Offline counterpart of ActiverExtensions: only the activation key is sent, and the list
        /// is used afterwards to match the decoded answer against local objects.
        /// </summary>
        public RetourAvecErreurEtWarning<SortieActivateExtensions> ActiverExtensionsManuel(List<Extension> extensions, string cleActivation)
        {
            // The key alone carries the answer; the decoded result has the same shape as the
            // online call's, so the same reconciliation follows.
            RetourAvecErreur<SortieActivateExtensions> retour = _serialisationSimple.ActiverExtensionsManuel(cleActivation);
            if (!retour.IsOperationReussie)
            {
                return new RetourAvecErreurEtWarning<SortieActivateExtensions>(retour);
            }
            // Same reconciliation as the online path, with the same matching and saving rules.
            return UpdateExtensions(extensions, retour.Retour);
        }
        /// <summary>
        /// Applies an activation answer. On a server error code nothing local changes; otherwise
        /// each returned licence is matched to a local extension and updated, and all updated
        /// extensions are saved in one call.
        /// </summary>
        private RetourAvecErreurEtWarning<SortieActivateExtensions> UpdateExtensions(IReadOnlyList<Extension> extensions, SortieActivateExtensions retour)
        {
            // Erreur 0 means the server accepted the request; any other value returns before any
            // local object changes.
            if (retour.Erreur != 0)
            {
                string erreur;
                switch (retour.Erreur)
                {
                    // Codes 1 and 2 have localized messages; any other code is reported as its
                    // number, so 7 becomes the text "7".
                    case 1:
                        erreur = MyTranslation.FW.Traduction.rs_ErreurLorsDuDecryptage;
                        break;
                    case 2:
                        erreur = MyTranslation.FW.Traduction.rs_LeNombreDeLicencesDisponibleEstInsuffisant;
                        break;
                    default:
                        erreur = retour.Erreur.ToString();
                        break;
                }
                // The error comes back at Information level with the server output as payload and
                // an empty detail, rather than as a failed operation.
                return new RetourAvecErreurEtWarning<SortieActivateExtensions>( retour, EnumRetour.Information, erreur, string.Empty);
            }
            string sWarningToolTip = string.Empty;
            // Collects only the extensions that matched a server entry; unmatched local extensions
            // are neither changed nor saved.
            var extensionsToSave = new List<ExtensionDTO>();
            foreach (SortieExtension sortieExtension in retour.Extensions)
            {
                // Takes the first local extension with the same licence and product keys that has
                // no licence id yet. Because the id is written just below, local A and B sharing
                // keys with two returned entries get the first and second id in turn, and a third
                // entry with those keys finds no match and is ignored.
                var ext = extensions.FirstOrDefault(ek => EnrigstrerExtension(ek, sortieExtension));
                if (ext != null)
                {
                    // Setting the id first also removes this extension from later matches in the
                    // same loop.
                    ext.ProLicenseId = sortieExtension.LicenceId;
                    ext.Nom = sortieExtension.Nom;
                    // Server and project names come from the overall answer, so every extension
                    // updated by one call gets the same pair.
                    ext.NomServeur = retour.NomServeur;
                    ext.NomProjet = retour.NomProjet;
                    ext.IsInside = sortieExtension.IsInside;
                    ext.CleEditeurInside = sortieExtension.CleEditeurInside;
                    ext.NomEditeurInside = sortieExtension.NomEditeurInside;
                    ext.IsLocatif = sortieExtension.IsLocatif;
                    // The end date arrives as text and is parsed with the current culture; null,
                    // empty or unparseable text gives null instead of throwing.
                    ext.DateFinLocation = DateTime.TryParse(sortieExtension.DateFinLocation, out DateTime dt) ? dt : null;
                    // Local clock time, recorded only for extensions that were matched in this
                    // answer.
                    ext.DateDerniereConnexionOK = DateTime.Now;
                    // Options are replaced, not merged: the list is reset even when the server
                    // sends none, and each returned value is cast to the option enum without
                    // checking that it is defined.
                    ext.Options = new List<MyIdentity.BI.MyEnum.EnumOptionExtension>();
                    sortieExtension.Options?.ForEach(option => ext.Options.Add((MyIdentity.BI.MyEnum.EnumOptionExtension)option));
                    // The DTO is taken after every field is set, so the save below carries the new
                    // values.
                    extensionsToSave.Add( ext.ToDTO());
                }
            }

            // One save for all matched extensions; when nothing matched, an empty list is still
            // sent.
            RetourAvecErreur sauvegarderExtensionEnRetour = _serialisationSimple.ModifierExtensions(extensionsToSave);
            if (!sauvegarderExtensionEnRetour.IsOperationReussie)
            {
                // A failed save is returned as an error even though the local objects were already
                // changed above.
                return new RetourAvecErreurEtWarning<SortieActivateExtensions>(sauvegarderExtensionEnRetour.ToRetour<SortieActivateExtensions>());
            }
            else if (!StringHelper.IsStringNullOrEmpty(sWarningToolTip))
            {
                return new RetourAvecErreurEtWarning<SortieActivateExtensions>(retour, EnumRetour.Attention, sWarningToolTip, string.Empty);
            }
            // On success the payload is null; the server's answer is not handed back to the
            // caller.
            return RetourAvecErreurEtWarningHelper.Create<SortieActivateExtensions>(null);
        }

        /// <summary>
        /// Matching rule for the activation loop: both keys are compared ignoring case, and an
        /// extension that already holds a licence id never matches, so it cannot be given a second
        /// id.
        /// </summary>
        private static bool EnrigstrerExtension(Extension extension, SortieExtension extensionServeur)
        {
            if (!string.Equals(extension.CleLicence, extensionServeur.CleLicence, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (!string.Equals(extension.CleProduit, extensionServeur.CleProduit, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // Any non-empty id excludes the extension, whatever the key comparison gave.
            if (!string.IsNullOrEmpty(extension.ProLicenseId))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Only licence ids are sent; an extension without an id adds a null entry to the list.
        /// </summary>
        public RetourAvecErreur<string> GetCleDemandeDesactivationExtensions( string nomProjet, IEnumerable<ExtensionDTO> extensions)
        {
            return _serialisationSimple.GetCleDemandeDesactivationExtensions(nomProjet, extensions.Select(ek=>ek.ProLicenseId).ToList());
        }

        /// <summary>
        /// Online deactivation: sends the licence ids, and if the server reports no error code,
        /// saves the extensions and clears their ids and options through
        /// DesactiverExtensionsManuel.
        /// </summary>
        public IRetourAvecErreur DesactiverExtensions(string nomProjet, List<Extension> extensions)
        {
            RetourAvecErreur<SortieDesactivateExtensions> retour = _serialisationSimple.DesactiverExtensions(nomProjet, extensions.Select(ek=>ek.ProLicenseId).ToList());
            if (!retour.IsOperationReussie)
            {
                // A transport failure is returned as is, and no local object is touched.
                return retour;
            }
            // The argument types select the deactivation overload of UpdateExtensions, which
            // returns a plain RetourAvecErreur.
            return UpdateExtensions(extensions, retour.Retour);
        }

        /// <summary>
        /// Saves the extensions and, only when the save succeeds, clears their licence id and
        /// options locally; a failed save leaves the objects untouched.
        /// </summary>
        public RetourAvecErreur DesactiverExtensionsManuel(List<Extension> extensions)
        {
            // DTOs are built before any field is cleared, so the save sends the extensions as they
            // currently are, and the clearing afterwards affects only the local objects.
            var extensionsToSave = extensions.Select( ext =>ext.ToDTO()).ToList();
            RetourAvecErreur retour = _serialisationSimple.ModifierExtensions(extensionsToSave);
            if (!retour.IsOperationReussie)
            {
                return retour;
            }
            foreach (var ext in extensions)
            {
                ext.ProLicenseId = null;
                // Options get a new empty list rather than null, the same shape the activation
                // path writes.
                ext.Options = new List<MyIdentity.BI.MyEnum.EnumOptionExtension>();
            }
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Turns a deactivation answer into a result. A nonzero code gives a failure with a
        /// localized message and optional detail; zero passes on to the local save and clearing
        /// step.
        /// </summary>
        private RetourAvecErreur UpdateExtensions(List<Extension> extensions, SortieDesactivateExtensions retour)
        {
            if (retour.Erreur != 0)
            {
                string erreur;
                string exceptionMessage = string.Empty;
                switch (retour.Erreur)
                {
                    case 1:
                        erreur = MyTranslation.FW.Traduction.rs_ErreurLorsDuDecryptage;
                        break;
                    case 2:
                        erreur = MyTranslation.FW.Traduction.rs_LesLicencesOntPasDesactiveesCertainesClesSontIntrouvables;
                        // For code 2, the detail lists the ids the server could not find, quoted
                        // and one per line, so ids 12 and 15 give '12' and '15' on two lines.
                        if (retour.LicencesId.Count > 0)
                        {
                            exceptionMessage = string.Join(Environment.NewLine, retour.LicencesId.Select(cle => $"'{cle}'"));
                        }
                        else if (retour.Erreur > 0)
                        {
                            // When no id is returned, the detail is the code followed by a
                            // lowercased label, starting with "2: ".
                            exceptionMessage = retour.Erreur.ToString() + ": " + MyTranslation.FW.Traduction.rs_ErreursParentheses.ToLower();
                        }
                        break;
                    default:
                        // Unknown codes are reported as their number with an empty detail.
                        erreur = retour.Erreur.ToString();
                        break;
                }
                return new RetourAvecErreur(false, erreur, exceptionMessage);
            }
            // Server success does not end the operation: the local save can still fail, and that
            // result is what the caller receives.
            return DesactiverExtensionsManuel(extensions);
        }

        public RetourAvecErreur SupprimerExtensions(List<ExtensionDTO> extensions)
        {
            // Forwarded as DTOs; no local object is changed.
            return _serialisationSimple.SupprimerExtensions(extensions);
        }

        public RetourAvecErreur<bool> HasExtensionActive(int idCompte)
        {
            // The server's answer is passed through unchanged.
            return _serialisationSimple.HasExtensionActive(idCompte);
        }


        public RetourAvecErreur<SortieGetAccountInfoV2> GetLicenceInfo(string cleLicence)
        {
            // Two levels of checking apply here: first the transport result, then the server's own
            // Erreur field in the returned info.
            RetourAvecErreur<SortieGetAccountInfoV2> retour = _serialisationSimple.GetLicenceInfo(cleLicence);
            if (!retour.IsOperationReussie)
            {
                return retour;
            }
            var info = retour.Retour;
            switch (info.Erreur)
            {
                case 0:
                    // Code 0 is success; the info is returned through the implicit conversion to
                    // the result type.
                    return info;
                case 1:
                    // Code 1 means the key is not tied to an account; the info still travels with
                    // the failure, and the message names the key that was asked for.
                    return RetourAvecErreurHelper.CreateAvecErreur(info, string.Format(MyTranslation.FW.Traduction.rs_LaCleLicenceXPasAssocieACompte, cleLicence), null);
                default:
                    // Other codes give a failure whose message is the number itself.
                    return RetourAvecErreurHelper.CreateAvecErreur(info, info.Erreur.ToString(), null);
            }
        }
        public RetourAvecErreur<SortieGetAccountInfo> GetAccountAndLicenceInfo(string cleLicence)
        {
            // Unlike GetLicenceInfo, the server's error code is not inspected here.
            return _serialisationSimple.GetAccountAndLicenceInfo(cleLicence);
        }
        /// <summary>
        /// Builds one licence-processing request for a licence key from every user's pending
        /// changes. Attributions are computed against the full category list, while liberations
        /// come from each user alone.
        /// </summary>
        private static EntreeTraitementLicenceDTO GetEntreeTraitementLicenceDtoForUsers( string cleCompte, IEnumerable<UtilisateurSysteme> users, IReadOnlyCollection<CategorieSysteme> toutesCategories)
        {
            var process = new EntreeTraitementLicenceDTO
                          {
                              CleLicence = cleCompte
                          };
            // Users are read in order and their entries appended in that order; an empty user list
            // gives a request holding only the key.
            foreach (UtilisateurSysteme user in users)
            {
                List<EntreeAttributionLicenceDTO> attributions = user.GetAttributions(toutesCategories).ToList();
                if (attributions.Any())
                {
                    process.Attributions.AddRange(attributions);
                }
                List<EntreeLiberationLicenceDTO> liberations = user.GetLiberation().ToList();
                if (liberations.Any())
                {
                    process.Liberations.AddRange(liberations);
                }
            }
            return process;
        }

        public RetourAvecErreur<string> EntreeProcessLicenceManuel(string cleCompte, IEnumerable<UtilisateurSysteme> users, IReadOnlyCollection<CategorieSysteme> toutesCategories)
        {
            // Manual variant: the same request is built, but the channel returns a string instead
            // of a processing answer, and no user is changed here.
            EntreeTraitementLicenceDTO process = GetEntreeTraitementLicenceDtoForUsers(cleCompte, users, toutesCategories);
            return _serialisationSimple.EntreeProcessLicenceManuel( process);
        }

        public RetourAvecErreur SetPublicationManuelleEnAttente(string nomCompte, string cleActivation)
        {
            // The pending manual publication is set, read, fetched as a key and unset by account
            // name, each call forwarded unchanged.
            return _serialisationSimple.SetPublicationManuelleEnAttente( nomCompte, cleActivation);
        }

        public RetourAvecErreur<bool> GetIsPublicationManuelleEnAttente(string nomCompte)
        {
            return _serialisationSimple.GetIsPublicationManuelleEnAttente( nomCompte);
        }

        public RetourAvecErreur<string> GetClePublicationManuelleEnAttente( string nomCompte)
        {
            return _serialisationSimple.GetClePublicationManuelleEnAttente( nomCompte);
        }

        public RetourAvecErreur UnsetPublicationManuelleEnAttente(string nomCompte)
        {
            return _serialisationSimple.UnsetPublicationManuelleEnAttente( nomCompte);
        }

        /// <summary>
        /// Applies a processing answer to users. After the error check, each returned attribution
        /// goes to the user with the same login, and each liberation id is offered to every user;
        /// only the liberations a user actually released are kept.
        /// </summary>
        private static RetourAvecErreur<(SortieTraitementLicence sortie, List<SortieLiberationLicence> liberations)> 
                                    TraitementAttributionLiberation(SortieTraitementLicence sortie, IReadOnlyList<UtilisateurSysteme> users, IReadOnlyCollection<CategorieSysteme> toutesCategories)
        {
            // The code check comes first; on error nothing is applied to any user.
            RetourAvecErreur retour = GetRetourTraitement(sortie);
            if (!retour.IsOperationReussie)
            {
                return retour.ToRetour<(SortieTraitementLicence, List<SortieLiberationLicence>)> ();
            }
            var liberations = new List<SortieLiberationLicence>();
            foreach (UtilisateurSysteme user in users)
            {
                // A null attribution or liberation list from the server is skipped.
                if (sortie.Attribution != null)
                {
                    // Logins are compared exactly, so case matters, and an attribution whose login
                    // matches no user is ignored.
                    foreach (SortieAttributionLicence attributionLicence in sortie.Attribution.Where(att => att.Login == user.Login))
                    {
                        // The licence id is stored as text; the categories are passed so the user
                        // can place the licence.
                        user.AffecterLicence(attributionLicence.Type, attributionLicence.IsLocatif, attributionLicence.LicenceId.ToString(), attributionLicence.IsInside, attributionLicence.InsideEditorKey, toutesCategories);
                    }
                }
                if (sortie.Liberation != null)
                {
                    // Every liberation id is tried on every user: with two users and ids 8 and 9,
                    // LibererLicence runs four times, and only non-null results are kept, so an id
                    // no user releases leaves no entry.
                    foreach (int idLiberation in sortie.Liberation)
                    {
                        SortieLiberationLicence? attributionLicence = user.LibererLicence(idLiberation);
                        if (attributionLicence != null)
                        {
                            liberations.Add(attributionLicence.Value);
                        }
                    }
                }
            }
            // The tuple converts implicitly to a successful result.
            return (sortie, liberations);
        }
        /// <summary>
        /// Embedded variant: after the error check, the server is asked for the account's updated
        /// embedded licences. Liberations are then read from the current licences, and finally the
        /// account's list is rebuilt from the server copy.
        /// </summary>
        private static RetourAvecErreur<(SortieTraitementLicence sortie, List<SortieLiberationLicence> liberations)> TraitementAttributionLiberation(SortieTraitementLicence sortie, CompteSysteme compte, MyIdentity.BI.Service.Interface.ISerialisationSimple serialisationSimple)
        {
            RetourAvecErreur retour = GetRetourTraitement(sortie);
            if (!retour.IsOperationReussie)
            {
                return retour.ToRetour<(SortieTraitementLicence, List<SortieLiberationLicence>)>();
            }

            // Fetched before touching the account, so a failure here leaves compte unchanged.
            RetourAvecErreur<List<EmbeddedLicenceDTO>> licencesAJour = serialisationSimple.MettreAJourLicencesEmbedded(sortie, compte.Id);
            if (!licencesAJour.IsOperationReussie)
            {
                return licencesAJour.ToRetour<(SortieTraitementLicence, List<SortieLiberationLicence>)> ();
            }

            var liberations = new List<SortieLiberationLicence>();
            if (sortie.Liberation != null)
            {
                foreach (int idLiberation in sortie.Liberation)
                {
                    // Looks up the id among the licences held before the rebuild; an id that is
                    // not found is skipped by the null-conditional call.
                    EmbeddedLicence licenceInitiale = compte.LicencesEmbedded.FirstOrDefault(lic => lic.Id == idLiberation);
                    SortieLiberationLicence? licenceLiberee = licenceInitiale?.LibererLicence(idLiberation);
                    if (licenceLiberee != null)
                    {
                        liberations.Add(licenceLiberee.Value);
                    }
                }
            }
            //ré-affectation des groupes sinon ça casse l'ordre de priorité des licences 
            compte.LicencesEmbedded.Clear();

            //Refresh licences
            foreach (EmbeddedLicenceDTO licenceDTO in licencesAJour.Retour)
            {
                // Each DTO becomes a new object, so licence objects from before the rebuild are no
                // longer in the account's list.
                var licence = new EmbeddedLicence();
                licence.InitialiserFromDTO(licenceDTO);
                // The group is resolved by id among the account's own groups; First throws
                // InvalidOperationException when the id is absent, leaving the list partly
                // rebuilt.
                licence.Groupe = compte.Groupes.First(g =>g.Id == licenceDTO.Groupe.Id);
                compte.LicencesEmbedded.Add( licence);
            }

            return (sortie, liberations);
        }

        /// <summary>
        /// Maps a processing answer's error code to a result; code 0 gives success and every other
        /// code a failure with a message and an optional detail.
        /// </summary>
        private static RetourAvecErreur GetRetourTraitement(SortieTraitementLicence sortie)
        {
            if (sortie.Erreur != 0)
            {
                string erreur;
                string exception = string.Empty;
                switch (sortie.Erreur)
                {
                    case 1:
                        erreur = MyTranslation.FW.Traduction.rs_ErreurLorsDuDecryptage;
                        break;
                    case 3:
                        // Code 3 puts the ids into the formatted detail, joined with underscores,
                        // so 4 and 7 give "4_7".
                        erreur = MyTranslation.FW.Traduction.rs_DesLicencesLlibererPasRetrouvees;
                        if (sortie.DetailErreur.Any())
                        {
                            exception = string.Format(MyTranslation.FW.Traduction.rs_ListeIdentifiantsErreurX, string.Join("_", sortie.DetailErreur));
                        }
                        break;
                    case 4:
                        // Code 4 adds one line per distinct detail entry to the message itself.
                        erreur = MyTranslation.FW.Traduction.rs_LeNombreDeLicencesDisponibleEstInsuffisant;
                        if (sortie.DetailErreur.Any())
                        {
                            erreur += Environment.NewLine;
                            foreach (string sErreur in sortie.DetailErreur.Distinct())
                            {
                                // Each entry reads type_nfr_locatif. The type is parsed by name or
                                // number into the licence enum, and a nonzero flag adds the NFR or
                                // rental label. An entry with fewer than three parts or an unknown
                                // type throws.
                                string[] detail = sErreur.Split('_');
                                // Occurrences are counted over the whole list, so entries "2_0_1",
                                // "2_0_1" and "3_1_0" give a line starting "2: " with type 2's
                                // label and the rental label, then "1: " with type 3's label and
                                // the NFR label.
                                int nbExtension = sortie.DetailErreur.Count(d => d == sErreur);
                                var licence = (MyIdentity.BI.MyEnum.EnumLicence)Enum.Parse(typeof(MyIdentity.BI.MyEnum.EnumLicence), detail[0]);
                                bool isNfr = detail[1] != "0";
                                bool isLocatif = detail[2] != "0";
                                string typeErreur = nbExtension + ": " + licence.GetFormattedLibelle();
                                if (isNfr)
                                {
                                    typeErreur += ": " + MyTranslation.FW.Traduction.rs_NFR;
                                }
                                if (isLocatif)
                                {
                                    typeErreur += ": " + MyTranslation.FW.Traduction.rs_Locatif;
                                }
                                erreur += typeErreur + Environment.NewLine;
                            }
                        }
                        break;
                    default:
                        {
                            // Any other code gets a generic message and a detail combining the
                            // code with the entries one per line, and returns here instead of
                            // through the shared return below.
                            erreur = MyTranslation.FW.Traduction.rs_ErreurNonGere;
                            string erreurs = string.Empty;
                            if (sortie.DetailErreur.Any())
                            {
                                erreurs = string.Join(Environment.NewLine, sortie.DetailErreur);
                            }
                            exception =  string.Format(MyTranslation.FW.Traduction.rs_CodeErreurXY, sortie.Erreur, erreurs);
                            return new RetourAvecErreur(false, erreur, exception);
                        }
                }
                return new RetourAvecErreur(false, erreur, exception);
            }
            return RetourAvecErreur.OperationReussie;
        }

        public RetourAvecErreur<bool> CleTraitementValide(string cleTraitement)
        {
            // Asks the server whether a processing key is valid; nothing local changes.
            return _serialisationSimple.CleTraitementValide(cleTraitement);
        }

        public RetourAvecErreur<(SortieTraitementLicence, List<SortieLiberationLicence>)> SortieProcessLicence(string cleTraitement,
            IReadOnlyList<MyIdentity.BI.Classe.UtilisateurSysteme> users, IReadOnlyCollection<CategorieSysteme> toutesCategories)
        {
            // The server decodes the key into a processing answer, which is then applied to the
            // users exactly as on the online path.
            RetourAvecErreur<SortieTraitementLicence> retour = _serialisationSimple.SortieProcessLicenceManuel(cleTraitement);
            if (!retour.IsOperationReussie)
            {
                return retour.ToRetour<(SortieTraitementLicence, List<SortieLiberationLicence>)>();
            }
            return TraitementAttributionLiberation(retour.Retour, users, toutesCategories);
        }

        public RetourAvecErreur<(SortieTraitementLicence, List<SortieLiberationLicence>)> ProcessLicence(string cleCompte, IReadOnlyList<MyIdentity.BI.Classe.UtilisateurSysteme> users, IReadOnlyCollection<CategorieSysteme> toutesCategories)
        {
            // Online processing: the request is built from the users, sent, and the answer is
            // applied back to those same users.
            EntreeTraitementLicenceDTO process = GetEntreeTraitementLicenceDtoForUsers(cleCompte, users, toutesCategories);
            RetourAvecErreur<SortieTraitementLicence> retour = _serialisationSimple.ProcessLicence(process);
            if (!retour.IsOperationReussie)
            {
                return retour.ToRetour<(SortieTraitementLicence, List<SortieLiberationLicence>)> ();
            }
            return TraitementAttributionLiberation(retour.Retour, users, toutesCategories);
        }

        /// <summary>
        /// Active une licence embedded par groupe 
        /// </summary>
        public RetourAvecErreur<EmbeddedLicence> ActiverEmbedded(int idGroupe)
        {
            // Forwarded by group id; a failure is re-typed, and on success the DTO becomes a new
            // EmbeddedLicence that is not added to any account here.
            RetourAvecErreur<EmbeddedLicenceDTO> retourEmbeddedDTO = _serialisationSimple.ActiverEmbedded(idGroupe);
            if (!retourEmbeddedDTO.IsOperationReussie)
            {
                return retourEmbeddedDTO.ToRetour<EmbeddedLicence>();
            }

            var embedded = new EmbeddedLicence();
            embedded.InitialiserFromDTO(retourEmbeddedDTO.Retour);
            return embedded;
        }

        /// <summary>
        /// Modifie l'affectation d'un groupe aux licence embedded 
        /// </summary>
        public RetourAvecErreur ModifierAffectationGroupeEmbedded(List<int> idsEmbeddeds, int idGroupe, bool isAjouter)
        {
            // Forwarded unchanged; isAjouter chooses between adding and removing for all the ids
            // in one call.
            return _serialisationSimple.ModifierAffectationGroupeEmbedded(idsEmbeddeds, idGroupe, isAjouter);
        }

        /// <summary>
        /// Renvoi EntreeTraitementLicenceDTO a partir d'une cle licence, 
        /// est-ce qu'il faut activer les licenceEmbedded, puis si false, liste des licences embedded potentielement a desactiver, utilisé pour une desactivation individuel ou desactivation de toutes les licences embedded
        /// </summary>
        private static EntreeTraitementLicenceDTO GetEntreeTraitementLicenceDtoEmbedded(string cleCompte, bool isToutActiver, IEnumerable<EmbeddedLicence> embeddeds)
        {
            // When isToutActiver is true, the request carries only the key and the flag, and
            // embeddeds is never read.
            var process = new EntreeTraitementLicenceDTO
                          {
                              CleLicence = cleCompte,
                              ActiverEmbedded = isToutActiver
                          };

            if (!isToutActiver)
            {
                // Otherwise every embedded licence adds its pending attributions and liberations,
                // in list order.
                foreach (EmbeddedLicence licence in embeddeds)
                {
                    List<EntreeAttributionLicenceDTO> attributions = licence.GetAttributions().ToList();
                    if (attributions.Any())
                    {
                        process.Attributions.AddRange(attributions);
                    }
                    List<EntreeLiberationLicenceDTO> liberations = licence.GetLiberation().ToList();
                    if (liberations.Any())
                    {
                        process.Liberations.AddRange(liberations);
                    }
                }
            }
            return process;
        }


        public RetourAvecErreur<(SortieTraitementLicence, List<SortieLiberationLicence>)> ProcessActivationEmbedded(string cleCompte, bool isToutActiver, CompteSysteme compte)
        {
            // The request uses cleCompte as its key and compte only for its embedded licences; the
            // embedded overload then rebuilds compte's list from the server.
            EntreeTraitementLicenceDTO process = GetEntreeTraitementLicenceDtoEmbedded(cleCompte, isToutActiver, compte.LicencesEmbedded);
            RetourAvecErreur<SortieTraitementLicence> retour = _serialisationSimple.ProcessLicence(process);
            if (!retour.IsOperationReussie)
            {
                return retour.ToRetour<(SortieTraitementLicence, List<SortieLiberationLicence>)>();
            }
            return TraitementAttributionLiberation(retour.Retour, compte, _serialisationSimple);
        }

        public RetourAvecErreur<DateTime> SetDateFinEvaluationEmbedded(int idCompte)
        {
            // Returns the end date of the embedded evaluation as set by the server, forwarded
            // unchanged.
            return _serialisationSimple.SetDateFinEvaluationEmbedded(idCompte);
        }

        public RetourAvecErreur<DateTime?> GetDateFinEvaluationEmbedded(int idCompte)
        {
            // Null in the result means the server holds no end date for the account.
            return _serialisationSimple.GetDateFinEvaluationEmbedded(idCompte);
        }

        public RetourAvecErreur<NombreLicenceEmbedded> GetNombreLicencesEmbedded(int idCompte)
        {
            // Licence and consultation counts below are read from the server and passed through
            // without conversion.
            return _serialisationSimple.GetNombreLicencesEmbedded(idCompte);
        }

        public RetourAvecErreur<NombreConsultationEmbedded> GetNombreConsultationsDuMois(int idCompte, int mois, int annee)
        {
            return _serialisationSimple.GetNombreConsultationsDuMois(idCompte, mois, annee);
        }

        /// <summary>
        /// Retour la liste des comptes.
        /// </summary>
        public RetourAvecErreur<List<ComptePresentation>> GetComptes()
        {
            // Each account DTO is copied into a new presentation object, and the list keeps the
            // server's order.
            RetourAvecErreur<List<CompteDTO>> retour = _serialisationSimple.GetComptes();
            if (!retour.IsOperationReussie)
            {
                // On failure, the server's message is not carried over; the result is built from
                // two empty strings.
                return new RetourAvecErreur<List<ComptePresentation>>(string.Empty, string.Empty);
            }
            var comptes = new List<ComptePresentation>();
            foreach (CompteDTO compte in retour.Retour)
            {
                var c = new ComptePresentation();
                c.InitialiserFrom( compte);
                comptes.Add( c);
            }
            return comptes;
        }

        public RetourAvecErreur<CompteSysteme> GetCompteSysteme(int idCompte)
        {
            RetourAvecErreur<CompteSystemeDTO> retourCompte = _serialisationSimple.GetCompteSysteme(idCompte);
            if (!retourCompte.IsOperationReussie)
            {
                return retourCompte.ToRetour<CompteSysteme>();
            }
            // The DTO is wrapped through the CompteSysteme constructor.
            return new CompteSysteme(retourCompte.Retour);
        }

        /// <summary>
        /// Retourne le compte correspondant à l'identifiant spécifié.
        /// </summary>
        /// <param name="idCompte">Identifiant du compte.</param>
        public RetourAvecErreur<ComptePresentation> GetComptePresentation(int idCompte)
        {
            RetourAvecErreur<CompteDTO> retourCompte = _serialisationSimple.GetComptePresentation(idCompte);
            if (!retourCompte.IsOperationReussie)
            {
                // Failures are re-typed; on success the DTO is copied into a new presentation
                // object.
                return retourCompte.ToRetour<ComptePresentation> ();
            }
            var c = new ComptePresentation();
            c.InitialiserFrom( retourCompte.Retour);
            return c;
        }

        /// <summary>
        /// Retourne les informations sur les licences spécifiées.
        /// </summary>
        /// <param name="ids">Ids des licences.</param>
        public RetourAvecErreur<List<LicenceProErreurDTO>> GetLicencesByIds(List<string> ids)
        {
            // Forwarded unchanged; error details per licence come inside the DTOs.
            return _serialisationSimple.GetLicencesByIds(ids);
        }

        public async Task<RetourAvecErreur<ComptePresentation>> AjouterCompteAsync(string cleLicence, string nomCompte, MyIdentity.BI.MyEnum.EnumEditionProduit edition, IConfigurationIdentityProvider configurationIdentityProvider, bool isSynchroAuto)
        {
            // Awaited; the identity provider configuration and the automatic synchronisation flag
            // go to the server as given.
            RetourAvecErreur<CompteDTO> retour = await _serialisationSimple.AjouterCompteAsync( cleLicence, nomCompte, edition, configurationIdentityProvider, isSynchroAuto);
            if (!retour.IsOperationReussie)
            {
                return retour.ToRetour<ComptePresentation>();
            }
            var c = new ComptePresentation();
            c.InitialiserFrom( retour.Retour);
            return c;
        }

        /// <summary>
        /// Récupère les catégories et leurs groupes associés au compte sous forme de DTO.
        /// </summary>
        /// <param name="idCompte">Identifiant du compte.</param>
        public RetourAvecErreur<List<CategorieDTO>> GetCategoriesDuCompte(int idCompte)
        {
            // Categories and their groups come back as DTOs and are not turned into business
            // objects.
            return _serialisationSimple.GetCategoriesDuCompte(idCompte);
        }

        /// <summary>
        /// Modifie les informations sur les catégories et les groupes liés à ces catégories.
        /// </summary>
        /// <param name="idCompte">Identifiant du compte.</param>
        /// <param name="categories">Liste des catégories avec leurs groupes</param>
        public RetourAvecErreur<bool> MettreAJourCategoriesEtGroupesSystemes(int idCompte, List<CategorieDTO> categories)
        {
            // The full list of categories and groups is sent for the account; the boolean answer
            // is passed through.
            return _serialisationSimple.MettreAJourCategoriesEtGroupesSystemes(idCompte, categories);
        }

        /// <summary>
        /// Retire ou ajoute un groupe a l'utilisateur
        /// </summary>
        public RetourAvecErreur AjouterRetirerGroupeUtilisateur(UtilisateurSysteme user, GroupeSysteme groupe, bool valeur)
        {
            // Only the two ids go to the server; the local user and group objects are not changed
            // here.
            return _serialisationSimple.AjouterRetirerGroupeUtilisateur(user.Id, groupe.Id, valeur);
        }

        /// <summary>
        /// Ajoute un groupe à un compte
        /// </summary>
        public RetourAvecErreur<int> AjouterGroupe(GroupeSysteme groupe, int idCompte)
        {
            // Sends the group's name and Sid; the returned int is passed back without being
            // written onto groupe.
            return _serialisationSimple.AjouterGroupe(groupe.Nom, groupe.Sid, idCompte);
        }
        internal RetourAvecErreur RemoveGroup(int idGroupe)
        {
            // Forwarded under a different name, taking the group id directly.
            return _serialisationSimple.RetirerGroupe(idGroupe);
        }

        /// <summary>
        /// Ajoute ou retire une licence à un groupe.
        /// </summary>
        /// <param name="idCompte">Id du compte.</param>
        /// <param name="idGroupe">Id du groupe.</param>
        /// <param name="type">Type de la licence.</param>
        /// <param name="isLocatif">Spécifie si la licence est locative ou non.</param>
        /// <param name="isAjout">Spécifie si on souhaite ajouter ou retirer la licence.</param>
        /// <param name="inside">Spécifie si la licence est Inside</param>
        /// <param name="cleEditeurInside">spécifie la cle InsideEditeur</param>
        public RetourAvecErreur ModifierLicenceGroupe(int idCompte, int idGroupe, MyIdentity.BI.MyEnum.EnumLicence type, bool isLocatif, bool isAjout,
                                                      MyIdentity.BI.MyEnum.EnumInside inside, string cleEditeurInside)
        {
            // All parameters are forwarded unchanged; isAjout chooses between adding and removing
            // the licence.
            return _serialisationSimple.ModifierLicenceGroupe(idCompte, idGroupe, type,  isLocatif, isAjout, inside, cleEditeurInside);
        }

        /// <summary>
        /// Ajoute un ou plusieur utilisateurs de façon asyncrhone
        /// </summary>
        /// <param name="users"></param>
        public async Task<List<RetourAvecErreur<UtilisateurSysteme>>> AjouterUtilisateursAsync(List<UserDTO> users)
        {
            // One entry per server answer, in the server's order; an empty input returns an empty
            // list without calling the server.
            var retour = new List<RetourAvecErreur<UtilisateurSysteme>>();
            if (users.Any())
            {
                List<RetourAvecErreur<UserLicenceDTO>> retourListe = await _serialisationSimple.AjouterUtilisateursAsync(users);
                foreach (RetourAvecErreur<UserLicenceDTO> a in retourListe)
                {
                    // Successes become UtilisateurSysteme objects built from the returned DTO;
                    // failures are re-typed so their error is kept.
                    if (a.IsOperationReussie)
                    {
                        var utilisateur = new UtilisateurSysteme();
                        utilisateur.InitialiserFromDTO(a.Retour);
                        retour.Add(RetourAvecErreurHelper.Create(utilisateur));
                    }
                    else
                    {
                        retour.Add(new RetourAvecErreur<UtilisateurSysteme>( a) );
                    }
                }
            }
            return retour;
        }

        /// <summary>
        /// Supprime de façon asynchrone un ou plusieurs utilisateurs.
        /// </summary>
        /// <param name="users"></param>
        public async Task<RetourAvecErreur> SupprimerUtilisateursAsync(IEnumerable<UtilisateurSysteme> users)
        {
            // Only the ids are sent; the projection is lazy, so users is enumerated when the
            // channel reads it.
            return await _serialisationSimple.SupprimerUtilisateursAsync( users.Select(u => u.Id));
        }

        /// <summary>
        /// Supprime tous les utilisateurs d'un compte ayant 0 sessions simultannées, retourne la liste des ids supprimés si pas d'erreurs
        /// </summary>
        public async Task<RetourAvecErreur<List<int>>> SupprimerUtilisateursInactifsAsync(int idCompte)
        {
            // The list of deleted ids comes from the server as returned.
            return await _serialisationSimple.SupprimerUtilisateursInactifsAsync( idCompte);
        }

        /// <summary>
        /// Modifie les propriétés d'un utilisateur.
        /// </summary>
        /// <param name="idUser"></param>
        /// <param name="users"></param>
        public async Task<RetourAvecErreur> ModifierUtilisateurAsync(int idUser, UserDTO users)
        {
            // Forwarded with the id and the DTO; no local object is updated.
            return await _serialisationSimple.ModifierUtilisateurAsync(idUser, users);
        }

        /// <summary>
        /// Modification les propriétés d'un compte
        /// </summary>
        /// <param name="compte"></param>
        public Task<RetourAvecErreur> ModifierCompteAsync(ComptePresentation compte)
        {
            // The DTO is produced synchronously, and the channel's task is returned without
            // awaiting, so its exceptions surface where the caller awaits.
            CompteDTO dto = compte.LoadDTO();
            return _serialisationSimple.ModifierCompteAsync(dto);
        }
        /// <summary>
        /// Bloque ou débloque un utilisateur.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="valeur"></param>
        public RetourAvecErreur BloquerUtilisateur(UtilisateurSysteme user, bool valeur )
        {
            // Only the user id is sent; the local object's state is not changed here.
            return _serialisationSimple.BloquerUtilisateur(user.Id, valeur);
        }
        /// <summary>
        /// Modifie la valeur IsActif d'un utilisateur.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="isActif"></param>
        public RetourAvecErreur ModifierIsActifUtilisateur(UtilisateurSysteme user, bool isActif)
        {
            // Same pattern as BloquerUtilisateur: only the id and the flag are sent.
            return _serialisationSimple.ModifierIsActifUtilisateur(user.Id, isActif);
        }
        /// <summary>
        /// Supprime un compte.
        /// </summary>
        /// <param name="compte"></param>
        public async Task<RetourAvecErreur> SupprimerCompteAsync(ComptePresentation compte)
        {
            CompteDTO dto = compte.LoadDTO();
            // The account is converted with LoadDTO before being sent for deletion.
            return await _serialisationSimple.SupprimerCompteAsync(dto);
        }

        /// <summary>
        /// Abone l'administrateur aux évènements en provenance du serveur communication.
        /// </summary>
        public void AbonnerEcouteur()
        {
            // Forwarded without exception handling, unlike DesabonnerEcouteur.
            _serialisationSimple.AbonnerEcouteur();
        }

        /// <summary>
        /// Désabonne l'administrateur des évènements en provenance du serveur communication.
        /// </summary>
        public void DesabonnerEcouteur()
        {
            // Exceptions from unsubscribing are written to the journal and not rethrown.
            try
            {
                _serialisationSimple.DesabonnerEcouteur();
            }
            catch (Exception e)
            {
                GalroVik.FW.Helper.Journal.EcrireException(e);
            }
        }

        /// <summary>
        /// Demande au serveur les licences actuellement connectées.
        /// </summary>
        public RetourAvecErreur<List<LicenceJetonsDTO>> GetLicencesConnected()
        {
            // Connected licences come back as token DTOs.
            return _serialisationSimple.GetLicencesConnected();
        }

        /// <summary>
        /// Déconnecte les jetons d'une licence.
        /// </summary>
        /// <param name="jeton">Jeton.</param>
        public RetourAvecErreur DeconnecterLicence(Jeton jeton)
        {
            // The token object is sent as is.
            return _serialisationSimple.DeconnecterLicence(jeton);
        }

        /// <summary>
        /// Récupère la clé de la demande de mise a jour des licence.
        /// </summary>
        public async Task<RetourAvecErreur<string>> GetCleDemandeMettreAJourVersionAsync()
        {
            // Awaited and returned unchanged.
            RetourAvecErreur<string> retour = await _serialisationSimple.GetCleDemandeMettreAJourVersionAsync();
            return retour;
        }

        /// <summary>
        /// Demande au serveur de mettre a jour les versions des différentes licences.
        /// </summary>
        public async Task<RetourAvecErreur<SortieUpdateLicensesVersion>> MettreAJourVersion()
        {
            // Online update; MettreAJourVersionManualAsync is the variant driven by a key.
            RetourAvecErreur<SortieUpdateLicensesVersion> retour = await _serialisationSimple.MettreAJourVersionAsync();
            return retour;
        }

        /// <summary>
        /// Demande au serveur de mettre a jour une version spécifique des licences.
        /// </summary>
        /// <param name="cle">clé renseignée précédament par l'utilisateur</param>
        public async Task<RetourAvecErreur<SortieUpdateLicensesVersion>> MettreAJourVersionManualAsync(string cle)
        {
            // The key the user entered is sent as is; the result has the same shape as the online
            // update.
            RetourAvecErreur<SortieUpdateLicensesVersion> retour = await _serialisationSimple.MettreAJourVersionManualAsync( cle);
            return retour;
        }

        /// <summary>
        /// Compare la version du serveur et du client.
        /// </summary>
        /// <returns>Retourne un booléen étant vrai si les versions sont compatibles et un message d'erreurs si un incident est survenu.</returns>
        public async Task<RetourAvecErreur<Tuple<bool, string>>> ComparerVersionServeur()
        {
            // The tuple holds the compatibility flag and a message.
            RetourAvecErreur<Tuple<bool, string>> retour = await _serialisationSimple.ComparerVersionServeurAsync();
            return retour;
        }

        /// <summary>
        /// Supprimer une session.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="session"></param>
        public async Task<RetourAvecErreur> SupprimerSessionLicenceAsync(int userId, SessionSysteme session)
        {
            // The server identifies the session by user id, machine, session and the TSE flag.
            RetourAvecErreur retour = await _serialisationSimple.SupprimerSessionLicence(userId,session.Machine, session.Session, session.IsTSE);
            return retour;
        }

        /// <summary>
        /// Modifie le nom d'un groupe directement en provenance de la BDD
        /// </summary>
        /// <param name="newName"></param>
        public RetourAvecErreur UpdateGroupName(string idGroup, string newName)
        {
            // The group id is a string here, unlike the int used by RemoveGroup.
            return _serialisationSimple.UpdateGroupName(idGroup, newName);
        }

        /// <summary>
        /// Vérifie si le mot de passe existe en base de données.
        /// </summary>
        public RetourAvecErreur<bool> IsMotDePasseAdminSystemValide(string mdpCryp)
        {
            // The password is passed in the form the caller gives it; nothing is transformed here.
            return _serialisationSimple.IsMotDePasseAdminSystemValide(mdpCryp);
        }

        /// <summary>
        /// Retourne la liste des projets dont l'id compte est 0.
        /// </summary>
        public RetourAvecErreur<List<ProjectDTO>> GetProjetsSansCompte()
        {
            // Forwarded to the channel method of the same meaning under its English name.
            return _serialisationSimple.GetProjectsWithoutAccount();
        }

        /// <summary>
        /// Rattache un compte à un projet.
        /// </summary>
        /// <param name="idCompte"></param>
        /// <param name="nomProjet"></param>
        public RetourAvecErreur SetIdCompteAProjet(int idCompte, string nomProjet)
        {
            // The channel's result is converted to a plain RetourAvecErreur.
            return _serialisationSimple.SetIdCompteAProjet(idCompte, nomProjet).ToRetourAvecErreur();
        }

        /// <summary>
        /// Retourne si NFR ou non .
        /// </summary>
        public RetourAvecErreur<bool> GetIsNFR()
        {
            // Forwarded unchanged.
            return _serialisationSimple.GetIsNFR();
        }

        /// <summary>
        /// Récupère la configuration du proxy.
        /// </summary>
        public RetourAvecErreur<ConfigurationProxy> GetConfigurationProxy()
        {
            // Reads the stored proxy configuration from the server.
            return _serialisationSimple.GetConfigurationProxy();
        }

        /// <summary>
        /// Configure un nouveau proxy.
        /// </summary>
        public RetourAvecErreur SetConfigurationProxy(ConfigurationProxy configurationProxy)
        {
            // The configuration is sent as given.
            return _serialisationSimple.SetConfigurationProxy(configurationProxy);
        }

        /// <summary>
        /// Valide que la version du client soit compatible avec la version du serveur et renvoi une erreur si les deux versions sont incompatibles.
        /// </summary>
        /// <param name="versionClient"></param>
        /// <param name="produit"></param>
        /// <param name="nomServeur"></param>
        public RetourAvecErreurEtWarning ValiderCompatibiliteVersion(Version versionClient, MyIdentity.BI.MyEditeur.MyEnum.EnumProduit produit, string nomServeur)
        {
            // Unlike the guard in Initialiser, an exception here becomes an Information-level
            // result that presents the client as too old. Its message names the client product,
            // the server product, the host and a "more recent" label, with an empty detail.
            try
            {
                return _serialisationSimple.ValiderCompatibiliteVersion(versionClient, produit, nomServeur);
            }
            catch
            {
                string nomProduitCentral = MyIdentity.BI.MyEditeur.Editeur.GetNomProduit( MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.Server, true, MyIdentity.BI.MyEditeur.MyEnum.EnumGamme.Aucun);
                string nomProduitClient = MyIdentity.BI.MyEditeur.Editeur.GetNomProduit(produit, true, MyIdentity.BI.MyEditeur.MyEnum.EnumGamme.Aucun);
                return new RetourAvecErreurEtWarning(EnumRetour.Information, string.Format(MyTranslation.FW.Traduction.rs_ClientTropAncien, nomProduitClient, nomProduitCentral, nomServeur,MyTranslation.FW.Traduction.rs_PlusRecente), string.Empty);
            }
        }

        /// <summary>
        /// Retourne les utilisateurs du compte spécifiés.
        /// </summary>
        /// <param name="idCompte"></param>
        public RetourAvecErreur<List<UserLicenceDTO>> GetUtilisateursDuCompte(int idCompte)
        {
            // Returns licence-bearing user DTOs as sent by the server.
            return _serialisationSimple.GetUtilisateursDuCompte(idCompte);
        }

        public Task<RetourAvecListErreur> SynchroniserUtilisateurAsync(int idCompte, IConfigurationIdentityProvider configurationIdentityProvider)
        {
            // The task is returned without awaiting; the result can carry a list of errors.
            return _serialisationSimple.SynchroniserUtilisateurAsync(idCompte, configurationIdentityProvider);
        }

        internal Task<RetourAvecErreur<string>> ImportUsers(List<UserDTO> users, bool exclurePremier, IConfigurationIdentityProvider configurationIdentityProvider)
        {
            // exclurePremier and the provider configuration are forwarded unchanged.
            return _serialisationSimple.ImporterUtilisateurs(users, exclurePremier, configurationIdentityProvider);
        }
        public void Dispose()
        {
            // Closes the channel; nothing prevents a second Dispose from calling Fermer again.
            _serialisationSimple.Fermer();
        }
    }
}
