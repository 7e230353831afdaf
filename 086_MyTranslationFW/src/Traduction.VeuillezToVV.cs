/*
 * Provides a set of read-only static string properties on the partial Traduction class. Each one
 * gets its text by calling GetRessource with two arguments: what StateHolder.iih returns for an
 * integer literal written into that property, and what ResourceStrings.iir() returns. No property
 * stores a value; every read runs the three calls again and returns whatever GetRessource gives
 * back at that moment. The properties share no state of their own and need no order of calls among
 * themselves; any state that matters lives in StateHolder, ResourceStrings or GetRessource.
 */
using MyFile.Data.FWLanguage.TranslationObject;

namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Every property below has this shape. The getter is an expression body, so it runs on
        /// each read. C# evaluates arguments left to right, so StateHolder.iih(-2147164804) runs
        /// first and ResourceStrings.iir() runs second. GetRessource is called only after both have
        /// returned, and its result goes back to the caller unchanged. Nothing here catches
        /// exceptions, so an exception thrown by any of the three calls reaches the code that read
        /// the property.
        /// </summary>
        public static string rs_VeuillezRenseignerIdentifiantsWindowsInstallationService => GetRessource(StateHolder.iih(-2147164804), ResourceStrings.iir());

        /// <summary>
        /// Worked trace: reading rs_VeuillezRenseignerLogin calls StateHolder.iih(-2147165506),
        /// then ResourceStrings.iir() with no arguments, then GetRessource with those two results,
        /// and returns that string. A second read repeats all three calls. Code that needs the text
        /// many times in a tight loop can read it once into a local, so the calls are not repeated.
        /// </summary>
        public static string rs_VeuillezRenseignerLogin => GetRessource(StateHolder.iih(-2147165506), ResourceStrings.iir());

        /// <summary>
        /// In every property of the list, ResourceStrings.iir() is called with no arguments. In
        /// this source, the integer literal passed to StateHolder.iih is therefore the only thing
        /// that tells one property from another; the second argument to GetRessource comes from the
        /// same call each time.
        /// </summary>
        public static string rs_VeuillezRenseignerMdp => GetRessource(StateHolder.iih(-2147165479), ResourceStrings.iir());

        /// <summary>
        /// GetRessource is called without a qualifier from inside a static class, which has no
        /// instance. It must therefore resolve to a static method reachable from Traduction. If it
        /// were an instance method, none of these getters would compile.
        /// </summary>
        public static string rs_VeuillezRenseignerNom => GetRessource(StateHolder.iih(-2147165442), ResourceStrings.iir());

        /// <summary>
        /// Every property is declared as string and returns the GetRessource call directly. For
        /// each of these lines to compile, GetRessource's return type must be string or convert
        /// implicitly to string. Changing that return type affects the whole list at once, not one
        /// entry.
        /// </summary>
        public static string rs_VeuillezRenseignerNomSociete => GetRessource(StateHolder.iih(-2147165665), ResourceStrings.iir());

        public static string rs_VeuillezRenseignerOAuthURLAuthentification => GetRessource(StateHolder.iih(-2147165627), ResourceStrings.iir());

        /// <summary>
        /// The properties have only a getter, so callers can read them but never assign them. There
        /// is no way from outside to replace one of these texts here, because no value is held
        /// here. Any change in the text a property returns has to come from what the three calls
        /// produce.
        /// </summary>
        public static string rs_VeuillezRenseignerOAuthURLRetour => GetRessource(StateHolder.iih(-2147165583), ResourceStrings.iir());

        public static string rs_VeuillezRenseignerOAuthURLToken => GetRessource(StateHolder.iih(-2147165285), ResourceStrings.iir());

        /// <summary>
        /// Nothing is cached in a static field, so these members have no static initialisation
        /// step. The first read does the same work as every later one. Declaration order inside the
        /// class does not affect results, so entries can be reordered, or new ones inserted
        /// anywhere, without changing what any existing property returns.
        /// </summary>
        public static string rs_VeuillezRenseignerParametre => GetRessource(StateHolder.iih(-2147165246), ResourceStrings.iir());

        public static string rs_VeuillezRenseignerPays => GetRessource(StateHolder.iih(-2147165207), ResourceStrings.iir());

        /// <summary>
        /// These getters touch no field of their own. When several threads read them at once, they
        /// share only whatever state StateHolder, ResourceStrings or GetRessource keep internally.
        /// </summary>
        public static string rs_VeuillezRenseignerPrenom => GetRessource(StateHolder.iih(-2147165431), ResourceStrings.iir());

        public static string rs_VeuillezRenseignerRefreshTokenURL => GetRessource(StateHolder.iih(-2147165397), ResourceStrings.iir());

        public static string rs_VeuillezRenseignerSecteurActivite => GetRessource(StateHolder.iih(-2147165348), ResourceStrings.iir());

        public static string rs_VeuillezRenseignerSiret => GetRessource(StateHolder.iih(-2147166079), ResourceStrings.iir());

        public static string rs_VeuillezRenseignerTelephone => GetRessource(StateHolder.iih(-2147166048), ResourceStrings.iir());

        public static string rs_VeuillezRenseignerUriAutorite => GetRessource(StateHolder.iih(-2147166001), ResourceStrings.iir());

        /// <summary>
        /// The compiler matches identifiers case-sensitively. rs_VeuillezRenseignerUrl here and the
        /// following rs_VeuillezRenseignerURLAccessToken and rs_VeuillezRenseignerURLServeurAPI
        /// differ in the casing of Url versus URL. Callers must write each name exactly as
        /// declared.
        /// </summary>
        public static string rs_VeuillezRenseignerUrl => GetRessource(StateHolder.iih(-2147165964), ResourceStrings.iir());

        public static string rs_VeuillezRenseignerURLAccessToken => GetRessource(StateHolder.iih(-2147166187), ResourceStrings.iir());

        public static string rs_VeuillezRenseignerURLServeurAPI => GetRessource(StateHolder.iih(-2147166145), ResourceStrings.iir());

        public static string rs_VeuillezRenseignerVille => GetRessource(StateHolder.iih(-2147166106), ResourceStrings.iir());

        public static string rs_VeuillezSaisirAdresseTestConnexion => GetRessource(StateHolder.iih(-2147165823), ResourceStrings.iir());

        /// <summary>
        /// The trailing 0 is part of the identifier, not an argument. Like every member here, this
        /// property takes no input: the getter has no parameters and its literal is fixed. The
        /// returned string therefore cannot depend on anything the caller passes.
        /// </summary>
        public static string rs_VeuillezSaisirMotDePasseAdminServeur0 => GetRessource(StateHolder.iih(-2147165771), ResourceStrings.iir());

        public static string rs_VeuillezSaisirMotDePassePourSecuriserAdminServeur => GetRessource(StateHolder.iih(-2147165734), ResourceStrings.iir());

        public static string rs_VeuillezSaisirNomDossier => GetRessource(StateHolder.iih(-2147165921), ResourceStrings.iir());

        public static string rs_VeuillezSaisirUnNom => GetRessource(StateHolder.iih(-2147165895), ResourceStrings.iir());

        public static string rs_VeuillezSaisirUnNombre => GetRessource(StateHolder.iih(-2147165860), ResourceStrings.iir());

        public static string rs_VeuillezSaisirValeurNumerique => GetRessource(StateHolder.iih(-2147165828), ResourceStrings.iir());

        public static string rs_VeuillezSaisirVotreMessage => GetRessource(StateHolder.iih(-2147166555), ResourceStrings.iir());

        public static string rs_VeuillezScannerProjet => GetRessource(StateHolder.iih(-2147166527), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerANouveauPourRecharger => GetRessource(StateHolder.iih(-2147166490), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerChampSubstitution => GetRessource(StateHolder.iih(-2147166701), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerCompteOneDrive => GetRessource(StateHolder.iih(-2147166656), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerDiffusionAModifier => GetRessource(StateHolder.iih(-2147166604), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerExtensionAActiver => GetRessource(StateHolder.iih(-2147166300), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerExtensionADesactiver => GetRessource(StateHolder.iih(-2147166251), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerExtensionDesactived => GetRessource(StateHolder.iih(-2147166457), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerFournisseur => GetRessource(StateHolder.iih(-2147166410), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerGroupeAImporter => GetRessource(StateHolder.iih(-2147166375), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerJournal => GetRessource(StateHolder.iih(-2147167092), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerModele => GetRessource(StateHolder.iih(-2147167061), ResourceStrings.iir());

        /// <summary>
        /// Renaming or removing any of these properties breaks every compile-time reference to it.
        /// Changing only the literal keeps all callers compiling but changes the value passed
        /// through StateHolder.iih, and so the first argument that GetRessource receives.
        /// </summary>
        public static string rs_VeuillezSelectionnerModelePublied => GetRessource(StateHolder.iih(-2147167017), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerModelePubliedPourChacunRapportsDefaut => GetRessource(StateHolder.iih(-2147166984), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerPremiereCelluleValeurs => GetRessource(StateHolder.iih(-2147167163), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerProjet => GetRessource(StateHolder.iih(-2147167119), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerProjetImportExtension => GetRessource(StateHolder.iih(-2147166819), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerReportAvantLancerX => GetRessource(StateHolder.iih(-2147166770), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerSourceModele => GetRessource(StateHolder.iih(-2147166722), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerTypeConnexion => GetRessource(StateHolder.iih(-2147166944), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerTypeDeGraphique => GetRessource(StateHolder.iih(-2147166891), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerUnCertificat => GetRessource(StateHolder.iih(-2147166856), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerUneNouvelleSource => GetRessource(StateHolder.iih(-2147167582), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerUneSourceDeDonnees => GetRessource(StateHolder.iih(-2147167533), ResourceStrings.iir());

        /// <summary>
        /// The property name itself is never passed to GetRessource. A name's wording or length,
        /// including very long names such as this one, has no bearing on what it returns. Only the
        /// literal matters, together with whatever StateHolder.iih and ResourceStrings.iir produce
        /// at the time of the read.
        /// </summary>
        public static string rs_VeuillezSelectionnerUniquementLicencesInactivesObtenirCleDesactivation => GetRessource(StateHolder.iih(-2147167741), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerUnServeur => GetRessource(StateHolder.iih(-2147167661), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerUtilisateursAImporter => GetRessource(StateHolder.iih(-2147167624), ResourceStrings.iir());

        public static string rs_VeuillezSelectionnerValeurParDefaut => GetRessource(StateHolder.iih(-2147167307), ResourceStrings.iir());

        public static string rs_VeuillezSpecifierClasseur => GetRessource(StateHolder.iih(-2147167272), ResourceStrings.iir());

        public static string rs_VeuillezSpecifierNomFeuille => GetRessource(StateHolder.iih(-2147167483), ResourceStrings.iir());

        public static string rs_VeuillezSpecifierNomProjet => GetRessource(StateHolder.iih(-2147167456), ResourceStrings.iir());

        public static string rs_VeuillezTesterConnexion => GetRessource(StateHolder.iih(-2147167412), ResourceStrings.iir());

        public static string rs_VeuillezTrouverLaNouvelleVersionDeVotreDocumentAccessibleDepuisLeLien => GetRessource(StateHolder.iih(-2147167377), ResourceStrings.iir());

        public static string rs_VeuillezVousAthentifier => GetRessource(StateHolder.iih(-2147168068), ResourceStrings.iir());

        public static string rs_VeuillezVousAthentifierAvecPwdServer => GetRessource(StateHolder.iih(-2147168033), ResourceStrings.iir());

        public static string rs_VeuillezVousAthentifierAvecSelectionProjet => GetRessource(StateHolder.iih(-2147168243), ResourceStrings.iir());

        /// <summary>
        /// Because Traduction is static, these members are read as Traduction.rs_Vide,
        /// Traduction.rs_Ville and so on, with no instance to create. A short name such as rs_Vide
        /// goes through exactly the same three calls as the longer ones.
        /// </summary>
        public static string rs_Vide => GetRessource(StateHolder.iih(-2147168199), ResourceStrings.iir());

        public static string rs_VideAutorisePour2Operateurs => GetRessource(StateHolder.iih(-2147168177), ResourceStrings.iir());

        /// <summary>
        /// This identifier begins with a lowercase v, unlike its neighbours rs_ViderJournalErreurs
        /// and rs_ViderLeReportEnX. C# treats rs_viderJournal and a capitalised spelling as
        /// different names, so callers must use the lowercase form as declared.
        /// </summary>
        public static string rs_viderJournal => GetRessource(StateHolder.iih(-2147168150), ResourceStrings.iir());

        public static string rs_ViderJournalErreurs => GetRessource(StateHolder.iih(-2147167872), ResourceStrings.iir());

        public static string rs_ViderLeReportEnX => GetRessource(StateHolder.iih(-2147167833), ResourceStrings.iir());

        public static string rs_ViderRapport => GetRessource(StateHolder.iih(-2147167815), ResourceStrings.iir());

        public static string rs_ViderReport => GetRessource(StateHolder.iih(-2147167785), ResourceStrings.iir());

        public static string rs_ViderReportsSelectionnes => GetRessource(StateHolder.iih(-2147167774), ResourceStrings.iir());

        public static string rs_ViderSelection => GetRessource(StateHolder.iih(-2147167988), ResourceStrings.iir());

        public static string rs_ViderValeurSelectionnee => GetRessource(StateHolder.iih(-2147167964), ResourceStrings.iir());

        public static string rs_ViderValeursSelectionnees => GetRessource(StateHolder.iih(-2147167929), ResourceStrings.iir());

        public static string rs_ViderVariables => GetRessource(StateHolder.iih(-2147167904), ResourceStrings.iir());

        public static string rs_Ville => GetRessource(StateHolder.iih(-2147167880), ResourceStrings.iir());

        public static string rs_Visibilite => GetRessource(StateHolder.iih(-2147168631), ResourceStrings.iir());

        public static string rs_VisibilitePlusieursChampsSupprimeChampsDw => GetRessource(StateHolder.iih(-2147168603), ResourceStrings.iir());

        public static string rs_VisibiliteSupprimeChampsDw => GetRessource(StateHolder.iih(-2147168554), ResourceStrings.iir());

        public static string rs_Visible => GetRessource(StateHolder.iih(-2147168526), ResourceStrings.iir());

        public static string rs_Visualisation => GetRessource(StateHolder.iih(-2147168755), ResourceStrings.iir());

        public static string rs_VoirDetailCompte => GetRessource(StateHolder.iih(-2147168742), ResourceStrings.iir());

        public static string rs_VoirDetailParentheses => GetRessource(StateHolder.iih(-2147168708), ResourceStrings.iir());

        public static string rs_VoirDonneesBrutes => GetRessource(StateHolder.iih(-2147168675), ResourceStrings.iir());

        public static string rs_VoirDonneesFichier => GetRessource(StateHolder.iih(-2147168650), ResourceStrings.iir());

        public static string rs_VoirDonneesModele => GetRessource(StateHolder.iih(-2147168374), ResourceStrings.iir());

        public static string rs_VoirDonneesRequete => GetRessource(StateHolder.iih(-2147168337), ResourceStrings.iir());

        public static string rs_VoirDonneesTable => GetRessource(StateHolder.iih(-2147168317), ResourceStrings.iir());

        public static string rs_VoirFileAttente => GetRessource(StateHolder.iih(-2147168283), ResourceStrings.iir());

        public static string rs_VoirLaListeDesTables => GetRessource(StateHolder.iih(-2147168260), ResourceStrings.iir());

        public static string rs_VoirLaRequeteSQL => GetRessource(StateHolder.iih(-2147168494), ResourceStrings.iir());

        public static string rs_VoirLeDetail => GetRessource(StateHolder.iih(-2147168460), ResourceStrings.iir());

        public static string rs_VoirLesLiensVirtuels => GetRessource(StateHolder.iih(-2147168446), ResourceStrings.iir());

        public static string rs_VoirLesPostes => GetRessource(StateHolder.iih(-2147168416), ResourceStrings.iir());

        public static string rs_VoirLesXAutresDestinaires => GetRessource(StateHolder.iih(-2147168391), ResourceStrings.iir());

        public static string rs_VoirLesXAutresValeurs => GetRessource(StateHolder.iih(-2147169126), ResourceStrings.iir());

        public static string rs_VoirReportFinal => GetRessource(StateHolder.iih(-2147169093), ResourceStrings.iir());

        public static string rs_VoirUtilisateurs => GetRessource(StateHolder.iih(-2147169070), ResourceStrings.iir());

        public static string rs_VoirValeurChampDemande => GetRessource(StateHolder.iih(-2147169036), ResourceStrings.iir());

        public static string rs_VoirValeursChamp => GetRessource(StateHolder.iih(-2147169260), ResourceStrings.iir());

        public static string rs_Volume => GetRessource(StateHolder.iih(-2147169234), ResourceStrings.iir());

        /// <summary>
        /// Each literal in the list is a negative int literal. Its magnitude stays below
        /// int.MaxValue (2147483647), so the compiler types it as int without a suffix. For this
        /// entry, -2147169218 is passed to StateHolder.iih as an int.
        /// </summary>
        public static string rs_VolumeMaxMinCloture => GetRessource(StateHolder.iih(-2147169218), ResourceStrings.iir());

        public static string rs_VolumeOuvertureMaxMinCloture => GetRessource(StateHolder.iih(-2147169187), ResourceStrings.iir());

        public static string rs_VotreCompteCDataConnectCloudPasAbonnementActif => GetRessource(StateHolder.iih(-2147169157), ResourceStrings.iir());

        public static string rs_VotreDemandeActivationAPasAboutit => GetRessource(StateHolder.iih(-2147168845), ResourceStrings.iir());

        public static string rs_VotreDemandeAEtePriseEnCompte => GetRessource(StateHolder.iih(-2147168796), ResourceStrings.iir());

        public static string rs_VotreDemandeDesactivationAPasAboutit => GetRessource(StateHolder.iih(-2147169011), ResourceStrings.iir());

        public static string rs_VotreDroitUtilisationApplicationExpire => GetRessource(StateHolder.iih(-2147168973), ResourceStrings.iir());

        public static string rs_VotreDroitUtilisationApplicationHorsConnexionExpire => GetRessource(StateHolder.iih(-2147168925), ResourceStrings.iir());

        public static string rs_VotreExtensionEstPrete => GetRessource(StateHolder.iih(-2147169626), ResourceStrings.iir());

        public static string rs_VotreLicenceActuellementBloque => GetRessource(StateHolder.iih(-2147169594), ResourceStrings.iir());

        public static string rs_VotreLicenceNePermetPasAccesModeleX => GetRessource(StateHolder.iih(-2147169554), ResourceStrings.iir());

        public static string rs_VotreLicenceNePermetPasAccesModeleXDeLExtensionY => GetRessource(StateHolder.iih(-2147169763), ResourceStrings.iir());

        public static string rs_VotrePresentationContientAucunElementGeneredParX => GetRessource(StateHolder.iih(-2147169705), ResourceStrings.iir());

        public static string rs_VotreProfilActiveDirectoryEstDesactived => GetRessource(StateHolder.iih(-2147169399), ResourceStrings.iir());

        public static string rs_VotreProfilBloquedParAdministrateurCompte => GetRessource(StateHolder.iih(-2147169352), ResourceStrings.iir());

        public static string rs_VotreProfilPasDefiniCommeCreateurProjetParAdministrateurCompte => GetRessource(StateHolder.iih(-2147169291), ResourceStrings.iir());

        public static string rs_VotreTenantID => GetRessource(StateHolder.iih(-2147169475), ResourceStrings.iir());

        /// <summary>
        /// The digits 0 and 1 inside this name are part of the identifier. As with every entry, the
        /// getter reads no arguments. The string it returns comes entirely from GetRessource acting
        /// on the two computed values.
        /// </summary>
        public static string rs_VotreVersionDuProduitEstDifferenteVersionDuServeurDeProjet0IlEstConseilleDeMaj1 => GetRessource(StateHolder.iih(-2147169462), ResourceStrings.iir());

        public static string rs_VotreVersionDuProduitNeVousPermetPasDeVousConnecterACeServeurDeProjet0VeuillezMettreAJour => GetRessource(StateHolder.iih(-2147170131), ResourceStrings.iir());

        public static string rs_VouleVousEnregistrerLesModelesModifies => GetRessource(StateHolder.iih(-2147170290), ResourceStrings.iir());

        public static string rs_VoulezSupprimerJointuresSelectionnes => GetRessource(StateHolder.iih(-2147170242), ResourceStrings.iir());

        public static string rs_VoulezSupprimerLiensVirtuelsSelectionnes => GetRessource(StateHolder.iih(-2147170196), ResourceStrings.iir());

        public static string rs_VoulezVousActualiserTablesModelesConnexion0 => GetRessource(StateHolder.iih(-2147169890), ResourceStrings.iir());

        public static string rs_VoulezVousAjouterNouveauChamp => GetRessource(StateHolder.iih(-2147169835), ResourceStrings.iir());

        public static string rs_VoulezVousAnnulerTraitement => GetRessource(StateHolder.iih(-2147169806), ResourceStrings.iir());

        public static string rs_VoulezVousAppliquerChangementChampSource => GetRessource(StateHolder.iih(-2147170023), ResourceStrings.iir());

        public static string rs_VoulezVousAppliquerPreferencesAuReportEnCours => GetRessource(StateHolder.iih(-2147169973), ResourceStrings.iir());

        /// <summary>
        /// Each read of a confirmation text like this one runs the full chain again. Code that
        /// shows the same text more than once in a row gets the three calls each time, and sees any
        /// change in what they return between reads.
        /// </summary>
        public static string rs_VoulezVousArreterMajReport0 => GetRessource(StateHolder.iih(-2147170688), ResourceStrings.iir());

        public static string rs_VoulezVousArreterMajTousReportsRestants => GetRessource(StateHolder.iih(-2147170641), ResourceStrings.iir());

        public static string rs_VoulezVousConservezZonePourReport => GetRessource(StateHolder.iih(-2147170594), ResourceStrings.iir());

        public static string rs_VoulezVousContinuer => GetRessource(StateHolder.iih(-2147170813), ResourceStrings.iir());

        public static string rs_VoulezVousCreerUnAutreReport => GetRessource(StateHolder.iih(-2147170778), ResourceStrings.iir());

        public static string rs_VoulezVousEcraserDonneesDansPlage => GetRessource(StateHolder.iih(-2147170740), ResourceStrings.iir());

        public static string rs_VoulezVousEnregistrerLesMModificationsApporteesA => GetRessource(StateHolder.iih(-2147170703), ResourceStrings.iir());

        public static string rs_VoulezVousExporterAussiLesMotsDePasse => GetRessource(StateHolder.iih(-2147170389), ResourceStrings.iir());

        public static string rs_VoulezVousExporterLeFichierSourceEnPlusConfiguration => GetRessource(StateHolder.iih(-2147170344), ResourceStrings.iir());

        public static string rs_VoulezVousFermerServer => GetRessource(StateHolder.iih(-2147170530), ResourceStrings.iir());

        public static string rs_VoulezVousGarderParametrageMultiReportModifierSourceReportX => GetRessource(StateHolder.iih(-2147170498), ResourceStrings.iir());

        public static string rs_VoulezVousGarderParametrageReport => GetRessource(StateHolder.iih(-2147171195), ResourceStrings.iir());

        public static string rs_VoulezVousMettreAJourCleDico => GetRessource(StateHolder.iih(-2147171154), ResourceStrings.iir());

        public static string rs_VoulezVousMettreAJourReport => GetRessource(StateHolder.iih(-2147171116), ResourceStrings.iir());

        public static string rs_VoulezVousMettreAJourTable => GetRessource(StateHolder.iih(-2147171085), ResourceStrings.iir());

        public static string rs_VoulezVousMigrerClasseur => GetRessource(StateHolder.iih(-2147171297), ResourceStrings.iir());

        public static string rs_VoulezVousRecreerTableDWExistanteProchainETL => GetRessource(StateHolder.iih(-2147171271), ResourceStrings.iir());

        public static string rs_VoulezVousRecreerTableDWExistanteProchainETLSupprLigne => GetRessource(StateHolder.iih(-2147171209), ResourceStrings.iir());

        public static string rs_VoulezVousRecreerTableDWModeleXProchainETL => GetRessource(StateHolder.iih(-2147170889), ResourceStrings.iir());

        public static string rs_VoulezVousRecupereDescriptionChampsTableX => GetRessource(StateHolder.iih(-2147170845), ResourceStrings.iir());

        public static string rs_VoulezVousRecupererParametreReportActif => GetRessource(StateHolder.iih(-2147171044), ResourceStrings.iir());

        public static string rs_VoulezVousRegenererIdDashboard => GetRessource(StateHolder.iih(-2147170993), ResourceStrings.iir());

        public static string rs_VoulezVousRegenererTCDetSegments => GetRessource(StateHolder.iih(-2147170953), ResourceStrings.iir());

        public static string rs_VoulezVousReinitParamBdd0 => GetRessource(StateHolder.iih(-2147171687), ResourceStrings.iir());

        public static string rs_VoulezVousReinitVariablesConnexion => GetRessource(StateHolder.iih(-2147171654), ResourceStrings.iir());

        public static string rs_VoulezVousScannerProjet => GetRessource(StateHolder.iih(-2147171602), ResourceStrings.iir());

        public static string rs_VoulezVousScannerToutesLesBasesConnexion0PourTrouverChamps => GetRessource(StateHolder.iih(-2147171831), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerAvertissement => GetRessource(StateHolder.iih(-2147171755), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerChampExistePlus => GetRessource(StateHolder.iih(-2147171713), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerChampPlusValide => GetRessource(StateHolder.iih(-2147171421), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerConnexion => GetRessource(StateHolder.iih(-2147171369), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerDossier => GetRessource(StateHolder.iih(-2147171331), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerDossierRec => GetRessource(StateHolder.iih(-2147171559), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerEltsSelected => GetRessource(StateHolder.iih(-2147171514), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerExecutionDuA => GetRessource(StateHolder.iih(-2147171479), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerJointureSelectionne => GetRessource(StateHolder.iih(-2147172208), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerLaDashboardX => GetRessource(StateHolder.iih(-2147172160), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerLaDiffusionX => GetRessource(StateHolder.iih(-2147172117), ResourceStrings.iir());

        /// <summary>
        /// Checked across the whole list, -2147172334 here is the most negative literal, and
        /// -2147139594 on rs_VoulezVousSupprimerTousLesChampsTransformed is the least negative.
        /// Every literal falls within that span.
        /// </summary>
        public static string rs_VoulezVousSupprimerLaSource => GetRessource(StateHolder.iih(-2147172334), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerlaTableDeCorresX => GetRessource(StateHolder.iih(-2147172295), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerLeChamp => GetRessource(StateHolder.iih(-2147172244), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerLeDossier => GetRessource(StateHolder.iih(-2147171960), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerLeFiltre => GetRessource(StateHolder.iih(-2147171914), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerLePosteX => GetRessource(StateHolder.iih(-2147171875), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerLeProjet => GetRessource(StateHolder.iih(-2147171848), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerLesChamps => GetRessource(StateHolder.iih(-2147172057), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerLeServerX => GetRessource(StateHolder.iih(-2147172019), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerLienVirtuelSelectionne => GetRessource(StateHolder.iih(-2147171989), ResourceStrings.iir());

        /// <summary>
        /// From this entry on, the literals have a smaller magnitude than the entries just above.
        /// Declaration position and literal value are independent of each other; the compiler pairs
        /// each property only with the literal written on its own line.
        /// </summary>
        public static string rs_VoulezVousSupprimerModele => GetRessource(StateHolder.iih(-2147139932), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerReports => GetRessource(StateHolder.iih(-2147139903), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerServeurX => GetRessource(StateHolder.iih(-2147139859), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerSources => GetRessource(StateHolder.iih(-2147140088), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerTableModeleDatawarehouse => GetRessource(StateHolder.iih(-2147140044), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerTableSelectionne => GetRessource(StateHolder.iih(-2147139997), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerTablesJointuresSelectionnes => GetRessource(StateHolder.iih(-2147139690), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerTousFiltres => GetRessource(StateHolder.iih(-2147139634), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerTousLesChampsTransformed => GetRessource(StateHolder.iih(-2147139594), ResourceStrings.iir());

        public static string rs_VoulezVousSupprimerVersion => GetRessource(StateHolder.iih(-2147139795), ResourceStrings.iir());

        public static string rs_VoulezVousSynchroniserAvantSuppression => GetRessource(StateHolder.iih(-2147139767), ResourceStrings.iir());

        public static string rs_VousAllezEtreDeconnectedRedirigedVersEcranAccueil => GetRessource(StateHolder.iih(-2147139719), ResourceStrings.iir());

        public static string rs_VousAllezPerdreFixage => GetRessource(StateHolder.iih(-2147140430), ResourceStrings.iir());

        public static string rs_VousAllezPerdreReferenceSurChamp => GetRessource(StateHolder.iih(-2147140397), ResourceStrings.iir());

        public static string rs_VousAvezInstalleNouvelleVersionCliquezSurOKPourActiverVersion => GetRessource(StateHolder.iih(-2147140603), ResourceStrings.iir());

        public static string rs_VousavezRecuMailValidation => GetRessource(StateHolder.iih(-2147140542), ResourceStrings.iir());

        public static string rs_VousAvezRecuVotreCleEnregistrementParMail => GetRessource(StateHolder.iih(-2147140498), ResourceStrings.iir());

        public static string rs_VousAvezTapeNomFeuilleGraphiqueNonValide => GetRessource(StateHolder.iih(-2147140197), ResourceStrings.iir());

        public static string rs_VousDevezAvoirMoinsUnChampSource => GetRessource(StateHolder.iih(-2147140139), ResourceStrings.iir());

        public static string rs_VousDevezModifierLaSelectionAfinDePouvoirCollerElt => GetRessource(StateHolder.iih(-2147140097), ResourceStrings.iir());

        public static string rs_VousDevezRenseignerCaractereEchappement => GetRessource(StateHolder.iih(-2147140301), ResourceStrings.iir());

        public static string rs_VousDevezRenseignerDelimiteurCSV => GetRessource(StateHolder.iih(-2147140254), ResourceStrings.iir());

        public static string rs_VousDevezRenseignerDelimiteurDates => GetRessource(StateHolder.iih(-2147140972), ResourceStrings.iir());

        public static string rs_VousDevezRenseignerDelimiteurDesDecimales => GetRessource(StateHolder.iih(-2147140936), ResourceStrings.iir());

        public static string rs_VousDevezRenseignerDelimiteurTexte => GetRessource(StateHolder.iih(-2147140875), ResourceStrings.iir());

        /// <summary>
        /// The getter runs inside the caller's own call. If StateHolder.iih, ResourceStrings.iir or
        /// GetRessource blocks or is slow, the code reading the property waits for it; there is no
        /// fallback value or default in this property.
        /// </summary>
        public static string rs_VousDevezRenseignereDelimiteurMilliers => GetRessource(StateHolder.iih(-2147141095), ResourceStrings.iir());

        public static string rs_VousDevezRenseignerLeFormatDates => GetRessource(StateHolder.iih(-2147141047), ResourceStrings.iir());

        public static string rs_VousDevezSelectFrequenceToken => GetRessource(StateHolder.iih(-2147141005), ResourceStrings.iir());

        public static string rs_VousDevrezVousAuthentifierManuellementPourApercu => GetRessource(StateHolder.iih(-2147140712), ResourceStrings.iir());

        public static string rs_VousEtes => GetRessource(StateHolder.iih(-2147140654), ResourceStrings.iir());

        public static string rs_VousEtesDeconnectedCompteOneDriveSelected => GetRessource(StateHolder.iih(-2147140628), ResourceStrings.iir());

        public static string rs_VousEtesMaintenantDeconnected => GetRessource(StateHolder.iih(-2147140839), ResourceStrings.iir());

        public static string rs_VousEtesPasAutoriedCreerProjet => GetRessource(StateHolder.iih(-2147140794), ResourceStrings.iir());

        public static string rs_VousNAvezAccesAAucunModeleDeCeProjet => GetRessource(StateHolder.iih(-2147140754), ResourceStrings.iir());

        public static string rs_VousNAvezAccexAAucunModeleProjetContactezAdmin => GetRessource(StateHolder.iih(-2147141476), ResourceStrings.iir());

        public static string rs_VousNAvezPasDroitCreerProjet => GetRessource(StateHolder.iih(-2147141420), ResourceStrings.iir());

        public static string rs_VousNePouvezPasFaireDeJointureEntreDeuxChampsNonIndexe => GetRessource(StateHolder.iih(-2147141390), ResourceStrings.iir());

        public static string rs_VousPouvezActiverUneSeuleLicenceNFR => GetRessource(StateHolder.iih(-2147141582), ResourceStrings.iir());

        public static string rs_Vues => GetRessource(StateHolder.iih(-2147141535), ResourceStrings.iir());

        /// <summary>
        /// A new entry follows the same one-line form: a public static string property with an
        /// expression body that returns GetRessource(StateHolder.iih(literal),
        /// ResourceStrings.iir()). The name and the literal are the only parts that differ from
        /// entry to entry.
        /// </summary>
        public static string rs_VVAccederAModificationParLotSelectionnerAutreModelePubliedPourChaqueRapportDefaut => GetRessource(StateHolder.iih(-2147141513), ResourceStrings.iir());
    }
}
