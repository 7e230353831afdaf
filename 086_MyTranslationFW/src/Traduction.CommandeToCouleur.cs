/*
 * Exposes read-only static string properties. Each one forwards to GetRessource with two
 * arguments: the result of StateHolder.iih on an integer constant, and the result of
 * ResourceStrings.iir(). Every property is expression-bodied, so each read runs this chain again
 * and nothing is stored in this part of the class. C# evaluates arguments left to right, so on
 * every read iih runs first, then iir, then GetRessource with both results. Only the integer
 * constant differs from one property to the next, and the property name plays no part in the
 * lookup.
 */
namespace MyTranslation.FW
{
    public static partial class Traduction
    {

        /// <summary>
        /// These members are getters with no setter, read as Traduction.rs_Commande. Because the
        /// body follows =&gt; rather than an = initializer, the text is not fixed when the type is
        /// first used. If GetRessource or either argument call returns something different later,
        /// the next read reflects it.
        /// </summary>
        public static string rs_Commande => GetRessource(StateHolder.iih(-2147046906), ResourceStrings.iir());
        /// <summary>
        /// Renaming this property breaks its callers but leaves the text unchanged, because only
        /// the constant -2147046896 feeds the lookup. Editing the constant while keeping the name
        /// changes the text behind that name without any compile error.
        /// </summary>
        public static string rs_CommandeExecutedParXSurProjetYProduitZ => GetRessource(StateHolder.iih(-2147046896), ResourceStrings.iir());
        /// <summary>
        /// Nothing here catches exceptions, so an exception from iih, iir or GetRessource passes
        /// straight out of the getter to the caller.
        /// </summary>
        public static string rs_CommandesEnCours => GetRessource(StateHolder.iih(-2147046848), ResourceStrings.iir());
        public static string rs_CommandeTerminedParXSurProjetYProduitZ => GetRessource(StateHolder.iih(-2147046822), ResourceStrings.iir());
        public static string rs_CommencePar => GetRessource(StateHolder.iih(-2147046518), ResourceStrings.iir());
        /// <summary>
        /// Reading the same property twice runs all three calls twice. A caller that needs the text
        /// many times, for example inside a loop, can read it once into a local.
        /// </summary>
        public static string rs_Commentaire => GetRessource(StateHolder.iih(-2147046495), ResourceStrings.iir());
        /// <summary>
        /// The value from GetRessource is returned without any check, so a null or empty result
        /// reaches the caller exactly as it comes back.
        /// </summary>
        public static string rs_CommentaireReportTropGrand => GetRessource(StateHolder.iih(-2147046468), ResourceStrings.iir());
        public static string rs_CommentObtenirCleProduit => GetRessource(StateHolder.iih(-2147046440), ResourceStrings.iir());
        public static string rs_CommentObtenirCleProduitCleLicence => GetRessource(StateHolder.iih(-2147046406), ResourceStrings.iir());
        /// <summary>
        /// The constants do not follow the alphabetical order of the names. From line to line they
        /// rise from -2147046906 to -2147046406 and then fall to -2147046610 here, so a new entry's
        /// constant cannot be worked out from its neighbours.
        /// </summary>
        public static string rs_CommentObtenirCleProduitCleLicenceReponse => GetRessource(StateHolder.iih(-2147046610), ResourceStrings.iir());
        public static string rs_CommentObtenirMaCleActivation => GetRessource(StateHolder.iih(-2147046565), ResourceStrings.iir());
        public static string rs_CommentObtenirMaCleActivationReponseLibelleBouton => GetRessource(StateHolder.iih(-2147047296), ResourceStrings.iir());
        public static string rs_CommentObtenirMaCleDesactivation => GetRessource(StateHolder.iih(-2147047227), ResourceStrings.iir());
        public static string rs_CommentUtiliserMaCleDesactivation => GetRessource(StateHolder.iih(-2147047185), ResourceStrings.iir());
        public static string rs_Commerce => GetRessource(StateHolder.iih(-2147047408), ResourceStrings.iir());
        public static string rs_CommerceReparationAuto => GetRessource(StateHolder.iih(-2147047390), ResourceStrings.iir());
        public static string rs_CommuneInexistante => GetRessource(StateHolder.iih(-2147047358), ResourceStrings.iir());
        public static string rs_Compartimente => GetRessource(StateHolder.iih(-2147047322), ResourceStrings.iir());
        /// <summary>
        /// -2147047297 differs by one from -2147047296, the constant of
        /// rs_CommentObtenirMaCleActivationReponseLibelleBouton above. A one-digit slip in either
        /// would still compile, so the compiler gives no warning when a constant is mistyped.
        /// </summary>
        public static string rs_CompartimenteDoitContenirCategorieActifVisible => GetRessource(StateHolder.iih(-2147047297), ResourceStrings.iir());
        public static string rs_Compartimentes => GetRessource(StateHolder.iih(-2147046985), ResourceStrings.iir());
        public static string rs_CompatibleAvecExcel => GetRessource(StateHolder.iih(-2147046961), ResourceStrings.iir());
        public static string rs_CompatibleEnSQL => GetRessource(StateHolder.iih(-2147046942), ResourceStrings.iir());
        public static string rs_ComplementURL => GetRessource(StateHolder.iih(-2147047163), ResourceStrings.iir());
        public static string rs_ComplementURLAcceesDonnees => GetRessource(StateHolder.iih(-2147047150), ResourceStrings.iir());
        public static string rs_ComportementLoginImport => GetRessource(StateHolder.iih(-2147047106), ResourceStrings.iir());

