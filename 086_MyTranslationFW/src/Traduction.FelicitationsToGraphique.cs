/*
 * Supplies display text through read-only static string properties of the partial static class
 * Traduction, each computing its value on every read instead of storing it. A getter evaluates
 * StateHolder.iih with an integer constant written into that getter, then the parameterless
 * ResourceStrings.iir(), and passes both results to GetRessource, a static member reached without
 * qualification, returning whatever that call returns. The properties differ only in name and
 * constant: all constants are negative int literals, and every getter makes the same iir() call.
 * Entries run in case-insensitive alphabetical order of name, from
 * rs_FelicitationsVosExtensionsOntEteDesactiveesAvecSucces to rs_Graphique0Introuvable.
 */
namespace MyTranslation.FW
{
    /// <summary>
    /// Classe stockant les traductions du module
    /// </summary>
    public static partial class Traduction
    {
        /// <summary>
        /// C# evaluates arguments left to right, so a read calls StateHolder.iih(-2146993829) first
        /// and ResourceStrings.iir() second, then GetRessource with both results. The property has
        /// no setter and no backing field, so callers cannot assign it and nothing is kept between
        /// reads. Every property below has exactly this shape.
        /// </summary>
        public static string rs_FelicitationsVosExtensionsOntEteDesactiveesAvecSucces { get { return GetRessource(StateHolder.iih(-2146993829), ResourceStrings.iir()); } }
        /// <summary>
        /// The text is looked up on every read. Two reads of this property can therefore return
        /// different strings if StateHolder.iih, ResourceStrings.iir or GetRessource give different
        /// results between them. A caller that needs one stable value has to read it once and keep
        /// the local copy.
        /// </summary>
        public static string rs_FelicitationsVosLicencesOntEteActiveesAvecSucces { get { return GetRessource(StateHolder.iih(-2146994536), ResourceStrings.iir()); } }
        /// <summary>
        /// This name differs from the one above by a single word, and its constant differs too
        /// (-2146994478 against -2146994536). At run time only the integer tells the two lookups
        /// apart; the name never reaches any of the calls.
        /// </summary>
        public static string rs_FelicitationsVosLicencesOntEteDesactiveesAvecSucces { get { return GetRessource(StateHolder.iih(-2146994478), ResourceStrings.iir()); } }
        /// <summary>
        /// The getter has no try/catch, so any exception from StateHolder.iih, ResourceStrings.iir
        /// or GetRessource propagates unchanged out of the property read. Arguments are evaluated
        /// before the call, so a throw from iih or iir means GetRessource is never reached.
        /// </summary>
        public static string rs_FenetreApercu { get { return GetRessource(StateHolder.iih(-2146994671), ResourceStrings.iir()); } }
        /// <summary>
        /// Traced for this property, a read calls StateHolder.iih(-2146994642), then
        /// ResourceStrings.iir(), then GetRessource(firstResult, secondResult). It returns exactly
        /// what GetRessource returns, including null if that is what comes back, because the getter
        /// adds no check or fallback value.
        /// </summary>
        public static string rs_Fermer { get { return GetRessource(StateHolder.iih(-2146994642), ResourceStrings.iir()); } }
        public static string rs_FermerConnexionFinInsertionDonnees { get { return GetRessource(StateHolder.iih(-2146994626), ResourceStrings.iir()); } }
        public static string rs_FermerConsoleAdministration { get { return GetRessource(StateHolder.iih(-2146994590), ResourceStrings.iir()); } }
        public static string rs_FermerFenetreArreteETL { get { return GetRessource(StateHolder.iih(-2146994295), ResourceStrings.iir()); } }
        public static string rs_FermerFenetreArreteExpedition { get { return GetRessource(StateHolder.iih(-2146994263), ResourceStrings.iir()); } }
        /// <summary>
        /// The getter substitutes nothing into the text it returns. If the text contains markers
        /// for variable parts, filling them is left to the caller, for example through
        /// string.Format.
        /// </summary>
        public static string rs_FermerTableX { get { return GetRessource(StateHolder.iih(-2146994218), ResourceStrings.iir()); } }
        public static string rs_Fermeture { get { return GetRessource(StateHolder.iih(-2146994196), ResourceStrings.iir()); } }
        public static string rs_Feuille { get { return GetRessource(StateHolder.iih(-2146994183), ResourceStrings.iir()); } }
        public static string rs_FeuilleContientReportObsolete { get { return GetRessource(StateHolder.iih(-2146994424), ResourceStrings.iir()); } }
        /// <summary>
        /// Entries follow case-insensitive alphabetical order, so rs_FeuillesClasseur and
        /// rs_FeuillesDifferentes come before rs_FeuilleSource: compared without case, 'feuillesc'
        /// and 'feuillesd' sort ahead of 'feuilleso'. The order has no effect at run time; it only
        /// makes a name easy to locate.
        /// </summary>
        public static string rs_FeuillesClasseur { get { return GetRessource(StateHolder.iih(-2146994383), ResourceStrings.iir()); } }
        public static string rs_FeuillesDifferentes { get { return GetRessource(StateHolder.iih(-2146994357), ResourceStrings.iir()); } }
        public static string rs_FeuilleSource { get { return GetRessource(StateHolder.iih(-2146994322), ResourceStrings.iir()); } }
        /// <summary>
        /// rs_Fichier and the longer rs_Fichier... names are separate properties with separate
        /// constants. Their shared prefix plays no part in the lookup, which sees only the integer
        /// passed to StateHolder.iih.
        /// </summary>
        public static string rs_Fichier { get { return GetRessource(StateHolder.iih(-2146995065), ResourceStrings.iir()); } }
        /// <summary>
        /// A digit inside a name, such as the 0 here, is part of the identifier only, and the
        /// getter never reads or passes it. A digit sorts before any letter, which puts the
        /// rs_Fichier0... entries directly after rs_Fichier.
        /// </summary>
        public static string rs_Fichier0Endommaged { get { return GetRessource(StateHolder.iih(-2146995050), ResourceStrings.iir()); } }
        public static string rs_Fichier0NonExcel { get { return GetRessource(StateHolder.iih(-2146995030), ResourceStrings.iir()); } }
        public static string rs_Fichier0NonTrouved { get { return GetRessource(StateHolder.iih(-2146994996), ResourceStrings.iir()); } }
        public static string rs_FichierAEnvoyerParEmail { get { return GetRessource(StateHolder.iih(-2146994976), ResourceStrings.iir()); } }
        public static string rs_FichierAImporter { get { return GetRessource(StateHolder.iih(-2146995197), ResourceStrings.iir()); } }
        public static string rs_FichierCle { get { return GetRessource(StateHolder.iih(-2146995163), ResourceStrings.iir()); } }
        public static string rs_FichierCSV { get { return GetRessource(StateHolder.iih(-2146995151), ResourceStrings.iir()); } }
        /// <summary>
        /// Name length has no bearing on the work done. This long identifier performs the same
        /// three calls as rs_Fichier and differs only in its constant, -2146995123.
        /// </summary>
        public static string rs_FichierCsvAImporterDoitComporterChampsSuivantsSeparedParPointsVirgules { get { return GetRessource(StateHolder.iih(-2146995123), ResourceStrings.iir()); } }
        public static string rs_FichierDejaExistantADestination { get { return GetRessource(StateHolder.iih(-2146994787), ResourceStrings.iir()); } }
        public static string rs_FichierDisponibleDiffusionCenter { get { return GetRessource(StateHolder.iih(-2146994748), ResourceStrings.iir()); } }
        public static string rs_FichierDuDossier0Corrompu { get { return GetRessource(StateHolder.iih(-2146994706), ResourceStrings.iir()); } }
        public static string rs_FichierEnvoyerSurCenter { get { return GetRessource(StateHolder.iih(-2146994933), ResourceStrings.iir()); } }
        /// <summary>
        /// rs_FichierEnvoyerSurCenter and rs_FichierEnvoyerSurCenterBE pass -2146994933 and
        /// -2146994902. The BE suffix is just more of the identifier and triggers no extra logic.
        /// </summary>
        public static string rs_FichierEnvoyerSurCenterBE { get { return GetRessource(StateHolder.iih(-2146994902), ResourceStrings.iir()); } }
        public static string rs_FichierEnvoyerSurFTP { get { return GetRessource(StateHolder.iih(-2146994857), ResourceStrings.iir()); } }
        public static string rs_FichierEnvoyerSurOneDrive { get { return GetRessource(StateHolder.iih(-2146994827), ResourceStrings.iir()); } }
        /// <summary>
        /// The constants do not follow the names' order in any simple way; here -2146995562 follows
        /// -2146994827. A constant for a new entry therefore cannot be computed from neighbouring
        /// lines.
        /// </summary>
        public static string rs_FichierEnvoyerSurReseauLocal { get { return GetRessource(StateHolder.iih(-2146995562), ResourceStrings.iir()); } }
        public static string rs_FichierExcel { get { return GetRessource(StateHolder.iih(-2146995524), ResourceStrings.iir()); } }
        public static string rs_FichierFixerValeur { get { return GetRessource(StateHolder.iih(-2146995510), ResourceStrings.iir()); } }
        /// <summary>
        /// When a line is copied to add a property, both the name and the constant must change. If
        /// the copied constant is left as it was, the new property performs the same lookup as the
        /// original. The compiler does not object, since repeating an int literal is legal.
        /// </summary>
        public static string rs_FichierImportedDoitContenirXColonnes { get { return GetRessource(StateHolder.iih(-2146995474), ResourceStrings.iir()); } }
        public static string rs_FichierInstallationServicePasTrouved { get { return GetRessource(StateHolder.iih(-2146995684), ResourceStrings.iir()); } }
        public static string rs_FichierIntrouvableServeur { get { return GetRessource(StateHolder.iih(-2146995646), ResourceStrings.iir()); } }
        public static string rs_FichierJoint { get { return GetRessource(StateHolder.iih(-2146995601), ResourceStrings.iir()); } }
        public static string rs_FichierLangue0Introuvable { get { return GetRessource(StateHolder.iih(-2146995323), ResourceStrings.iir()); } }
        public static string rs_FichierMisADisposition { get { return GetRessource(StateHolder.iih(-2146995290), ResourceStrings.iir()); } }
        public static string rs_FichierModifiedChangedChampAdaptedVoulezVousContinuer { get { return GetRessource(StateHolder.iih(-2146995258), ResourceStrings.iir()); } }
        public static string rs_FichierNexistePas { get { return GetRessource(StateHolder.iih(-2146995449), ResourceStrings.iir()); } }
        public static string rs_FichierNonAccessibleParServeur { get { return GetRessource(StateHolder.iih(-2146995432), ResourceStrings.iir()); } }
        public static string rs_FichierParCorrectementFormateLigne0 { get { return GetRessource(StateHolder.iih(-2146995392), ResourceStrings.iir()); } }
        public static string rs_FichierPlatNePeutPasEtreVide { get { return GetRessource(StateHolder.iih(-2146995337), ResourceStrings.iir()); } }
        public static string rs_FichierReport { get { return GetRessource(StateHolder.iih(-2146996067), ResourceStrings.iir()); } }
        /// <summary>
        /// Ignoring case, 'fichierr' sorts before 'fichiers' and 'fichiersa' before 'fichierso'.
        /// That is why this entry sits after rs_FichierReport and before rs_FichierSource.
        /// </summary>
        public static string rs_FichiersAConsoliderEtoile { get { return GetRessource(StateHolder.iih(-2146996054), ResourceStrings.iir()); } }
        public static string rs_FichierSource { get { return GetRessource(StateHolder.iih(-2146996009), ResourceStrings.iir()); } }
        /// <summary>
        /// This name has a lowercase f after the prefix, unlike its neighbours. C# identifiers are
        /// case-sensitive, so callers must write rs_fichierTailleMax exactly; rs_FichierTailleMax
        /// would not compile. Its position between rs_FichierSource and rs_FichierTexteExcelTous
        /// follows the case-insensitive ordering.
        /// </summary>
        public static string rs_fichierTailleMax { get { return GetRessource(StateHolder.iih(-2146995988), ResourceStrings.iir()); } }
        public static string rs_FichierTexteExcelTous { get { return GetRessource(StateHolder.iih(-2146996218), ResourceStrings.iir()); } }
        public static string rs_FichierTous { get { return GetRessource(StateHolder.iih(-2146996185), ResourceStrings.iir()); } }
        public static string rs_FichierUnique { get { return GetRessource(StateHolder.iih(-2146996174), ResourceStrings.iir()); } }
        public static string rs_FichierUtilisateurNonTrouved { get { return GetRessource(StateHolder.iih(-2146996149), ResourceStrings.iir()); } }
        /// <summary>
        /// The class and its properties are static, so they are read as Traduction.rs_FileAttente
        /// with no instance. This file declares no fields or initializers, so a read triggers no
        /// setup from here beyond the three calls.
        /// </summary>
        public static string rs_FileAttente { get { return GetRessource(StateHolder.iih(-2146996111), ResourceStrings.iir()); } }
        public static string rs_Filigrane { get { return GetRessource(StateHolder.iih(-2146995828), ResourceStrings.iir()); } }
        /// <summary>
        /// rs_Filtre and rs_Filtres further down differ by one letter and pass different constants,
        /// so they are independent lookups. Whether their texts are related is not decided by
        /// anything in these getters.
        /// </summary>
        public static string rs_Filtre { get { return GetRessource(StateHolder.iih(-2146995815), ResourceStrings.iir()); } }
        public static string rs_FiltreAttribut2NeDoitPasEtreRenseigne { get { return GetRessource(StateHolder.iih(-2146995799), ResourceStrings.iir()); } }
        public static string rs_FiltreAutomatique { get { return GetRessource(StateHolder.iih(-2146995746), ResourceStrings.iir()); } }
        public static string rs_FiltreBaseFirebird { get { return GetRessource(StateHolder.iih(-2146995725), ResourceStrings.iir()); } }
        public static string rs_FiltreBaseInterbase { get { return GetRessource(StateHolder.iih(-2146995945), ResourceStrings.iir()); } }
        /// <summary>
        /// Callers refer to this property by its exact spelling, including 'AXaleurs'. Renaming it
        /// breaks every call site, although the lookup itself depends only on the constant
        /// -2146995926.
        /// </summary>
        public static string rs_FiltreEstLimiteAXaleursSelectionnables { get { return GetRessource(StateHolder.iih(-2146995926), ResourceStrings.iir()); } }
        public static string rs_FiltreImpossibleModelesReportConditionDifferents { get { return GetRessource(StateHolder.iih(-2146995878), ResourceStrings.iir()); } }
        public static string rs_FiltreProtegedParExtension0 { get { return GetRessource(StateHolder.iih(-2146996580), ResourceStrings.iir()); } }
        public static string rs_Filtres { get { return GetRessource(StateHolder.iih(-2146996549), ResourceStrings.iir()); } }
        public static string rs_FiltresAgreges { get { return GetRessource(StateHolder.iih(-2146996534), ResourceStrings.iir()); } }
        public static string rs_FiltresDesGroupesDeUtilisateur { get { return GetRessource(StateHolder.iih(-2146996510), ResourceStrings.iir()); } }
        public static string rs_FiltresTableauDeBordX { get { return GetRessource(StateHolder.iih(-2146996726), ResourceStrings.iir()); } }
        /// <summary>
        /// Compared without case, 'filtrest' comes before 'filtresu', so rs_FiltresTableauDeBordX
        /// precedes this entry. 'filtresup' comes before 'filtresur', so it also precedes
        /// rs_FiltreSur1Cellule.
        /// </summary>
        public static string rs_FiltreSuppressionNonCompatibleSQL { get { return GetRessource(StateHolder.iih(-2146996693), ResourceStrings.iir()); } }
        public static string rs_FiltreSur1Cellule { get { return GetRessource(StateHolder.iih(-2146996644), ResourceStrings.iir()); } }
        public static string rs_FiltreSur2Colonnes { get { return GetRessource(StateHolder.iih(-2146996623), ResourceStrings.iir()); } }
        public static string rs_FiltreSur2Lignes { get { return GetRessource(StateHolder.iih(-2146996331), ResourceStrings.iir()); } }
        public static string rs_FiltreSurColonnes { get { return GetRessource(StateHolder.iih(-2146996305), ResourceStrings.iir()); } }
        public static string rs_FiltreTableauDeBord { get { return GetRessource(StateHolder.iih(-2146996288), ResourceStrings.iir()); } }
        public static string rs_FiltreUtiliseChampsObsolete { get { return GetRessource(StateHolder.iih(-2146996249), ResourceStrings.iir()); } }
        public static string rs_FiltreVariable2NeDoitPasEtreRenseigne { get { return GetRessource(StateHolder.iih(-2146996478), ResourceStrings.iir()); } }
        /// <summary>
        /// A loop that reads a property such as rs_Fin repeats all three calls on every iteration.
        /// Reading it once before the loop avoids that, because the getter keeps no cached result.
        /// </summary>
        public static string rs_Fin { get { return GetRessource(StateHolder.iih(-2146996429), ResourceStrings.iir()); } }
        public static string rs_Finance { get { return GetRessource(StateHolder.iih(-2146996410), ResourceStrings.iir()); } }
        public static string rs_FinanceEtAssurance { get { return GetRessource(StateHolder.iih(-2146996399), ResourceStrings.iir()); } }
        public static string rs_FinitPar { get { return GetRessource(StateHolder.iih(-2146996363), ResourceStrings.iir()); } }
        public static string rs_FinPeriodeEvaluation { get { return GetRessource(StateHolder.iih(-2146997113), ResourceStrings.iir()); } }
        public static string rs_FinPublication { get { return GetRessource(StateHolder.iih(-2146997083), ResourceStrings.iir()); } }
        public static string rs_Firebird { get { return GetRessource(StateHolder.iih(-2146997059), ResourceStrings.iir()); } }
        public static string rs_Fixe { get { return GetRessource(StateHolder.iih(-2146997041), ResourceStrings.iir()); } }
        public static string rs_Fixer { get { return GetRessource(StateHolder.iih(-2146997027), ResourceStrings.iir()); } }
        public static string rs_FixerHierarchique { get { return GetRessource(StateHolder.iih(-2146997022), ResourceStrings.iir()); } }
        public static string rs_FixerValeursEnColonne { get { return GetRessource(StateHolder.iih(-2146997241), ResourceStrings.iir()); } }
        public static string rs_FixerValeursEnLigne { get { return GetRessource(StateHolder.iih(-2146997212), ResourceStrings.iir()); } }
        public static string rs_FlottantsSimultanes { get { return GetRessource(StateHolder.iih(-2146997189), ResourceStrings.iir()); } }
        public static string rs_Focus { get { return GetRessource(StateHolder.iih(-2146997154), ResourceStrings.iir()); } }
        public static string rs_Fois { get { return GetRessource(StateHolder.iih(-2146997137), ResourceStrings.iir()); } }
        /// <summary>
        /// Sorted by its name as written, rs_FomuleDoitEtreString sits after rs_Fois and before
        /// rs_Fonction, not among the rs_Formule... entries. A search by the rs_Formule prefix will
        /// not find it there.
        /// </summary>
        public static string rs_FomuleDoitEtreString { get { return GetRessource(StateHolder.iih(-2146997123), ResourceStrings.iir()); } }
        public static string rs_Fonction { get { return GetRessource(StateHolder.iih(-2146996845), ResourceStrings.iir()); } }
        public static string rs_FonctionnaliteDesactiveDansCettEdition { get { return GetRessource(StateHolder.iih(-2146996819), ResourceStrings.iir()); } }
        public static string rs_FonctionnaliteDisponibleDans { get { return GetRessource(StateHolder.iih(-2146996771), ResourceStrings.iir()); } }
        public static string rs_FonctionnaliteEmbeddedActive { get { return GetRessource(StateHolder.iih(-2146996741), ResourceStrings.iir()); } }
        public static string rs_FonctionnaliteEmbeddedInactive { get { return GetRessource(StateHolder.iih(-2146996959), ResourceStrings.iir()); } }
        public static string rs_FonctionnaliteEnCoursDeveloppementDisponibleProchainement { get { return GetRessource(StateHolder.iih(-2146996919), ResourceStrings.iir()); } }
        public static string rs_FonctionnaliteIndisponibleModelesSansChargementFichiersPlats { get { return GetRessource(StateHolder.iih(-2146997622), ResourceStrings.iir()); } }
        public static string rs_FonctionnaliteIndisponibleSourcesFichierExcelRest { get { return GetRessource(StateHolder.iih(-2146997552), ResourceStrings.iir()); } }
        /// <summary>
        /// Sorting uses the full name, so rs_FonctionNonValide comes after every
        /// rs_Fonctionnalite... entry: without case, 'fonctionno' follows 'fonctionna'.
        /// </summary>
        public static string rs_FonctionNonValide { get { return GetRessource(StateHolder.iih(-2146997739), ResourceStrings.iir()); } }
        public static string rs_FonctionPreviousRecordNonAutoriseeEnDehorsETL { get { return GetRessource(StateHolder.iih(-2146997714), ResourceStrings.iir()); } }
        public static string rs_Fonctions { get { return GetRessource(StateHolder.iih(-2146997657), ResourceStrings.iir()); } }
        public static string rs_ForcerCalculDansTableur { get { return GetRessource(StateHolder.iih(-2146997648), ResourceStrings.iir()); } }
        public static string rs_ForcerCalculFormuleRecupDonnees { get { return GetRessource(StateHolder.iih(-2146997357), ResourceStrings.iir()); } }
        public static string rs_ForcerCorrection { get { return GetRessource(StateHolder.iih(-2146997318), ResourceStrings.iir()); } }
        /// <summary>
        /// rs_Format begins a run of rs_Format... entries. Each is its own property, and none of
        /// them reads or reuses the result of rs_Format.
        /// </summary>
        public static string rs_Format { get { return GetRessource(StateHolder.iih(-2146997284), ResourceStrings.iir()); } }
        public static string rs_FormatBleu { get { return GetRessource(StateHolder.iih(-2146997268), ResourceStrings.iir()); } }
        public static string rs_FormatBleuCiel { get { return GetRessource(StateHolder.iih(-2146997256), ResourceStrings.iir()); } }
        public static string rs_FormatBleuTurquoise { get { return GetRessource(StateHolder.iih(-2146997488), ResourceStrings.iir()); } }
        public static string rs_FormatDansReport { get { return GetRessource(StateHolder.iih(-2146997449), ResourceStrings.iir()); } }
        public static string rs_FormatDate { get { return GetRessource(StateHolder.iih(-2146997431), ResourceStrings.iir()); } }
        public static string rs_FormatDeFichier { get { return GetRessource(StateHolder.iih(-2146997403), ResourceStrings.iir()); } }
        public static string rs_FormatDeLaZone { get { return GetRessource(StateHolder.iih(-2146997380), ResourceStrings.iir()); } }
        public static string rs_FormatDesDonnees { get { return GetRessource(StateHolder.iih(-2146998124), ResourceStrings.iir()); } }
        public static string rs_FormatDesPreferences { get { return GetRessource(StateHolder.iih(-2146998098), ResourceStrings.iir()); } }
        /// <summary>
        /// 'formater' sorts after 'formatdes' (e after d) and before 'formatet' (r before t). That
        /// places rs_FormaterLeDocument between rs_FormatDesPreferences and rs_FormatEtMiseEnPage.
        /// </summary>
        public static string rs_FormaterLeDocument { get { return GetRessource(StateHolder.iih(-2146998068), ResourceStrings.iir()); } }
        public static string rs_FormatEtMiseEnPage { get { return GetRessource(StateHolder.iih(-2146998048), ResourceStrings.iir()); } }
        public static string rs_FormatExportCsv { get { return GetRessource(StateHolder.iih(-2146998268), ResourceStrings.iir()); } }
        public static string rs_FormatExportTexte { get { return GetRessource(StateHolder.iih(-2146998241), ResourceStrings.iir()); } }
        public static string rs_FormatGris { get { return GetRessource(StateHolder.iih(-2146998224), ResourceStrings.iir()); } }
        public static string rs_FormatListing { get { return GetRessource(StateHolder.iih(-2146998196), ResourceStrings.iir()); } }
        public static string rs_FormatMarron { get { return GetRessource(StateHolder.iih(-2146998171), ResourceStrings.iir()); } }
        public static string rs_FormatNoir { get { return GetRessource(StateHolder.iih(-2146998157), ResourceStrings.iir()); } }
        public static string rs_FormatOrange { get { return GetRessource(StateHolder.iih(-2146997873), ResourceStrings.iir()); } }
        public static string rs_FormatParDefaut { get { return GetRessource(StateHolder.iih(-2146997851), ResourceStrings.iir()); } }
        public static string rs_FormatPersonnalised { get { return GetRessource(StateHolder.iih(-2146997828), ResourceStrings.iir()); } }
        public static string rs_FormatPreference { get { return GetRessource(StateHolder.iih(-2146997805), ResourceStrings.iir()); } }
        public static string rs_FormatReport { get { return GetRessource(StateHolder.iih(-2146997771), ResourceStrings.iir()); } }
        public static string rs_FormatRouge { get { return GetRessource(StateHolder.iih(-2146998013), ResourceStrings.iir()); } }
        public static string rs_FormatStandard { get { return GetRessource(StateHolder.iih(-2146997986), ResourceStrings.iir()); } }
        public static string rs_FormatTableau { get { return GetRessource(StateHolder.iih(-2146997962), ResourceStrings.iir()); } }
        public static string rs_FormatTexte { get { return GetRessource(StateHolder.iih(-2146997937), ResourceStrings.iir()); } }
        public static string rs_FormatTitres { get { return GetRessource(StateHolder.iih(-2146997926), ResourceStrings.iir()); } }
        public static string rs_FormatVert { get { return GetRessource(StateHolder.iih(-2146997904), ResourceStrings.iir()); } }
        public static string rs_FormatViolet { get { return GetRessource(StateHolder.iih(-2146998644), ResourceStrings.iir()); } }
        public static string rs_FormatX { get { return GetRessource(StateHolder.iih(-2146998630), ResourceStrings.iir()); } }
        public static string rs_FormatZebre { get { return GetRessource(StateHolder.iih(-2146998603), ResourceStrings.iir()); } }
        public static string rs_Formule { get { return GetRessource(StateHolder.iih(-2146998592), ResourceStrings.iir()); } }
        public static string rs_FormuleCaseWhenNombreParametreImpair { get { return GetRessource(StateHolder.iih(-2146998573), ResourceStrings.iir()); } }
        public static string rs_FormuleCaseWhenNombreParametreMinimum3 { get { return GetRessource(StateHolder.iih(-2146998783), ResourceStrings.iir()); } }
        public static string rs_FormuleChampCalculed { get { return GetRessource(StateHolder.iih(-2146998735), ResourceStrings.iir()); } }
        public static string rs_FormuleChampPasAccessibleDansExtension { get { return GetRessource(StateHolder.iih(-2146998697), ResourceStrings.iir()); } }
        public static string rs_FormuleChampReport { get { return GetRessource(StateHolder.iih(-2146998393), ResourceStrings.iir()); } }
        public static string rs_FormuleContenuDansExcelXSelementFormuleExcel { get { return GetRessource(StateHolder.iih(-2146998373), ResourceStrings.iir()); } }
        public static string rs_FormuleCreeReferecneCicrulaire { get { return GetRessource(StateHolder.iih(-2146998319), ResourceStrings.iir()); } }
        public static string rs_FormuleDeCeChampUtiliseUnOuPlusieursChampsObsoletes { get { return GetRessource(StateHolder.iih(-2146998279), ResourceStrings.iir()); } }
        public static string rs_FormuleDeuxParametresMax { get { return GetRessource(StateHolder.iih(-2146998468), ResourceStrings.iir()); } }
        public static string rs_FormuleDoitRenvoyerBooleen { get { return GetRessource(StateHolder.iih(-2146998434), ResourceStrings.iir()); } }
        /// <summary>
        /// A reference such as
        /// Traduction.rs_FormuleExcelChampXInvalideTousChampsFormuleDoiventEtrPresentsDansReport
        /// binds to this getter at compile time. Because it is a property rather than a const, the
        /// text is produced when read and is never copied into the calling code.
        /// </summary>
        public static string rs_FormuleExcelChampXInvalideTousChampsFormuleDoiventEtrPresentsDansReport { get { return GetRessource(StateHolder.iih(-2146998406), ResourceStrings.iir()); } }
        public static string rs_FormuleExcelIndicateurs { get { return GetRessource(StateHolder.iih(-2146999083), ResourceStrings.iir()); } }
        public static string rs_FormuleExcelInvalideTousChampsFormuleDoiventEtrPresentsDansReport { get { return GetRessource(StateHolder.iih(-2146999052), ResourceStrings.iir()); } }
        public static string rs_FormuleFiltreInvalide { get { return GetRessource(StateHolder.iih(-2146999239), ResourceStrings.iir()); } }
        public static string rs_FormuleImpossibleChampSourceModeleConso { get { return GetRessource(StateHolder.iih(-2146999202), ResourceStrings.iir()); } }
        public static string rs_FormuleIncompatibleExcel { get { return GetRessource(StateHolder.iih(-2146998903), ResourceStrings.iir()); } }
        public static string rs_FormuleIncompatibleSQL { get { return GetRessource(StateHolder.iih(-2146998869), ResourceStrings.iir()); } }
        public static string rs_FormuleInvalide { get { return GetRessource(StateHolder.iih(-2146998837), ResourceStrings.iir()); } }
        /// <summary>
        /// rs_FormuleInvalide and rs_FormuleInvalide0 pass -2146998837 and -2146998814
        /// respectively. The trailing 0 makes a different identifier, and no code here links the
        /// two.
        /// </summary>
        public static string rs_FormuleInvalide0 { get { return GetRessource(StateHolder.iih(-2146998814), ResourceStrings.iir()); } }
        public static string rs_FormuleInvalideChampAgregeEtNonAgrege { get { return GetRessource(StateHolder.iih(-2146999036), ResourceStrings.iir()); } }
        public static string rs_FormuleInvalideChampAgregeSourceEtDest { get { return GetRessource(StateHolder.iih(-2146998987), ResourceStrings.iir()); } }
        public static string rs_FormuleLibelle { get { return GetRessource(StateHolder.iih(-2146998939), ResourceStrings.iir()); } }
        public static string rs_FormuleMauvaisType { get { return GetRessource(StateHolder.iih(-2146998915), ResourceStrings.iir()); } }
        public static string rs_FormuleNbParamIncorrect { get { return GetRessource(StateHolder.iih(-2146999663), ResourceStrings.iir()); } }
        public static string rs_FormuleNonTableCorrespondance { get { return GetRessource(StateHolder.iih(-2146999632), ResourceStrings.iir()); } }
        public static string rs_FormuleSansParametre { get { return GetRessource(StateHolder.iih(-2146999591), ResourceStrings.iir()); } }
        public static string rs_FormuleTexteQuoteSimple { get { return GetRessource(StateHolder.iih(-2146999553), ResourceStrings.iir()); } }
        public static string rs_FormuleUtiliseChampsQuiSontObsoletes { get { return GetRessource(StateHolder.iih(-2146999778), ResourceStrings.iir()); } }
        public static string rs_FormuleValeurParDefaut { get { return GetRessource(StateHolder.iih(-2146999732), ResourceStrings.iir()); } }
        public static string rs_FormuleValide { get { return GetRessource(StateHolder.iih(-2146999700), ResourceStrings.iir()); } }
        /// <summary>
        /// If GetRessource yields an empty string, the property returns that empty string
        /// unchanged. The getter never substitutes its own name or any default text.
        /// </summary>
        public static string rs_FormuleVide { get { return GetRessource(StateHolder.iih(-2146999419), ResourceStrings.iir()); } }
        public static string rs_FormuleXElementMauvaiseSeparateur { get { return GetRessource(StateHolder.iih(-2146999408), ResourceStrings.iir()); } }
        public static string rs_FormuleXNombreParametreMinimum2 { get { return GetRessource(StateHolder.iih(-2146999355), ResourceStrings.iir()); } }
        public static string rs_FormuleZoneIncompatibleConsoFichier { get { return GetRessource(StateHolder.iih(-2146999316), ResourceStrings.iir()); } }
        public static string rs_Fournisseur { get { return GetRessource(StateHolder.iih(-2146999533), ResourceStrings.iir()); } }
        public static string rs_Francais { get { return GetRessource(StateHolder.iih(-2146999506), ResourceStrings.iir()); } }
        /// <summary>
        /// Entries for places and languages are plain lookups like the rest. The getter reads no
        /// culture or language setting itself, so any dependence of the text on language comes from
        /// the three calls it makes.
        /// </summary>
        public static string rs_France { get { return GetRessource(StateHolder.iih(-2146999496), ResourceStrings.iir()); } }
        public static string rs_FranceGuadeloupe { get { return GetRessource(StateHolder.iih(-2146999480), ResourceStrings.iir()); } }
        public static string rs_FranceGuyane { get { return GetRessource(StateHolder.iih(-2146999454), ResourceStrings.iir()); } }
        public static string rs_FranceMartinique { get { return GetRessource(StateHolder.iih(-2146999432), ResourceStrings.iir()); } }
        public static string rs_FranceMayotte { get { return GetRessource(StateHolder.iih(-2147000174), ResourceStrings.iir()); } }
        public static string rs_FranceNouvelleCaledonie { get { return GetRessource(StateHolder.iih(-2147000149), ResourceStrings.iir()); } }
        public static string rs_FrancePolynesieFrancaise { get { return GetRessource(StateHolder.iih(-2147000118), ResourceStrings.iir()); } }
        public static string rs_FranceReunion { get { return GetRessource(StateHolder.iih(-2147000076), ResourceStrings.iir()); } }
        public static string rs_Frequence { get { return GetRessource(StateHolder.iih(-2147000307), ResourceStrings.iir()); } }
        public static string rs_FrequenceMajToken { get { return GetRessource(StateHolder.iih(-2147000290), ResourceStrings.iir()); } }
        public static string rs_Froid { get { return GetRessource(StateHolder.iih(-2147000269), ResourceStrings.iir()); } }
        /// <summary>
        /// rs_FTP sorts after rs_Froid because 't' follows 'r' once case is ignored, whatever
        /// capitals 'FTP' carries.
        /// </summary>
        public static string rs_FTP { get { return GetRessource(StateHolder.iih(-2147000256), ResourceStrings.iir()); } }
        public static string rs_FusibleEcritureBaseDeLogs { get { return GetRessource(StateHolder.iih(-2147000233), ResourceStrings.iir()); } }
        public static string rs_FusionDeCellules { get { return GetRessource(StateHolder.iih(-2147000208), ResourceStrings.iir()); } }
        /// <summary>
        /// rs_FusionDeCellules, rs_FusionnerCellules and rs_FusionnerLesCellules are three
        /// properties with three constants. A call site picks a lookup by picking a name, and
        /// editing one line affects only callers of that name.
        /// </summary>
        public static string rs_FusionnerCellules { get { return GetRessource(StateHolder.iih(-2146999926), ResourceStrings.iir()); } }
        public static string rs_FusionnerLesCellules { get { return GetRessource(StateHolder.iih(-2146999889), ResourceStrings.iir()); } }
        public static string rs_Gabon { get { return GetRessource(StateHolder.iih(-2146999859), ResourceStrings.iir()); } }
        public static string rs_GarderCommentaire { get { return GetRessource(StateHolder.iih(-2146999854), ResourceStrings.iir()); } }
        public static string rs_GarderConfiguration { get { return GetRessource(StateHolder.iih(-2146999817), ResourceStrings.iir()); } }
        public static string rs_Gauche { get { return GetRessource(StateHolder.iih(-2147000054), ResourceStrings.iir()); } }
        public static string rs_General { get { return GetRessource(StateHolder.iih(-2147000038), ResourceStrings.iir()); } }
        public static string rs_GenerationAutomatiqueDeLaRequete { get { return GetRessource(StateHolder.iih(-2147000011), ResourceStrings.iir()); } }
        public static string rs_GenerationAutomatiqueRSD { get { return GetRessource(StateHolder.iih(-2146999969), ResourceStrings.iir()); } }
        public static string rs_Generer { get { return GetRessource(StateHolder.iih(-2146999943), ResourceStrings.iir()); } }
        public static string rs_GenererAsTcdSansMiseEnForme { get { return GetRessource(StateHolder.iih(-2147000696), ResourceStrings.iir()); } }
        public static string rs_GenererCSVAvecBOM { get { return GetRessource(StateHolder.iih(-2147000649), ResourceStrings.iir()); } }
        public static string rs_GenererEnvironnementBE { get { return GetRessource(StateHolder.iih(-2147000632), ResourceStrings.iir()); } }
        public static string rs_GenererGraphiqueAutonome { get { return GetRessource(StateHolder.iih(-2147000600), ResourceStrings.iir()); } }
        public static string rs_GenererGUID { get { return GetRessource(StateHolder.iih(-2147000822), ResourceStrings.iir()); } }
        public static string rs_GenererMotDePasse { get { return GetRessource(StateHolder.iih(-2147000799), ResourceStrings.iir()); } }
        public static string rs_GenererReport { get { return GetRessource(StateHolder.iih(-2147000774), ResourceStrings.iir()); } }
        public static string rs_GenererReportVide { get { return GetRessource(StateHolder.iih(-2147000749), ResourceStrings.iir()); } }
        public static string rs_GenererUneExtension { get { return GetRessource(StateHolder.iih(-2147000716), ResourceStrings.iir()); } }
        /// <summary>
        /// Ignoring case, 'generi' sorts after 'genere', so rs_Generique follows every
        /// rs_Generer... entry rather than sitting beside rs_General.
        /// </summary>
        public static string rs_Generique { get { return GetRessource(StateHolder.iih(-2147000437), ResourceStrings.iir()); } }
        public static string rs_Geographie { get { return GetRessource(StateHolder.iih(-2147000412), ResourceStrings.iir()); } }
        public static string rs_GeolocalisationAucune { get { return GetRessource(StateHolder.iih(-2147000400), ResourceStrings.iir()); } }
        public static string rs_GeolocalisationCodeDepartement { get { return GetRessource(StateHolder.iih(-2147000367), ResourceStrings.iir()); } }
        public static string rs_GeolocalisationCodePostal { get { return GetRessource(StateHolder.iih(-2147000327), ResourceStrings.iir()); } }
        public static string rs_GeolocalisationCommune { get { return GetRessource(StateHolder.iih(-2147000550), ResourceStrings.iir()); } }
        public static string rs_GeolocalisationDepartement { get { return GetRessource(StateHolder.iih(-2147000518), ResourceStrings.iir()); } }
        public static string rs_GeolocalisationHerite { get { return GetRessource(StateHolder.iih(-2147000474), ResourceStrings.iir()); } }
        public static string rs_GeolocalisationPaysMonde { get { return GetRessource(StateHolder.iih(-2147001209), ResourceStrings.iir()); } }
        public static string rs_GeolocalisationRegion { get { return GetRessource(StateHolder.iih(-2147001183), ResourceStrings.iir()); } }
        public static string rs_GererLangues { get { return GetRessource(StateHolder.iih(-2147001146), ResourceStrings.iir()); } }
        public static string rs_GestionAlertesSurIndicateurX { get { return GetRessource(StateHolder.iih(-2147001124), ResourceStrings.iir()); } }
        public static string rs_GestionAutorisations { get { return GetRessource(StateHolder.iih(-2147001094), ResourceStrings.iir()); } }
        public static string rs_GestionDesDroits { get { return GetRessource(StateHolder.iih(-2147001320), ResourceStrings.iir()); } }
        public static string rs_GestionDesETLs { get { return GetRessource(StateHolder.iih(-2147001294), ResourceStrings.iir()); } }
        /// <summary>
        /// Without case, 'gestiondesserv' precedes 'gestiondessour', so this entry comes before
        /// rs_GestionDesSources.
        /// </summary>
        public static string rs_GestionDesServeursFTP { get { return GetRessource(StateHolder.iih(-2147001270), ResourceStrings.iir()); } }
        public static string rs_GestionDesSources { get { return GetRessource(StateHolder.iih(-2147001237), ResourceStrings.iir()); } }
        public static string rs_GestionDesTextesLongs { get { return GetRessource(StateHolder.iih(-2147000948), ResourceStrings.iir()); } }
        public static string rs_GestionDuFichierExistant { get { return GetRessource(StateHolder.iih(-2147000915), ResourceStrings.iir()); } }
        /// <summary>
        /// The capitals in ETL sort as 'etl', and 'gestione' follows 'gestiond'. That is why this
        /// entry lands after rs_GestionDuFichierExistant and before rs_GestionLicencesUtilisateurs.
        /// </summary>
        public static string rs_GestionETLPeutPasEtreModifieeCarUtiliseParX { get { return GetRessource(StateHolder.iih(-2147000881), ResourceStrings.iir()); } }
        public static string rs_GestionLicencesUtilisateurs { get { return GetRessource(StateHolder.iih(-2147000838), ResourceStrings.iir()); } }
        public static string rs_GestionModeles { get { return GetRessource(StateHolder.iih(-2147001055), ResourceStrings.iir()); } }
        public static string rs_GestionTris { get { return GetRessource(StateHolder.iih(-2147001031), ResourceStrings.iir()); } }
        public static string rs_GestionUtilisateurs { get { return GetRessource(StateHolder.iih(-2147001004), ResourceStrings.iir()); } }
        /// <summary>
        /// Despite its name, this property is a text lookup like the others. A read refreshes
        /// nothing and calls only StateHolder.iih, ResourceStrings.iir and GetRessource.
        /// </summary>
        public static string rs_GetAndRefresh { get { return GetRessource(StateHolder.iih(-2147000981), ResourceStrings.iir()); } }
        public static string rs_Ghana { get { return GetRessource(StateHolder.iih(-2147001728), ResourceStrings.iir()); } }
        public static string rs_GlisserPourNouveauSegment { get { return GetRessource(StateHolder.iih(-2147001711), ResourceStrings.iir()); } }
        public static string rs_GlisserPourNouvelleRupture { get { return GetRessource(StateHolder.iih(-2147001678), ResourceStrings.iir()); } }
        public static string rs_GlissezDeposezVotreFichierCsv { get { return GetRessource(StateHolder.iih(-2147001634), ResourceStrings.iir()); } }
        public static string rs_Glossaire { get { return GetRessource(StateHolder.iih(-2147001849), ResourceStrings.iir()); } }
        public static string rs_Granularite { get { return GetRessource(StateHolder.iih(-2147001840), ResourceStrings.iir()); } }
        public static string rs_Graphique { get { return GetRessource(StateHolder.iih(-2147001809), ResourceStrings.iir()); } }
        /// <summary>
        /// This is the last entry, and rs_Graphique above it is a separate lookup (-2147001809
        /// against -2147001800 here). Keeping the alphabetical layout, a property whose name sorts
        /// after this one goes right after this line, before the class's closing brace.
        /// </summary>
        public static string rs_Graphique0Introuvable { get { return GetRessource(StateHolder.iih(-2147001800), ResourceStrings.iir()); } }
    }
}
