/*
 * Exposes a set of read-only static string properties on the static class Traduction, and each one
 * produces its text on demand instead of storing it. Every getter follows the same path: it passes
 * its own integer literal to StateHolder.GetString, calls ResourceStrings.GetSource, hands both
 * results to GetRessource and returns that value unchanged. No field is read or written here, so
 * the properties share no state of their own; any state involved belongs to those three calls. No
 * property depends on another, so callers can read them in any order without setup here.
 */
namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// The getter evaluates its arguments left to right, as C# requires:
        /// StateHolder.GetString(-2147175038) runs first, then ResourceStrings.GetSource(), and
        /// only then GetRessource receives both results. Nothing is cached, so each read of
        /// rs_SousTotalLigne repeats all three calls. A caller that reads the same property many
        /// times in a loop pays for the full chain each time, and can keep the returned string in a
        /// local if it needs one value throughout.
        /// </summary>
        public static string rs_SousTotalLigne { get { return GetRessource(StateHolder.GetString(-2147175038), ResourceStrings.GetSource()); } }
        public static string rs_SousTotaux { get { return GetRessource(StateHolder.GetString(-2147175014), ResourceStrings.GetSource()); } }
        public static string rs_SousTotauxSurChampX { get { return GetRessource(StateHolder.GetString(-2147174986), ResourceStrings.GetSource()); } }
        /// <summary>
        /// Two properties whose names differ only in a suffix, such as rs_SparklineColonne and
        /// rs_SparklineLigne, are separate identifiers with separate literals (-2147174955 and
        /// -2147174929). Editing one leaves the other untouched.
        /// </summary>
        public static string rs_SparklineColonne { get { return GetRessource(StateHolder.GetString(-2147174955), ResourceStrings.GetSource()); } }
        public static string rs_SparklineLigne { get { return GetRessource(StateHolder.GetString(-2147174929), ResourceStrings.GetSource()); } }
        /// <summary>
        /// The literals do not follow the alphabetical order of the names. rs_Sparklines uses
        /// -2147175161, which is lower than the -2147174929 used by rs_SparklineLigne just before
        /// it. Moving a property up or down changes nothing at run time. Editing its literal
        /// changes which value GetString is asked for.
        /// </summary>
        public static string rs_Sparklines { get { return GetRessource(StateHolder.GetString(-2147175161), ResourceStrings.GetSource()); } }
        /// <summary>
        /// Worked trace for a read of Traduction.rs_SQL: GetString(-2147175149) is called, then
        /// GetSource(), then GetRessource(firstResult, secondResult), and that return value goes
        /// straight back to the caller. The same three steps apply to every property below, with
        /// only the literal changing.
        /// </summary>
        public static string rs_SQL { get { return GetRessource(StateHolder.GetString(-2147175149), ResourceStrings.GetSource()); } }
        public static string rs_SQLite { get { return GetRessource(StateHolder.GetString(-2147175130), ResourceStrings.GetSource()); } }
        /// <summary>
        /// The property name is only a C# identifier. The returned text comes entirely from the
        /// calls in the getter, so renaming rs_SQLiteNatif changes which call sites compile but not
        /// what they receive, as long as the literal stays the same.
        /// </summary>
        public static string rs_SQLiteNatif { get { return GetRessource(StateHolder.GetString(-2147175114), ResourceStrings.GetSource()); } }
        public static string rs_SQLServer { get { return GetRessource(StateHolder.GetString(-2147175091), ResourceStrings.GetSource()); } }
        public static string rs_SQLX_Incompatible { get { return GetRessource(StateHolder.GetString(-2147175074), ResourceStrings.GetSource()); } }
        public static string rs_SqlXEtExcelXInterditFormuleLibelle { get { return GetRessource(StateHolder.GetString(-2147175053), ResourceStrings.GetSource()); } }
        /// <summary>
        /// Each property has a get accessor and no set accessor. Any attempt to assign
        /// Traduction.rs_StackTrace is rejected at compile time, and the text can only change
        /// through what the called methods return.
        /// </summary>
        public static string rs_StackTrace { get { return GetRessource(StateHolder.GetString(-2147175769), ResourceStrings.GetSource()); } }
        public static string rs_Standard { get { return GetRessource(StateHolder.GetString(-2147175757), ResourceStrings.GetSource()); } }
        public static string rs_Statut { get { return GetRessource(StateHolder.GetString(-2147175731), ResourceStrings.GetSource()); } }
        /// <summary>
        /// A long name like this one has the same cost as a short one at run time, because the
        /// getter body is identical apart from the literal -2147175715.
        /// </summary>
        public static string rs_StatutUtilisateurDefiniDansFournisseurIdentitePasModifiableIci { get { return GetRessource(StateHolder.GetString(-2147175715), ResourceStrings.GetSource()); } }
        public static string rs_StructureChangeRedefinirChamps { get { return GetRessource(StateHolder.GetString(-2147175899), ResourceStrings.GetSource()); } }
        public static string rs_StructureFichierCSVIncorrecte { get { return GetRessource(StateHolder.GetString(-2147175859), ResourceStrings.GetSource()); } }
        public static string rs_StructureFichiersConsolidedPasHomogene { get { return GetRessource(StateHolder.GetString(-2147175830), ResourceStrings.GetSource()); } }
        /// <summary>
        /// rs_StructureFichiersConsolidedPasHomogene and the longer
        /// rs_StructureFichiersConsolidedPasHomogeneAvecNomFichier are distinct members with
        /// distinct literals (-2147175830 and -2147175526). A caller picks between them by name,
        /// and neither getter calls the other.
        /// </summary>
        public static string rs_StructureFichiersConsolidedPasHomogeneAvecNomFichier { get { return GetRessource(StateHolder.GetString(-2147175526), ResourceStrings.GetSource()); } }
        public static string rs_Style { get { return GetRessource(StateHolder.GetString(-2147175464), ResourceStrings.GetSource()); } }
        public static string rs_StyleBordures { get { return GetRessource(StateHolder.GetString(-2147175447), ResourceStrings.GetSource()); } }
        /// <summary>
        /// No try or catch surrounds the calls. If GetString, GetSource or GetRessource throws, the
        /// exception leaves this getter unchanged and reaches whoever read rs_Succes.
        /// </summary>
        public static string rs_Succes { get { return GetRessource(StateHolder.GetString(-2147175674), ResourceStrings.GetSource()); } }
        public static string rs_Suede { get { return GetRessource(StateHolder.GetString(-2147175658), ResourceStrings.GetSource()); } }
        public static string rs_Suffixe { get { return GetRessource(StateHolder.GetString(-2147175641), ResourceStrings.GetSource()); } }
        public static string rs_SuffixerNomSQLPar { get { return GetRessource(StateHolder.GetString(-2147175626), ResourceStrings.GetSource()); } }
        public static string rs_SuffixerPar { get { return GetRessource(StateHolder.GetString(-2147175605), ResourceStrings.GetSource()); } }
        public static string rs_Suisse { get { return GetRessource(StateHolder.GetString(-2147175578), ResourceStrings.GetSource()); } }
        public static string rs_SuiteProblemeVeuillezActualiserChampsTtableModeleUtilisant { get { return GetRessource(StateHolder.GetString(-2147175562), ResourceStrings.GetSource()); } }
        /// <summary>
        /// The result of GetRessource is returned as is. Whatever it yields, whether null, empty or
        /// any other string, is what the caller of rs_Suivant sees, because the getter performs no
        /// check or substitution.
        /// </summary>
        public static string rs_Suivant { get { return GetRessource(StateHolder.GetString(-2147176270), ResourceStrings.GetSource()); } }
        public static string rs_SuivantInteropTcd { get { return GetRessource(StateHolder.GetString(-2147176243), ResourceStrings.GetSource()); } }
        public static string rs_SuperieurA { get { return GetRessource(StateHolder.GetString(-2147176218), ResourceStrings.GetSource()); } }
        public static string rs_SuperieurEgalA { get { return GetRessource(StateHolder.GetString(-2147176206), ResourceStrings.GetSource()); } }
        public static string rs_SuperposerLegendeADroite { get { return GetRessource(StateHolder.GetString(-2147176438), ResourceStrings.GetSource()); } }
        public static string rs_SuperposerLegendeAGauche { get { return GetRessource(StateHolder.GetString(-2147176396), ResourceStrings.GetSource()); } }
        public static string rs_Supervision { get { return GetRessource(StateHolder.GetString(-2147176362), ResourceStrings.GetSource()); } }
        public static string rs_SupplyChain { get { return GetRessource(StateHolder.GetString(-2147176339), ResourceStrings.GetSource()); } }
        public static string rs_SupportSubversion { get { return GetRessource(StateHolder.GetString(-2147176328), ResourceStrings.GetSource()); } }
        /// <summary>
        /// Each literal is written without a suffix and lies between int.MinValue (-2147483648) and
        /// zero, so C# types it as int. For example, -2147176035 is 307613 above int.MinValue, so
        /// it needs no long.
        /// </summary>
        public static string rs_SuppressionAccesOneDrive { get { return GetRessource(StateHolder.GetString(-2147176035), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionAncienEnregistrements { get { return GetRessource(StateHolder.GetString(-2147176001), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionAncienneTable { get { return GetRessource(StateHolder.GetString(-2147175967), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionAvecSucces { get { return GetRessource(StateHolder.GetString(-2147176189), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionCellules { get { return GetRessource(StateHolder.GetString(-2147176160), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionChampDesactiveRegroupementSuivant { get { return GetRessource(StateHolder.GetString(-2147176121), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionConditionX { get { return GetRessource(StateHolder.GetString(-2147176067), ResourceStrings.GetSource()); } }
        /// <summary>
        /// This shows the same independence from order again: rs_SuppressionConnexion uses
        /// -2147176814 directly after rs_SuppressionConditionX at -2147176067. Adding a property
        /// anywhere in the list affects no other entry.
        /// </summary>
        public static string rs_SuppressionConnexion { get { return GetRessource(StateHolder.GetString(-2147176814), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionCritereRemiseZeroTableDW { get { return GetRessource(StateHolder.GetString(-2147176784), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionDefintionX { get { return GetRessource(StateHolder.GetString(-2147176729), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionDesChamps { get { return GetRessource(StateHolder.GetString(-2147176956), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionDesJointures { get { return GetRessource(StateHolder.GetString(-2147176934), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionDesLiensVirtuels { get { return GetRessource(StateHolder.GetString(-2147176891), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionDesTables { get { return GetRessource(StateHolder.GetString(-2147176864), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionDestinataireX { get { return GetRessource(StateHolder.GetString(-2147176570), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionDeXUtilisateurs { get { return GetRessource(StateHolder.GetString(-2147176544), ResourceStrings.GetSource()); } }
        /// <summary>
        /// GetSource() is called afresh on every read, not once per class. The text obtained
        /// therefore depends on what both calls return at the moment of that read, and nothing in
        /// this getter fixes it to an earlier value.
        /// </summary>
        public static string rs_SuppressionDonneesMiseJourDonneesInsertionDonnees { get { return GetRessource(StateHolder.GetString(-2147176500), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionDossier { get { return GetRessource(StateHolder.GetString(-2147176703), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionDuModeleXDesETLs { get { return GetRessource(StateHolder.GetString(-2147176667), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionDUnBloc { get { return GetRessource(StateHolder.GetString(-2147176640), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionDUneTranche { get { return GetRessource(StateHolder.GetString(-2147176604), ResourceStrings.GetSource()); } }
        /// <summary>
        /// rs_SuppressionDuTotalColonne (-2147177340) and rs_SuppressionDuTotalLigne (-2147177311)
        /// differ in both name and literal. A new entry copied from a neighbour must change both,
        /// because two properties sharing a literal would issue identical calls and give identical
        /// text.
        /// </summary>
        public static string rs_SuppressionDuTotalColonne { get { return GetRessource(StateHolder.GetString(-2147177340), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionDuTotalLigne { get { return GetRessource(StateHolder.GetString(-2147177311), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionEnCours { get { return GetRessource(StateHolder.GetString(-2147177280), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionEnregistrementsObsolete { get { return GetRessource(StateHolder.GetString(-2147177244), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionExtension { get { return GetRessource(StateHolder.GetString(-2147177464), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionIndexes { get { return GetRessource(StateHolder.GetString(-2147177426), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionJointureEntreXEtY { get { return GetRessource(StateHolder.GetString(-2147177406), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionLeChampXUtilisChampYVoulezVousDesactiver { get { return GetRessource(StateHolder.GetString(-2147177368), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionLiaison { get { return GetRessource(StateHolder.GetString(-2147177041), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionLiaisonAvecChampsIdentiques { get { return GetRessource(StateHolder.GetString(-2147177021), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionLienVirtuelEntreXEtY { get { return GetRessource(StateHolder.GetString(-2147176973), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionLigne { get { return GetRessource(StateHolder.GetString(-2147177190), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionLignesEntraineSuppressionXReportsVVContinuer { get { return GetRessource(StateHolder.GetString(-2147177156), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionLignesPossibleSelectionHomogene1LigneMinimum { get { return GetRessource(StateHolder.GetString(-2147177089), ResourceStrings.GetSource()); } }
        /// <summary>
        /// Since Traduction is a static class, it cannot be instantiated. Every member is reached
        /// as Traduction.rs_Name, and the getters have no instance data to consult.
        /// </summary>
        public static string rs_SuppressionModele { get { return GetRessource(StateHolder.GetString(-2147177794), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionPageX { get { return GetRessource(StateHolder.GetString(-2147177773), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionProjet0 { get { return GetRessource(StateHolder.GetString(-2147177739), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionRapports { get { return GetRessource(StateHolder.GetString(-2147177975), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionRapportX { get { return GetRessource(StateHolder.GetString(-2147177940), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionReport { get { return GetRessource(StateHolder.GetString(-2147177917), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionReportActifTableur { get { return GetRessource(StateHolder.GetString(-2147177884), ResourceStrings.GetSource()); } }
        /// <summary>
        /// As C# identifiers, the names are case-sensitive and must be unique within the class.
        /// Declaring a second rs_SuppressionSurchargeSerie, even with a different literal, fails to
        /// compile.
        /// </summary>
        public static string rs_SuppressionSurchargeSerie { get { return GetRessource(StateHolder.GetString(-2147177587), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionTableCreationTableInsertionDonnees { get { return GetRessource(StateHolder.GetString(-2147177554), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionTableDW { get { return GetRessource(StateHolder.GetString(-2147177497), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionTablesEtJointures { get { return GetRessource(StateHolder.GetString(-2147177477), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionTableX { get { return GetRessource(StateHolder.GetString(-2147177695), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionUnRapport { get { return GetRessource(StateHolder.GetString(-2147177670), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionUtilisateurAucuneLicence { get { return GetRessource(StateHolder.GetString(-2147177640), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionUtilisateursADInactifs { get { return GetRessource(StateHolder.GetString(-2147178353), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionUtilisateursInactifsAvecSucces { get { return GetRessource(StateHolder.GetString(-2147178320), ResourceStrings.GetSource()); } }
        public static string rs_SuppressionUtilisateursInactifsSansLicence { get { return GetRessource(StateHolder.GetString(-2147178259), ResourceStrings.GetSource()); } }
        /// <summary>
        /// rs_Supprimer is the shortest of the Supprimer names, but it is an independent member.
        /// Properties such as rs_SupprimerChamp that start with the same letters share nothing with
        /// it beyond the common call pattern.
        /// </summary>
        public static string rs_Supprimer { get { return GetRessource(StateHolder.GetString(-2147178471), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerCetteExecution { get { return GetRessource(StateHolder.GetString(-2147178454), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerCetteVersion { get { return GetRessource(StateHolder.GetString(-2147178411), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerChamp { get { return GetRessource(StateHolder.GetString(-2147178390), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerChampCalculed { get { return GetRessource(StateHolder.GetString(-2147178110), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerChampReport { get { return GetRessource(StateHolder.GetString(-2147178078), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerChampsSelectionnes { get { return GetRessource(StateHolder.GetString(-2147178048), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerChampTransformed { get { return GetRessource(StateHolder.GetString(-2147178001), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerCondition { get { return GetRessource(StateHolder.GetString(-2147178232), ResourceStrings.GetSource()); } }
        /// <summary>
        /// No arguments are passed to the getter, so any values a caller wants inserted into the
        /// returned text must be handled after the read. The getter itself returns only what
        /// GetRessource produced.
        /// </summary>
        public static string rs_SupprimerConditionXVVContinuer { get { return GetRessource(StateHolder.GetString(-2147178196), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerContenueReportVVContinuer { get { return GetRessource(StateHolder.GetString(-2147178156), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerDossierPublied { get { return GetRessource(StateHolder.GetString(-2147178120), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerEspaceDebutFin { get { return GetRessource(StateHolder.GetString(-2147178853), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerFichierDiffuser { get { return GetRessource(StateHolder.GetString(-2147178822), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerFiltre { get { return GetRessource(StateHolder.GetString(-2147178780), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerGroupe { get { return GetRessource(StateHolder.GetString(-2147178753), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerGroupeFiltre { get { return GetRessource(StateHolder.GetString(-2147178986), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerIndicateur { get { return GetRessource(StateHolder.GetString(-2147178953), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerJointure { get { return GetRessource(StateHolder.GetString(-2147178934), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerLaDiffusionX { get { return GetRessource(StateHolder.GetString(-2147178897), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerLaProgrammationX { get { return GetRessource(StateHolder.GetString(-2147178612), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerLaRequeteX { get { return GetRessource(StateHolder.GetString(-2147178583), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerLeChamp { get { return GetRessource(StateHolder.GetString(-2147178548), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerLeDashboardX { get { return GetRessource(StateHolder.GetString(-2147178522), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerLeDossierX { get { return GetRessource(StateHolder.GetString(-2147178745), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerLeMot { get { return GetRessource(StateHolder.GetString(-2147178726), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerLeProgrammeX { get { return GetRessource(StateHolder.GetString(-2147178702), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerLeRapport { get { return GetRessource(StateHolder.GetString(-2147178669), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerLesDoublons { get { return GetRessource(StateHolder.GetString(-2147178633), ResourceStrings.GetSource()); } }
        /// <summary>
        /// The literal -2147179371 for rs_SupprimerLiaison is lower than the literals of the
        /// rs_SupprimerLe entries above it. This is further evidence that the numeric order and the
        /// declaration order are unrelated.
        /// </summary>
        public static string rs_SupprimerLiaison { get { return GetRessource(StateHolder.GetString(-2147179371), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerLicence { get { return GetRessource(StateHolder.GetString(-2147179345), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerLienVirtuel { get { return GetRessource(StateHolder.GetString(-2147179327), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerListeDeChamps { get { return GetRessource(StateHolder.GetString(-2147179289), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerPlusieursRapportsVVC { get { return GetRessource(StateHolder.GetString(-2147179513), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerRapportXVVC { get { return GetRessource(StateHolder.GetString(-2147179476), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerRequete { get { return GetRessource(StateHolder.GetString(-2147179454), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerSelection { get { return GetRessource(StateHolder.GetString(-2147179420), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerSeuil { get { return GetRessource(StateHolder.GetString(-2147179400), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerSousReport { get { return GetRessource(StateHolder.GetString(-2147179120), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerTable { get { return GetRessource(StateHolder.GetString(-2147179081), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerTableX { get { return GetRessource(StateHolder.GetString(-2147179057), ResourceStrings.GetSource()); } }
        /// <summary>
        /// Reading rs_SupprimerTousChampsReportVVContinuer and then
        /// rs_SupprimerTousChampsTransformed makes six calls in total, three per property in the
        /// fixed order GetString, GetSource, GetRessource. No call is shared between the two reads.
        /// </summary>
        public static string rs_SupprimerTousChampsReportVVContinuer { get { return GetRessource(StateHolder.GetString(-2147179034), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerTousChampsTransformed { get { return GetRessource(StateHolder.GetString(-2147179244), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerToutFiltre { get { return GetRessource(StateHolder.GetString(-2147179204), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerTriIndicateur { get { return GetRessource(StateHolder.GetString(-2147179181), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerUneLigne { get { return GetRessource(StateHolder.GetString(-2147179149), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerUnGroupe { get { return GetRessource(StateHolder.GetString(-2147179884), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerUnRapportVVC { get { return GetRessource(StateHolder.GetString(-2147179863), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerUnUtilisateur { get { return GetRessource(StateHolder.GetString(-2147179826), ResourceStrings.GetSource()); } }
        public static string rs_SupprimerUtilisateurX { get { return GetRessource(StateHolder.GetString(-2147179794), ResourceStrings.GetSource()); } }
        /// <summary>
        /// rs_SurChamp and rs_SurLeChamp_ further down are different identifiers with different
        /// literals (-2147180017 and -2147179723). The trailing underscore is an ordinary
        /// identifier character, so it cannot be dropped without changing the member that callers
        /// bind to.
        /// </summary>
        public static string rs_SurChamp { get { return GetRessource(StateHolder.GetString(-2147180017), ResourceStrings.GetSource()); } }
        public static string rs_Surcharge { get { return GetRessource(StateHolder.GetString(-2147180007), ResourceStrings.GetSource()); } }
        public static string rs_SurchargeSeul { get { return GetRessource(StateHolder.GetString(-2147179990), ResourceStrings.GetSource()); } }
        public static string rs_SurchargesIndicateurColonneNonAppliqued { get { return GetRessource(StateHolder.GetString(-2147179965), ResourceStrings.GetSource()); } }
        public static string rs_SurchargesIndicateurLigneNonAppliqued { get { return GetRessource(StateHolder.GetString(-2147179918), ResourceStrings.GetSource()); } }
        public static string rs_SurDonneesDu { get { return GetRessource(StateHolder.GetString(-2147179613), ResourceStrings.GetSource()); } }
        public static string rs_Surface { get { return GetRessource(StateHolder.GetString(-2147179591), ResourceStrings.GetSource()); } }
        public static string rs_Surface3D { get { return GetRessource(StateHolder.GetString(-2147179576), ResourceStrings.GetSource()); } }
        public static string rs_Surface3DStructureApparente { get { return GetRessource(StateHolder.GetString(-2147179547), ResourceStrings.GetSource()); } }
        public static string rs_SurIndicateur { get { return GetRessource(StateHolder.GetString(-2147179776), ResourceStrings.GetSource()); } }
        public static string rs_SurLaLigne { get { return GetRessource(StateHolder.GetString(-2147179751), ResourceStrings.GetSource()); } }
        /// <summary>
        /// The trailing underscore in rs_SurLeChamp_ and rs_SurLeDossier_ is part of the member
        /// name. Callers must spell it exactly, or the code will not compile.
        /// </summary>
        public static string rs_SurLeChamp_ { get { return GetRessource(StateHolder.GetString(-2147179723), ResourceStrings.GetSource()); } }
        public static string rs_SurLeDossier_ { get { return GetRessource(StateHolder.GetString(-2147179712), ResourceStrings.GetSource()); } }
        public static string rs_SurLeReseauLocal { get { return GetRessource(StateHolder.GetString(-2147179687), ResourceStrings.GetSource()); } }
        public static string rs_SurLeserveurX { get { return GetRessource(StateHolder.GetString(-2147179661), ResourceStrings.GetSource()); } }
        public static string rs_SurlignerLesChampsSelectionnes { get { return GetRessource(StateHolder.GetString(-2147180408), ResourceStrings.GetSource()); } }
        public static string rs_SurPlusieursChamps { get { return GetRessource(StateHolder.GetString(-2147180368), ResourceStrings.GetSource()); } }
        public static string rs_SurUneAutreFeuille { get { return GetRessource(StateHolder.GetString(-2147180332), ResourceStrings.GetSource()); } }
        public static string rs_SurUneNouvelleFeuille { get { return GetRessource(StateHolder.GetString(-2147180312), ResourceStrings.GetSource()); } }
        public static string rs_SurveillerSpamInfosAjouterContact { get { return GetRessource(StateHolder.GetString(-2147180535), ResourceStrings.GetSource()); } }
        public static string rs_Symbole { get { return GetRessource(StateHolder.GetString(-2147180494), ResourceStrings.GetSource()); } }
        /// <summary>
        /// The getter performs no work of its own beyond the three calls, so the time a read takes
        /// is whatever those three calls take together.
        /// </summary>
        public static string rs_SynchronisationAutoUserIdentityProvider { get { return GetRessource(StateHolder.GetString(-2147180467), ResourceStrings.GetSource()); } }
        public static string rs_SynchronisationTerminee { get { return GetRessource(StateHolder.GetString(-2147180420), ResourceStrings.GetSource()); } }
        public static string rs_SynchroniserDesUtilisateurs { get { return GetRessource(StateHolder.GetString(-2147180129), ResourceStrings.GetSource()); } }
        public static string rs_SyntaxeSQL { get { return GetRessource(StateHolder.GetString(-2147180102), ResourceStrings.GetSource()); } }
        public static string rs_SystemeExploitation64Bits { get { return GetRessource(StateHolder.GetString(-2147180074), ResourceStrings.GetSource()); } }
        public static string rs_Table { get { return GetRessource(StateHolder.GetString(-2147180045), ResourceStrings.GetSource()); } }
        /// <summary>
        /// rs_Table_Correspondance (-2147180288) and rs_TablesDeCorrespondance (-2147180731) are
        /// separate members. Choosing between them at a call site selects a different literal for
        /// GetString, not a different code path.
        /// </summary>
        public static string rs_Table_Correspondance { get { return GetRessource(StateHolder.GetString(-2147180288), ResourceStrings.GetSource()); } }
        public static string rs_Table0ExistePas { get { return GetRessource(StateHolder.GetString(-2147180250), ResourceStrings.GetSource()); } }
        public static string rs_Table0Invalide { get { return GetRessource(StateHolder.GetString(-2147180231), ResourceStrings.GetSource()); } }
        public static string rs_Tableau { get { return GetRessource(StateHolder.GetString(-2147180207), ResourceStrings.GetSource()); } }
        public static string rs_TableauAvecTCD { get { return GetRessource(StateHolder.GetString(-2147180192), ResourceStrings.GetSource()); } }
        public static string rs_TableauCroiseDynamique { get { return GetRessource(StateHolder.GetString(-2147180168), ResourceStrings.GetSource()); } }
        public static string rs_TableauCroiseDynamiqueTCD { get { return GetRessource(StateHolder.GetString(-2147180904), ResourceStrings.GetSource()); } }
        public static string rs_TableauDeBord { get { return GetRessource(StateHolder.GetString(-2147180859), ResourceStrings.GetSource()); } }
        /// <summary>
        /// A property declared this way can be read anywhere the class is visible, including inside
        /// string concatenation or interpolation. Each such use triggers its own full chain of
        /// calls at the point where the expression is evaluated.
        /// </summary>
        public static string rs_TableauDeBordDoitEtreSelectionned { get { return GetRessource(StateHolder.GetString(-2147180846), ResourceStrings.GetSource()); } }
        public static string rs_TableauDeBordIntrouvableVerifierDroits { get { return GetRessource(StateHolder.GetString(-2147181049), ResourceStrings.GetSource()); } }
        public static string rs_TableauDoitContenirIndicateurActifVisible { get { return GetRessource(StateHolder.GetString(-2147181001), ResourceStrings.GetSource()); } }
        public static string rs_TableauxDeBord { get { return GetRessource(StateHolder.GetString(-2147180960), ResourceStrings.GetSource()); } }
        public static string rs_TableCcorrespondanceXintrouvable { get { return GetRessource(StateHolder.GetString(-2147180936), ResourceStrings.GetSource()); } }
        public static string rs_TableCorrespondanceVerrouillePar0 { get { return GetRessource(StateHolder.GetString(-2147180638), ResourceStrings.GetSource()); } }
        public static string rs_TableCorrespondanceXExisteDeja { get { return GetRessource(StateHolder.GetString(-2147180585), ResourceStrings.GetSource()); } }
        public static string rs_TableDejaExistante { get { return GetRessource(StateHolder.GetString(-2147180545), ResourceStrings.GetSource()); } }
        public static string rs_TableIntrouvable { get { return GetRessource(StateHolder.GetString(-2147180781), ResourceStrings.GetSource()); } }
        /// <summary>
        /// rs_Tables and rs_Table are distinct identifiers with distinct literals (-2147180747 and
        /// -2147180045). Their names differ only by one letter, which makes an accidental swap at a
        /// call site easy to write and still valid to compile.
        /// </summary>
        public static string rs_Tables { get { return GetRessource(StateHolder.GetString(-2147180747), ResourceStrings.GetSource()); } }
        public static string rs_TablesDeCorrespondance { get { return GetRessource(StateHolder.GetString(-2147180731), ResourceStrings.GetSource()); } }
        public static string rs_TablesDeLaConnexion { get { return GetRessource(StateHolder.GetString(-2147180699), ResourceStrings.GetSource()); } }
        public static string rs_TablesInvalides { get { return GetRessource(StateHolder.GetString(-2147180680), ResourceStrings.GetSource()); } }
        public static string rs_TablesSystemes { get { return GetRessource(StateHolder.GetString(-2147181421), ResourceStrings.GetSource()); } }
        public static string rs_TablesXetYJointuresIncompatible { get { return GetRessource(StateHolder.GetString(-2147181397), ResourceStrings.GetSource()); } }
        public static string rs_TableXContientClesDouble { get { return GetRessource(StateHolder.GetString(-2147181358), ResourceStrings.GetSource()); } }
        public static string rs_TableXContientEntetesDouble { get { return GetRessource(StateHolder.GetString(-2147181316), ResourceStrings.GetSource()); } }
        public static string rs_TableXContientPasChampY { get { return GetRessource(StateHolder.GetString(-2147181541), ResourceStrings.GetSource()); } }
        public static string rs_TachesEnCours { get { return GetRessource(StateHolder.GetString(-2147181510), ResourceStrings.GetSource()); } }
        public static string rs_TacheXSurY { get { return GetRessource(StateHolder.GetString(-2147181485), ResourceStrings.GetSource()); } }
        public static string rs_TagColor { get { return GetRessource(StateHolder.GetString(-2147181457), ResourceStrings.GetSource()); } }
        public static string rs_TagSimulation { get { return GetRessource(StateHolder.GetString(-2147181447), ResourceStrings.GetSource()); } }
        /// <summary>
        /// The getter bodies are single return statements with no branches. Every read of
        /// rs_Taille, or any sibling property, takes exactly one path with no special case for any
        /// value returned by the inner calls.
        /// </summary>
        public static string rs_Taille { get { return GetRessource(StateHolder.GetString(-2147181162), ResourceStrings.GetSource()); } }
        public static string rs_TailleChampTropPetite { get { return GetRessource(StateHolder.GetString(-2147181146), ResourceStrings.GetSource()); } }
        public static string rs_TailleDuChampTexteInvalide { get { return GetRessource(StateHolder.GetString(-2147181113), ResourceStrings.GetSource()); } }
        public static string rs_TailleEnPixels { get { return GetRessource(StateHolder.GetString(-2147181085), ResourceStrings.GetSource()); } }
        public static string rs_TailleInitiale { get { return GetRessource(StateHolder.GetString(-2147181061), ResourceStrings.GetSource()); } }
        public static string rs_TaillePolice { get { return GetRessource(StateHolder.GetString(-2147181293), ResourceStrings.GetSource()); } }
        public static string rs_TailleTexteDeuxPoints { get { return GetRessource(StateHolder.GetString(-2147181271), ResourceStrings.GetSource()); } }
        public static string rs_TailleX { get { return GetRessource(StateHolder.GetString(-2147181234), ResourceStrings.GetSource()); } }
        public static string rs_TaiterLicencesAttente { get { return GetRessource(StateHolder.GetString(-2147181223), ResourceStrings.GetSource()); } }
        public static string rs_Taiwan { get { return GetRessource(StateHolder.GetString(-2147181186), ResourceStrings.GetSource()); } }
        public static string rs_TapezNomExtension { get { return GetRessource(StateHolder.GetString(-2147181938), ResourceStrings.GetSource()); } }
        public static string rs_TapezNomGroupe { get { return GetRessource(StateHolder.GetString(-2147181917), ResourceStrings.GetSource()); } }
        public static string rs_TapezNomUtilisateur { get { return GetRessource(StateHolder.GetString(-2147181893), ResourceStrings.GetSource()); } }
        public static string rs_TauxDeCompletion { get { return GetRessource(StateHolder.GetString(-2147181858), ResourceStrings.GetSource()); } }
        /// <summary>
        /// rs_TCD_X contains an underscore inside the name, and C# treats it as an ordinary
        /// identifier character. The member is unrelated to
        /// rs_TCDChampCalculeDifferenceVariationInterdit below except for the shared call pattern.
        /// </summary>
        public static string rs_TCD_X { get { return GetRessource(StateHolder.GetString(-2147181840), ResourceStrings.GetSource()); } }
        /// <summary>
        /// The long names in this group carry no behaviour. The only input that differs from one
        /// TCD property to the next is the integer literal handed to GetString.
        /// </summary>
        public static string rs_TCDChampCalculeDifferenceVariationInterdit { get { return GetRessource(StateHolder.GetString(-2147182079), ResourceStrings.GetSource()); } }
        public static string rs_TCDChampCalculePourcentageInterdit { get { return GetRessource(StateHolder.GetString(-2147182019), ResourceStrings.GetSource()); } }
        public static string rs_TCDDifferenceVariationCalculDifferent { get { return GetRessource(StateHolder.GetString(-2147181983), ResourceStrings.GetSource()); } }
        public static string rs_TCDPourcentageCalculDifferent { get { return GetRessource(StateHolder.GetString(-2147181674), ResourceStrings.GetSource()); } }
        public static string rs_TelechargerLaNouvelleVersion { get { return GetRessource(StateHolder.GetString(-2147181633), ResourceStrings.GetSource()); } }
        public static string rs_Telephone { get { return GetRessource(StateHolder.GetString(-2147181595), ResourceStrings.GetSource()); } }
        public static string rs_TemporisationApresFermetureConnexion { get { return GetRessource(StateHolder.GetString(-2147181578), ResourceStrings.GetSource()); } }
        public static string rs_TempsRestantUtilisationProduitSansEnregistrement { get { return GetRessource(StateHolder.GetString(-2147181788), ResourceStrings.GetSource()); } }
        public static string rs_TempsTotal { get { return GetRessource(StateHolder.GetString(-2147181730), ResourceStrings.GetSource()); } }
        public static string rs_TenantId { get { return GetRessource(StateHolder.GetString(-2147181718), ResourceStrings.GetSource()); } }
        /// <summary>
        /// rs_TenantId (-2147181718) and rs_TenantName (-2147182460) are independent. Reading one
        /// does not warm up, store or affect the other, because no field holds any result between
        /// reads.
        /// </summary>
        public static string rs_TenantName { get { return GetRessource(StateHolder.GetString(-2147182460), ResourceStrings.GetSource()); } }
        public static string rs_Tendance { get { return GetRessource(StateHolder.GetString(-2147182448), ResourceStrings.GetSource()); } }
        public static string rs_TendanceDoitEtreAffichedPourAppliquerCouleur { get { return GetRessource(StateHolder.GetString(-2147182430), ResourceStrings.GetSource()); } }
        public static string rs_TenirCompteDesFiltres { get { return GetRessource(StateHolder.GetString(-2147182376), ResourceStrings.GetSource()); } }
        public static string rs_TenirCompteDesFiltresReport { get { return GetRessource(StateHolder.GetString(-2147182343), ResourceStrings.GetSource()); } }
        /// <summary>
        /// The group from rs_Termine downward keeps the alphabetical placement used earlier, while
        /// the literals still move independently of it. For example, rs_Termine at -2147182556 is
        /// lower than rs_TenantName at -2147182460.
        /// </summary>
        public static string rs_Termine { get { return GetRessource(StateHolder.GetString(-2147182556), ResourceStrings.GetSource()); } }
        public static string rs_Test { get { return GetRessource(StateHolder.GetString(-2147182537), ResourceStrings.GetSource()); } }
        public static string rs_TestConnexion { get { return GetRessource(StateHolder.GetString(-2147182523), ResourceStrings.GetSource()); } }
        public static string rs_TestConnexionBDD { get { return GetRessource(StateHolder.GetString(-2147182510), ResourceStrings.GetSource()); } }
        public static string rs_TestConnexionEnCours { get { return GetRessource(StateHolder.GetString(-2147182476), ResourceStrings.GetSource()); } }
        public static string rs_TestDesDonneesActuelles { get { return GetRessource(StateHolder.GetString(-2147182198), ResourceStrings.GetSource()); } }
        public static string rs_TestEnvoiViaProduit { get { return GetRessource(StateHolder.GetString(-2147182155), ResourceStrings.GetSource()); } }
        /// <summary>
        /// rs_Tester, rs_TesterConnexion and rs_TestConnexion are three separate members with
        /// literals -2147182136, -2147182120 and -2147182523. Callers must pick the exact name they
        /// need, since the compiler will accept any of them.
        /// </summary>
        public static string rs_Tester { get { return GetRessource(StateHolder.GetString(-2147182136), ResourceStrings.GetSource()); } }
        public static string rs_TesterConnexion { get { return GetRessource(StateHolder.GetString(-2147182120), ResourceStrings.GetSource()); } }
        public static string rs_TesterEnvoi { get { return GetRessource(StateHolder.GetString(-2147182093), ResourceStrings.GetSource()); } }
        public static string rs_TesterExpression { get { return GetRessource(StateHolder.GetString(-2147182322), ResourceStrings.GetSource()); } }
        public static string rs_TesterLaCle { get { return GetRessource(StateHolder.GetString(-2147182304), ResourceStrings.GetSource()); } }
        public static string rs_TesterLaCondition { get { return GetRessource(StateHolder.GetString(-2147182273), ResourceStrings.GetSource()); } }
        public static string rs_TesterLaConnexion { get { return GetRessource(StateHolder.GetString(-2147182256), ResourceStrings.GetSource()); } }
        /// <summary>
        /// This is the last property before the class closes, and it follows the same fixed order
        /// of calls. If GetString, GetSource or GetRessource throws, the exception propagates to
        /// the caller of rs_TestParametresAuthentification.
        /// </summary>
        public static string rs_TestParametresAuthentification { get { return GetRessource(StateHolder.GetString(-2147182219), ResourceStrings.GetSource()); } }
    }
}
