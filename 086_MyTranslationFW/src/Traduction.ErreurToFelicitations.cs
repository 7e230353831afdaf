namespace MyTranslation.FW;
public static partial class Traduction
{
    /// <summary>
    /// Erreur survenue lorsque le fournisseur d'identité veut récupérer les utilisateurs
    /// </summary>
    public static string rs_ErreurFournisseurIdentiteLorsRecuperationUtilisateurs
    {
        // The lookup key is produced by nameof, so it is always the property name itself. Renaming
        // this property changes the key that is looked up, so the matching resource entry has to
        // be renamed along with it.
        get { return GetRessource(nameof(rs_ErreurFournisseurIdentiteLorsRecuperationUtilisateurs), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// {0} est un login
    /// </summary>
    public static string rs_ErreurGroupeLogin
    {
        // The language is read through ResourceStrings.CurrentLCID() on every access and nothing
        // is cached here. Each read therefore returns the text for the language that is current at
        // that moment. A copy kept in a static field would keep the language that was current when
        // it was stored.
        get { return GetRessource(nameof(rs_ErreurGroupeLogin), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Impossibilité d'ouvrir le port 9089
    /// </summary>
    public static string rs_ErreurGrpcPort9089
    {
        get { return GetRessource(nameof(rs_ErreurGrpcPort9089), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur dans l'identity-provider {0}, code d'identification Saas {1}, message d'erreur {2}
    /// </summary>
    public static string rs_ErreurIdentityProvider0
    {
        // This text takes three ordered placeholders: {0} the identity provider, {1} the Saas
        // identification code and {2} the error message. Callers must pass the arguments in that
        // order. Every translation must keep all three indexes, or one of the values disappears
        // from the message.
        get { return GetRessource(nameof(rs_ErreurIdentityProvider0), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur est survenue lors de l'initialisation de la requête d'authentification.
    /// </summary>
    public static string rs_ErreurInitialisationRequeteAuthentification
    {
        get { return GetRessource(nameof(rs_ErreurInitialisationRequeteAuthentification), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Une erreur interne c'est produite. Prière de contacter un administrateur.
    /// </summary>
    public static string rs_ErreurInterneCData
    {
        // The summary is only a note for developers. The text actually returned comes from the
        // resource entry for the current language, so editing the summary changes nothing at run
        // time.
        get { return GetRessource(nameof(rs_ErreurInterneCData), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Une erreur est survenue lors du calcul sur la KPI : {0}
    /// </summary>
    public static string rs_ErreurKPICalculComparaison
    {
        get { return GetRessource(nameof(rs_ErreurKPICalculComparaison), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors du lancement de l'updater
    /// </summary>
    public static string rs_ErreurLancementUpdater
    {
        get { return GetRessource(nameof(rs_ErreurLancementUpdater), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Le champ {0} n'accepte pas la valeur {1} dans sa plage de valeurs
    /// </summary>
    public static string rs_ErreurLeChampXNAcceptePasLaValeurYDansSaPlageDeValeurs
    {
        // {0} is the field and {1} is the rejected value. For example, with "Montant" and "-5",
        // the French text reads "Le champ Montant n'accepte pas la valeur -5 dans sa plage de
        // valeurs".
        get { return GetRessource(nameof(rs_ErreurLeChampXNAcceptePasLaValeurYDansSaPlageDeValeurs), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Le champ {0} n'accepte pas les
    /// valeurs {1} dans sa plage de valeurs
    /// </summary>
    public static string rs_ErreurLeChampXNAcceptePasLaValeurYDansSaPlageDeValeursCle
    {
        // This key differs from the one above only by its "Cle" suffix. The two are separate
        // resource entries and can be translated independently.
        get { return GetRessource(nameof(rs_ErreurLeChampXNAcceptePasLaValeurYDansSaPlageDeValeursCle), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Une erreur est probablement survenue lors de la lecture du certificat SSL {0} sur le serveur. Veuillez vérifier que le certificat est présent dans le magasin '{1}' et qu'il est accessible en lecture. Si le certificat est présent veuillez vérifier qu'il a des droits de lecture sur le certificat.
    /// </summary>
    public static string rs_ErreurLectureCertificatSSL0Magasin12
    {
        // The name ends in "0Magasin12", but the text itself uses only {0} (the certificate) and
        // {1} (the store). The placeholders inside the text are what count when passing arguments.
        get { return GetRessource(nameof(rs_ErreurLectureCertificatSSL0Magasin12), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur : Les liens hypertextes et les formules Excel ne peuvent pas être mélangés.
    /// </summary>
    public static string rs_ErreurLienHyperTextEtFormuleExcel
    {
        get { return GetRessource(nameof(rs_ErreurLienHyperTextEtFormuleExcel), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Une erreur est survenue lors du chargement du cache d'identity-provider {0}, code d'identification Saas {1}, message d'erreur {2}
    /// </summary>
    public static string rs_ErreurLorsChargementCacheIdentityProvider
    {
        // This takes the same three arguments, in the same order, as rs_ErreurIdentityProvider0:
        // provider, Saas code, then message.
        get { return GetRessource(nameof(rs_ErreurLorsChargementCacheIdentityProvider), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Une erreur est survenue lors de la récupération des licences
    /// </summary>
    public static string rs_ErreurLorsDeLaRecuperationDesLicences
    {
        get { return GetRessource(nameof(rs_ErreurLorsDeLaRecuperationDesLicences), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Une erreur est survenue lors de l'authentification. Cause : {0}
    /// </summary>
    public static string rs_ErreurLorsDeLAuthentification
    {
        get { return GetRessource(nameof(rs_ErreurLorsDeLAuthentification), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de l'authentification {0}.
    /// </summary>
    public static string rs_ErreurLorsDeLAuthentificationOneDrive0
    {
        get { return GetRessource(nameof(rs_ErreurLorsDeLAuthentificationOneDrive0), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors du chargement du tableau de bord {0}
    /// </summary>
    public static string rs_ErreurLorsDuChargementDuTableauDeBord0
    {
        get { return GetRessource(nameof(rs_ErreurLorsDuChargementDuTableauDeBord0), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors du décryptage
    /// </summary>
    public static string rs_ErreurLorsDuDecryptage
    {
        get { return GetRessource(nameof(rs_ErreurLorsDuDecryptage), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// {0} Erreur rencontrée lors de la generation de la requête SQL
    /// </summary>
    public static string rs_ErreurLorsGenerationRequeteSQL
    {
        // In this text the placeholder {0} comes before the words rather than after them.
        // Translations may move the placeholder, because string formatting places arguments by
        // index, not by position.
        get { return GetRessource(nameof(rs_ErreurLorsGenerationRequeteSQL), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de la récupération du sid de l'utilisateur. Message : {0}
    /// </summary>
    public static string rs_ErreurLorsRecuperationSIDUtilisateur0
    {
        get { return GetRessource(nameof(rs_ErreurLorsRecuperationSIDUtilisateur0), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de la récupération d'un token pour la connexion au projet {0} de l'identité {1}
    /// </summary>
    public static string rs_ErreurLorsRecuperationTokenPourConnexion0Projet12
    {
        // The name ends in "0Projet12", but the text uses {0} for the project and {1} for the
        // identity. A caller that passes the identity first swaps the two values in the message.
        get { return GetRessource(nameof(rs_ErreurLorsRecuperationTokenPourConnexion0Projet12), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de la récupération du token avec Microsoft.Identity.Client : Access denied
    /// </summary>
    public static string rs_ErreurMsalAccessDenied
    {
        // The Msal texts name Microsoft.Identity.Client directly. Each one covers a single cause:
        // access denied, invalid authority URL, invalid client id, invalid client secret or tenant
        // not found.
        get { return GetRessource(nameof(rs_ErreurMsalAccessDenied), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de la récupération du token avec Microsoft.Identity.Client : Authority Url invalide
    /// </summary>
    public static string rs_ErreurMsalAuthorityUrlInvalide
    {
        get { return GetRessource(nameof(rs_ErreurMsalAuthorityUrlInvalide), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de la récupération du token avec Microsoft.Identity.Client : Client Id invalide
    /// </summary>
    public static string rs_ErreurMsalClientIdInvalide
    {
        get { return GetRessource(nameof(rs_ErreurMsalClientIdInvalide), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de la récupération du token avec Microsoft.Identity.Client : Client Secret invalide
    /// </summary>
    public static string rs_ErreurMsalClientSecretInvalide
    {
        get { return GetRessource(nameof(rs_ErreurMsalClientSecretInvalide), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de la récupération d'un token pour la connexion Message : {0}, SID : {1}. Identifier : {2}
    /// </summary>
    public static string rs_ErreurMsalGenerique
    {
        // This is the generic counterpart of the specific Msal texts. It takes three arguments:
        // {0} message, {1} SID, {2} identifier.
        get { return GetRessource(nameof(rs_ErreurMsalGenerique), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de la récupération du token avec Microsoft.Identity.Client : Tenant introuvable
    /// </summary>
    public static string rs_ErreurMsalTenantIntrouvable
    {
        get { return GetRessource(nameof(rs_ErreurMsalTenantIntrouvable), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors du nettoyage du report {0}. 
    /// </summary>
    public static string rs_ErreurNettoyageReport
    {
        // The French text ends with a trailing space. Code that concatenates this text with
        // something else relies on that spacing, so translations should keep it consistently.
        get { return GetRessource(nameof(rs_ErreurNettoyageReport), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Une erreur est survenue.
    /// </summary>
    public static string rs_ErreurNonGere
    {
        get { return GetRessource(nameof(rs_ErreurNonGere), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur à la création de l'objet certificat SSL {0} du magasin {1}. Veuillez vérifier que le certificat est correctement sélectionné.
    /// </summary>
    public static string rs_ErreurObjetCertificatSSL
    {
        // {0} is the certificate and {1} is the store, the same order used by
        // rs_ErreurLectureCertificatSSL0Magasin12.
        get { return GetRessource(nameof(rs_ErreurObjetCertificatSSL), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur : voir Podiums
    /// </summary>
    public static string rs_ErreurPodium
    {
        get { return GetRessource(nameof(rs_ErreurPodium), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur dans la formule Excel du type %(B6 > C6) fin de formule
    /// </summary>
    public static string rs_ErreurPourcentage
    {
        // The text includes a literal example formula with parentheses but no curly braces. If the
        // text is passed to string.Format and a translation adds literal braces, they must be
        // doubled as {{ }}, or formatting throws a FormatException.
        get { return GetRessource(nameof(rs_ErreurPourcentage), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Une erreur est survenue et ne permet pas l'initialisation du démarrage de l'ETL {0} et de l'expédition {1}
    /// </summary>
    public static string rs_ErreurProgrammationNePoutPasEtreLancee
    {
        // {0} is the ETL and {1} is the shipment, in that order.
        get { return GetRessource(nameof(rs_ErreurProgrammationNePoutPasEtreLancee), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur dans la formule Excel';RANG()' il faut rajouter l'index du filtre en argument
    /// </summary>
    public static string rs_ErreurRang
    {
        // The text contains single quotes around RANG(). Translations should keep the function
        // name as it is written.
        get { return GetRessource(nameof(rs_ErreurRang), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur recupération code authentification
    /// </summary>
    public static string rs_ErreurRecuperationCodeAuthentification
    {
        get { return GetRessource(nameof(rs_ErreurRecuperationCodeAuthentification), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur de référence circulaire
    /// </summary>
    public static string rs_ErreurReferenceCirculaire
    {
        get { return GetRessource(nameof(rs_ErreurReferenceCirculaire), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// il y a eu {0} erreur. 
    /// </summary>
    public static string rs_Erreurs
    {
        // {0} receives the number of errors. The French text uses the singular form for every
        // count, so any plural handling has to happen outside this text.
        get { return GetRessource(nameof(rs_Erreurs), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur session serveur (RESSOURCE07)
    /// </summary>
    public static string rs_ErreurSessionServeur
    {
        get { return GetRessource(nameof(rs_ErreurSessionServeur), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Des erreurs ont été relevées lors de l'evaluation de données de localisation :
    /// </summary>
    public static string rs_ErreursEvaluationDonneesLocalisation
    {
        // This text ends with a colon. Callers append the list of errors after it, so translations
        // should keep a form that reads naturally before a list.
        get { return GetRessource(nameof(rs_ErreursEvaluationDonneesLocalisation), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// L'adresse {0} du destinataire {1} est incorrecte.
    /// </summary>
    public static string rs_ErreurSMTPAdresseMailDestinataireIncorrecte
    {
        // {0} is the address and {1} is the recipient.
        get { return GetRessource(nameof(rs_ErreurSMTPAdresseMailDestinataireIncorrecte), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Impossible de déposer le message {0} chez le destinataire {1} : la boîte aux lettres {2} est inexistante ou a été bloquée.
    /// </summary>
    public static string rs_ErreurSMTPBoiteMailInexistanteOuBloqued
    {
        // The next three mailbox texts share one argument order: {0} the message, {1} the
        // recipient, {2} the mailbox. That shared order lets callers swap one text for another
        // without reordering the arguments.
        get { return GetRessource(nameof(rs_ErreurSMTPBoiteMailInexistanteOuBloqued), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Impossible de déposer le message {0} chez le destinataire {1} : la boîte aux lettres {2} est injoignable au moment de l'envoi du message.
    /// </summary>
    public static string rs_ErreurSMTPBoiteMailInjoignable
    {
        get { return GetRessource(nameof(rs_ErreurSMTPBoiteMailInjoignable), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Impossible de déposer le message {0} chez le destinataire {1} : la boîte aux lettres {2} est pleine.
    /// </summary>
    public static string rs_ErreurSMTPBoiteMailPleine
    {
        get { return GetRessource(nameof(rs_ErreurSMTPBoiteMailPleine), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// La commande SMTP {0} n'est pas reconnue par le serveur.
    /// </summary>
    public static string rs_ErreurSMTPCommandeNonReconnue
    {
        get { return GetRessource(nameof(rs_ErreurSMTPCommandeNonReconnue), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// La connexion au serveur SMTP {0} du destinataire {1} a été interrompue alors que nous essayions de transmettre le message {2}.
    /// </summary>
    public static string rs_ErreurSMTPConnexionPerdueLorsDeLEnvoi
    {
        // Here the order is different: {0} the SMTP server, {1} the recipient, {2} the message.
        get { return GetRessource(nameof(rs_ErreurSMTPConnexionPerdueLorsDeLEnvoi), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Le message {0} a été identifié comme SPAM ou bien l'IP du serveur SMTP est blacklistée.
    /// </summary>
    public static string rs_ErreurSMTPMailSpamOuBlacklisted
    {
        get { return GetRessource(nameof(rs_ErreurSMTPMailSpamOuBlacklisted), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Impossible d'envoyer le message suivant car il dépasse la taille maximale : {0}. Il est envoyable chez le destinataire : {1}.
    /// </summary>
    public static string rs_ErreurSMTPMailTropVolumineux
    {
        // {0} is the message and {1} is the recipient.
        get { return GetRessource(nameof(rs_ErreurSMTPMailTropVolumineux), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Impositble d'envoyer le message avec MAPI car l'authentification a échouée
    /// </summary>
    public static string rs_ErreurSMTPMapiExceptionLogonFailed
    {
        get { return GetRessource(nameof(rs_ErreurSMTPMapiExceptionLogonFailed), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Une exception lors de la communication avec le serveur SMTP est survenue. Message d'exception : {0}
    /// </summary>
    public static string rs_ErreurSmtpProtocolExceptionMessageGenerique
    {
        get { return GetRessource(nameof(rs_ErreurSmtpProtocolExceptionMessageGenerique), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Le serveur du destinataire {0} n'a pas répondu.
    /// </summary>
    public static string rs_ErreurSMTPServeurDestinataireNeRepondPas
    {
        get { return GetRessource(nameof(rs_ErreurSMTPServeurDestinataireNeRepondPas), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Le serveur {0} du destinataire {1} a sans doute refusé le message {2} car l'expéditeur est identifié comme spammeur.
    /// </summary>
    public static string rs_ErreurSMTPServeurRefuseEnvoi
    {
        // {0} is the server, {1} the recipient and {2} the message.
        get { return GetRessource(nameof(rs_ErreurSMTPServeurRefuseEnvoi), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Impossible de se connecter au serveur SMTP.
    /// </summary>
    public static string rs_ErreurSMTPServiceNonJoignable
    {
        get { return GetRessource(nameof(rs_ErreurSMTPServiceNonJoignable), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Il n'y a plus de stockage disponible au niveau de la boîte ou du serveur mail du destinataire {1}.
    /// </summary>
    public static string rs_ErreurSMTPStockageInsuffisant
    {
        // The French text uses only {1}, the recipient. Callers therefore have to supply at least
        // two arguments, and the value at index 0 does not appear in the message.
        get { return GetRessource(nameof(rs_ErreurSMTPStockageInsuffisant), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur : formule mal construite, manque parenthèse sur '{0}' 
    /// </summary>
    public static string rs_ErreursParentheses
    {
        // {0} is the piece of the formula where the parenthesis is missing. The single quotes
        // around it are part of the text.
        get { return GetRessource(nameof(rs_ErreursParentheses), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreurs survenu durant l'import. Erreurs : 
    /// </summary>
    public static string rs_ErreursSurvenuesDurantImport
    {
        // This text ends with "Erreurs : " and a trailing space, ready for the error details to be
        // appended after it.
        get { return GetRessource(nameof(rs_ErreursSurvenuesDurantImport), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Des erreurs sont survenues lors du chargement du fournisseur d'identité.
    /// </summary>
    public static string rs_ErreursSurvenuesLorsDuChargementFournisseurIdentite
    {
        get { return GetRessource(nameof(rs_ErreursSurvenuesLorsDuChargementFournisseurIdentite), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Des erreurs sont survenues lors du chargement du fournisseur d&apos;identité. Erreur dans le fichier  tsconfig.xml :  racine 
    /// </summary>
    public static string rs_ErreursSurvenuesLorsEvaluationDonneesLocalisation
    {
        // In the summary, &apos; is the XML escape for an apostrophe. The same applies to every
        // summary below that contains it.
        get { return GetRessource(nameof(rs_ErreursSurvenuesLorsEvaluationDonneesLocalisation), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur syntaxe XML
    /// </summary>
    public static string rs_ErreurSyntaxeXML
    {
        get { return GetRessource(nameof(rs_ErreurSyntaxeXML), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Une erreur est survenue lors de l&apos;envoi du mail de test au serveur {0}, vérifiez vos paramètres !
    /// </summary>
    public static string rs_ErreurTestEnvoiServeurSMTP
    {
        get { return GetRessource(nameof(rs_ErreurTestEnvoiServeurSMTP), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de la traduction du masque International en Masture IHM
    /// </summary>
    public static string rs_ErreurTraductionMasqueInternational
    {
        get { return GetRessource(nameof(rs_ErreurTraductionMasqueInternational), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur  lors de la traduction du masque Local en Masture IHM
    /// </summary>
    public static string rs_ErreurTraductionMasqueLocal
    {
        get { return GetRessource(nameof(rs_ErreurTraductionMasqueLocal), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de la récupération de l&apos;url du control (type token {0} non géré)
    /// </summary>
    public static string rs_ErreurTypeToken0NonGereDrive
    {
        // This text is the same as rs_ErreurTypeTokenX, but it is a separate key. Changing one
        // translation does not change the other.
        get { return GetRessource(nameof(rs_ErreurTypeToken0NonGereDrive), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de la récupération de l&apos;url du control (type token {0} non géré)
    /// </summary>
    public static string rs_ErreurTypeTokenX
    {
        get { return GetRessource(nameof(rs_ErreurTypeTokenX), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de l’utilisation de l’url de retour pour {0}
    /// </summary>
    public static string rs_ErreurUtilisationUrlDeRetour
    {
        get { return GetRessource(nameof(rs_ErreurUtilisationUrlDeRetour), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de la validation du certificat SSL {0} sur le serveur {1}. Veuillez vérifier que le certificat est correctement configuré.
    /// </summary>
    public static string rs_ErreurValidationCertificatSSL0
    {
        // {0} is the certificate and {1} is the server.
        get { return GetRessource(nameof(rs_ErreurValidationCertificatSSL0), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur programme 'Variation' différence non géré
    /// </summary>
    public static string rs_ErreurVariationDifference
    {
        get { return GetRessource(nameof(rs_ErreurVariationDifference), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Certains des logins utilisateurs suivants ne sont pas valides et ne seront donc pas importés :
    /// </summary>
    public static string rs_ErreurVerificationLoginsUtilisateursAD
    {
        // This text ends with a colon. The list of rejected logins follows it. The next key does
        // the same for group names.
        get { return GetRessource(nameof(rs_ErreurVerificationLoginsUtilisateursAD), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Certains des noms de groupes suivants ne sont pas valides et ne seront donc pas importés :
    /// </summary>
    public static string rs_ErreurVerificationNomsGroupesAD
    {
        get { return GetRessource(nameof(rs_ErreurVerificationNomsGroupesAD), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de l'accès au produit.
    /// </summary>
    public static string rs_ErrorAccesProduct
    {
        get { return GetRessource(nameof(rs_ErrorAccesProduct), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Le numéro de la centrale de sécurité n'est pas défini.
    /// </summary>
    public static string rs_ErrorCenterSecurityNumber
    {
        get { return GetRessource(nameof(rs_ErrorCenterSecurityNumber), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Vous avez ajouter la meme extension.
    /// </summary>
    public static string rs_ErrorSameProductKeys
    {
        get { return GetRessource(nameof(rs_ErrorSameProductKeys), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Vous devez selectionner un projet.
    /// </summary>
    public static string rs_ErrorSelectionProjet
    {
        get { return GetRessource(nameof(rs_ErrorSelectionProjet), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Licence dans une période indéfinie
    /// </summary>
    public static string rs_ErrorSlidingLicence
    {
        get { return GetRessource(nameof(rs_ErrorSlidingLicence), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Le tag nom &apos;{0}&apos; existe déjà.
    /// </summary>
    public static string rs_ErrorTagNameAlreadyExist
    {
        // {0} is the tag name that already exists, shown between the quotes.
        get { return GetRessource(nameof(rs_ErrorTagNameAlreadyExist), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Le tag nom est obligatoire
    /// </summary>
    public static string rs_ErrorTagNameRequired
    {
        get { return GetRessource(nameof(rs_ErrorTagNameRequired), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur lors de l'appel au webservice.
    /// </summary>
    public static string rs_ErrorWebServiceCall
    {
        get { return GetRessource(nameof(rs_ErrorWebServiceCall), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// espace
    /// </summary>
    public static string rs_Espace
    {
        // This key returns the word for "space" as a translated label, not a space character. It
        // cannot be used as a separator.
        get { return GetRessource(nameof(rs_Espace), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Espace :
    /// </summary>
    public static string rs_EspaceNom
    {
        get { return GetRessource(nameof(rs_EspaceNom), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// SharePoint Online
    /// </summary>
    public static string rs_EspaceStockageOneDrivePro
    {
        // The property name mentions OneDrivePro, but the French text is a service name that is
        // left untranslated. Languages may keep the same value.
        get { return GetRessource(nameof(rs_EspaceStockageOneDrivePro), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Espagne
    /// </summary>
    public static string rs_Espagne
    {
        get { return GetRessource(nameof(rs_Espagne), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Est issu de l'identity-provider :
    /// </summary>
    public static string rs_EstIssuIdentityProvider
    {
        get { return GetRessource(nameof(rs_EstIssuIdentityProvider), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Est renseigné
    /// </summary>
    public static string rs_EstRenseigne
    {
        get { return GetRessource(nameof(rs_EstRenseigne), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Et
    /// </summary>
    public static string rs_Et
    {
        get { return GetRessource(nameof(rs_Et), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etape
    /// </summary>
    public static string rs_Etape
    {
        get { return GetRessource(nameof(rs_Etape), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etat :
    /// </summary>
    public static string rs_Etat
    {
        get { return GetRessource(nameof(rs_Etat), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etat de mise en forme
    /// </summary>
    public static string rs_EtatMiseEnForme
    {
        get { return GetRessource(nameof(rs_EtatMiseEnForme), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etats-Unis
    /// </summary>
    public static string rs_EtatsUnis
    {
        get { return GetRessource(nameof(rs_EtatsUnis), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sur de vouloir supprimer la clé &apos;{0}&apos; ?
    /// </summary>
    public static string rs_EtesVousSurDeVouloirSupprimerLaCle
    {
        // This confirmation takes {0}, the key to be deleted.
        get { return GetRessource(nameof(rs_EtesVousSurDeVouloirSupprimerLaCle), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sur de vouloir supprimer le compte de connexion {0} ?
    /// </summary>
    public static string rs_EtesVousSurDeVouloirSupprimerLeCompteX
    {
        get { return GetRessource(nameof(rs_EtesVousSurDeVouloirSupprimerLeCompteX), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sur de vouloir supprimer les clés sélectionnées ?
    /// </summary>
    public static string rs_EtesVousSurDeVouloirSupprimerLesCleSelectionned
    {
        get { return GetRessource(nameof(rs_EtesVousSurDeVouloirSupprimerLesCleSelectionned), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sur de vouloir supprimer la requête '{0}' ?
    /// </summary>
    public static string rs_EtesVousSurDeVouloirSupprimerRequeteX
    {
        get { return GetRessource(nameof(rs_EtesVousSurDeVouloirSupprimerRequeteX), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sur de vouloir vous déconnecter ?
    /// </summary>
    public static string rs_EtesVousSurdeVouloirVousDeconnecter
    {
        get { return GetRessource(nameof(rs_EtesVousSurdeVouloirVousDeconnecter), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sur de vouloir effectuer une opération avec un temps de traitement estimé supérieur à 30 secondes ?
    /// </summary>
    public static string rs_EtesVousSurOperationLenteREST
    {
        // The duration in this text is part of the wording. It is not a parameter, so changing the
        // threshold used by the code does not update the message.
        get { return GetRessource(nameof(rs_EtesVousSurOperationLenteREST), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes vous sur de vouloir regénérer les IDs du projet ?
    /// </summary>
    public static string rs_EtesVousSurRegenIDsProjet
    {
        get { return GetRessource(nameof(rs_EtesVousSurRegenIDsProjet), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sur de vouloir supprimer l'utilisateur '{0}' ?
    /// </summary>
    public static string rs_EtesVousSurVouloirSupprimerGroupeX
    {
        // The text is read through the key name, so what is displayed depends on the resource
        // entry, whatever the property name suggests.
        get { return GetRessource(nameof(rs_EtesVousSurVouloirSupprimerGroupeX), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sur de vouloir supprimer les extensions sélectionnées ?
    /// </summary>
    public static string rs_EtesVousSurVouloirSupprimerLesExtensionsSelectionnees
    {
        get { return GetRessource(nameof(rs_EtesVousSurVouloirSupprimerLesExtensionsSelectionnees), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sur de vouloir supprimer le nom de la programmation '{0}' ?
    /// </summary>
    public static string rs_EtesVousSurVouloirSupprimerProgrammationX
    {
        get { return GetRessource(nameof(rs_EtesVousSurVouloirSupprimerProgrammationX), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sur de vouloir supprimer l'utilisateur inactif '{0}' ?
    /// </summary>
    public static string rs_EtesVousSurVouloirSupprimerUtilisateurInactif
    {
        get { return GetRessource(nameof(rs_EtesVousSurVouloirSupprimerUtilisateurInactif), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sûr de vouloir supprimer tous les utilisateurs inactifs du répertoire '{0}' ?
    /// </summary>
    public static string rs_EtesVousSurVouloirSupprimerUtilisateursADInactifs
    {
        get { return GetRessource(nameof(rs_EtesVousSurVouloirSupprimerUtilisateursADInactifs), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sur de vouloir supprimer l'utilisateur '{0}' ?
    /// </summary>
    public static string rs_EtesVousSurVouloirSupprimerUtilisateurX
    {
        get { return GetRessource(nameof(rs_EtesVousSurVouloirSupprimerUtilisateurX), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sur de vouloir supprimer {0} groupe(s) sélectionnés ?
    /// </summary>
    public static string rs_EtesVousSurVouloirSupprimerXGroupesSelectionned
    {
        // {0} is a count of groups. The "(s)" lets one wording cover both singular and plural. The
        // next key does the same for users.
        get { return GetRessource(nameof(rs_EtesVousSurVouloirSupprimerXGroupesSelectionned), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sur de vouloir supprimer {0} utilisteur(s) sélectionnés ?
    /// </summary>
    public static string rs_EtesVousSurVouloirSupprimerXUtilisateursSelectionned
    {
        get { return GetRessource(nameof(rs_EtesVousSurVouloirSupprimerXUtilisateursSelectionned), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes-vous sur de vouloir supprimer les licences sélectionnées ?
    /// </summary>
    public static string rs_EtesVousSurVouloirSupprmierLesLicencesSelectionnes
    {
        get { return GetRessource(nameof(rs_EtesVousSurVouloirSupprmierLesLicencesSelectionnes), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etes vous vouloir surcharger l&apos;ancien format par défaut
    /// </summary>
    public static string rs_EtesVousVouloirSurchargerFormatDefaut
    {
        get { return GetRessource(nameof(rs_EtesVousVouloirSurchargerFormatDefaut), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etiquettes :
    /// </summary>
    public static string rs_Etiquettes
    {
        get { return GetRessource(nameof(rs_Etiquettes), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etiquettes fixes :
    /// </summary>
    public static string rs_EtiquettesFixes
    {
        get { return GetRessource(nameof(rs_EtiquettesFixes), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL
    /// </summary>
    public static string rs_ETL
    {
        get { return GetRessource(nameof(rs_ETL), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL {0} en cours
    /// </summary>
    public static string rs_ETL0EnCours
    {
        // {0} is the ETL. rs_ETLEnCoursVeuillezAttendre takes the same single argument.
        get { return GetRessource(nameof(rs_ETL0EnCours), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// L&apos;ETL {0} est introuvable.
    /// </summary>
    public static string rs_ETL0Introuvable
    {
        get { return GetRessource(nameof(rs_ETL0Introuvable), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Afficher le nombre de lignes ajoutées
    /// </summary>
    public static string rs_ETLAfficherNombreDeLignesAjoutees
    {
        get { return GetRessource(nameof(rs_ETLAfficherNombreDeLignesAjoutees), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Afficher le nombre de lignes modifiées
    /// </summary>
    public static string rs_ETLAfficherNombreDeLignesModifiees
    {
        get { return GetRessource(nameof(rs_ETLAfficherNombreDeLignesModifiees), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Afficher le nombre de lignes supprimées
    /// </summary>
    public static string rs_ETLAfficherNombreDeLignesSupprimees
    {
        get { return GetRessource(nameof(rs_ETLAfficherNombreDeLignesSupprimees), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL annulé !
    /// </summary>
    public static string rs_ETLAnnuled
    {
        get { return GetRessource(nameof(rs_ETLAnnuled), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL annulé par {0} sur le projet {1} produit {2}
    /// </summary>
    public static string rs_ETLAnnuledParXSurProjetYProduitZ
    {
        // The status texts built as "…ParXSurProjetYProduitZ" all take {0} the user, {1} the
        // project and {2} the product, in that order.
        get { return GetRessource(nameof(rs_ETLAnnuledParXSurProjetYProduitZ), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL en attente
    /// </summary>
    public static string rs_EtlEnAttente
    {
        get { return GetRessource(nameof(rs_EtlEnAttente), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL en cours
    /// </summary>
    public static string rs_ETLEnCours
    {
        get { return GetRessource(nameof(rs_ETLEnCours), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL en cours par {0}
    /// </summary>
    public static string rs_EtlEnCoursPar
    {
        get { return GetRessource(nameof(rs_EtlEnCoursPar), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Ce report est utilisé par une ETL qui est déjà en cours d&apos;exécution.
    /// Souhaitez-vous quand même exécuter cette mise à jour de report ?
    /// </summary>
    public static string rs_ETLEnCoursSouhaitezVousReportVide
    {
        // This text is the same as rs_ExecuterReportVide, but it is a separate key, so the two can
        // be translated differently.
        get { return GetRessource(nameof(rs_ETLEnCoursSouhaitezVousReportVide), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL {0} en cours. Veuillez attendre sa fin.
    /// </summary>
    public static string rs_ETLEnCoursVeuillezAttendre
    {
        get { return GetRessource(nameof(rs_ETLEnCoursVeuillezAttendre), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL déjà en cours d&apos;exécution ! Faites un F5 et relancer.
    /// </summary>
    public static string rs_ETLEnCoursVeuillezRelancer
    {
        get { return GetRessource(nameof(rs_ETLEnCoursVeuillezRelancer), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL {0} exécuté avec succès à {1}.
    /// </summary>
    public static string rs_ETLExecuteAvecSuccesLeXaY
    {
        // {0} is the ETL and {1} is the time. The time is formatted by the caller before it is
        // passed in.
        get { return GetRessource(nameof(rs_ETLExecuteAvecSuccesLeXaY), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL lancé par {0} avec le projet {1} produit {2}
    /// </summary>
    public static string rs_ETLLancedParXSurProjetYProduitZ
    {
        get { return GetRessource(nameof(rs_ETLLancedParXSurProjetYProduitZ), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL(modèle utiliant la fonction)
    /// </summary>
    public static string rs_ETLModeleUtilisant
    {
        get { return GetRessource(nameof(rs_ETLModeleUtilisant), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL en pause par {0} avec le projet {1} produit {2}
    /// </summary>
    public static string rs_ETLPausedParXSurProjetYProduitZ
    {
        get { return GetRessource(nameof(rs_ETLPausedParXSurProjetYProduitZ), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Projet :
    /// </summary>
    public static string rs_ETLProjet
    {
        get { return GetRessource(nameof(rs_ETLProjet), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Provenant de l&apos;extension '{0}'
    /// </summary>
    public static string rs_ETLProvenantDeLExtension0
    {
        get { return GetRessource(nameof(rs_ETLProvenantDeLExtension0), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL repris par {0} sur le projet {1} produit {2}
    /// </summary>
    public static string rs_ETLReprisParXSurProjetYProduitZ
    {
        get { return GetRessource(nameof(rs_ETLReprisParXSurProjetYProduitZ), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Etape(s) ETL non trouvé(s)
    /// </summary>
    public static string rs_ETLsNonTrouved
    {
        get { return GetRessource(nameof(rs_ETLsNonTrouved), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL réussi mais aucune donnée
    /// </summary>
    public static string rs_ETLSuccesMaisAucunResultat
    {
        get { return GetRessource(nameof(rs_ETLSuccesMaisAucunResultat), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL en file d&apos;attente
    /// </summary>
    public static string rs_ETLSurOrdre
    {
        get { return GetRessource(nameof(rs_ETLSurOrdre), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL terminé !
    /// </summary>
    public static string rs_ETLTermined
    {
        get { return GetRessource(nameof(rs_ETLTermined), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// ETL terminé par {0} sur le projet {1} produit {2}
    /// </summary>
    public static string rs_ETLTerminedParXSurProjetYProduitZ
    {
        get { return GetRessource(nameof(rs_ETLTerminedParXSurProjetYProduitZ), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Identifiant d&apos;ETL {0} non trouvé.
    /// </summary>
    public static string rs_ETLXPasRetrouvé
    {
        // The property name contains the non-ASCII letter "é", and nameof keeps it. The resource
        // key must contain the same character for the lookup to match.
        get { return GetRessource(nameof(rs_ETLXPasRetrouvé), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Evaluation en cours, veuillez patienter
    /// </summary>
    public static string rs_EvaluationMsg
    {
        get { return GetRessource(nameof(rs_EvaluationMsg), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Evaluation en cours
    /// </summary>
    public static string rs_EvaluationRunning
    {
        get { return GetRessource(nameof(rs_EvaluationRunning), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Evaluation terminé.
    /// </summary>
    public static string rs_EvaluationTerminated
    {
        get { return GetRessource(nameof(rs_EvaluationTerminated), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Evaluation terminé, voulez-vous la sauvegarder en base ?
    /// </summary>
    public static string rs_EvaluationTermineMsg
    {
        get { return GetRessource(nameof(rs_EvaluationTermineMsg), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Excel
    /// </summary>
    public static string rs_Excel
    {
        get { return GetRessource(nameof(rs_Excel), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Erreur ou Excel n&apos;est pas installé.
    /// </summary>
    public static string rs_ExcelPasInstalled
    {
        get { return GetRessource(nameof(rs_ExcelPasInstalled), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Détails de l&apos;exception
    /// </summary>
    public static string rs_ExceptionDetails
    {
        get { return GetRessource(nameof(rs_ExceptionDetails), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exécuter
    /// </summary>
    public static string rs_Executer
    {
        get { return GetRessource(nameof(rs_Executer), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exécuter l&apos;ETL
    /// </summary>
    public static string rs_ExecuterETL
    {
        get { return GetRessource(nameof(rs_ExecuterETL), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exécuter l&apos;expédition
    /// </summary>
    public static string rs_ExecuterExpedition
    {
        get { return GetRessource(nameof(rs_ExecuterExpedition), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Ce report est utilisé par une ETL qui est déjà en cours d&apos;exécution.
    /// Souhaitez-vous quand même exécuter cette mise à jour de report ?
    /// </summary>
    public static string rs_ExecuterReportVide
    {
        get { return GetRessource(nameof(rs_ExecuterReportVide), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exécuter sur ordre
    /// </summary>
    public static string rs_ExecuterSurOrdre
    {
        get { return GetRessource(nameof(rs_ExecuterSurOrdre), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exécution de votre report en cours ...
    /// </summary>
    public static string rs_ExecutionDeVotreReport
    {
        get { return GetRessource(nameof(rs_ExecutionDeVotreReport), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exécution du {0} effacé avec succés ...
    /// </summary>
    public static string rs_ExecutionDuAEffaceAvecSucces
    {
        // {0} names what was cleared.
        get { return GetRessource(nameof(rs_ExecutionDuAEffaceAvecSucces), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exécution du report en cours ...
    /// </summary>
    public static string rs_ExecutionDuReportEnCours
    {
        get { return GetRessource(nameof(rs_ExecutionDuReportEnCours), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exécution ETL en parallèle
    /// </summary>
    public static string rs_ExecutionETLParallele
    {
        get { return GetRessource(nameof(rs_ExecutionETLParallele), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// nouvelle condition. Exécution de la requête.
    /// </summary>
    public static string rs_ExecutionNouvelleCondition
    {
        get { return GetRessource(nameof(rs_ExecutionNouvelleCondition), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Première nouvelle condition. Exécution de la requête.
    /// </summary>
    public static string rs_ExecutionPremiereNouvelleCondition
    {
        get { return GetRessource(nameof(rs_ExecutionPremiereNouvelleCondition), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exécution du report en erreur, merci de rééssayer dans quelques instant. Cause : {0}
    /// </summary>
    public static string rs_ExecutionReportFailed
    {
        // {0} receives the cause of the failure.
        get { return GetRessource(nameof(rs_ExecutionReportFailed), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// deuxième condition. Exécution de la requête.
    /// </summary>
    public static string rs_ExecutionSecondeNouvelleCondition
    {
        get { return GetRessource(nameof(rs_ExecutionSecondeNouvelleCondition), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exécutions en cours :
    /// </summary>
    public static string rs_ExecutionsEnCours
    {
        get { return GetRessource(nameof(rs_ExecutionsEnCours), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// exemple Affichage Pourcentage Réalisé Rapport Objectif
    /// </summary>
    public static string rs_ExempleAffichagePourcentageRealiseRapportObjectif
    {
        get { return GetRessource(nameof(rs_ExempleAffichagePourcentageRealiseRapportObjectif), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// exemple booléen
    /// </summary>
    public static string rs_ExempleBooleen
    {
        get { return GetRessource(nameof(rs_ExempleBooleen), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// exemple groupe
    /// </summary>
    public static string rs_ExempleGroupe
    {
        get { return GetRessource(nameof(rs_ExempleGroupe), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// exemple mail
    /// </summary>
    public static string rs_ExempleMail
    {
        get { return GetRessource(nameof(rs_ExempleMail), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// exemple chaîne de caractères
    /// </summary>
    public static string rs_ExempleString
    {
        get { return GetRessource(nameof(rs_ExempleString), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// exemple chaîne de caractères (attributs)
    /// </summary>
    public static string rs_ExempleStringAttibuts
    {
        get { return GetRessource(nameof(rs_ExempleStringAttibuts), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expéditeur :
    /// </summary>
    public static string rs_Expediteur
    {
        get { return GetRessource(nameof(rs_Expediteur), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expéditeur de la diffusion :
    /// </summary>
    public static string rs_ExpediteurDiffusion
    {
        get { return GetRessource(nameof(rs_ExpediteurDiffusion), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expéditeur du mail invalide.
    /// </summary>
    public static string rs_ExpediteurInvalide
    {
        get { return GetRessource(nameof(rs_ExpediteurInvalide), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expéditeur par défaut :
    /// </summary>
    public static string rs_ExpediteurParDefaut
    {
        get { return GetRessource(nameof(rs_ExpediteurParDefaut), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expédition
    /// </summary>
    public static string rs_Expedition
    {
        get { return GetRessource(nameof(rs_Expedition), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expedition annulée par {0} sur le projet {1} produit {2}
    /// </summary>
    public static string rs_ExpeditionAnnuledParXSurProjetYProduitZ
    {
        // The Expedition status texts follow the ETL pattern: {0} the user, {1} the project, {2}
        // the product.
        get { return GetRessource(nameof(rs_ExpeditionAnnuledParXSurProjetYProduitZ), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expédition en cours par {0}
    /// </summary>
    public static string rs_ExpeditionEnCours
    {
        get { return GetRessource(nameof(rs_ExpeditionEnCours), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expédition lancée par {0} avec le projet {1} produit {2}
    /// </summary>
    public static string rs_ExpeditionLancedParXSurProjetYProduitZ
    {
        get { return GetRessource(nameof(rs_ExpeditionLancedParXSurProjetYProduitZ), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expedition en pause par {0} sur le projet {1} produit {2}
    /// </summary>
    public static string rs_ExpeditionPausedParXSurProjetYProduitZ
    {
        get { return GetRessource(nameof(rs_ExpeditionPausedParXSurProjetYProduitZ), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expedition reprise par {0} sur le projet {1} produit {2}
    /// </summary>
    public static string rs_ExpeditionRepriseParXSurProjetYProduitZ
    {
        get { return GetRessource(nameof(rs_ExpeditionRepriseParXSurProjetYProduitZ), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expédition en file d&apos;attente
    /// </summary>
    public static string rs_ExpeditionSurOrdre
    {
        get { return GetRessource(nameof(rs_ExpeditionSurOrdre), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expedition terminé par {0} sur le projet {1} produit {2}
    /// </summary>
    public static string rs_ExpeditionTerminedParXSurProjetYProduitZ
    {
        get { return GetRessource(nameof(rs_ExpeditionTerminedParXSurProjetYProduitZ), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Identifiant {0} non trouvé.
    /// </summary>
    public static string rs_ExpeditionXPasRetrouve
    {
        get { return GetRessource(nameof(rs_ExpeditionXPasRetrouve), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expirée !
    /// </summary>
    public static string rs_Expiree
    {
        get { return GetRessource(nameof(rs_Expiree), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expire le {0}
    /// </summary>
    public static string rs_ExpireLeX
    {
        // {0} is the expiry date, already formatted by the caller for the current culture.
        get { return GetRessource(nameof(rs_ExpireLeX), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Explorateur
    /// </summary>
    public static string rs_Explorateur
    {
        get { return GetRessource(nameof(rs_Explorateur), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Explorateur de données
    /// </summary>
    public static string rs_ExplorateurDeDonnees
    {
        get { return GetRessource(nameof(rs_ExplorateurDeDonnees), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Export
    /// </summary>
    public static string rs_Export
    {
        get { return GetRessource(nameof(rs_Export), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter les attributs des groupes dans le fichier
    /// </summary>
    public static string rs_ExportAttributsGroupes
    {
        get { return GetRessource(nameof(rs_ExportAttributsGroupes), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter les attributs des utilisateurs dans le fichier
    /// </summary>
    public static string rs_ExportAttributsUtilisateurs
    {
        get { return GetRessource(nameof(rs_ExportAttributsUtilisateurs), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Export des informations de contacts réussi dans le fichier {0} !
    /// </summary>
    public static string rs_ExportContactInfo
    {
        // {0} is the path or name of the file that was written.
        get { return GetRessource(nameof(rs_ExportContactInfo), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// L&apos;export de données n&apos;est pas disponible en version SR5.Express.
    /// </summary>
    public static string rs_ExportDisponibleEditionSupp
    {
        // The edition name inside the text is literal wording, not a parameter.
        get { return GetRessource(nameof(rs_ExportDisponibleEditionSupp), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Export doit avoir un projet d&apos;enregistré !
    /// </summary>
    public static string rs_ExportDoitAvoirProjetEnregistred
    {
        get { return GetRessource(nameof(rs_ExportDoitAvoirProjetEnregistred), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Export en cours...
    /// </summary>
    public static string rs_ExportEnCours
    {
        get { return GetRessource(nameof(rs_ExportEnCours), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter
    /// </summary>
    public static string rs_Exporter
    {
        get { return GetRessource(nameof(rs_Exporter), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter les attributs des utilisateurs dans le fichier CSV
    /// </summary>
    public static string rs_ExporterAttributsDansFichierCsv
    {
        get { return GetRessource(nameof(rs_ExporterAttributsDansFichierCsv), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter &apos;{0}&apos; dans le fichier '{1}'
    /// </summary>
    public static string rs_ExporterDansFichier
    {
        // {0} is what is being exported and {1} is the target file.
        get { return GetRessource(nameof(rs_ExporterDansFichier), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter les groupes Active Directory dans le fichier CSV
    /// </summary>
    public static string rs_ExporterGroupesAdFichierCsv
    {
        get { return GetRessource(nameof(rs_ExporterGroupesAdFichierCsv), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter les groupes IdP dans le fichier CSV
    /// </summary>
    public static string rs_ExporterGroupesIdPFichierCsv
    {
        get { return GetRessource(nameof(rs_ExporterGroupesIdPFichierCsv), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter les paramètres des connexions
    /// </summary>
    public static string rs_ExporterParamsConnexions
    {
        get { return GetRessource(nameof(rs_ExporterParamsConnexions), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter la traduction des modèles
    /// </summary>
    public static string rs_ExporterTradModele
    {
        get { return GetRessource(nameof(rs_ExporterTradModele), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter les utilisateurs dans le fichier CSV
    /// </summary>
    public static string rs_ExporterUtilisateursFichierCsv
    {
        get { return GetRessource(nameof(rs_ExporterUtilisateursFichierCsv), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter les utilisateurs et les groupes dans le fichier CSV
    /// </summary>
    public static string rs_ExporterUtilisateursGroupesDansFichierCsv
    {
        get { return GetRessource(nameof(rs_ExporterUtilisateursGroupesDansFichierCsv), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// export annulé ou en erreur : voir export.log
    /// </summary>
    public static string rs_ExportFailed
    {
        // The log file name is part of the text. Translations should leave it as it is so that
        // users can find the file.
        get { return GetRessource(nameof(rs_ExportFailed), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter les groupes et les utilisateurs dans le fichier
    /// </summary>
    public static string rs_ExportGroupesUtilisateurs
    {
        get { return GetRessource(nameof(rs_ExportGroupesUtilisateurs), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Impossible de lancer un export en diffusion quand le choix du fichier est distant. Choisissez un autre fichier d&apos;export.
    /// </summary>
    public static string rs_ExportImpossibleDeDiffusionAvecFichierDistant
    {
        get { return GetRessource(nameof(rs_ExportImpossibleDeDiffusionAvecFichierDistant), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter les licences des groupes AD
    /// </summary>
    public static string rs_ExportLicencesGroupesAd
    {
        get { return GetRessource(nameof(rs_ExportLicencesGroupesAd), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter les licences des utilisateurs
    /// </summary>
    public static string rs_ExportLicencesUtilisateurs
    {
        get { return GetRessource(nameof(rs_ExportLicencesUtilisateurs), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Export impossible car le modèle est verrouillé. Le verrouillage ne peut être modifié que par un administrateur.
    /// </summary>
    public static string rs_ExportModeleVerouilledInterdit
    {
        get { return GetRessource(nameof(rs_ExportModeleVerouilledInterdit), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Mon système
    /// </summary>
    public static string rs_ExportMySystem
    {
        get { return GetRessource(nameof(rs_ExportMySystem), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Export OK !
    /// </summary>
    public static string rs_ExportOk
    {
        get { return GetRessource(nameof(rs_ExportOk), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Export Impossible.
    /// Une condition force le redimensionnement des colonnes au niveau de chaque ligne .
    /// Le Powerpoint utilisé pour l'export ne prenant en compte qu'un seul état de colonnes,
    /// l'export est de ce fait impossible.
    /// </summary>
    public static string rs_ExportRedimDansPowerpoint
    {
        // This text spans several lines in the summary. Only the resource entry decides the line
        // breaks that are actually displayed.
        get { return GetRessource(nameof(rs_ExportRedimDansPowerpoint), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Export interdit car au moins une extension du modèle est sous licence commerciale expirée
    /// </summary>
    public static string rs_ExportSousLicenceCommericale
    {
        get { return GetRessource(nameof(rs_ExportSousLicenceCommericale), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Export avec succés !
    /// </summary>
    public static string rs_ExportSuccess
    {
        get { return GetRessource(nameof(rs_ExportSuccess), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Export terminé !
    /// </summary>
    public static string rs_ExportTermined
    {
        get { return GetRessource(nameof(rs_ExportTermined), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Export terminé voulez-vous ouvrir le document généré ?
    /// </summary>
    public static string rs_ExportTerminedVoulezVousOuvrir
    {
        get { return GetRessource(nameof(rs_ExportTerminedVoulezVousOuvrir), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Export :
    /// </summary>
    public static string rs_ExportTypeInfo
    {
        get { return GetRessource(nameof(rs_ExportTypeInfo), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exporter les utilisateurs du projet
    /// </summary>
    public static string rs_ExportUtilisateursProjet
    {
        get { return GetRessource(nameof(rs_ExportUtilisateursProjet), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Exposant
    /// </summary>
    public static string rs_Exposant
    {
        get { return GetRessource(nameof(rs_Exposant), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Expression
    /// </summary>
    public static string rs_Expression
    {
        get { return GetRessource(nameof(rs_Expression), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Extension
    /// </summary>
    public static string rs_Extension
    {
        get { return GetRessource(nameof(rs_Extension), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Extension &apos;{0}&apos; non trouvée, génération annulée.
    /// </summary>
    public static string rs_Extension0Trouved
    {
        // {0} is the extension name, shown between the quotes.
        get { return GetRessource(nameof(rs_Extension0Trouved), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Extension d&apos;image
    /// </summary>
    public static string rs_ExtensionImage
    {
        get { return GetRessource(nameof(rs_ExtensionImage), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// L&apos;extension est liée à une autre clé produit qui n&apos;est pas actif. Dans ce cas elle ne peut pas être activée
    /// </summary>
    public static string rs_ExtensionLieeCleProduitEstPasActive
    {
        get { return GetRessource(nameof(rs_ExtensionLieeCleProduitEstPasActive), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Votre extension locative est bientôt expirée. Contactez Quarotec pour la renouveler !
    /// </summary>
    public static string rs_ExtensionLocativeBientotExpiree
    {
        get { return GetRessource(nameof(rs_ExtensionLocativeBientotExpiree), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Votre extension locative est expirée ! Contactez Quarotec pour la renouveler !
    /// </summary>
    public static string rs_ExtensionLocativeExpiree
    {
        get { return GetRessource(nameof(rs_ExtensionLocativeExpiree), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Logo d&apos;extension
    /// </summary>
    public static string rs_ExtensionLogo
    {
        get { return GetRessource(nameof(rs_ExtensionLogo), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Extension non active
    /// </summary>
    public static string rs_ExtensionNonActive
    {
        get { return GetRessource(nameof(rs_ExtensionNonActive), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Extension non trouvée Id= {0}
    /// </summary>
    public static string rs_ExtensionNonTrouvee
    {
        // {0} is the id of the extension that was not found.
        get { return GetRessource(nameof(rs_ExtensionNonTrouvee), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Des extensions n&apos;ont pas pu être chargées !
    /// </summary>
    public static string rs_ExtensionPasReussiAEtreCharger
    {
        get { return GetRessource(nameof(rs_ExtensionPasReussiAEtreCharger), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Extensions
    /// </summary>
    public static string rs_Extensions
    {
        get { return GetRessource(nameof(rs_Extensions), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Votre extension commerciale a expiré le {0}. Contactez Quarotec pour la renouveler !
    /// </summary>
    public static string rs_ExtensionSousLicenceCommerciale
    {
        // {0} is the expiry date.
        get { return GetRessource(nameof(rs_ExtensionSousLicenceCommerciale), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Fichiers Excel (*.xls)|*.xls|All files (*.*)|*.*
    /// </summary>
    public static string rs_extensionsPossibleExcel
    {
        // This value is a file-dialog filter made of description|pattern pairs. Translations may
        // change only the descriptions. The pipes and patterns must stay in place and the number
        // of segments must stay even, or the dialog filter throws an ArgumentException.
        get { return GetRessource(nameof(rs_extensionsPossibleExcel), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Extraire
    /// </summary>
    public static string rs_Extraire
    {
        get { return GetRessource(nameof(rs_Extraire), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Extraire à partir de
    /// </summary>
    public static string rs_ExtraireAPartirDe
    {
        get { return GetRessource(nameof(rs_ExtraireAPartirDe), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Extraire à partir du caractère numéro '{0}'
    /// </summary>
    public static string rs_ExtraireAPartirDuCaractereNumero
    {
        // {0} is the character position where extraction starts.
        get { return GetRessource(nameof(rs_ExtraireAPartirDuCaractereNumero), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Extraire une chaîne de caractère
    /// </summary>
    public static string rs_ExtraireUneChaineDeCaractere
    {
        get { return GetRessource(nameof(rs_ExtraireUneChaineDeCaractere), ResourceStrings.CurrentLCID()); }
    }
    /// <summary>
    /// Félicitations vos extensions ont été activées avec succés !
    /// </summary>
    public static string rs_FelicitationsVosExtensionsOntEteActiveesAvecSucces
    {
        get { return GetRessource(nameof(rs_FelicitationsVosExtensionsOntEteActiveesAvecSucces), ResourceStrings.CurrentLCID()); }
    }
}
