using MyAdministrator.BI.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyIdentity.Service.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.PersistanceConfiguration.Fabrique;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Authentification;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.BI.Classe;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using BIKernelClasse = MyKernel.BI.Classe;

namespace TelbeZa.Helpers
{
    internal static class Helper
    {
        /// <summary>
        /// Convertie une liste de string au format {key=value} en un dictionnaire key/value.
        /// </summary>
        /// <param name="keyValuePairs">la liste de string a convertir au format {key=value}</param>
        /// <returns>Un retour avec le dictionnaire de résultat (retour peut être vide mais non null ni en erreur), ou une/des erreurs</returns>
        public static RetourAvecErreur<Dictionary<string, string>> ConvertirListeCleValeur(List<string> keyValuePairs)
        {
            Dictionary<string, string> parametresDictionary = new Dictionary<string, string>();

            // A null or empty list gives an empty dictionary, not an error.
            if (keyValuePairs != null && keyValuePairs.Count > 0)
            {
                foreach (var keyValuePair in keyValuePairs)
                {
                    // A value that itself contains '=' splits into more than two parts and is
                    // rejected. For example, "a=b=c" stops the whole conversion with an error.
                    string[] parts = keyValuePair.Split('=');
                    if (parts.Length == 2)
                    {
                        string cle = parts[0].Trim();
                        string valeur = parts[1].Trim();

                        // vu que c'est un dictionnaire, ajouter directement car on essai pas de set si deja existant au risque de faire une erreur de clé de dico deja existante
                        parametresDictionary[cle] = valeur;
                    }
                    else
                    {
                        // Mauvais format de paramètre
                        string message = string.Format(Traduction.rs_cli_ErreurParametre, keyValuePair);
                        // The first malformed entry aborts the conversion, and no partial
                        // dictionary is returned.
                        return new RetourAvecErreur(false, message).ToRetour<Dictionary<string, string>>();
                    }
                }
            }
            // The dictionary converts implicitly to a successful result.
            return parametresDictionary;
        }

        /// <summary>
        /// Vérifie l'authentification pour le serveur et le compte.
        /// </summary>
        /// <returns>Retourne tuple avec les authent du .ini et le compte sélectionné si dans le .ini</returns>
        public static RetourAvecErreur<(Authentification authent, ComptePresentation compte)> VerifierAuthentificationServerCompte()
        {
            // Récupérer les authentification
            var authentRetour = RecupererAuthentification();
            if (!authentRetour.TryGetRetour(out var authent))
            {
                return authentRetour.ToRetour<(Authentification authent, ComptePresentation compte)>();
            }

            // Connexion au serveur
            var configServeur = CreerConfigurationServeur(authent);
            using ServiceSerialisationClient serialClient = new(configServeur, new ServiceSerialisationCallBackBouchon());

            // Initialiser avec ISSL
            var initialisationRetour = serialClient.Initialiser(EnumProduit.TelbeZa, true);
            if (!initialisationRetour.IsOperationReussie)
            {
                return initialisationRetour.ToRetour<(Authentification authent, ComptePresentation compte)>();
            }

            // Valider mot de passe système du serveur
            var validationServeurResult = ValiderMotDePasseServeur(configServeur, serialClient);
            if (!validationServeurResult.IsOperationReussie)
            {
                return validationServeurResult.ToRetour<(Authentification authent, ComptePresentation compte)>();
            }

            // Vérifier compte
            var compteResult = VerifierCompte(serialClient, authent);
            if (!compteResult.TryGetRetour(out var comptePres))
            {
                return compteResult.ToRetour<(Authentification authent, ComptePresentation compte)>();
            }

            return (authent, comptePres);
        }