        /// <summary>
        /// Properties can be reordered or regrouped freely. None refers to another and each carries
        /// its own constant, so an entry's position in the file has no effect on the text it
        /// returns.
        /// </summary>
        public static string rs_ComprisEntre => GetRessource(StateHolder.iih(-2147047079), ResourceStrings.iir());

        public static string rs_Comptable => GetRessource(StateHolder.iih(-2147047049), ResourceStrings.iir());
        public static string rs_Compte => GetRessource(StateHolder.iih(-2147047808), ResourceStrings.iir());
        public static string rs_Compte0Serveur1AdresseMailsDejaUtilised => GetRessource(StateHolder.iih(-2147047792), ResourceStrings.iir());
        public static string rs_CompteExtensionActive => GetRessource(StateHolder.iih(-2147047741), ResourceStrings.iir());
        public static string rs_CompteGoogleDrivePerso => GetRessource(StateHolder.iih(-2147047712), ResourceStrings.iir());
        /// <summary>
        /// A digit inside a name, as in rs_CompteIntrouvable0, is just part of the identifier. It
        /// is not passed to GetRessource and changes nothing about the lookup.
        /// </summary>
        public static string rs_CompteIntrouvable0 => GetRessource(StateHolder.iih(-2147047936), ResourceStrings.iir());
        public static string rs_CompteOneDrive => GetRessource(StateHolder.iih(-2147047900), ResourceStrings.iir());
        public static string rs_Comptes => GetRessource(StateHolder.iih(-2147047876), ResourceStrings.iir());
        public static string rs_ComptesAssociesEmail => GetRessource(StateHolder.iih(-2147047857), ResourceStrings.iir());
        public static string rs_ComptesOneDrives => GetRessource(StateHolder.iih(-2147047827), ResourceStrings.iir());
        public static string rs_CompteSystemeNotFound => GetRessource(StateHolder.iih(-2147047545), ResourceStrings.iir());
        public static string rs_Compteur => GetRessource(StateHolder.iih(-2147047516), ResourceStrings.iir());
        public static string rs_CompteXAucuneLicence => GetRessource(StateHolder.iih(-2147047498), ResourceStrings.iir());
        public static string rs_CompteXNoLicenceEmbeddedPeutPasEtreActived => GetRessource(StateHolder.iih(-2147047468), ResourceStrings.iir());
        public static string rs_Concatenation => GetRessource(StateHolder.iih(-2147047680), ResourceStrings.iir());
        public static string rs_Condition => GetRessource(StateHolder.iih(-2147047655), ResourceStrings.iir());
        public static string rs_ConditionBienParametred => GetRessource(StateHolder.iih(-2147047638), ResourceStrings.iir());
        public static string rs_ConditionContient0ElementsObsoletes => GetRessource(StateHolder.iih(-2147047595), ResourceStrings.iir());
        public static string rs_ConditionContientUnElementObsolete => GetRessource(StateHolder.iih(-2147047560), ResourceStrings.iir());
        public static string rs_ConditionIncoherente => GetRessource(StateHolder.iih(-2147048276), ResourceStrings.iir());
        public static string rs_ConditionInvalideMessenger => GetRessource(StateHolder.iih(-2147048254), ResourceStrings.iir());
        public static string rs_ConditionNumero => GetRessource(StateHolder.iih(-2147048210), ResourceStrings.iir());
        public static string rs_Conditions => GetRessource(StateHolder.iih(-2147048447), ResourceStrings.iir());
        public static string rs_ConditionsSurDiffusion => GetRessource(StateHolder.iih(-2147048419), ResourceStrings.iir());
        public static string rs_ConditionX => GetRessource(StateHolder.iih(-2147048387), ResourceStrings.iir());
        public static string rs_ConditionXNonTrouvedDansDashboardY => GetRessource(StateHolder.iih(-2147048375), ResourceStrings.iir());
        public static string rs_Configuration => GetRessource(StateHolder.iih(-2147048323), ResourceStrings.iir());
        public static string rs_ConfigurationActuelleIdentityProvider => GetRessource(StateHolder.iih(-2147048054), ResourceStrings.iir());
        public static string rs_ConfigurationDuFichierSourceX => GetRessource(StateHolder.iih(-2147048005), ResourceStrings.iir());
        /// <summary>
        /// Every constant here lies between int.MinValue (-2147483648) and zero, so each one is a
        /// valid int literal as written.
        /// </summary>
        public static string rs_ConfigurationDuMySystemTCPIPEstInvalide => GetRessource(StateHolder.iih(-2147047968), ResourceStrings.iir());
        public static string rs_ConfigurationDuProxy => GetRessource(StateHolder.iih(-2147048173), ResourceStrings.iir());
        public static string rs_ConfigurationIdentityProviderChangeeVousDevezActualiserInformationsCache => GetRessource(StateHolder.iih(-2147048143), ResourceStrings.iir());
        public static string rs_ConfigurationIncorrectOuIncomplete => GetRessource(StateHolder.iih(-2147048829), ResourceStrings.iir());
        public static string rs_ConfigurationServeurSMTP => GetRessource(StateHolder.iih(-2147048777), ResourceStrings.iir());

