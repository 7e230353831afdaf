/*
 * Exposes a block of read-only static string properties on the partial Traduction class, each
 * returning the localized text of one resource. Every getter decodes its own negative integer
 * literal through StateHolder.DecodeId, asks ResourceStrings.CurrentLanguage for the active
 * language, and hands both to Traduction.GetRessource, returning that result untouched. No fields
 * or caches are kept in this file, so the language is read afresh on every access and a language
 * change shows up on the next read. The properties do not depend on each other, so they need no
 * call order of their own beyond whatever setup the lookup itself needs.
 */
namespace MyTranslation.FW
{
	public static partial class Traduction
    {
		#region region Properties

		#region rs_*
		/// <summary>
		/// Every property below has the same shape as this one. The getter runs its whole body on
		/// each read: C# evaluates the arguments left to right, so DecodeId runs on the literal
		/// first, then CurrentLanguage is queried, then GetRessource receives both. Nothing is
		/// stored, so two reads of the same property perform two full lookups.
		/// </summary>
		public static string rs_CountUtilisateursInactifs { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054587), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Since the language is fetched inside the getter rather than captured once, a caller that
		/// keeps the returned string in a variable keeps the text of the language active at that
		/// moment. Reading the property again after a language switch is what yields the new text.
		/// </summary>
		public static string rs_CoupePageX { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054554), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Only a get accessor is declared, so callers cannot assign these properties. Changing the
		/// text a property returns means changing what GetRessource finds for the decoded key and
		/// language, not editing this class.
		/// </summary>
		public static string rs_Couper { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054542), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// The integer literal is the only thing that tells one property from another. If a line is
		/// copied to add a new property and the literal is left unchanged, both properties will
		/// return the same text, because nothing else in the getter differs.
		/// </summary>
		public static string rs_CouperSelectionEtMettreDansPressePapier { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054526), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// The property name is never passed to the lookup. Renaming a property therefore leaves
		/// the text it returns unchanged and affects only the code that refers to it by name.
		/// </summary>
		public static string rs_Courbe { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054467), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// The literal is handed to DecodeId as written; this file does no arithmetic or range
		/// check on it. All the literals here are negative values that fit within the int range,
		/// just above int.MinValue.
		/// </summary>
		public static string rs_Courbe3D { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054195), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// GetRessource is called with the qualifier Traduction even though the call is inside
		/// Traduction itself. Within the class the qualified and unqualified forms bind to the same
		/// static member, so the prefix changes nothing at run time.
		/// </summary>
		public static string rs_CourbeEmpile { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054177), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// No null or empty check is applied to the lookup result. Whatever GetRessource returns,
		/// including null or an empty string, reaches the caller as is, so callers that need
		/// non-empty text must test it themselves.
		/// </summary>
		public static string rs_CourbeEmpile100 { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054155), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// No try or catch surrounds the getter body. Any exception thrown by DecodeId,
		/// CurrentLanguage or GetRessource propagates straight to the code that read the property.
		/// </summary>
		public static string rs_CourbeEmpile100Marque { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054132), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CourbeEmpileMarque { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054099), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// The properties are listed in the order of their names, but the literals do not follow
		/// that order. For example, rs_CourbeMarque uses -2147054335 while rs_CourbeEmpileMarque
		/// above it uses -2147054099. Where a new entry sits in the list has no bearing on which
		/// literal it must carry.
		/// </summary>
		public static string rs_CourbeMarque { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054335), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Courbes { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054305), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Because each read repeats the decode and the lookup, code that uses the same text many
		/// times in a loop can read the property once into a local and reuse it. That local then
		/// keeps the language active at the moment of the read.
		/// </summary>
		public static string rs_CreateurDeProjet { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054290), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Creation { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054272), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreationClePrimaireDW { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054254), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Long and short names alike follow the same pattern. The length of the identifier has no
		/// effect on the lookup, since only the literal and the current language reach
		/// GetRessource.
		/// </summary>
		public static string rs_CreationConnexionsDossiersModelesBridedStarter { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054221), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreationDeRapport { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054933), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreationDuReport { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054900), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreationDuTotalColonne { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054874), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Here the literal is lower than the one on the line above (-2147055098 against
		/// -2147054874). This again shows that the literals are not assigned in the order of the
		/// names.
		/// </summary>
		public static string rs_CreationDuTotalLigne { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055098), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreationEnCours { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055068), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Some names end in a digit or in single capital letters such as X, Y or Z. The getter
		/// treats them like any other: it returns the looked-up string unchanged and applies no
		/// substitution, so any filling of that text is left to the caller.
		/// </summary>
		public static string rs_CreationIndex0 { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055041), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreationIndexsDW { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055017), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreationModeleSGBDDisponibleEditionSupp { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054999), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreationNouvelleTable { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054696), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreationTableTemp { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054663), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// This getter, like the others, takes no arguments. Any values a caller wants combined
		/// with the returned text must be merged by the caller after reading it.
		/// </summary>
		public static string rs_CreeeParXYLeZ { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054638), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Creer { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054613), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerChampReport { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054600), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerChampReportAbcisse { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054830), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerChampReportColonne { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054787), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerChampReportCouleur { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054756), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerChampReportGranularite { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147054721), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// The literals of neighbouring properties can sit far apart, as -2147054721 on the line
		/// above and -2147055462 here show. They should be copied exactly and not inferred from
		/// nearby entries.
		/// </summary>
		public static string rs_CreerChampReportIndicateur { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055462), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerChampReportIndicateurCourbe { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055418), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerChampReportInformation { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055384), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerChampReportLigne { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055593), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerChampReportSerie { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055564), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Every property is static, so it is read through the class name, as
		/// Traduction.rs_CreerCompte, and no instance of Traduction is involved. A static class
		/// cannot be instantiated, so there is no per-object language or state.
		/// </summary>
		public static string rs_CreerCompte { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055531), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerDiffusion { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055520), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerGroupe { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055496), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerLesLiensHypertextes { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055209), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerListeNumerotee { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055183), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerModifierReporting { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055148), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerNouveauGroupe { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055116), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerNouveauProjet { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055352), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerNouvelleLigneColonne { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055316), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerNouvelUtilisateur { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055287), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerReport { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055255), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Adding a property to this region works by repeating this one-line shape with a new name
		/// and a new literal. For the getter to return useful text, the decoded key must be one
		/// that GetRessource can resolve for the languages in use.
		/// </summary>
		public static string rs_CreerTableAVideDansDatawarehouse { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055996), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerUneListeAPuces { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055954), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerUnRapport { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055923), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerZonePourCeChamp { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055899), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CreerZoneSurReport { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055877), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Each property is a separate entry point with its own literal. Removing one only breaks
		/// the code that references it by name; the other properties neither read it nor depend on
		/// it.
		/// </summary>
		public static string rs_CreerZoneTableur { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056097), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CritereDeRepartition { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056079), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CritereMiseAJour { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056041), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CritereSelection { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056023), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CritereSuppression { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055741), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CrochetFerIntrouvable { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055705), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CrochetOuvIntrouvable { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055676), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CroisementDeReport { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055643), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CroisementDesDonnees { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055623), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CroisementDuReport { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055841), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Like the rest of this file, this getter does not look at the calling context. It returns
		/// the same text to every caller for as long as the current language and the resource store
		/// stay the same.
		/// </summary>
		public static string rs_CroisementImpossibleAvecJauges { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055821), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Croiser { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055781), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CroiserAvecAutreReport { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147055766), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CroiserAvecReportActif { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056502), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Croissant { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056470), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CroissantSurIndicateur { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056441), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Short names such as this one behave exactly like the long ones. The brevity of the
		/// identifier has no influence on what is looked up.
		/// </summary>
		public static string rs_CSV { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056409), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Cumul { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056406), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_CumulClePrimairePresente { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056389), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// The lookup takes exactly two inputs, the decoded value and the result of
		/// CurrentLanguage. The getter passes no fallback language, so any fallback when a language
		/// lacks the text is handled inside GetRessource, not here.
		/// </summary>
		public static string rs_CumulInversed { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056603), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Curieux { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056590), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Danemark { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056563), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Dans { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056545), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// The returned text reaches the caller unchanged. If placeholders or markers appear in it,
		/// replacing them is up to the code that reads this property.
		/// </summary>
		public static string rs_DansLeParametreNDeLaFonction { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056531), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DansLes7DerniersJours { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056245), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Dashboard { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056216), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Dashboard0UtilisePar1 { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056187), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DashboardExistePasProjet { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056166), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Properties with closely related names still each carry their own literal. This one and
		/// rs_DashboardVerrouilledEcrasedParNonVerrouilled further down use different values, so
		/// swapping the two literals would swap the texts the properties return.
		/// </summary>
		public static string rs_DashboardNonVerrouilledEcrasedParVerrouilled { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056380), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DashboardProvenantDeLExtension0 { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056334), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DashboardsCiDessousSousExtensionLicenceCommerciale { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056283), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DashboardVerrouilled { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056999), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DashboardVerrouilledEcrasedParNonVerrouilled { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056961), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DashBoardXPeutPasEtreModifieCarExtension { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056907), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DashBoardXPeutPasEtreModifieCarUtiliseY { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057113), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DashBoardXPeutPasEtreModifierCarVerouilled { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057066), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// The evaluation order of the arguments is fixed by C#. If DecodeId throws,
		/// CurrentLanguage is never called for that read.
		/// </summary>
		public static string rs_DataBaseNameIndexation { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056766), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Datawarehouse { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056734), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// This one-word name returns its text the same way as the longer ones. The getter does not
		/// format any date itself and simply returns the looked-up string.
		/// </summary>
		public static string rs_Date { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056709), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// This property and rs_DateHeure further down differ only by an underscore in their names.
		/// They are separate members with separate literals, -2147056695 here and -2147057265
		/// there, so merging or renaming one does not affect the other.
		/// </summary>
		public static string rs_Date_Heure { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056695), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Date2AntDate1 { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056667), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateActivation { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056654), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateCourte { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056886), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateDebutPublicationSupDateFin { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056858), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateDeCompilation { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056818), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateDeDebut { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056797), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateDeFin { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147056770), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Here the literal jumps downward again (-2147057525) after -2147056770 on the line above,
		/// which marks another point where the literals break from the order of the names.
		/// </summary>
		public static string rs_DateDernierETL { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057525), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateDernierETLOK { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057501), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateExecution { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057467), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateFacultative { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057454), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateFinLocation { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057419), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateFinLocationExpired { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057652), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateFinLocationInsideExpired { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057620), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateFinLocationInvalide { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057590), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateFormuleExcel { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057547), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// See the note on rs_Date_Heure above: this is the underscore-free sibling, with its own
		/// literal and its own looked-up text.
		/// </summary>
		public static string rs_DateHeure { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057265), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateHeureFormuleExcel { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057256), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateHeureZone { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057223), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateInvalide { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057194), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateLancementDateFinDuree { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057172), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateLongue { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057399), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DatePremierEnvoi { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057371), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateSAP { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057345), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateSeProduisant { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057330), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// This member is named rs_DateTime, not DateTime, so it does not clash with
		/// System.DateTime in other parts of this partial class. The getter returns text only; it
		/// performs no date conversion.
		/// </summary>
		public static string rs_DateTime { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057312), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DateUtilisation { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147057294), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// The literal here (-2147025259) sits in a different range from the lines just above, near
		/// -2147057294. The getter handles it exactly like the others and passes it to DecodeId
		/// unchanged.
		/// </summary>
		public static string rs_DateZone { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025259), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_De { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025241), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DebloquerLicence { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025237), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DebutPublication { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025203), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DecalerEnvoi { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025177), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Decideur { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025155), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Decimal { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025393), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Decimales { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025378), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DecimalFormuleExcel { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025365), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DecimalZone { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025330), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Deconnect { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025307), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeconnecteDe { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025290), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Properties with similar names, such as rs_Deconnect, rs_Deconnecter and rs_Deconnexion,
		/// are distinct members with distinct literals. A caller that picks the wrong one gets a
		/// different text and no compile error, because all of them are strings.
		/// </summary>
		public static string rs_Deconnecter { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025012), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Deconnexion { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147024997), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeconnexionReinitialisationReport { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147024970), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DecroisementDonnees { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147024933), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Decroissant { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147024898), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DecroissantSurIndicateur { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025131), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Defaut { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025097), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DefineThisDefaultFormat { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025081), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Definir { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025050), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// This identifier contains an accented letter, which C# allows in names. Callers must
		/// spell it with that exact character; a spelling with a plain e refers to a member that
		/// does not exist and will not compile.
		/// </summary>
		public static string rs_DéfinirAutoSelonPuissanceServeur { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025039), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DefinirCommeIndicateur { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025765), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DefinirValeurParDefaut { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025733), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Definition { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025701), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DefinitionAxes { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025673), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DefinitionFiltreZoom { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025905), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DefinitionFondPage { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025875), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Every getter ends in a single return of the lookup result, with no branches. For a given
		/// decoded key and language, the text can only change if what GetRessource returns changes.
		/// </summary>
		public static string rs_DefusionDUneCellule { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025855), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DefusionnerCellules { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025820), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DefusionPlusieursCellules { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025797), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Pairs such as this one and rs_DegradeDesactived share most of their name but not their
		/// literal. The getter does not compute one from the other; each does its own lookup.
		/// </summary>
		public static string rs_DegradeActived { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025500), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Degraded { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025476), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DegradeDesactived { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025458), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeLaDifference { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025437), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelaiDAttenteDepasse { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025413), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelaiDExecutionDepasse { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025639), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelaiExecutionDeLaRequete { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025607), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelaiMaximumPourExecutionRequete { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025574), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Another range change in the literals (-2147026292 after -2147025574) shows that
		/// neighbouring entries do not share a common base value.
		/// </summary>
		public static string rs_DeLaTableX { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026292), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeLaVariation { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026280), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeleteCleActivationInput { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026255), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeleteLoginInput { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026221), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// This property and rs_DelimBoolG on the next line differ only by their last letter and
		/// have different literals. Exchanging the two literals would make each property return the
		/// other's text while still compiling.
		/// </summary>
		public static string rs_DelimBoolD { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026187), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimBoolG { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026431), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimChampD { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026403), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimChampG { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026392), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimDateD { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026361), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimDateG { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026349), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Delimite { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026321), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Delimiteur { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026311), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Like every other member here, this property supplies text and is not used to parse or
		/// split anything in this file. Any use of the returned value as a separator happens in the
		/// code that reads it.
		/// </summary>
		public static string rs_DelimiteurCSV { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026027), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimiteurDates { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026014), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimiteurDecimal { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025979), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimiteurMilliers { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025954), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimiteurTexte { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147025934), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// These paired names ending in D and G continue through rs_DelimTriBinG below. Each member
		/// of a pair is looked up on its own, so adding a new pair means adding two lines with two
		/// new literals.
		/// </summary>
		public static string rs_DelimNumD { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026155), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimNumG { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026138), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimTableD { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026125), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimTableG { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026098), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimTexteD { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026075), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimTexteG { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026064), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimTimeD { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026801), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimTimeG { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026789), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimTriBinD { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026761), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DelimTriBinG { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026739), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeLIndicateur { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026725), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Demain { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026704), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// The getter involves no I/O of its own beyond what the three calls do. How long a read
		/// takes depends entirely on DecodeId, CurrentLanguage and GetRessource.
		/// </summary>
		public static string rs_DemandeAccesDrive { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026944), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DemandeConfirmation { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026907), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DemandeCreationReport { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026888), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DemandeEnregistrement { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026855), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DemandeExecutionReport { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026818), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DemandeModificationDictionnaireModifChamp { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026530), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Even this very long name has no effect on the lookup. Only the literal on this line
		/// decides which text is returned.
		/// </summary>
		public static string rs_DemandePublicationManuelleAssociedAComptePasRetrouved { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026485), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DemandeRecuperationDescriptionsTableAS400 { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026680), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DemandeSuppresionElement { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026619), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Demandeur { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026585), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DemarrageService { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026576), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Demarrer { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027318), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DepartementMetier { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027292), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DepassementTailleReportText { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027271), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Dependances { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027228), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacementConnexionX { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027213), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Names that add a suffix to a shorter sibling, as this one does to
		/// rs_DeplacementConnexionX above, are not derived from that sibling. Their literals differ
		/// (-2147027440 here against -2147027213), and each text is fetched on its own.
		/// </summary>
		public static string rs_DeplacementConnexionXNecessiteSauver { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027440), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacementDeLaTableX { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027386), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacementDeXTablesDuPMapping { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027353), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacementDiffusionXNecessiteSauver { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027057), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacementDossierX { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027011), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacementDossierXNecessiteSauver { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147026992), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacementDUneListeDeChamps { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027196), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacementElementX { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027166), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacementItems { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027135), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacementItemsNecessiteSauver { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027109), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// The literals continue to fall in uneven steps (-2147027838 after -2147027109). Each
		/// value has to be copied exactly when moving or duplicating a line, since no pattern in
		/// this file reconstructs it.
		/// </summary>
		public static string rs_DeplacementModeleX { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027838), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacementModeleXNecessiteSauver { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027802), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacementPageX { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027765), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacerChamp { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027731), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacerGroupe { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027718), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacerLaDiffusionX { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027950), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacerLeDashboardX { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027920), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacerLeDossierX { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027882), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacerModelesPublies { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027862), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacerProgrammes { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027574), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacerRequeteX { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027538), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeplacerSousReport { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027520), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DeposezVosFichiersIci { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027484), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// The digit in this name is part of the identifier only. The getter computes no period
		/// from it; it just returns the looked-up text for its literal.
		/// </summary>
		public static string rs_Depuis1An { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027707), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Depuis1Mois { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027690), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Depuis3Mois { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027667), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Depuis6Mois { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027656), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_Dernier { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027625), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DerniereDiffusion { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027610), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DerniereExecution { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027589), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// The getter's return value depends only on the decoded literal, the current language and
		/// the state behind GetRessource. Nothing in this file remembers earlier reads, so results
		/// cannot drift between calls by themselves.
		/// </summary>
		public static string rs_DerniereUtilisation { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147028324), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DernierJourDuMois { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147028301), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DesAbcissesDans { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147028268), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DesAbcissesParRapportA { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147028241), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// Long names in this region follow the same single-line pattern. Breaking this shape, for
		/// example by caching the result in a static field, would stop the text from following
		/// later language changes, which the current getters do by reading the language on every
		/// access.
		/// </summary>
		public static string rs_DesactivationChampDesactiveRegroupementSuivant { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147028465), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DesactivationEmbeddedEnAttentePublication { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147028409), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DesactivationLeChampXUtilisChampYVoulezVousDesactiver { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147028368), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DesactivationManuelleDeLicence { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147028047), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DesactivationManuelleMsg { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147028007), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// This is an ordinary entry like the others; its literal is passed through DecodeId and
		/// the lookup result is returned unchanged.
		/// </summary>
		public static string rs_DesactivationReussi { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147027973), ResourceStrings.CurrentLanguage()); } } 
		public static string rs_DesactivationSousTotaux { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147028194), ResourceStrings.CurrentLanguage()); } } 
		/// <summary>
		/// This is the last property in the region. As with every getter here, nothing is cached,
		/// so each read triggers a fresh decode of its literal, a fresh query of the current
		/// language and a new lookup.
		/// </summary>
		public static string rs_DesactivationTitreReport { get { return Traduction.GetRessource(StateHolder.DecodeId(-2147028167), ResourceStrings.CurrentLanguage()); } } 
		#endregion

		#endregion
	}	
}
