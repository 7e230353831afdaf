/*
 * Answers the identity server's user, account and license questions by delegating to the
 * Authentification service. Each public method builds a fresh initialised Authentification, uses
 * it for one query and disposes it, so no state is shared between calls. Results travel as
 * RetourAvecErreur values, and several methods replace the underlying error with a translated one
 * or collapse it to a plain value. Credential checks encrypt the password, authenticate, and then
 * run a license-state check whose outcome decides success.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;

using GalroVik.FW.Cryptage;

using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server;

using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Authentification;

using ServerIdentity;
using ServerIdentity.Helper;

namespace ServerIdentity.CustomUsers
{
    public sealed class UserRepository : IUserRepository
    {
        public UserRepository()
        {
        }

        /// <summary>
        /// Initialiser must run before any query, and every caller wraps the result in using so it
        /// is disposed.
        /// </summary>
        internal static Authentification CreateAuthentication()
        {
            Authentification authentification = new Authentification();
            authentification.Initialiser();
            return authentification;
        }

        public RetourAvecErreur<bool> IsMultiCompte()
        {
            using (Authentification authentification = CreateAuthentication())
            {
                return authentification.IsMultiCompte();
            }
        }

        public RetourAvecErreur<string> GetNomCompte()
        {
            using (Authentification authentification = CreateAuthentication())
            {
                return authentification.GetNomCompte();
            }
        }

        public RetourAvecErreur<InfoUserLicenceDTO> GetInfoUser(string nomCompte, string login)
        {
            using (Authentification authentification = CreateAuthentication())
            {
                var retour = authentification.GetInfoUserLicence(nomCompte, login, false);

                // Any lookup failure is reported as "user X does not exist for account Y", which
                // hides the underlying cause.
                if (!retour.IsOperationReussie)
                {
                    return new RetourAvecErreur<InfoUserLicenceDTO>(string.Format(MyTranslation.FW.Traduction.rs_UtilisateurXExistePasPourCompteY, login, nomCompte));
                }

                return retour;
            }
        }

        public RetourAvecErreur<InfoCompteDTO> GetInfoCompte(string nomCompte)
        {
            using (Authentification authentification = CreateAuthentication())
            {
                var retour = authentification.GetCompteByName(nomCompte);

                if (!retour.IsOperationReussie)
                {
                    return new RetourAvecErreur<InfoCompteDTO>(retour);
                }

                return retour;
            }
        }

        public RetourAvecErreur<bool> GetCompteHasWire()
        {
            using (Authentification authentification = CreateAuthentication())
            {
                var retour = authentification.GetComptes();
                // An error from listing the accounts is passed through as a bool result carrying
                // that error.
                if (!retour.TryGetRetour(out List<InfoCompteDTO> list))
                {
                    return new RetourAvecErreur<bool>(retour);
                }

                // True only when every account has type LICENCE_NON_HABILITEE; All also gives true
                // for an empty list, and the bool is converted implicitly to a result.
                return list.All(x => x.Type == EnumType.LICENCE_NON_HABILITEE);

            }
        }

        public RetourAvecErreur<AuthentificationLicenceCenter?> ValiderCredentials(string nomCompte, string username, string password, bool isPrevisu)
        {
            // The password is encrypted with the login as second argument before being stored, so
            // the credentials object holds only the encrypted form.
            AuthentificationLicenceCenter authentification = new AuthentificationLicenceCenter(nomCompte, username, MyDES.Crypter(password, username));

            var retour = this.ValiderAuthentification(authentification, isPrevisu);

            // Success needs state OperationOk and no expiry flag. For example, a license close to
            // expiry with no check errors or warnings sets the flag, so sign-in fails even when
            // the state is OK. The credentials object is returned either way, with IdUser filled
            // when a user was found.
            return new RetourAvecErreur<AuthentificationLicenceCenter?>(authentification, !retour.Item2 && retour.Item1 == EnumEtatProcessusLicence.OperationOk, retour.Item3);
        }

        public RetourAvecErreur<UserLicenceDTO> FindBySubjectId(string subjectId, bool isSid)
        {
            RetourAvecErreur<UserLicenceDTO> retour;
            using (Authentification authentification = CreateAuthentication())
            {
                if (isSid)
                {
                    retour = authentification.GetUserBySid(subjectId);
                }
                else
                {
                    // A non-numeric id such as "abc" gives an error result with an empty message,
                    // while "42" is looked up as user 42.
                    if (!int.TryParse(subjectId, out int id))
                    {
                        retour = new RetourAvecErreur<UserLicenceDTO>(string.Empty);
                    }
                    else
                    {
                        retour = authentification.GetUserById(id);
                    }
                }
            }

            return retour;
        }

        public RetourAvecErreur<bool> GetIsAutoriserIframeCenter()
        {
            using (Authentification authentification = CreateAuthentication())
            {
                var retourVerif = authentification.GetIsAutoriserIframeCenter();
                // Any failure is collapsed to false, so callers cannot tell a disallowed iframe
                // from a failed query.
                if (!retourVerif.IsOperationReussie)
                {
                    return false;
                }

                return retourVerif;
            }
        }

        public RetourAvecErreur<List<IAuthLicencePermissions>>? GetLicenceCenterByUserId(string userId, params EnumLicence[] types)
        {
            RetourAvecErreur<List<IAuthLicencePermissions>> retour;

            // A non-numeric id returns null rather than an error result, so callers must check for
            // null first.
            if (!int.TryParse(userId, out int id))
            {
                return null;
            }

            using (Authentification authentification = CreateAuthentication())
            {
                // With no type filter, a blank token with product Inconnu is passed; when types
                // are given, the token is null.
                var retourLicences = authentification.GetLicencesUtilisateurByIdUser(id, true, types.Any() ? null : new Jeton(string.Empty, EnumProduit.Inconnu));

                if (!retourLicences.TryGetRetour(out Tuple<EnumErreurLicence, List<AuthLicenceDTO>?> retourLicencesListe))
                {
                    retour = RetourAvecErreurHelper.ToRetour<List<IAuthLicencePermissions>>(retourLicences);
                }
                else
                {
                    // When types are given, only licenses of those types are kept; for example, a
                    // user holding two types with one requested keeps only that type. Without
                    // types, the whole list is used.
                    var liste = types.Any() ? retourLicencesListe.Item2!.Where(x => types.Contains(x.Type)).ToList() : retourLicencesListe.Item2;
                    // An empty list, whether before or after filtering, becomes the translated
                    // no-license error.
                    if (!liste!.Any())
                    {
                        retour = new RetourAvecErreur<List<IAuthLicencePermissions>>(MyTranslation.FW.Traduction.rs_AucuneLicenceAttribuee);
                    }
                    else
                    {
                        // VerifierLicenceLocatives runs on the filtered list before the active
                        // licenses are extracted as permissions.
                        authentification.VerifierLicenceLocatives(liste, id);
                        retour = new RetourAvecErreur<List<IAuthLicencePermissions>>(GestionPermissionsByLicences.GetLicencesActive(liste).ToList());
                    }
                }
            }

            return retour;
        }

        #region Méthodes internes

        /// <summary>
        /// Authentifie l'utilisateur grace à ses credentials
        /// </summary>
        /// <param name="user">Les credentials utilisateur</param>
        /// <returns>L'état du processus, l'indicateur de licence expirée et le message associé</returns>
        private Tuple<EnumEtatProcessusLicence, bool, string> ValiderAuthentification(AuthentificationLicenceCenter user, bool isPrevisu)
        {
            EnumProduit produit;
            // Preview mode authenticates with product Inconnu; otherwise ServerCenter is the
            // product checked.
            if (isPrevisu)
            {
                produit = EnumProduit.Inconnu;
            }
            else
            {
                produit = EnumProduit.ServerCenter;
            }

            // On simule le login web mais sans les licences, elle sont filtrées plus tard
            Jeton jetonLogin = new Jeton(null, null, produit);

            EnumErreurLicence erreur;
            using (var authentification = CreateAuthentication())
            {
                var retour = authentification.Authentifier(user.Compte, user.Login, user.MotDePasseCrypted, false, jetonLogin, true, true, false, true);

                Tuple<EnumErreurLicence, AuthUserDTO?> retour2;
                RetourAvecListErreurEtWarnings retourCheck;
                // A failure of the authentication call itself ends here with OperationPasOk and a
                // translated message built from the error, the login and the account.
                if (!retour.TryGetRetour(out retour2))
                {
                    return Tuple.Create(EnumEtatProcessusLicence.OperationPasOk, false, ServiceAuthentificationClient.TraduireErreur(retour.Retour!.Item1, retour.MessageErreur, user.Login, string.Empty, user.Compte));
                }

                erreur = retour2.Item1;
                var authUserDTO = retour2.Item2;
                if (authUserDTO != null)
                {
                    // Records the matched user's id on the caller's credentials object, which
                    // ValiderCredentials then returns.
                    user.IdUser = authUserDTO.Id.ToString();
                }

                var processus = erreur.ToEnumEtatProcessusLicence();
                string message = erreur.GetMessageErreur(retour.MessageErreur, user);
                // These five license errors count as expired, and that flag alone makes
                // ValiderCredentials fail.
                bool isLicenceExpiree = erreur == EnumErreurLicence.LicencesUtilisateurExpirees || erreur == EnumErreurLicence.LicencesUtilisateurPresqueExpirees || erreur == EnumErreurLicence.LicenceInactive || erreur == EnumErreurLicence.LicenceAConsommationDepassee || erreur == EnumErreurLicence.PasDeCleLicence;
                // The license-state check always runs for ServerCenter, whatever product was used
                // to authenticate.
                GestionPermissionsByLicences gestionPermissionsByLicences = new GestionPermissionsByLicences(-1, -1, string.Empty, authUserDTO?.Licences, EnumProduit.ServerCenter, null);
                retourCheck = gestionPermissionsByLicences.VerifierEtatLicences(user.Login);

                // Check errors override the authentication outcome and force the expiry flag, so
                // sign-in fails with the check's message.
                if (retourCheck.Erreurs.Any())
                {
                    return Tuple.Create(EnumEtatProcessusLicence.OperationPasOkAvecWarning, true, retourCheck.MessageErreur);
                }

                // Warnings alone still allow sign-in, with the warning text as the message.
                if (retourCheck.Warnings.Any())
                {
                    return Tuple.Create(EnumEtatProcessusLicence.OperationOk, false, retourCheck.MessageErreur);
                }

                return Tuple.Create(processus, isLicenceExpiree, message);

            }
        }
        #endregion
    }
}