        public static string rs_ConfigurationSourceFichierExcel => GetRessource(StateHolder.iih(-2147048751), ResourceStrings.iir());

        public static string rs_ConfigurationSourceFichierTexte => GetRessource(StateHolder.iih(-2147048712), ResourceStrings.iir());

        public static string rs_ConfigurationSourceWebService => GetRessource(StateHolder.iih(-2147048925), ResourceStrings.iir());

        public static string rs_ConfigurationWebServiceInvalide => GetRessource(StateHolder.iih(-2147048888), ResourceStrings.iir());
        public static string rs_ConfigurerFichierSource => GetRessource(StateHolder.iih(-2147048845), ResourceStrings.iir());
        public static string rs_Confirmation => GetRessource(StateHolder.iih(-2147048558), ResourceStrings.iir());
        public static string rs_ConfirmationDeplacerLeDossier_0_ALaRacineDuProjet => GetRessource(StateHolder.iih(-2147048536), ResourceStrings.iir());
        public static string rs_ConfirmationDeplacerLeDossier_0_DansLeDossier_1 => GetRessource(StateHolder.iih(-2147048467), ResourceStrings.iir());
        public static string rs_ConfirmationDImport => GetRessource(StateHolder.iih(-2147048668), ResourceStrings.iir());
        public static string rs_ConfirmationPasswordInvalide => GetRessource(StateHolder.iih(-2147048645), ResourceStrings.iir());
        /// <summary>
        /// C# identifiers are case-sensitive, so callers must write
        /// rs_confirmationRenomageSurcharge with its lowercase c. A capitalised spelling would name
        /// a different member.
        /// </summary>
        public static string rs_confirmationRenomageSurcharge => GetRessource(StateHolder.iih(-2147048607), ResourceStrings.iir());
        public static string rs_ConfirmationSuppressionDefinitionGlossaire => GetRessource(StateHolder.iih(-2147049330), ResourceStrings.iir());
        public static string rs_ConfirmationSuppressionElementReport => GetRessource(StateHolder.iih(-2147049286), ResourceStrings.iir());
        /// <summary>
        /// Like the entry above, rs_confirmationSuppressionSurcharge starts with a lowercase c. Its
        /// constant, -2147049240, differs from the -2147048607 of rs_confirmationRenomageSurcharge,
        /// so the two yield separate texts despite the similar names.
        /// </summary>
        public static string rs_confirmationSuppressionSurcharge => GetRessource(StateHolder.iih(-2147049240), ResourceStrings.iir());
        public static string rs_ConfirmationSwitchAPIMessenger => GetRessource(StateHolder.iih(-2147049454), ResourceStrings.iir());
        public static string rs_ConfirmationValidationProprieteIfAvertissement => GetRessource(StateHolder.iih(-2147049414), ResourceStrings.iir());
        public static string rs_ConfirmationVoirValeurFiltre => GetRessource(StateHolder.iih(-2147049358), ResourceStrings.iir());
        public static string rs_ConfirmDeleteDocument => GetRessource(StateHolder.iih(-2147049064), ResourceStrings.iir());
        public static string rs_ConfirmDeleteFolder => GetRessource(StateHolder.iih(-2147049031), ResourceStrings.iir());
        public static string rs_ConfirmDeleteTag => GetRessource(StateHolder.iih(-2147048996), ResourceStrings.iir());
        public static string rs_ConfirmerSuppression => GetRessource(StateHolder.iih(-2147048970), ResourceStrings.iir());
        public static string rs_ConfirmerSuppressionDesTri => GetRessource(StateHolder.iih(-2147049196), ResourceStrings.iir());
        public static string rs_ConfirmerSuppressionDuChamp => GetRessource(StateHolder.iih(-2147049168), ResourceStrings.iir());
        public static string rs_ConfirmezVousLeLancementDeLImport => GetRessource(StateHolder.iih(-2147049121), ResourceStrings.iir());
        /// <summary>
        /// -2147049856 is one away from the -2147049857 of rs_ConnexionA a few lines below.
        /// Swapping these two constants would compile and would silently exchange the texts of the
        /// two properties.
        /// </summary>
        public static string rs_Connecte => GetRessource(StateHolder.iih(-2147049856), ResourceStrings.iir());
        public static string rs_Connecteur => GetRessource(StateHolder.iih(-2147049838), ResourceStrings.iir());
        public static string rs_Connecteurs => GetRessource(StateHolder.iih(-2147049810), ResourceStrings.iir());
        public static string rs_ConnectezVous => GetRessource(StateHolder.iih(-2147049787), ResourceStrings.iir());
        public static string rs_ConnectezVousAuProjet => GetRessource(StateHolder.iih(-2147049774), ResourceStrings.iir());
        public static string rs_ConnectionAministrationSystemeUnSeulAcces => GetRessource(StateHolder.iih(-2147049741), ResourceStrings.iir());
        public static string rs_Connexion => GetRessource(StateHolder.iih(-2147049940), ResourceStrings.iir());
        public static string rs_Connexion0Invalide => GetRessource(StateHolder.iih(-2147049927), ResourceStrings.iir());
        public static string rs_Connexion0PossedeZeroBDD => GetRessource(StateHolder.iih(-2147049891), ResourceStrings.iir());
        public static string rs_ConnexionA => GetRessource(StateHolder.iih(-2147049857), ResourceStrings.iir());
        public static string rs_ConnexionAdNonActivee => GetRessource(StateHolder.iih(-2147049589), ResourceStrings.iir());
        public static string rs_ConnexionAServeur => GetRessource(StateHolder.iih(-2147049560), ResourceStrings.iir());
        public static string rs_ConnexionAuDomaine0xxx => GetRessource(StateHolder.iih(-2147049523), ResourceStrings.iir());
        /// <summary>
        /// rs_ConnexionAuFournisseurIdentite and rs_ConnexionFournisseurIdentite further down have
        /// close names but different constants, -2147049491 and -2147050284. Choose between them by
        /// the exact property needed, not by spelling.
        /// </summary>
        public static string rs_ConnexionAuFournisseurIdentite => GetRessource(StateHolder.iih(-2147049491), ResourceStrings.iir());
        public static string rs_ConnexionAuServeur0 => GetRessource(StateHolder.iih(-2147049707), ResourceStrings.iir());
        public static string rs_ConnexionAuServeurXAEchoue => GetRessource(StateHolder.iih(-2147049688), ResourceStrings.iir());
        public static string rs_ConnexionAzureActiveDirectory => GetRessource(StateHolder.iih(-2147049644), ResourceStrings.iir());
        public static string rs_ConnexionBDDImpossible => GetRessource(StateHolder.iih(-2147049603), ResourceStrings.iir());
        public static string rs_ConnexionDWImpossible => GetRessource(StateHolder.iih(-2147050339), ResourceStrings.iir());
        public static string rs_ConnexionEnCours => GetRessource(StateHolder.iih(-2147050318), ResourceStrings.iir());
        public static string rs_ConnexionFournisseurIdentite => GetRessource(StateHolder.iih(-2147050284), ResourceStrings.iir());
        public static string rs_ConnexionFTPImpossibleErreurLoginMdp => GetRessource(StateHolder.iih(-2147050254), ResourceStrings.iir());
        public static string rs_ConnexionFTPImpossibleErreurTimeout => GetRessource(StateHolder.iih(-2147050464), ResourceStrings.iir());
        /// <summary>
        /// rs_ConnexionIdentityProvider uses -2147050409, which differs from both
        /// fournisseur-identite entries. Properties with related names do not share a constant
        /// anywhere in this file, so each must be kept as its own member.
        /// </summary>
        public static string rs_ConnexionIdentityProvider => GetRessource(StateHolder.iih(-2147050409), ResourceStrings.iir());
        public static string rs_ConnexionInformixPlusSupporteeDetail => GetRessource(StateHolder.iih(-2147050384), ResourceStrings.iir());
        public static string rs_ConnexionInterbasePlusSupporteeDetail => GetRessource(StateHolder.iih(-2147050074), ResourceStrings.iir());
        public static string rs_ConnexionMalInitialised => GetRessource(StateHolder.iih(-2147050025), ResourceStrings.iir());
        public static string rs_ConnexionNativeAS400PlusSupporteeDetail => GetRessource(StateHolder.iih(-2147049994), ResourceStrings.iir());
        public static string rs_ConnexionNeContientPasTokenAActualiser => GetRessource(StateHolder.iih(-2147050207), ResourceStrings.iir());
        public static string rs_ConnexionNommeeImpossible => GetRessource(StateHolder.iih(-2147050159), ResourceStrings.iir());
        public static string rs_ConnexionNonDefiniVerifierEnregistrement71 => GetRessource(StateHolder.iih(-2147050126), ResourceStrings.iir());
        public static string rs_ConnexionNonGered => GetRessource(StateHolder.iih(-2147050834), ResourceStrings.iir());
        public static string rs_ConnexionNonTrouve => GetRessource(StateHolder.iih(-2147050813), ResourceStrings.iir());
        public static string rs_ConnexionODBC => GetRessource(StateHolder.iih(-2147050777), ResourceStrings.iir());
        public static string rs_ConnexionOleDB => GetRessource(StateHolder.iih(-2147050756), ResourceStrings.iir());
        public static string rs_ConnexionOracleClientPourDatawarehousePlusSupportee => GetRessource(StateHolder.iih(-2147050988), ResourceStrings.iir());
        public static string rs_ConnexionPasDW => GetRessource(StateHolder.iih(-2147050933), ResourceStrings.iir());
        public static string rs_ConnexionRealiseeAvecSucces => GetRessource(StateHolder.iih(-2147050909), ResourceStrings.iir());
        /// <summary>
        /// rs_Connexions and rs_Connexion are separate members with constants -2147050610 and
        /// -2147049940. Adding or dropping the trailing s in a caller switches to the other text
        /// rather than failing.
        /// </summary>
        public static string rs_Connexions => GetRessource(StateHolder.iih(-2147050610), ResourceStrings.iir());
        public static string rs_ConnexionsADistance => GetRessource(StateHolder.iih(-2147050598), ResourceStrings.iir());
        public static string rs_ConnexionSecuriseeServeur => GetRessource(StateHolder.iih(-2147050567), ResourceStrings.iir());
        public static string rs_ConnexionSecuriseeSSL => GetRessource(StateHolder.iih(-2147050534), ResourceStrings.iir());
        public static string rs_ConnexionServeurAccederListeProjets => GetRessource(StateHolder.iih(-2147050501), ResourceStrings.iir());
        public static string rs_ConnexionServeurAPIX => GetRessource(StateHolder.iih(-2147050706), ResourceStrings.iir());
        public static string rs_ConnexionServeurAuthentificationX => GetRessource(StateHolder.iih(-2147050676), ResourceStrings.iir());
        public static string rs_ConnexionServeurAuthentificationXImpossibleCompteY => GetRessource(StateHolder.iih(-2147050639), ResourceStrings.iir());
        public static string rs_ConnexionServeurCenterX => GetRessource(StateHolder.iih(-2147051339), ResourceStrings.iir());
        public static string rs_ConnexionServeurEnCours => GetRessource(StateHolder.iih(-2147051308), ResourceStrings.iir());
        public static string rs_ConnexionServeurImpossible => GetRessource(StateHolder.iih(-2147051273), ResourceStrings.iir());
        public static string rs_ConnexionServeurImpossibleXDepuisY => GetRessource(StateHolder.iih(-2147051501), ResourceStrings.iir());
        public static string rs_ConnexionServeurLicenceNecessaire => GetRessource(StateHolder.iih(-2147051449), ResourceStrings.iir());
        public static string rs_ConnexionServeurLicenceNecessaireAvantXJours => GetRessource(StateHolder.iih(-2147051416), ResourceStrings.iir());
        public static string rs_ConnexionServiceInterrompue => GetRessource(StateHolder.iih(-2147051098), ResourceStrings.iir());
        public static string rs_ConnexionsPlusSupporteesGeneral => GetRessource(StateHolder.iih(-2147051059), ResourceStrings.iir());
        public static string rs_ConnexionUtilisateur => GetRessource(StateHolder.iih(-2147051020), ResourceStrings.iir());
        public static string rs_ConnexionWebServiceImpossible => GetRessource(StateHolder.iih(-2147051254), ResourceStrings.iir());
        public static string rs_ConserverIndex => GetRessource(StateHolder.iih(-2147051213), ResourceStrings.iir());
        public static string rs_ConserverProportions => GetRessource(StateHolder.iih(-2147051189), ResourceStrings.iir());
        public static string rs_ConserverReponsiveDesign => GetRessource(StateHolder.iih(-2147051159), ResourceStrings.iir());
        /// <summary>
        /// rs_ConservesUnJour and rs_ConservesXJours on the next line are two independent lookups
        /// with constants -2147051893 and -2147051870. Nothing in these getters chooses between
        /// them by a count, so the caller decides which one to read.
        /// </summary>
        public static string rs_ConservesUnJour => GetRessource(StateHolder.iih(-2147051893), ResourceStrings.iir());
        public static string rs_ConservesXJours => GetRessource(StateHolder.iih(-2147051870), ResourceStrings.iir());
        public static string rs_ConsoleAdministration => GetRessource(StateHolder.iih(-2147051835), ResourceStrings.iir());
        public static string rs_ConsolidationDeReport => GetRessource(StateHolder.iih(-2147051814), ResourceStrings.iir());
        public static string rs_ConsolidationImpossibleAvecJauges => GetRessource(StateHolder.iih(-2147051781), ResourceStrings.iir());
        public static string rs_Consolider => GetRessource(StateHolder.iih(-2147051988), ResourceStrings.iir());
        public static string rs_ConsoliderAvecReportActif => GetRessource(StateHolder.iih(-2147051976), ResourceStrings.iir());
        public static string rs_ConsoliderReport => GetRessource(StateHolder.iih(-2147051931), ResourceStrings.iir());
        public static string rs_Consommation => GetRessource(StateHolder.iih(-2147051905), ResourceStrings.iir());
        public static string rs_Construction => GetRessource(StateHolder.iih(-2147051627), ResourceStrings.iir());
        public static string rs_ConsultationsMensuelles => GetRessource(StateHolder.iih(-2147051613), ResourceStrings.iir());
        public static string rs_ConsultezAideEnLigne => GetRessource(StateHolder.iih(-2147051582), ResourceStrings.iir());
        public static string rs_Contact => GetRessource(StateHolder.iih(-2147051552), ResourceStrings.iir());
        public static string rs_Contenu => GetRessource(StateHolder.iih(-2147051533), ResourceStrings.iir());
        public static string rs_ContenuWeb => GetRessource(StateHolder.iih(-2147051774), ResourceStrings.iir());
        public static string rs_Contient => GetRessource(StateHolder.iih(-2147051746), ResourceStrings.iir());
        public static string rs_Continue => GetRessource(StateHolder.iih(-2147051736), ResourceStrings.iir());
        public static string rs_ContinuerAvecMaVersion => GetRessource(StateHolder.iih(-2147051718), ResourceStrings.iir());
        public static string rs_Contour => GetRessource(StateHolder.iih(-2147051686), ResourceStrings.iir());
        public static string rs_ContourFilaire => GetRessource(StateHolder.iih(-2147051659), ResourceStrings.iir());
        public static string rs_ConversionFormuleChamp => GetRessource(StateHolder.iih(-2147052403), ResourceStrings.iir());
        public static string rs_ConvertirJointure => GetRessource(StateHolder.iih(-2147052371), ResourceStrings.iir());
        public static string rs_ConvertirLienVirtuel => GetRessource(StateHolder.iih(-2147052346), ResourceStrings.iir());
        public static string rs_ConvertirProjet => GetRessource(StateHolder.iih(-2147052316), ResourceStrings.iir());
        public static string rs_CopieInfoLicence => GetRessource(StateHolder.iih(-2147052289), ResourceStrings.iir());
        /// <summary>
        /// The getter takes no argument, so any number or name that belongs with this text must be
        /// combined with the returned string by the caller.
        /// </summary>
        public static string rs_CopiePageX => GetRessource(StateHolder.iih(-2147052527), ResourceStrings.iir());
        public static string rs_CopiePptAnnuled => GetRessource(StateHolder.iih(-2147052499), ResourceStrings.iir());
        public static string rs_CopiePptOkVousPouvezCollerSelectionDansPpt => GetRessource(StateHolder.iih(-2147052476), ResourceStrings.iir());
        public static string rs_Copier => GetRessource(StateHolder.iih(-2147052432), ResourceStrings.iir());
        public static string rs_CopierCleDesactivation => GetRessource(StateHolder.iih(-2147052160), ResourceStrings.iir());
        public static string rs_CopierCleEmailAdressServiceAdministratifPrestataireMisePlaceXSeinVotreEntreprise => GetRessource(StateHolder.iih(-2147052128), ResourceStrings.iir());
        public static string rs_CopierCleEnregistrement => GetRessource(StateHolder.iih(-2147052038), ResourceStrings.iir());
        public static string rs_CopierFormat => GetRessource(StateHolder.iih(-2147052251), ResourceStrings.iir());
        public static string rs_CopierInfosDansPressePapier => GetRessource(StateHolder.iih(-2147052237), ResourceStrings.iir());
        public static string rs_CopierNomCompletDansPressePapier => GetRessource(StateHolder.iih(-2147052194), ResourceStrings.iir());
        public static string rs_CopierPourPowerpoint => GetRessource(StateHolder.iih(-2147052928), ResourceStrings.iir());
        public static string rs_CopierPourWord => GetRessource(StateHolder.iih(-2147052890), ResourceStrings.iir());
        public static string rs_CopierSelectionDansPressePapier => GetRessource(StateHolder.iih(-2147052866), ResourceStrings.iir());
        public static string rs_CopieWordOkVousPouvezCollerSelectionDansWord => GetRessource(StateHolder.iih(-2147052831), ResourceStrings.iir());
        /// <summary>
        /// rs_copyClipBoard starts in lowercase after the prefix, unlike most entries. Callers must
        /// use this exact casing.
        /// </summary>
        public static string rs_copyClipBoard => GetRessource(StateHolder.iih(-2147053025), ResourceStrings.iir());
        public static string rs_CoreeDuSud => GetRessource(StateHolder.iih(-2147053004), ResourceStrings.iir());
        public static string rs_CorpsEmailDeTest => GetRessource(StateHolder.iih(-2147052992), ResourceStrings.iir());
        public static string rs_CorpsEstVide => GetRessource(StateHolder.iih(-2147052966), ResourceStrings.iir());
        public static string rs_CorresPeutPasEtreModifieeCarUtiliseParX => GetRessource(StateHolder.iih(-2147052944), ResourceStrings.iir());
        public static string rs_Correspondance => GetRessource(StateHolder.iih(-2147052637), ResourceStrings.iir());
        public static string rs_CorrespondanceChampsEntreReports => GetRessource(StateHolder.iih(-2147052613), ResourceStrings.iir());
        public static string rs_Correspondances => GetRessource(StateHolder.iih(-2147052563), ResourceStrings.iir());
        public static string rs_ZalralinIvoire => GetRessource(StateHolder.iih(-2147052796), ResourceStrings.iir());
        public static string rs_Couleur => GetRessource(StateHolder.iih(-2147052784), ResourceStrings.iir());
        public static string rs_Couleur0Complementaires => GetRessource(StateHolder.iih(-2147052765), ResourceStrings.iir());
        /// <summary>
        /// rs_Couleur0DeLaPalette (-2147052734) and rs_CouleurDeLaPalette further down
        /// (-2147053505) are distinct lookups. Removing the 0 from a caller's reference switches to
        /// the other property, and the code still compiles.
        /// </summary>
        public static string rs_Couleur0DeLaPalette => GetRessource(StateHolder.iih(-2147052734), ResourceStrings.iir());
        public static string rs_Couleur0DeLaTendance => GetRessource(StateHolder.iih(-2147052703), ResourceStrings.iir());
        public static string rs_CouleurAffichage => GetRessource(StateHolder.iih(-2147053433), ResourceStrings.iir());
        public static string rs_CouleurBaisse => GetRessource(StateHolder.iih(-2147053415), ResourceStrings.iir());
        public static string rs_CouleurBordure => GetRessource(StateHolder.iih(-2147053386), ResourceStrings.iir());
        public static string rs_CouleurBoutonDAction => GetRessource(StateHolder.iih(-2147053362), ResourceStrings.iir());
        public static string rs_CouleurComplementaire => GetRessource(StateHolder.iih(-2147053332), ResourceStrings.iir());
        public static string rs_CouleurDeBordures => GetRessource(StateHolder.iih(-2147053555), ResourceStrings.iir());
        public static string rs_CouleurDeFond => GetRessource(StateHolder.iih(-2147053530), ResourceStrings.iir());
        public static string rs_CouleurDeLaPalette => GetRessource(StateHolder.iih(-2147053505), ResourceStrings.iir());
        public static string rs_CouleurDeLaTendance => GetRessource(StateHolder.iih(-2147053485), ResourceStrings.iir());
        /// <summary>
        /// rs_CouleurDePolice (-2147053450) and rs_CouleurPolice (-2147054043) both exist with
        /// different constants. Merging or renaming either one means updating every caller of that
        /// specific name.
        /// </summary>
        public static string rs_CouleurDePolice => GetRessource(StateHolder.iih(-2147053450), ResourceStrings.iir());
        public static string rs_CouleurDesTendances => GetRessource(StateHolder.iih(-2147053175), ResourceStrings.iir());
        /// <summary>
        /// rs_CouleurDeTexte and rs_CouleurDuTexte on the next line differ by one letter in their
        /// names and use the constants -2147053140 and -2147053116. They are not aliases of each
        /// other.
        /// </summary>
        public static string rs_CouleurDeTexte => GetRessource(StateHolder.iih(-2147053140), ResourceStrings.iir());
        public static string rs_CouleurDuTexte => GetRessource(StateHolder.iih(-2147053116), ResourceStrings.iir());
        public static string rs_CouleurFondConditions => GetRessource(StateHolder.iih(-2147053092), ResourceStrings.iir());
        public static string rs_CouleurFondNavigation => GetRessource(StateHolder.iih(-2147053059), ResourceStrings.iir());
        public static string rs_CouleurFondPage => GetRessource(StateHolder.iih(-2147053294), ResourceStrings.iir());
        public static string rs_CouleurFondRapports => GetRessource(StateHolder.iih(-2147053259), ResourceStrings.iir());
        public static string rs_CouleurHausse => GetRessource(StateHolder.iih(-2147053240), ResourceStrings.iir());
        public static string rs_CouleurIndependante => GetRessource(StateHolder.iih(-2147053215), ResourceStrings.iir());
        public static string rs_CouleurInterface => GetRessource(StateHolder.iih(-2147053948), ResourceStrings.iir());
        /// <summary>
        /// The trailing underscore belongs to the identifier rs_CouleurLibelle_. A reference
        /// without it names a different member.
        /// </summary>
        public static string rs_CouleurLibelle_ => GetRessource(StateHolder.iih(-2147053922), ResourceStrings.iir());
        public static string rs_CouleurMarqueur => GetRessource(StateHolder.iih(-2147053903), ResourceStrings.iir());
        public static string rs_CouleurMiseEnForme => GetRessource(StateHolder.iih(-2147053880), ResourceStrings.iir());
        public static string rs_CouleurNegative => GetRessource(StateHolder.iih(-2147053844), ResourceStrings.iir());
        public static string rs_CouleurPersonnalisee => GetRessource(StateHolder.iih(-2147054073), ResourceStrings.iir());
        public static string rs_CouleurPolice => GetRessource(StateHolder.iih(-2147054043), ResourceStrings.iir());
        public static string rs_CouleurPositive => GetRessource(StateHolder.iih(-2147054030), ResourceStrings.iir());
        public static string rs_CouleurPrincipale => GetRessource(StateHolder.iih(-2147053995), ResourceStrings.iir());
        /// <summary>
        /// rs_Couleurs is looked up with -2147053970, independently of rs_Couleur above with
        /// -2147052784. A plural name does not derive its text from the singular one.
        /// </summary>
        public static string rs_Couleurs => GetRessource(StateHolder.iih(-2147053970), ResourceStrings.iir());
        public static string rs_CouleursDuGraphique => GetRessource(StateHolder.iih(-2147053960), ResourceStrings.iir());
        public static string rs_CouleursDuRapport => GetRessource(StateHolder.iih(-2147053665), ResourceStrings.iir());
        public static string rs_CouleursDuTheme => GetRessource(StateHolder.iih(-2147053648), ResourceStrings.iir());
        public static string rs_CouleurSeries => GetRessource(StateHolder.iih(-2147053621), ResourceStrings.iir());
        public static string rs_CouleursExcel => GetRessource(StateHolder.iih(-2147053600), ResourceStrings.iir());
        public static string rs_CouleursPersonnalised => GetRessource(StateHolder.iih(-2147053575), ResourceStrings.iir());
        public static string rs_CouleursStandards => GetRessource(StateHolder.iih(-2147053794), ResourceStrings.iir());
        public static string rs_CouleurSurbrillanceTexte => GetRessource(StateHolder.iih(-2147053773), ResourceStrings.iir());
        public static string rs_CouleursWaterfall => GetRessource(StateHolder.iih(-2147053731), ResourceStrings.iir());
        public static string rs_CouleurTexteConditions => GetRessource(StateHolder.iih(-2147053706), ResourceStrings.iir());
        public static string rs_CouleurTexteDeuxPoints => GetRessource(StateHolder.iih(-2147054442), ResourceStrings.iir());
        public static string rs_CouleurTexteNavigation => GetRessource(StateHolder.iih(-2147054410), ResourceStrings.iir());
        public static string rs_CouleurTitres => GetRessource(StateHolder.iih(-2147054378), ResourceStrings.iir());
        /// <summary>
        /// A new entry follows the same shape: a new name, a new integer constant, and the same iih
        /// and iir calls passed to GetRessource. No list or table of the properties is kept here,
        /// so nothing else in this part of the class has to change.
        /// </summary>
        public static string rs_CouleurTotal => GetRessource(StateHolder.iih(-2147054353), ResourceStrings.iir());
    }
}