        public static RetourAvecErreur<(Authentification authent, ComptePresentation compte)> VerifierAuthentificationServerCompteOptionnel()
        {
            // Récupérer les authentification
            var authentRetour = RecupererAuthentification();
            if (!authentRetour.TryGetRetour(out var authent))
            {
                return authentRetour.ToRetour<(Authentification authent, ComptePresentation compte)>();
            }

            // Connexion au serveur
            var configServeur = CreerConfigurationServeur(authent);
            using ServiceSerialisationClient serialClient = new(configServeur, new ServiceSerialisationCallBackBouchon());

            // Initialiser avec ISSL
            var initialisationRetour = serialClient.Initialiser(EnumProduit.TelbeZa, true);
            if (!initialisationRetour.IsOperationReussie)
            {
                return initialisationRetour.ToRetour<(Authentification authent, ComptePresentation compte)>();
            }

            // Valider mot de passe système du serveur
            var validationServeurResult = ValiderMotDePasseServeur(configServeur, serialClient);
            if (!validationServeurResult.IsOperationReussie)
            {
                return validationServeurResult.ToRetour<(Authentification authent, ComptePresentation compte)>();
            }

            // Vérifier compte
            var compteResult = VerifierCompte(serialClient, authent);
            // The account result is taken without checking it, so a missing or unknown account
            // yields a null account while the server checks still apply.
            return (authent, compteResult.Retour);
        }

        /// <summary>
        /// Vérifie le compte.
        /// </summary>
        /// <param name="serialClient"></param>
        /// <param name="authent"></param>
        /// <returns></returns>
        private static RetourAvecErreur<ComptePresentation> VerifierCompte(ServiceSerialisationClient serialClient, Authentification authent)
        {
            // An account has to be selected in the saved settings before the server list is even
            // requested.
            if (string.IsNullOrEmpty(authent.Compte))
            {
                return new RetourAvecErreur<ComptePresentation>(Traduction.rs_cli_DemandeSelectionCompte);
            }

            var recupCompteRetour = serialClient.GetComptes();
            if (!recupCompteRetour.TryGetRetour(out var comptes))
            {
                return recupCompteRetour.ToRetour<ComptePresentation>();
            }

            // Account names match without regard to case, and the first match wins.
            ComptePresentation comptee = comptes.FirstOrDefault(c => string.Equals(c.NomCompte, authent.Compte, StringComparison.OrdinalIgnoreCase));

            // Vérifier l'existence du compte
            if (comptee == null)
            {
                return new RetourAvecErreur<ComptePresentation>(string.Format(Traduction.rs_CompteIntrouvable0, authent.Compte));
            }

            return comptee;
        }

        /// <summary>
        /// Vérifie uniquement l'authentification pour le serveur.
        /// </summary>
        /// <returns>Retourne les authent du .ini</returns>
        public static RetourAvecErreur<Authentification> VerifierAuthentificationServer()
        {
            // Récupérer les authentification
            var authentRetour = RecupererAuthentification();
            if (!authentRetour.TryGetRetour(out var authent))
            {
                return authentRetour;
            }

            // Connexion au serveur
            var configServeur = CreerConfigurationServeur(authent);
            using ServiceSerialisationClient serialClient = new(configServeur, new ServiceSerialisationCallBackBouchon());

            // Initialiser avec ISSL
            var initialisationRetour = serialClient.Initialiser(EnumProduit.TelbeZa, true);
            if (!initialisationRetour.IsOperationReussie)
            {
                return initialisationRetour.ToRetour<Authentification>();
            }

            // Valider mot de passe système du serveur
            var validationServeurResult = ValiderMotDePasseServeur(configServeur, serialClient);
            if (!validationServeurResult.IsOperationReussie)
            {
                return validationServeurResult.ToRetour<Authentification>();
            }

            return authent;
        }

        /// <summary>
        /// Récupérer les authentifications depuis les fichers .ini s'ils existent
        /// </summary>
        /// <returns></returns>
        public static RetourAvecErreur<Authentification> RecupererAuthentification()
        {
            var cheminIni = FabriquePersistanceConfigurationProjet.Fabriquer().ChargerAuthentificationPourCLI();
            if (!cheminIni.TryGetRetour(out var persistParam))
            {
                return cheminIni.ToRetour<Authentification>();
            }

            var authent = new Authentification();
            // Missing values are allowed when loading, so fields such as Compte or PasswordSysteme
            // may be empty and are checked by the callers.
            var resultCharg = authent.Charger(persistParam, EnumEnregistrerArgs.Optionel);
            if (!resultCharg.IsOperationReussie)
            {
                return resultCharg.ToRetour<Authentification>();
            }
            return authent;
        }

