/*
 * Provides read-only static string properties on the static partial class Traduction. Each
 * property is computed on demand by one fixed expression. Every getter passes its own integer
 * literal to StateHolder.GetString, calls ResourceStrings.GetDefault(), and hands both results to
 * the class's GetRessource, returning that result untouched. Nothing is stored: the getters share
 * no field and keep no state, so each read repeats all three calls. The properties do not depend
 * on one another, so callers may read them in any order and none has to be read first.
 */
using MyTranslation.FW;
using MyFile.Data;

namespace MyTranslation.FW {
    public static partial class Traduction {

        /// <summary>
        /// Reading Traduction.rs_Destinataires first runs StateHolder.GetString(-2147036532), then
        /// ResourceStrings.GetDefault(), and last GetRessource with those two results as its first
        /// and second arguments. C# evaluates arguments left to right, so the language fixes this
        /// order of calls.
        /// </summary>
        public static string rs_Destinataires {
            // No local, field or cache holds the result. A second read makes the same three calls
            // again and returns whatever they produce at that moment.
            get { return GetRessource(StateHolder.GetString(-2147036532), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Only a get accessor is declared, so an assignment to
        /// Traduction.rs_DestinatairesDiffusion fails to compile. The returned text can change only
        /// through what the three called members return.
        /// </summary>
        public static string rs_DestinatairesDiffusion {
            // No try/catch surrounds the call chain. An exception thrown by StateHolder.GetString,
            // ResourceStrings.GetDefault or GetRessource reaches the code that read the property.
            get { return GetRessource(StateHolder.GetString(-2147036507), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Traduction is static, so this property is read through the type name, as
        /// Traduction.rs_Destination, never through an instance.
        /// </summary>
        public static string rs_Destination {
            // GetDefault is called inside the getter rather than once for the whole class. Each
            // read therefore passes whatever GetDefault returns at the time of that read.
            get { return GetRessource(StateHolder.GetString(-2147036475), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// The literal -2147036464 goes to StateHolder.GetString exactly as written, with no
        /// arithmetic applied. Editing the number is the only way to make this property ask for
        /// something else.
        /// </summary>
        public static string rs_DestinationCSV {
            // The getter does not check, trim or replace GetRessource's result. A null or empty
            // value comes back to the caller as is.
            get { return GetRessource(StateHolder.GetString(-2147036464), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Each property body is the same one-line expression, and only the literal differs.
        /// Checking an entry means checking its name against its number.
        /// </summary>
        public static string rs_DestinationVariableUserNecessaire {
            get { return GetRessource(StateHolder.GetString(-2147036440), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// The literal -2147036643 is lower than the -2147036440 just above, so the numbers do not
        /// follow declaration order. A new property's number cannot be worked out from where it
        /// sits.
        /// </summary>
        public static string rs_DesUtilisateursConnecteds {
            get { return GetRessource(StateHolder.GetString(-2147036643), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Moving a property within the class changes nothing at run time, because only its name
        /// and its literal take part in the result.
        /// </summary>
        public static string rs_DesUtilisateursTravaillentSurDesElementsDuProjet {
            // The getter takes no parameters, so the text cannot vary per call. A caller that
            // needs a variant must build it from the returned string.
            get { return GetRessource(StateHolder.GetString(-2147036610), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_Detail and rs_Details differ by one letter but pass different literals, -2147036560
        /// and -2147036302. Picking the wrong one at a call site still compiles and yields the
        /// other entry's text.
        /// </summary>
        public static string rs_Detail {
            get { return GetRessource(StateHolder.GetString(-2147036560), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// A new entry copied from a neighbour without changing its literal would pass the same
        /// value as that neighbour. Both properties would then return the same text for the same
        /// GetDefault result.
        /// </summary>
        public static string rs_DetailCommentObtenirCleProduit {
            get { return GetRessource(StateHolder.GetString(-2147036288), ResourceStrings.GetDefault()); }
        }

        public static string rs_DetailConnexionServeurImpossible {
            // The get block holds a single return and no condition, so every read follows one
            // path.
            get { return GetRessource(StateHolder.GetString(-2147036248), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Because the work runs on each read, code that uses this text many times in a loop can
        /// read it once into a local and reuse that local.
        /// </summary>
        public static string rs_DetailDAnalyse {
            get { return GetRessource(StateHolder.GetString(-2147036206), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// The getter contains no throw and no logging of its own. Anything raised comes from the
        /// three calls it makes, and handling it is up to the reader.
        /// </summary>
        public static string rs_DetailError {
            get { return GetRessource(StateHolder.GetString(-2147036182), ResourceStrings.GetDefault()); }
        }

        public static string rs_DetailETLSelectionne {
            // GetRessource takes the GetString result first and the GetDefault result second.
            // Swapping them would compile only if the two types are compatible, so the order has
            // to be kept by hand in every getter.
            get { return GetRessource(StateHolder.GetString(-2147036415), ResourceStrings.GetDefault()); }
        }

        public static string rs_DetailParDiffusion {
            get { return GetRessource(StateHolder.GetString(-2147036377), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// A read writes no field of Traduction, so reading this property, or not reading it,
        /// leaves every other property's result unaffected from this class's side.
        /// </summary>
        public static string rs_DetailParLigneCommande {
            get { return GetRessource(StateHolder.GetString(-2147036357), ResourceStrings.GetDefault()); }
        }

        public static string rs_DetailParModele {
            get { return GetRessource(StateHolder.GetString(-2147036325), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_Details passes -2147036302, a higher value than rs_Detail's -2147036560, which again
        /// shows that the numbers cannot be inferred from the names.
        /// </summary>
        public static string rs_Details {
            get { return GetRessource(StateHolder.GetString(-2147036302), ResourceStrings.GetDefault()); }
        }

        public static string rs_DetailsTechniques {
            get { return GetRessource(StateHolder.GetString(-2147037043), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Even a long name costs nothing extra. This property runs the same three calls as a short
        /// one and differs only in the literal.
        /// </summary>
        public static string rs_DetectionRecuperationReport {
            get { return GetRessource(StateHolder.GetString(-2147037018), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Reading rs_Deuxieme reuses no work from any earlier property read. Every getter starts
        /// its three calls afresh.
        /// </summary>
        public static string rs_Deuxieme {
            get { return GetRessource(StateHolder.GetString(-2147036979), ResourceStrings.GetDefault()); }
        }

        public static string rs_DeverrouillerLaPosition {
            get { return GetRessource(StateHolder.GetString(-2147036961), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_DevezCocherConnexionSecurisee passes -2147036930 and
        /// rs_DevezDecocherConnexionSecurisee passes -2147037145. The names differ by two letters,
        /// so a slip between them compiles and returns the other entry.
        /// </summary>
        public static string rs_DevezCocherConnexionSecurisee {
            get { return GetRessource(StateHolder.GetString(-2147036930), ResourceStrings.GetDefault()); }
        }

        public static string rs_DevezDecocherConnexionSecurisee {
            get { return GetRessource(StateHolder.GetString(-2147037145), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// The properties are public on a public class. Renaming one breaks every caller compiled
        /// against the old name, including callers in assemblies that reference this one.
        /// </summary>
        public static string rs_DevezSelectionnerUneTable {
            get { return GetRessource(StateHolder.GetString(-2147037106), ResourceStrings.GetDefault()); }
        }

        public static string rs_DicoDisponibleEditionSupp {
            get { return GetRessource(StateHolder.GetString(-2147037077), ResourceStrings.GetDefault()); }
        }

        public static string rs_Dictionnaire {
            get { return GetRessource(StateHolder.GetString(-2147036780), ResourceStrings.GetDefault()); }
        }

        public static string rs_DictionnaireDesLangues {
            get { return GetRessource(StateHolder.GetString(-2147036766), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// A property added next to this one should keep the same get-only shape. Storing the
        /// result in a field set once would stop the per-read call to GetDefault and change when
        /// the text is resolved.
        /// </summary>
        public static string rs_Difference {
            get { return GetRessource(StateHolder.GetString(-2147036734), ResourceStrings.GetDefault()); }
        }

        public static string rs_DifferenceOuVariation {
            get { return GetRessource(StateHolder.GetString(-2147036706), ResourceStrings.GetDefault()); }
        }

        public static string rs_DifferentDe {
            get { return GetRessource(StateHolder.GetString(-2147036673), ResourceStrings.GetDefault()); }
        }

        public static string rs_Diffuser {
            get { return GetRessource(StateHolder.GetString(-2147036918), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Nothing in the getter inserts values into the returned string. Any filling in of parts
        /// happens after the read, on the result.
        /// </summary>
        public static string rs_DiffuserVersX {
            get { return GetRessource(StateHolder.GetString(-2147036892), ResourceStrings.GetDefault()); }
        }

        public static string rs_Diffusion {
            get { return GetRessource(StateHolder.GetString(-2147036867), ResourceStrings.GetDefault()); }
        }

        public static string rs_Diffusion0EnCours {
            get { return GetRessource(StateHolder.GetString(-2147036850), ResourceStrings.GetDefault()); }
        }

        public static string rs_Diffusion0Introuvable {
            get { return GetRessource(StateHolder.GetString(-2147036829), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// This getter differs from rs_Diffusion only in passing -2147037568 instead of
        /// -2147036867. The length of the identifier plays no part in the call.
        /// </summary>
        public static string rs_Diffusion0PasSupprimeCarServeurPasDisponible {
            get { return GetRessource(StateHolder.GetString(-2147037568), ResourceStrings.GetDefault()); }
        }

        public static string rs_Diffusion0Termined {
            get { return GetRessource(StateHolder.GetString(-2147037506), ResourceStrings.GetDefault()); }
        }

        public static string rs_Diffusion0UtilisePar1 {
            get { return GetRessource(StateHolder.GetString(-2147037486), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionAccesPublic {
            get { return GetRessource(StateHolder.GetString(-2147037453), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionAnnuled {
            get { return GetRessource(StateHolder.GetString(-2147037679), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionAutreExcelDisponibleEditionSupp {
            get { return GetRessource(StateHolder.GetString(-2147037653), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Callers cannot tell from the property whether GetRessource found anything specific for
        /// this literal. The getter forwards its result without a flag or fallback.
        /// </summary>
        public static string rs_DiffusionCenterReussie {
            get { return GetRessource(StateHolder.GetString(-2147037595), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionContientFichierObsolete {
            get { return GetRessource(StateHolder.GetString(-2147037307), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionContientTypeGraphePbDiffusion {
            get { return GetRessource(StateHolder.GetString(-2147037265), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionDansTelbeZaCenter {
            get { return GetRessource(StateHolder.GetString(-2147037217), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionEnCours {
            get { return GetRessource(StateHolder.GetString(-2147037190), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionInvalide {
            get { return GetRessource(StateHolder.GetString(-2147037412), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionNonVerrouilledEcrasedParVerrouilled {
            get { return GetRessource(StateHolder.GetString(-2147037391), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionProvenantDeLExtension0 {
            get { return GetRessource(StateHolder.GetString(-2147037329), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_DiffusionPublique passes -2147038058, far from rs_DiffusionAccesPublic's -2147037453
        /// despite the shared prefix. Similar names give no hint about the number.
        /// </summary>
        public static string rs_DiffusionPublique {
            get { return GetRessource(StateHolder.GetString(-2147038058), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_Diffusions and rs_Diffusion differ only by a trailing s and use -2147038037 and
        /// -2147036867. They are separate entries, not singular and plural forms produced by code.
        /// </summary>
        public static string rs_Diffusions {
            get { return GetRessource(StateHolder.GetString(-2147038037), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionsCiDessousSousExtensionLicenceCommerciale {
            get { return GetRessource(StateHolder.GetString(-2147038009), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionsEnCoursPar {
            get { return GetRessource(StateHolder.GetString(-2147037957), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionsNonTrouved {
            get { return GetRessource(StateHolder.GetString(-2147038183), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// This name starts with a lowercase d, unlike the others, and C# identifiers are case
        /// sensitive. Callers must write rs_diffusionSurAncienneAPI exactly, and
        /// rs_DiffusionSurAncienneAPI would not compile.
        /// </summary>
        public static string rs_diffusionSurAncienneAPI {
            get { return GetRessource(StateHolder.GetString(-2147038145), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionVerrouilled {
            get { return GetRessource(StateHolder.GetString(-2147038114), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiffusionVerrouilledEcrasedParNonVerrouilled {
            get { return GetRessource(StateHolder.GetString(-2147038084), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// The result is a .NET string, which is immutable. A caller cannot change the text that
        /// later readers receive by altering the returned value.
        /// </summary>
        public static string rs_Dimanche {
            get { return GetRessource(StateHolder.GetString(-2147037782), ResourceStrings.GetDefault()); }
        }

        public static string rs_Dimension {
            get { return GetRessource(StateHolder.GetString(-2147037756), ResourceStrings.GetDefault()); }
        }

        public static string rs_DimensionAnalyse {
            get { return GetRessource(StateHolder.GetString(-2147037743), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Every read reaches StateHolder, ResourceStrings and GetRessource, so the getter's cost
        /// is the sum of those three calls each time.
        /// </summary>
        public static string rs_DimensionnementAutoTableX {
            get { return GetRessource(StateHolder.GetString(-2147037717), ResourceStrings.GetDefault()); }
        }

        public static string rs_DimensionnementManuelTableX {
            get { return GetRessource(StateHolder.GetString(-2147037932), ResourceStrings.GetDefault()); }
        }

        public static string rs_Dimensions {
            get { return GetRessource(StateHolder.GetString(-2147037901), ResourceStrings.GetDefault()); }
        }

        public static string rs_DimensionsMinimales {
            get { return GetRessource(StateHolder.GetString(-2147037873), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiminuerRetrait {
            get { return GetRessource(StateHolder.GetString(-2147037854), ResourceStrings.GetDefault()); }
        }

        public static string rs_DiminuerRetraitDetail {
            get { return GetRessource(StateHolder.GetString(-2147038587), ResourceStrings.GetDefault()); }
        }

        public static string rs_DirectionGenerale {
            get { return GetRessource(StateHolder.GetString(-2147038566), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Reading properties from several threads at once runs the three calls concurrently. The
        /// getter takes no lock, so any thread safety depends on the called members.
        /// </summary>
        public static string rs_Disposition {
            get { return GetRessource(StateHolder.GetString(-2147038529), ResourceStrings.GetDefault()); }
        }

        public static string rs_DispositionDesReports {
            get { return GetRessource(StateHolder.GetString(-2147038518), ResourceStrings.GetDefault()); }
        }

        public static string rs_DistinguerTitreGraphiqueDuTitreReport {
            get { return GetRessource(StateHolder.GetString(-2147038485), ResourceStrings.GetDefault()); }
        }

        public static string rs_Distributeur {
            get { return GetRessource(StateHolder.GetString(-2147038696), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Only the literal -2147038666 separates this property from its neighbours, and the getter
        /// cannot tell whether that value is valid. Whatever GetRessource does with it is returned.
        /// </summary>
        public static string rs_Distribution0PasEteRetrouve {
            get { return GetRessource(StateHolder.GetString(-2147038666), ResourceStrings.GetDefault()); }
        }

        public static string rs_DistributionsLogin0PasEteRetrouve {
            get { return GetRessource(StateHolder.GetString(-2147038627), ResourceStrings.GetDefault()); }
        }

        public static string rs_Divers {
            get { return GetRessource(StateHolder.GetString(-2147038330), ResourceStrings.GetDefault()); }
        }

        public static string rs_Diviseur {
            get { return GetRessource(StateHolder.GetString(-2147038314), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// No arithmetic happens in this getter. It returns text through the same call chain as
        /// every other property.
        /// </summary>
        public static string rs_DivisionZero {
            get { return GetRessource(StateHolder.GetString(-2147038304), ResourceStrings.GetDefault()); }
        }

        public static string rs_Documentation {
            get { return GetRessource(StateHolder.GetString(-2147038274), ResourceStrings.GetDefault()); }
        }

        public static string rs_Domaine {
            get { return GetRessource(StateHolder.GetString(-2147038249), ResourceStrings.GetDefault()); }
        }

        public static string rs_DomaineCertificat {
            get { return GetRessource(StateHolder.GetString(-2147038234), ResourceStrings.GetDefault()); }
        }

        public static string rs_DomaineCertificatInvalide {
            get { return GetRessource(StateHolder.GetString(-2147038213), ResourceStrings.GetDefault()); }
        }

        public static string rs_DomaineNonRenseigne {
            get { return GetRessource(StateHolder.GetString(-2147038428), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_DomainName follows the same pattern as rs_Domaine but passes -2147038405 rather than
        /// -2147038249. The two are independent entries.
        /// </summary>
        public static string rs_DomainName {
            get { return GetRessource(StateHolder.GetString(-2147038405), ResourceStrings.GetDefault()); }
        }

        public static string rs_Donnees {
            get { return GetRessource(StateHolder.GetString(-2147038377), ResourceStrings.GetDefault()); }
        }

        public static string rs_DonneesAfficher {
            get { return GetRessource(StateHolder.GetString(-2147038362), ResourceStrings.GetDefault()); }
        }

        public static string rs_DonneesAxesAbscisses {
            get { return GetRessource(StateHolder.GetString(-2147038343), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// This identifier contains the letter é, which C# allows in names. Callers must use that
        /// exact character, and rs_DonneesBrutes without the accent is a different, undeclared
        /// name.
        /// </summary>
        public static string rs_DonnéesBrutes {
            get { return GetRessource(StateHolder.GetString(-2147039073), ResourceStrings.GetDefault()); }
        }

        public static string rs_DonneesDuReport {
            get { return GetRessource(StateHolder.GetString(-2147039052), ResourceStrings.GetDefault()); }
        }

        public static string rs_DonneesIdentityProviderNonChargeesATempsPourDomaine0 {
            get { return GetRessource(StateHolder.GetString(-2147039025), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// The getter passes no arguments besides the literal and the GetDefault result. Any values
        /// the text may need from the caller are not supplied here.
        /// </summary>
        public static string rs_DonneesNonLocaliseesXSurY {
            get { return GetRessource(StateHolder.GetString(-2147039219), ResourceStrings.GetDefault()); }
        }

        public static string rs_DonneesSource {
            get { return GetRessource(StateHolder.GetString(-2147039186), ResourceStrings.GetDefault()); }
        }

        public static string rs_DonneesSourceActualiser {
            get { return GetRessource(StateHolder.GetString(-2147039161), ResourceStrings.GetDefault()); }
        }

        public static string rs_Dossier {
            get { return GetRessource(StateHolder.GetString(-2147039130), ResourceStrings.GetDefault()); }
        }

        public static string rs_DossierAccessibleZalralinClient {
            get { return GetRessource(StateHolder.GetString(-2147039119), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_DossierContientDejaMySystem and rs_DossierNeContientPasMySystem further down pass
        /// -2147038820 and -2147038919. A caller choosing between them does so by name, since no
        /// code here selects one from a condition.
        /// </summary>
        public static string rs_DossierContientDejaMySystem {
            get { return GetRessource(StateHolder.GetString(-2147038820), ResourceStrings.GetDefault()); }
        }

        public static string rs_DossierContientDiffusionsPasAccesPasSupprimer {
            get { return GetRessource(StateHolder.GetString(-2147038789), ResourceStrings.GetDefault()); }
        }

        public static string rs_DossierDesClasseursAMigrer {
            get { return GetRessource(StateHolder.GetString(-2147038736), ResourceStrings.GetDefault()); }
        }

        public static string rs_DossierIntrouvableServeur {
            get { return GetRessource(StateHolder.GetString(-2147038948), ResourceStrings.GetDefault()); }
        }

        public static string rs_DossierNeContientPasMySystem {
            get { return GetRessource(StateHolder.GetString(-2147038919), ResourceStrings.GetDefault()); }
        }

        public static string rs_DossierNexistePas {
            get { return GetRessource(StateHolder.GetString(-2147038873), ResourceStrings.GetDefault()); }
        }

        public static string rs_DossierNonAccessibleParServeur {
            get { return GetRessource(StateHolder.GetString(-2147038856), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// This literal, -2147039584, is lower than the -2147038856 just above. That drop of 728 is
        /// one more sign that the numbers are not ordered by position.
        /// </summary>
        public static string rs_DossierProjet0Serveur1Introuvable {
            get { return GetRessource(StateHolder.GetString(-2147039584), ResourceStrings.GetDefault()); }
        }

        public static string rs_DossierPublied0NeContientAucunModele {
            get { return GetRessource(StateHolder.GetString(-2147039531), ResourceStrings.GetDefault()); }
        }

        public static string rs_Dossiers {
            get { return GetRessource(StateHolder.GetString(-2147039493), ResourceStrings.GetDefault()); }
        }

        public static string rs_DossierStockageProjetsSurServeur {
            get { return GetRessource(StateHolder.GetString(-2147039723), ResourceStrings.GetDefault()); }
        }

        public static string rs_DossierX {
            get { return GetRessource(StateHolder.GetString(-2147039681), ResourceStrings.GetDefault()); }
        }

        public static string rs_Drill {
            get { return GetRessource(StateHolder.GetString(-2147039671), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// The getter has no check on when it may be read. It returns text whenever it is accessed,
        /// whatever state the caller is in.
        /// </summary>
        public static string rs_DrillNePeutEtreActivedSurDernierChampListe {
            get { return GetRessource(StateHolder.GetString(-2147039650), ResourceStrings.GetDefault()); }
        }

        public static string rs_Droit {
            get { return GetRessource(StateHolder.GetString(-2147039350), ResourceStrings.GetDefault()); }
        }

        public static string rs_DroitCenter {
            get { return GetRessource(StateHolder.GetString(-2147039333), ResourceStrings.GetDefault()); }
        }

        public static string rs_DroitDestinataire {
            get { return GetRessource(StateHolder.GetString(-2147039306), ResourceStrings.GetDefault()); }
        }

        public static string rs_Droite {
            get { return GetRessource(StateHolder.GetString(-2147039285), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Like every property here, this one turns a single integer literal into a string through
        /// GetRessource. Nothing is checked, enforced or elevated by the getter itself.
        /// </summary>
        public static string rs_DroitElevationAdminNecessaireExecuterCommande {
            get { return GetRessource(StateHolder.GetString(-2147039269), ResourceStrings.GetDefault()); }
        }

        public static string rs_DroitExpediteur {
            get { return GetRessource(StateHolder.GetString(-2147039472), ResourceStrings.GetDefault()); }
        }

        public static string rs_DroitManager {
            get { return GetRessource(StateHolder.GetString(-2147039445), ResourceStrings.GetDefault()); }
        }

        public static string rs_Droits {
            get { return GetRessource(StateHolder.GetString(-2147039423), ResourceStrings.GetDefault()); }
        }

        public static string rs_DroitsAccesModelesOK {
            get { return GetRessource(StateHolder.GetString(-2147039407), ResourceStrings.GetDefault()); }
        }

        public static string rs_DroitSpecifiqueSurUtilisateurOuGroupe {
            get { return GetRessource(StateHolder.GetString(-2147039369), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// The literals jump again here, from -2147039369 in the property above to -2147040092, so
        /// a neighbour's number is no guide when adding entries.
        /// </summary>
        public static string rs_DroitViewer {
            get { return GetRessource(StateHolder.GetString(-2147040092), ResourceStrings.GetDefault()); }
        }

        public static string rs_DuChamp {
            get { return GetRessource(StateHolder.GetString(-2147040077), ResourceStrings.GetDefault()); }
        }

        public static string rs_DuCumul {
            get { return GetRessource(StateHolder.GetString(-2147040062), ResourceStrings.GetDefault()); }
        }

        public static string rs_DuMois {
            get { return GetRessource(StateHolder.GetString(-2147040035), ResourceStrings.GetDefault()); }
        }

        public static string rs_DuplicationDiffusion {
            get { return GetRessource(StateHolder.GetString(-2147040019), ResourceStrings.GetDefault()); }
        }

        public static string rs_DuplicationPageX {
            get { return GetRessource(StateHolder.GetString(-2147040253), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Reading Traduction.rs_Dupliquer runs StateHolder.GetString(-2147040219), then
        /// ResourceStrings.GetDefault(), then GetRessource on both, and returns that string.
        /// </summary>
        public static string rs_Dupliquer {
            get { return GetRessource(StateHolder.GetString(-2147040219), ResourceStrings.GetDefault()); }
        }

        public static string rs_DupliquerIndicateurPrincipal {
            get { return GetRessource(StateHolder.GetString(-2147040202), ResourceStrings.GetDefault()); }
        }

        public static string rs_DupliquerLeChamp {
            get { return GetRessource(StateHolder.GetString(-2147040164), ResourceStrings.GetDefault()); }
        }

        public static string rs_DupliquerParametresVersIndicateurComparaison {
            get { return GetRessource(StateHolder.GetString(-2147040138), ResourceStrings.GetDefault()); }
        }

        public static string rs_DupliquerSousReport {
            get { return GetRessource(StateHolder.GetString(-2147039828), ResourceStrings.GetDefault()); }
        }

        public static string rs_DuPourcentage {
            get { return GetRessource(StateHolder.GetString(-2147039805), ResourceStrings.GetDefault()); }
        }

        public static string rs_DuRang {
            get { return GetRessource(StateHolder.GetString(-2147039784), ResourceStrings.GetDefault()); }
        }

        public static string rs_Duree {
            get { return GetRessource(StateHolder.GetString(-2147039768), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// The long name changes nothing at run time. The getter passes -2147039751 through the
        /// same three calls as every other property and makes no decision about any duration.
        /// </summary>
        public static string rs_DureeAccessTokenSuperieure24PasRecommandePourraitProvoquerProblemeSecurite {
            get { return GetRessource(StateHolder.GetString(-2147039751), ResourceStrings.GetDefault()); }
        }

        public static string rs_DureeCourte {
            get { return GetRessource(StateHolder.GetString(-2147039915), ResourceStrings.GetDefault()); }
        }

        public static string rs_DureeDeConservationDesLogs {
            get { return GetRessource(StateHolder.GetString(-2147039904), ResourceStrings.GetDefault()); }
        }

        public static string rs_DureeDeVieAccessToken {
            get { return GetRessource(StateHolder.GetString(-2147040628), ResourceStrings.GetDefault()); }
        }

        public static string rs_DureeETL {
            get { return GetRessource(StateHolder.GetString(-2147040595), ResourceStrings.GetDefault()); }
        }

        public static string rs_DureeLongue {
            get { return GetRessource(StateHolder.GetString(-2147040577), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// The getter neither validates nor formats anything. Any range checking belongs to the
        /// code that uses the returned text.
        /// </summary>
        public static string rs_DureeSpecifie0InvalidePlageValideDe1HeureA2Jours {
            get { return GetRessource(StateHolder.GetString(-2147040566), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_DW has the same body shape as its neighbours and passes -2147040756 to
        /// StateHolder.GetString.
        /// </summary>
        public static string rs_DW {
            get { return GetRessource(StateHolder.GetString(-2147040756), ResourceStrings.GetDefault()); }
        }

        public static string rs_Dynamique {
            get { return GetRessource(StateHolder.GetString(-2147040752), ResourceStrings.GetDefault()); }
        }

        public static string rs_Ecart {
            get { return GetRessource(StateHolder.GetString(-2147040723), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// A failure inside any of the three calls surfaces at this property read, not later when
        /// the text is shown.
        /// </summary>
        public static string rs_EchecAuthentificationBddVeuillezVerifierProprietesConnexion {
            get { return GetRessource(StateHolder.GetString(-2147040718), ResourceStrings.GetDefault()); }
        }

        public static string rs_EchecChargementSousReport {
            get { return GetRessource(StateHolder.GetString(-2147040647), ResourceStrings.GetDefault()); }
        }

        public static string rs_EchecDeconnexionVVReessayer {
            get { return GetRessource(StateHolder.GetString(-2147040358), ResourceStrings.GetDefault()); }
        }

        public static string rs_EchecDemarrageService {
            get { return GetRessource(StateHolder.GetString(-2147040319), ResourceStrings.GetDefault()); }
        }

        public static string rs_EchecTestConnexionServeurAPI {
            get { return GetRessource(StateHolder.GetString(-2147040282), ResourceStrings.GetDefault()); }
        }

        public static string rs_EchecTestConnexionServeurAuthentification {
            get { return GetRessource(StateHolder.GetString(-2147040500), ResourceStrings.GetDefault()); }
        }

        public static string rs_EchecTestConnexionServeurCenter {
            get { return GetRessource(StateHolder.GetString(-2147040455), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_Echelle, rs_EchellePrincipale and rs_EchelleSecondaire are three separate properties
        /// with literals -2147040416, -2147040397 and -2147041132. No code here derives one from
        /// another.
        /// </summary>
        public static string rs_Echelle {
            get { return GetRessource(StateHolder.GetString(-2147040416), ResourceStrings.GetDefault()); }
        }

        public static string rs_EchellePrincipale {
            get { return GetRessource(StateHolder.GetString(-2147040397), ResourceStrings.GetDefault()); }
        }

        public static string rs_EchelleSecondaire {
            get { return GetRessource(StateHolder.GetString(-2147041132), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Each read yields a fresh call result. Code that compares two reads of this property with
        /// reference equality cannot rely on getting the same object back.
        /// </summary>
        public static string rs_EcraserFichierExistant {
            get { return GetRessource(StateHolder.GetString(-2147041111), ResourceStrings.GetDefault()); }
        }

        public static string rs_EcritureReportDansTableur {
            get { return GetRessource(StateHolder.GetString(-2147041079), ResourceStrings.GetDefault()); }
        }

        public static string rs_EcritureReportDansTableurXY {
            get { return GetRessource(StateHolder.GetString(-2147041046), ResourceStrings.GetDefault()); }
        }

        public static string rs_EcritureReportTerminee {
            get { return GetRessource(StateHolder.GetString(-2147041263), ResourceStrings.GetDefault()); }
        }

        public static string rs_Editer {
            get { return GetRessource(StateHolder.GetString(-2147041231), ResourceStrings.GetDefault()); }
        }

        public static string rs_EditerCondition {
            get { return GetRessource(StateHolder.GetString(-2147041215), ResourceStrings.GetDefault()); }
        }

        public static string rs_EditerDescription {
            get { return GetRessource(StateHolder.GetString(-2147041192), ResourceStrings.GetDefault()); }
        }

        public static string rs_EditerElement {
            get { return GetRessource(StateHolder.GetString(-2147041155), ResourceStrings.GetDefault()); }
        }

        public static string rs_EditerInformation {
            get { return GetRessource(StateHolder.GetString(-2147040886), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// No caching here means a change in what GetDefault returns is seen on the next read of
        /// this property without any reset in this class.
        /// </summary>
        public static string rs_EditerLeMot {
            get { return GetRessource(StateHolder.GetString(-2147040849), ResourceStrings.GetDefault()); }
        }

        public static string rs_EditerLeRapport {
            get { return GetRessource(StateHolder.GetString(-2147040838), ResourceStrings.GetDefault()); }
        }

        public static string rs_EditerLeTexte {
            get { return GetRessource(StateHolder.GetString(-2147040803), ResourceStrings.GetDefault()); }
        }

        public static string rs_EditerSchemaRSD {
            get { return GetRessource(StateHolder.GetString(-2147040790), ResourceStrings.GetDefault()); }
        }

        public static string rs_Editeur {
            get { return GetRessource(StateHolder.GetString(-2147041011), ResourceStrings.GetDefault()); }
        }

        public static string rs_EditeurDeLExtension {
            get { return GetRessource(StateHolder.GetString(-2147040996), ResourceStrings.GetDefault()); }
        }

        public static string rs_Edition {
            get { return GetRessource(StateHolder.GetString(-2147040973), ResourceStrings.GetDefault()); }
        }

        public static string rs_Edition0LicenceNonRetrouve {
            get { return GetRessource(StateHolder.GetString(-2147040958), ResourceStrings.GetDefault()); }
        }

        public static string rs_EditionCodeHTML {
            get { return GetRessource(StateHolder.GetString(-2147040914), ResourceStrings.GetDefault()); }
        }

        public static string rs_EditionConditionX {
            // The literals rise from -2147040914 in rs_EditionCodeHTML just above to -2147008895
            // here, a jump of 32019, so the numbers are not sequential by name.
            get { return GetRessource(StateHolder.GetString(-2147008895), ResourceStrings.GetDefault()); }
        }

        public static string rs_EditionDUnRapport {
            get { return GetRessource(StateHolder.GetString(-2147008870), ResourceStrings.GetDefault()); }
        }

        public static string rs_EditionDuProfilUtilisateurDeXY {
            get { return GetRessource(StateHolder.GetString(-2147008833), ResourceStrings.GetDefault()); }
        }

        public static string rs_EditionEnCoursVeuillezFermerToutesFenetres {
            get { return GetRessource(StateHolder.GetString(-2147008793), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// This getter passes -2147009005, lower than the -2147008793 above it, and is otherwise
        /// identical to the rest.
        /// </summary>
        public static string rs_EditionTelbeZaNonRenseignedVeuillezContacterRevendeur {
            get { return GetRessource(StateHolder.GetString(-2147009005), ResourceStrings.GetDefault()); }
        }

        public static string rs_EditionSource {
            get { return GetRessource(StateHolder.GetString(-2147008941), ResourceStrings.GetDefault()); }
        }

        public static string rs_Effacer {
            get { return GetRessource(StateHolder.GetString(-2147008920), ResourceStrings.GetDefault()); }
        }

        public static string rs_EffacerMiseEnForme {
            get { return GetRessource(StateHolder.GetString(-2147008901), ResourceStrings.GetDefault()); }
        }

        public static string rs_EffacerMiseEnFormeDetail {
            get { return GetRessource(StateHolder.GetString(-2147008609), ResourceStrings.GetDefault()); }
        }

        public static string rs_Effectif {
            get { return GetRessource(StateHolder.GetString(-2147008583), ResourceStrings.GetDefault()); }
        }

        public static string rs_EgalA {
            get { return GetRessource(StateHolder.GetString(-2147008565), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_EgalA and rs_EgalAAccent are distinct properties passing -2147008565 and -2147008552.
        /// Nothing in the getters picks between them, so the caller decides which one to read.
        /// </summary>
        public static string rs_EgalAAccent {
            get { return GetRessource(StateHolder.GetString(-2147008552), ResourceStrings.GetDefault()); }
        }

        public static string rs_Element {
            get { return GetRessource(StateHolder.GetString(-2147008521), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_Element1FonctionMauvaisType, rs_Element2FonctionMauvaisType and
        /// rs_Element3FonctionMauvaisType are separate properties with separate literals. No code
        /// selects among them by index, so a caller holding a position number must pick the
        /// matching property itself.
        /// </summary>
        public static string rs_Element1FonctionMauvaisType {
            get { return GetRessource(StateHolder.GetString(-2147008762), ResourceStrings.GetDefault()); }
        }

        public static string rs_Element2FonctionMauvaisType {
            get { return GetRessource(StateHolder.GetString(-2147008723), ResourceStrings.GetDefault()); }
        }

        public static string rs_Element2RegexDoitEtreString {
            get { return GetRessource(StateHolder.GetString(-2147008696), ResourceStrings.GetDefault()); }
        }

        public static string rs_Element3FonctionMauvaisType {
            get { return GetRessource(StateHolder.GetString(-2147008649), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementCible {
            get { return GetRessource(StateHolder.GetString(-2147009390), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementDejaAjouted {
            get { return GetRessource(StateHolder.GetString(-2147009368), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementFonctionMauvaisType {
            get { return GetRessource(StateHolder.GetString(-2147009332), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementFonctionMauvaisTypeDoitNumeriqueDateTime {
            get { return GetRessource(StateHolder.GetString(-2147009304), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementFonctionMauvaisTypePreviousRecord {
            get { return GetRessource(StateHolder.GetString(-2147009501), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementIssuDuProjetSourceX {
            get { return GetRessource(StateHolder.GetString(-2147009443), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_ElementnFonctionMauvaisType and rs_ElementnnFonctionMauvaisType differ by one letter
        /// and pass -2147009415 and -2147009116. A typo between them compiles and returns the other
        /// entry.
        /// </summary>
        public static string rs_ElementnFonctionMauvaisType {
            get { return GetRessource(StateHolder.GetString(-2147009415), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementnnFonctionMauvaisType {
            get { return GetRessource(StateHolder.GetString(-2147009116), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementObsolete {
            get { return GetRessource(StateHolder.GetString(-2147009086), ResourceStrings.GetDefault()); }
        }

        public static string rs_Elements {
            get { return GetRessource(StateHolder.GetString(-2147009051), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementsAExporter {
            get { return GetRessource(StateHolder.GetString(-2147009033), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementsDeLaProgrammation {
            get { return GetRessource(StateHolder.GetString(-2147009272), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementsDeLExtension {
            get { return GetRessource(StateHolder.GetString(-2147009227), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// This property and rs_ElementsVerrouilledEcrasedParNonVerrouilled below have mirrored
        /// names but unrelated literals, -2147009205 and -2147009967. Neither is computed from the
        /// other.
        /// </summary>
        public static string rs_ElementsNonVerrouilledEcrasedParVerrouilled {
            get { return GetRessource(StateHolder.GetString(-2147009205), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementsObsoletes {
            get { return GetRessource(StateHolder.GetString(-2147009914), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementSource {
            get { return GetRessource(StateHolder.GetString(-2147009893), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementsPermettantAtteindrePourcentage {
            get { return GetRessource(StateHolder.GetString(-2147009872), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementsPermettantAtteindreValeur {
            get { return GetRessource(StateHolder.GetString(-2147009824), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementsSelectionnes {
            get { return GetRessource(StateHolder.GetString(-2147010027), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementsSuivantsOntProblemes {
            get { return GetRessource(StateHolder.GetString(-2147010005), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementsVerrouilledEcrasedParNonVerrouilled {
            get { return GetRessource(StateHolder.GetString(-2147009967), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementsVontEtreMisAJourOuEcrased {
            get { return GetRessource(StateHolder.GetString(-2147009652), ResourceStrings.GetDefault()); }
        }

        public static string rs_ElementsX {
            get { return GetRessource(StateHolder.GetString(-2147009615), ResourceStrings.GetDefault()); }
        }

        public static string rs_EltSelectedIncompatibleAvec0 {
            get { return GetRessource(StateHolder.GetString(-2147009598), ResourceStrings.GetDefault()); }
        }

        public static string rs_Email {
            get { return GetRessource(StateHolder.GetString(-2147009560), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Despite its length, the name is only an identifier. The getter passes -2147009543 and
        /// returns the result with no parameters filled in.
        /// </summary>
        public static string rs_EmailDoitEtreRenseignedPourAjouterUtilisateurExterneSansLicenceXLigneY {
            get { return GetRessource(StateHolder.GetString(-2147009543), ResourceStrings.GetDefault()); }
        }

        public static string rs_EmailErreurDefautPasCorrectementConfigured {
            get { return GetRessource(StateHolder.GetString(-2147009719), ResourceStrings.GetDefault()); }
        }

        public static string rs_EmailNonValide {
            get { return GetRessource(StateHolder.GetString(-2147010427), ResourceStrings.GetDefault()); }
        }

        public static string rs_EmailParDefaut {
            get { return GetRessource(StateHolder.GetString(-2147010403), ResourceStrings.GetDefault()); }
        }

        public static string rs_EmailPourInformation {
            get { return GetRessource(StateHolder.GetString(-2147010379), ResourceStrings.GetDefault()); }
        }

        public static string rs_EmailSiErreur {
            get { return GetRessource(StateHolder.GetString(-2147010357), ResourceStrings.GetDefault()); }
        }

        public static string rs_EmailSiErreurParDefaut {
            get { return GetRessource(StateHolder.GetString(-2147010336), ResourceStrings.GetDefault()); }
        }

        public static string rs_EmailXPasValideLigneY {
            get { return GetRessource(StateHolder.GetString(-2147010560), ResourceStrings.GetDefault()); }
        }

        public static string rs_Embedded {
            get { return GetRessource(StateHolder.GetString(-2147010527), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_EmbeddedXConsultationsMensuellesAutorised and the next property share most of their
        /// name but pass -2147010509 and -2147010452. Each must be read separately.
        /// </summary>
        public static string rs_EmbeddedXConsultationsMensuellesAutorised {
            get { return GetRessource(StateHolder.GetString(-2147010509), ResourceStrings.GetDefault()); }
        }

        public static string rs_EmbeddedXConsultationsPourMoisSelectionned {
            get { return GetRessource(StateHolder.GetString(-2147010452), ResourceStrings.GetDefault()); }
        }

        public static string rs_EmetteurCertificat {
            get { return GetRessource(StateHolder.GetString(-2147010152), ResourceStrings.GetDefault()); }
        }

        public static string rs_EmiratsArabesUnis {
            get { return GetRessource(StateHolder.GetString(-2147010116), ResourceStrings.GetDefault()); }
        }

        public static string rs_Emplacement {
            get { return GetRessource(StateHolder.GetString(-2147010095), ResourceStrings.GetDefault()); }
        }

        public static string rs_EmplacementCible0ElementDiffusePasEteRetrouve {
            get { return GetRessource(StateHolder.GetString(-2147010068), ResourceStrings.GetDefault()); }
        }

        public static string rs_EmplacementEtNom {
            get { return GetRessource(StateHolder.GetString(-2147010267), ResourceStrings.GetDefault()); }
        }

        public static string rs_EmplacementFichierSourceDansMySystem {
            get { return GetRessource(StateHolder.GetString(-2147010241), ResourceStrings.GetDefault()); }
        }

        public static string rs_EmplacementSurServeurX {
            get { return GetRessource(StateHolder.GetString(-2147010195), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// The getter does no hashing or certificate work. It returns text through the same three
        /// calls as the other properties.
        /// </summary>
        public static string rs_EmpreinteSHA1 {
            get { return GetRessource(StateHolder.GetString(-2147010931), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_En is one of the shortest names here, and its body matches the rest with the literal
        /// -2147010918.
        /// </summary>
        public static string rs_En {
            get { return GetRessource(StateHolder.GetString(-2147010918), ResourceStrings.GetDefault()); }
        }

        public static string rs_EnAttente {
            get { return GetRessource(StateHolder.GetString(-2147010898), ResourceStrings.GetDefault()); }
        }

        public static string rs_EnAttenteDemarrageService {
            get { return GetRessource(StateHolder.GetString(-2147010885), ResourceStrings.GetDefault()); }
        }

        public static string rs_EnBas {
            get { return GetRessource(StateHolder.GetString(-2147010844), ResourceStrings.GetDefault()); }
        }

        public static string rs_EncodageTexte {
            get { return GetRessource(StateHolder.GetString(-2147010827), ResourceStrings.GetDefault()); }
        }

        public static string rs_EnColonne {
            get { return GetRessource(StateHolder.GetString(-2147011070), ResourceStrings.GetDefault()); }
        }

        public static string rs_EnCouleursParentheses {
            get { return GetRessource(StateHolder.GetString(-2147011041), ResourceStrings.GetDefault()); }
        }

        public static string rs_EnCours {
            get { return GetRessource(StateHolder.GetString(-2147011012), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// The getter holds no state between reads, so reading it twice in a row runs the full call
        /// chain twice.
        /// </summary>
        public static string rs_EnDouble {
            get { return GetRessource(StateHolder.GetString(-2147010993), ResourceStrings.GetDefault()); }
        }

        public static string rs_EnErreur {
            get { return GetRessource(StateHolder.GetString(-2147010983), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// rs_English passes -2147010965 and rs_En passes -2147010918. They are unrelated entries
        /// even though one name begins with the other.
        /// </summary>
        public static string rs_English {
            get { return GetRessource(StateHolder.GetString(-2147010965), ResourceStrings.GetDefault()); }
        }

        /// <summary>
        /// Nothing in Traduction counts or lists these properties. A new one after this needs only
        /// the same get-only shape, a name not already used anywhere in the partial class, and its
        /// own literal.
        /// </summary>
        public static string rs_EnGo {
            get { return GetRessource(StateHolder.GetString(-2147010950), ResourceStrings.GetDefault()); }
        }
    }
}