        /// <summary>
        /// Vérifie l'authentification pour le serveur et le compte.
        /// </summary>
        /// <returns>Retourne tuple avec les authent du .ini et le compte sélectionné si dans le .ini et loginProjet</returns>
        public static RetourAvecErreur<(Authentification authent, InfoCompte infoCompte)> VerifierAuthentificationProjet()
        {
            // Récupérer les authentification
            var authentRetour = RecupererAuthentification();
            if (!authentRetour.TryGetRetour(out var authent))
            {
                return authentRetour.ToRetour<(Authentification authent, InfoCompte infoCompte)>();
            }

            // Vérifier que les authents défini
            if (string.IsNullOrEmpty(authent.Projet) ||
                string.IsNullOrEmpty(authent.Compte) ||
                string.IsNullOrEmpty(authent.LoginProjet) ||
                string.IsNullOrEmpty(authent.PasswordProjet))
            {
                var retour = new RetourAvecErreur(false, Traduction.rs_VeuillezVousAthentifierAvecSelectionProjet);
                return retour.ToRetour<(Authentification authent, InfoCompte infoCompte)>();
            }

            var config = CreerConfigurationServeur(authent);

            using ServiceSerialisationClient serialClient = new(config, new ServiceSerialisationCallBackBouchon());
            var initialisationRetour = serialClient.Initialiser(EnumProduit.TelbeZa, true);
            if (!initialisationRetour.IsOperationReussie)
            {
                return initialisationRetour.ToRetour<(Authentification authent, InfoCompte infoCompte)>();
            }

            // Vérifier l'authentification du compte
            var compteResult = VerifierCompte(serialClient, authent);
            if (!compteResult.TryGetRetour(out var compte))
            {
                return compteResult.ToRetour<(Authentification authent, InfoCompte infoCompte)>();
            }

            // Authentifier LoginMDP (Login projet)
            using ServiceAuthentificationClient serialClientAuth = new(config, new ServiceAuthentificationCallBackBouchon(), EnumProduit.TelbeZa);

            // Faire une init de l'identity provider / ldap comme le ferait une authent MDP
            var resultIniAuth = serialClientAuth.Initialiser(true);
            // Only an explicit Echec stops here. Any other result lets the login go ahead.
            if (resultIniAuth.Resultat == EnumRetour.Echec)
            {
                return resultIniAuth.ToRetourAvecErreur().ToRetour<(Authentification authent, InfoCompte infoCompte)>();
            }

            // The authentication result is checked only after GetInfoCompte. If the info call
            // fails, its error is returned in place of any authentication error.
            var authRetour = serialClientAuth.Authentifier(compte.NomCompte, authent.LoginProjet, authent.PasswordProjet, false, new BIKernelClasse.Jeton(authent.Projet, authent.LoginProjet, EnumProduit.TelbeZa), true, false, true, false, false);
            var retourInfoCompte = serialClientAuth.GetInfoCompte(compte.NomCompte, authent.LoginProjet);
            //Récupération des informations sur ce compte (requis pour les stats autorisés pour ce compte)

            if (!retourInfoCompte.TryGetRetour(out var infoCompte))
            {
                return retourInfoCompte.ToRetour<(Authentification authent, InfoCompte infoCompte)>();
            }

            if (!authRetour.IsOperationReussie)
            {
                return authRetour.ToRetour<(Authentification authent, InfoCompte infoCompte)>();
            }

            return (authent, infoCompte);
        }

        /// <summary>
        /// Créé une configuration serveur en fonction de l'authentification.
        /// </summary>
        /// <param name="authent"></param>
        /// <returns>La nouvelle configuration serveur</returns>
        public static ConfigurationServeur CreerConfigurationServeur(Authentification authent)
        {
            return new ConfigurationServeur(authent.Serveur)
            {
                Port = authent.Port,
                IsSSL = authent.IsSSL,
                PasswordCrypted = authent.PasswordSysteme
            };
        }
        /// <summary>
        /// Vérifie l'authentification au serveur.
        /// </summary>
        /// <param name="config"></param>
        /// <param name="serialClient"></param>
        /// <returns></returns>
        public static RetourAvecErreur ValiderMotDePasseServeur(ConfigurationServeur config, ServiceSerialisationClient serialClient)
        {
            // An empty stored password fails before any server call.
            if (string.IsNullOrEmpty(config.PasswordCrypted))
            {
                return new RetourAvecErreur(false, Traduction.rs_VeuillezVousAthentifierAvecPwdServer);
            }

            // Vérifier le mot de passe
            var retourValide = serialClient.IsMotDePasseAdminSystemValide(config.PasswordCrypted);
            if (!retourValide.IsOperationReussie)
            {
                return retourValide.ToRetourAvecErreur();
            }

            // The call can succeed and still report the password as invalid, so both checks are
            // needed.
            if (!retourValide.Retour)
            {
                return new RetourAvecErreur(false, Traduction.rs_WrongPassword);
            }

            return RetourAvecErreur.OperationReussie;
        }


        public static async Task<RetourAvecErreur> PublierUtilisateurs(ServiceSerialisationClient serialClient, CompteSysteme compteSysteme)
        {
            // Valider les catégories
            var resultCategorie = serialClient.GetCategoriesDuCompte(compteSysteme.Id);
            if (!resultCategorie.TryGetRetour(out var categories))
            {
                return resultCategorie.ToRetourAvecErreur();
            }

            var categoriesSysteme = categories.Select(c => new CategorieSysteme(c.IsLocatif, c.Type, c.Inside, c.CleEditeurInside, c.NomEditeurInside)).ToList();

            // Appliquer licences
            var utilisateursADesynchro = compteSysteme.Utilisateurs.Where(u => categoriesSysteme.Any(u.IsLicenceDesynchro)).ToList();
            if (utilisateursADesynchro.Count <= 0)
            {
                return RetourAvecErreur.OperationReussie;
            }

            var retourTraitLic = serialClient.ProcessLicence(compteSysteme.CleLicence, utilisateursADesynchro, categoriesSysteme);
            if (!retourTraitLic.TryGetRetour(out var signaux))
            {
                return retourTraitLic.ToRetourAvecErreur();
            }


            // édition a changé => modifier le compte
            var edition = (EnumEditionProduit)signaux.Item1.Edition;
            if (edition != compteSysteme.Edition)
            {
                var compte = new CompteDTO(compteSysteme.Id, compteSysteme.CleLicence, compteSysteme.Nom, edition, compteSysteme.ConfigurationIdentityProvider, compteSysteme.IsSynchroAuto);
                var compPres = new ComptePresentation();
                compPres.InitialiserFrom(compte);

                var retourModifCpt = await serialClient.ModifierCompteAsync(compPres);
                if (!retourModifCpt.IsOperationReussie)
                {
                    return retourModifCpt;
                }
            }

            return RetourAvecErreur.OperationReussie;
        }

        public static RetourAvecErreur PublierEmbedded(CompteSysteme comptesSysteme, ServiceSerialisationClient serialClient, int? nbLicences)
        {
            // Recup groupe embedded
            var categorie = new CategorieSysteme(true, EnumLicence.Embedded, EnumInside.Non);
            var groupe = GroupeSystemeHelper.GetGroupeSysteme(comptesSysteme.Groupes, categorie);
            if (groupe == null)
            {
                return new RetourAvecErreur(false, Traduction.rs_ProblemeRecuperationGroupeEmbedded);
            }

            // Publier tous les utilisateurs TelbeZa en activation embedded. Utiliser nbLicences si precise sinon calculé. Si 0 active toutes
            bool hasGeneratenbLicenceAutomatique = nbLicences == 0;
            if (nbLicences == 0)
            {
                // Activer toutes les licence
                List<int> idsEmb = comptesSysteme.LicencesEmbedded.Select(e => e.Id).ToList();
                var resultAffecte = serialClient.ModifierAffectationGroupeEmbedded(idsEmb, groupe.Id, false);
                if (!resultAffecte.IsOperationReussie)
                {
                    return resultAffecte;
                }

                // Retirer les embedded désactivié
                List<EmbeddedLicence> embeddedsToRemove = new List<EmbeddedLicence>();
                foreach (var embeddedLicence in comptesSysteme.LicencesEmbedded)
                {
                    embeddedLicence.Groupe = null;

                    if (!embeddedLicence.IsLicenceEmbeddedRent)
                    {
                        embeddedsToRemove.Add(embeddedLicence);
                    }
                }

                // Remove all desactivé
                comptesSysteme.LicencesEmbedded.RemoveAll(e => embeddedsToRemove.Contains(e));
            }
            else
            {
                // Vérifier que nb licence disponible >= nbLicences
                var resultIsNFR = serialClient.GetIsNFR();
                if (!resultIsNFR.IsOperationReussie)
                {
                    return resultIsNFR.ToRetourAvecErreur();
                }

                var resultACompte = serialClient.GetAccountAndLicenceInfo(comptesSysteme.CleLicence);
                if (!resultACompte.IsOperationReussie)
                {
                    return resultACompte.ToRetourAvecErreur();
                }

                // licInfo is dereferenced just below without a null check. The match needs the
                // same NFR flag as the server, the TelbeZa type, rent, and no Inside.
                var licInfo = resultACompte.Retour.Licences.FirstOrDefault(l => l.IsNFR == resultIsNFR.Retour && l.Type == EnumLicence.Embedded && l.IsRent && l.Inside == EnumInside.Non);

                // Calculer combien de licence utilisé par ce comptes (embedded dejà existantes)
                var resultNbLicEmbed = serialClient.GetNombreLicencesEmbedded(comptesSysteme.Id);
                if (!resultNbLicEmbed.IsOperationReussie)
                {
                    return resultNbLicEmbed.ToRetourAvecErreur();
                }

                // The free count is the server's total minus used, plus what this account already
                // holds, because those licences are counted as used but stay available to it. For
                // example, Total 20, Used 15 and 4 already held on this account give 9.
                int nbUtilisateurDispo = licInfo.Total - licInfo.Used;
                var nbLicencesEmbDejaMadeCompte = resultNbLicEmbed.Retour;
                nbUtilisateurDispo += nbLicencesEmbDejaMadeCompte;

                // Générer nbLicences si non précisé
                if (!nbLicences.HasValue)
                {
                    nbLicences = nbUtilisateurDispo;
                }

                // The branch compares the requested count with the embedded licences this account
                // already holds. When more are requested, new ones are activated one at a time.
                // When fewer or the same are requested, the surplus rent licences are moved back
                // to the embedded group. For example, with 5 held and 8 requested, 3 are
                // activated. With 5 held and 2 requested, 3 are moved.
                if (nbLicences.Value > nbLicencesEmbDejaMadeCompte.NombreLicence)
                {
                    // activer le nombre licence moins le nb déjà activé
                    // activer du ou des embeddeds sur les utilisateurs liés
                    int nbAAct = nbLicences.Value - nbLicencesEmbDejaMadeCompte.NombreLicence;
                    for (int i = 0; i < nbAAct; i++)
                    {
                        var activeRetour = serialClient.ActiverEmbedded(groupe.Id);
                        if (!activeRetour.TryGetRetour(out var embedded))
                        {
                            return activeRetour.ToRetourAvecErreur();
                        }

                        comptesSysteme.LicencesEmbedded.Add(embedded);
                        // The new licence is attached to the group locally.
                        // ProcessActivationEmbedded later receives the whole account, so this
                        // local state must match what the server now has.
                        embedded.Groupe = groupe;

                        // settez date fin evaluation embedded
                        var resultModifEval = serialClient.SetDateFinEvaluationEmbedded(comptesSysteme.Id);
                        if (!resultModifEval.IsOperationReussie)
                        {
                            return resultModifEval.ToRetourAvecErreur();
                        }
                    }
                }
                else
                {
                    // prendre les x premieres licences embdeeds RENT et les passer en groupe embedded
                    List<EmbeddedLicence> embeddedLics = comptesSysteme.LicencesEmbedded
                        .Where(e => e.HasGroupeEmbeddedRent && e.IsLicenceEmbeddedRent)
                        .Take(nbLicencesEmbDejaMadeCompte.NombreLicence - nbLicences.Value) // prendre que l'ecart
                        .ToList();

                    var resultAffec = serialClient.ModifierAffectationGroupeEmbedded(embeddedLics.Select(e => e.Id).ToList(), groupe.Id, false);
                    if (!resultAffec.IsOperationReussie)
                    {
                        return resultAffec;
                    }

                    // Retirer les embedded désactivé
                    List<EmbeddedLicence> embeddedsToRemove = new List<EmbeddedLicence>();
                    foreach (var embeddedLicence in embeddedLics)
                    {
                        embeddedLicence.Groupe = null;

                        if (!embeddedLicence.IsLicenceEmbeddedRent)
                        {
                            embeddedsToRemove.Add(embeddedLicence);
                        }
                    }

                    // Remove all desactivé
                    comptesSysteme.LicencesEmbedded.RemoveAll(e => embeddedsToRemove.Contains(e));
                }
            }

            // appliquer le signal
            var resultSignal = serialClient.ProcessActivationEmbedded(comptesSysteme.CleLicence, false, comptesSysteme);
            if (!resultSignal.IsOperationReussie)
            {
                return resultSignal.ToRetourAvecErreur();
            }

            var sorties = resultSignal.Retour.Item1;

            // Verifier attribution après activation
            if (!hasGeneratenbLicenceAutomatique)
            {
                // The attribution check runs only when a count was given or computed, since a
                // request to activate all may legitimately attribute nothing.
                if (sorties.Attribution == null || sorties.Attribution.Count == 0)
                {
                    return new RetourAvecErreur(false, string.Format(Traduction.rs_CompteXAucuneLicence, comptesSysteme.Nom));
                }
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Génère une ligne CSV à partir de plusieurs valeurs de chaînes de caractères.
        /// </summary>
        /// <param name="parametres"></param>
        /// <returns></returns>
        internal static string GenererLigneCSV(params string[] parametres)
        {
            // The capacity is the total text length plus 4 characters per field, for two quotes
            // and roughly one separator. For example, "ab" and "c" give 3 + 8 = 11. Null entries
            // add no length.
            var resultBuilder = new StringBuilder(parametres.Sum(s => string.IsNullOrEmpty(s) ? 0 : s.Length) + parametres.Length * 4); // + 2 pour "\" et 2 pour les séparateur avec moins de 6 param

            for (int i = 0; i < parametres.Length; i++)
            {
                // Separateur
                var param = parametres[i];
                if (i != 0)
                {
                    // Fields are separated with a semicolon, and no separator comes after the last
                    // field.
                    resultBuilder.Append(";");
                }

                // Debut du champ
                resultBuilder.Append('"');

                // Valeur du champ
                resultBuilder.Append(param.Remplacer("¤", "¤¤", StringComparison.OrdinalIgnoreCase));

                // Fin du champ
                resultBuilder.Append('"');
            }

            return resultBuilder.ToString();
        }

        /// <summary>
        /// Recherche les groupes dont le nom contient le texte recherché.
        /// </summary>
        /// <param name="groupes">les groupes parmi lesquels chercher</param>
        /// <param name="recherche">le texte recherché</param>
        /// <returns>Les groupes retrouvés</returns>
        internal static List<UtilisateurGroupe> RechercherGroupes(IEnumerable<UtilisateurGroupe> groupes, string recherche)
        {
            // Matching is a case-insensitive substring test, so "adm" matches both "Admin" and
            // "Sysadmins".
            var list = groupes.Where(u => u.Nom.Contains(recherche, StringComparison.OrdinalIgnoreCase)).ToList();
            // A single name equal to the search text is taken even when other names also contain it.
            var exacts = list.Where(u => string.Equals(u.Nom, recherche, StringComparison.OrdinalIgnoreCase)).ToList();
            if (exacts.Count == 1)
            {
                list = exacts;
            }

            return list;
        }
    }
}
