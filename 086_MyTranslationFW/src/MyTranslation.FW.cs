/*
 * Supplies strings through read-only static properties of Traduction and keeps no state of its
 * own. Every getter follows the same path. It passes its own int literal to StateHolder.GetString,
 * asks ResourceStrings.GetCulture() for a culture value, hands both results to GetRessource and
 * returns whatever that call returns. Nothing is stored between reads, so each access repeats the
 * three calls and uses the culture value returned at that moment. No getter depends on another,
 * and nothing in this code imposes an order in which they must be read.
 */
using System.Text;

namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Reading this property runs three calls in a fixed order, because C# evaluates arguments
        /// left to right. StateHolder.GetString(-2147200718) runs first, then
        /// ResourceStrings.GetCulture(), and finally GetRessource with those two results as its
        /// first and second arguments. The property's value is exactly what GetRessource returns.
        /// No trimming, formatting or fallback is applied here.
        /// </summary>
        public static string rs_RetraitDuChamp0DesFavori { get { return GetRessource(StateHolder.GetString(-2147200718), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// There is no backing field, so two reads of rs_RetraitDuServeurXY perform two full
        /// lookups. If a helper's result changes between the reads, the two strings can differ. A
        /// caller that needs one consistent value, for example across a loop, can read it once into
        /// a local.
        /// </summary>
        public static string rs_RetraitDuServeurXY { get { return GetRessource(StateHolder.GetString(-2147200676), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// The int literal is the only thing that sets this getter apart from its neighbours.
        /// Editing it changes which input reaches StateHolder.GetString. The compiler cannot tell a
        /// wrong literal from a right one, so a mistyped value only shows up at run time as
        /// different text.
        /// </summary>
        public static string rs_RetraitDUtilisateurDansGroupe0 { get { return GetRessource(StateHolder.GetString(-2147200656), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// Member order does not follow literal order. This getter passes -2147201384, which is
        /// lower than the -2147200656 used one line above, even though the names run
        /// alphabetically. Inserting a new property between two others therefore says nothing about
        /// which literal it needs.
        /// </summary>
        public static string rs_RetraitSparklinesADroite { get { return GetRessource(StateHolder.GetString(-2147201384), ResourceStrings.GetCulture()); } }
        public static string rs_RetraitSparklinesAGauche { get { return GetRessource(StateHolder.GetString(-2147201350), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// Arguments are evaluated left to right, so an exception from ResourceStrings.GetCulture()
        /// here occurs only after StateHolder.GetString(-2147201308) has already run, and
        /// GetRessource is then never called. If GetString itself throws, neither later call
        /// happens.
        /// </summary>
        public static string rs_RetraitSparklinesEnBas { get { return GetRessource(StateHolder.GetString(-2147201308), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// Moving a property within the class, for instance to keep alphabetical order, has no
        /// effect on behaviour. Only the name and the literal matter to callers.
        /// </summary>
        public static string rs_RetraitSparklinesEnHaut { get { return GetRessource(StateHolder.GetString(-2147201532), ResourceStrings.GetCulture()); } }
        public static string rs_RetrouvezTouteNotreActualiteSur { get { return GetRessource(StateHolder.GetString(-2147201497), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// No null check sits between the calls. Whatever StateHolder.GetString returns for
        /// -2147201458, including null, is passed straight to GetRessource. A null returned by
        /// GetRessource reaches the caller unchanged.
        /// </summary>
        public static string rs_RevenirAAccueil { get { return GetRessource(StateHolder.GetString(-2147201458), ResourceStrings.GetCulture()); } }
        public static string rs_RevenirListeModeles { get { return GetRessource(StateHolder.GetString(-2147201439), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// None of these getters has a try/catch. An exception thrown by StateHolder.GetString,
        /// ResourceStrings.GetCulture or GetRessource propagates to the code that read
        /// rs_RoleAdministrateurProjet, and no default string is substituted.
        /// </summary>
        public static string rs_RoleAdministrateurProjet { get { return GetRessource(StateHolder.GetString(-2147201148), ResourceStrings.GetCulture()); } }
        public static string rs_RoleAdministrateurSysteme { get { return GetRessource(StateHolder.GetString(-2147201114), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// The property takes no parameters, so a caller cannot choose the culture per read. The
        /// only culture input is the value ResourceStrings.GetCulture() returns at the moment of
        /// the get.
        /// </summary>
        public static string rs_RopcPolicy { get { return GetRessource(StateHolder.GetString(-2147201085), ResourceStrings.GetCulture()); } }
        public static string rs_RougeANoir { get { return GetRessource(StateHolder.GetString(-2147201057), ResourceStrings.GetCulture()); } }
        public static string rs_RoyaumeUni { get { return GetRessource(StateHolder.GetString(-2147201045), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// The part after rs_ begins with a lowercase rs. C# member lookup is case-sensitive, so
        /// callers must write rs_rsCouleurTotal exactly like this, and rs_RsCouleurTotal would be a
        /// different member.
        /// </summary>
        public static string rs_rsCouleurTotal { get { return GetRessource(StateHolder.GetString(-2147201273), ResourceStrings.GetCulture()); } }
        public static string rs_RsdModeAuto { get { return GetRessource(StateHolder.GetString(-2147201249), ResourceStrings.GetCulture()); } }
        public static string rs_RubanMinimised { get { return GetRessource(StateHolder.GetString(-2147201238), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// rs_Rupture and rs_RupturesIncompatibleConditionAlerte share a stem but pass different
        /// literals, -2147201214 and -2147201187. They are separate lookups, and changing one
        /// leaves the other's text untouched.
        /// </summary>
        public static string rs_Rupture { get { return GetRessource(StateHolder.GetString(-2147201214), ResourceStrings.GetCulture()); } }
        public static string rs_RupturesIncompatibleConditionAlerte { get { return GetRessource(StateHolder.GetString(-2147201187), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// Because the class is static, this is read as Traduction.rs_Russie with no instance. It
        /// is a property rather than a const or readonly field, so its value is produced at read
        /// time, not fixed when the program is compiled or the type is loaded.
        /// </summary>
        public static string rs_Russie { get { return GetRessource(StateHolder.GetString(-2147201920), ResourceStrings.GetCulture()); } }
        public static string rs_Rwanda { get { return GetRessource(StateHolder.GetString(-2147201904), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// The result is a .NET string, which is immutable. A caller cannot change the returned
        /// text in place; it can only build new strings from it.
        /// </summary>
        public static string rs_SaisieColonneEmailIncorrectePourExterne { get { return GetRessource(StateHolder.GetString(-2147201888), ResourceStrings.GetCulture()); } }
        public static string rs_SaisieColonneIsActiveIncorrecte { get { return GetRessource(StateHolder.GetString(-2147201837), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// Each getter is public, so its name is part of the class's public surface. Renaming
        /// rs_SaisieComplementURL breaks every caller at compile time. Keeping the name and
        /// changing its literal silently changes what those callers receive.
        /// </summary>
        public static string rs_SaisieComplementURL { get { return GetRessource(StateHolder.GetString(-2147201798), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// rs_SaisieLibre and rs_SaisieLibreX on the next line differ only by the trailing X. They
        /// pass -2147202023 and -2147201996 respectively, so they are looked up separately and may
        /// yield different strings.
        /// </summary>
        public static string rs_SaisieLibre { get { return GetRessource(StateHolder.GetString(-2147202023), ResourceStrings.GetCulture()); } }
        public static string rs_SaisieLibreX { get { return GetRessource(StateHolder.GetString(-2147201996), ResourceStrings.GetCulture()); } }
        public static string rs_SaisirIdentifiants { get { return GetRessource(StateHolder.GetString(-2147201982), ResourceStrings.GetCulture()); } }
        public static string rs_SaisirNomTable { get { return GetRessource(StateHolder.GetString(-2147201946), ResourceStrings.GetCulture()); } }
        public static string rs_SaisirUneValeur { get { return GetRessource(StateHolder.GetString(-2147201922), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// The digit inside rs_Saisissez0PourToutesLesLignes is legal because it is not the first
        /// character of the identifier. Callers use the name exactly as written.
        /// </summary>
        public static string rs_Saisissez0PourToutesLesLignes { get { return GetRessource(StateHolder.GetString(-2147201647), ResourceStrings.GetCulture()); } }
        public static string rs_SaisissezCleTraitement { get { return GetRessource(StateHolder.GetString(-2147201602), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// rs_SaisissezVotreLogin and rs_SaisissezVotreMotDePasse on the next line pass -2147201570
        /// and -2147201539. Nothing links the two reads, so code that shows both makes six helper
        /// calls, three per property.
        /// </summary>
        public static string rs_SaisissezVotreLogin { get { return GetRessource(StateHolder.GetString(-2147201570), ResourceStrings.GetCulture()); } }
        public static string rs_SaisissezVotreMotDePasse { get { return GetRessource(StateHolder.GetString(-2147201539), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// Worked trace: reading Traduction.rs_Samedi evaluates StateHolder.GetString(-2147201761)
        /// to some value s, then ResourceStrings.GetCulture() to some value c, and returns
        /// GetRessource(s, c). A second read recomputes s from the same literal and fetches c
        /// again, so a changed culture value is picked up.
        /// </summary>
        public static string rs_Samedi { get { return GetRessource(StateHolder.GetString(-2147201761), ResourceStrings.GetCulture()); } }
        public static string rs_SansBordureParentheses { get { return GetRessource(StateHolder.GetString(-2147201745), ResourceStrings.GetCulture()); } }
        public static string rs_SansCercleParentheses { get { return GetRessource(StateHolder.GetString(-2147201713), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// rs_SansDoublon and rs_SansDoublons are one letter apart but are distinct members with
        /// distinct literals, -2147201684 and -2147201669. A caller that picks the wrong one still
        /// compiles, so the choice has to be checked against the text each produces.
        /// </summary>
        public static string rs_SansDoublon { get { return GetRessource(StateHolder.GetString(-2147201684), ResourceStrings.GetCulture()); } }
        public static string rs_SansDoublons { get { return GetRessource(StateHolder.GetString(-2147201669), ResourceStrings.GetCulture()); } }
        public static string rs_SansMiseAJour { get { return GetRessource(StateHolder.GetString(-2147202415), ResourceStrings.GetCulture()); } }
        public static string rs_SansNomPrenom { get { return GetRessource(StateHolder.GetString(-2147202386), ResourceStrings.GetCulture()); } }
        public static string rs_SansRegroupement { get { return GetRessource(StateHolder.GetString(-2147202361), ResourceStrings.GetCulture()); } }
        public static string rs_SanteActionSociale { get { return GetRessource(StateHolder.GetString(-2147202343), ResourceStrings.GetCulture()); } }
        public static string rs_SAPHana { get { return GetRessource(StateHolder.GetString(-2147202307), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// Using rs_Sauf inside a concatenation or an interpolated string triggers the lookup each
        /// time that expression is evaluated, not once when Traduction is first used.
        /// </summary>
        public static string rs_Sauf { get { return GetRessource(StateHolder.GetString(-2147202548), ResourceStrings.GetCulture()); } }
        public static string rs_SAuthentifier { get { return GetRessource(StateHolder.GetString(-2147202542), ResourceStrings.GetCulture()); } }
        public static string rs_SauvegardeExcel { get { return GetRessource(StateHolder.GetString(-2147202517), ResourceStrings.GetCulture()); } }
        public static string rs_SauverTableurPourCopierCollerPowerPoint { get { return GetRessource(StateHolder.GetString(-2147202494), ResourceStrings.GetCulture()); } }
        public static string rs_SauverTableurPourCopierCollerWord { get { return GetRessource(StateHolder.GetString(-2147202435), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// There is only a get accessor, so any assignment to rs_SaveLoginForAccesNamed is a
        /// compile-time error. The text can change only through what the three helper calls return.
        /// </summary>
        public static string rs_SaveLoginForAccesNamed { get { return GetRessource(StateHolder.GetString(-2147202138), ResourceStrings.GetCulture()); } }
        public static string rs_ScanDuProjetEnCours { get { return GetRessource(StateHolder.GetString(-2147202106), ResourceStrings.GetCulture()); } }
        public static string rs_ScannerProjet { get { return GetRessource(StateHolder.GetString(-2147202075), ResourceStrings.GetCulture()); } }
        public static string rs_SchemaRsd { get { return GetRessource(StateHolder.GetString(-2147202062), ResourceStrings.GetCulture()); } }
        public static string rs_Scopes { get { return GetRessource(StateHolder.GetString(-2147202289), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// rs_Second, rs_secondaire and rs_Seconde are three different members. They pass
        /// -2147202273, -2147202257 and -2147202245, so a spelling or case slip in a caller selects
        /// another lookup rather than failing.
        /// </summary>
        public static string rs_Second { get { return GetRessource(StateHolder.GetString(-2147202273), ResourceStrings.GetCulture()); } }
        public static string rs_secondaire { get { return GetRessource(StateHolder.GetString(-2147202257), ResourceStrings.GetCulture()); } }
        public static string rs_Seconde { get { return GetRessource(StateHolder.GetString(-2147202245), ResourceStrings.GetCulture()); } }
        public static string rs_SecondeInitiale { get { return GetRessource(StateHolder.GetString(-2147202230), ResourceStrings.GetCulture()); } }
        public static string rs_SecondEnChiffre { get { return GetRessource(StateHolder.GetString(-2147202195), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// rs_Secondes, rs_SecondesMinus and rs_SecondesParentheses share a stem but not a lookup.
        /// Their literals are -2147202940, -2147202922 and -2147202897, and none of their strings
        /// is derived from another in this code.
        /// </summary>
        public static string rs_Secondes { get { return GetRessource(StateHolder.GetString(-2147202940), ResourceStrings.GetCulture()); } }
        public static string rs_SecondesMinus { get { return GetRessource(StateHolder.GetString(-2147202922), ResourceStrings.GetCulture()); } }
        public static string rs_SecondesParentheses { get { return GetRessource(StateHolder.GetString(-2147202897), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// The five longer names beginning with rs_SeConnecter each call GetRessource on their own.
        /// Their results are not built by appending to the string this property returns.
        /// </summary>
        public static string rs_SeConnecter { get { return GetRessource(StateHolder.GetString(-2147202878), ResourceStrings.GetCulture()); } }
        public static string rs_SeConnecterAServeurADistance { get { return GetRessource(StateHolder.GetString(-2147202855), ResourceStrings.GetCulture()); } }
        public static string rs_SeConnecterAvecAutreUtilisateur { get { return GetRessource(StateHolder.GetString(-2147203065), ResourceStrings.GetCulture()); } }
        public static string rs_SeConnecterAvecAzureB2C { get { return GetRessource(StateHolder.GetString(-2147203026), ResourceStrings.GetCulture()); } }
        public static string rs_SeConnecterAvecEntraID { get { return GetRessource(StateHolder.GetString(-2147202999), ResourceStrings.GetCulture()); } }
        public static string rs_SeConnecterServeurProjets { get { return GetRessource(StateHolder.GetString(-2147202967), ResourceStrings.GetCulture()); } }
        public static string rs_Secteur { get { return GetRessource(StateHolder.GetString(-2147202678), ResourceStrings.GetCulture()); } }
        public static string rs_Secteur3D { get { return GetRessource(StateHolder.GetString(-2147202651), ResourceStrings.GetCulture()); } }
        public static string rs_SecteurActivite { get { return GetRessource(StateHolder.GetString(-2147202634), ResourceStrings.GetCulture()); } }
        public static string rs_SecteurDeSecteur { get { return GetRessource(StateHolder.GetString(-2147202615), ResourceStrings.GetCulture()); } }
        public static string rs_SecteurEclate { get { return GetRessource(StateHolder.GetString(-2147202589), ResourceStrings.GetCulture()); } }
        public static string rs_SecteurEclate3D { get { return GetRessource(StateHolder.GetString(-2147202568), ResourceStrings.GetCulture()); } }
        public static string rs_Secteurs { get { return GetRessource(StateHolder.GetString(-2147202797), ResourceStrings.GetCulture()); } }
        public static string rs_SeDeconnecter { get { return GetRessource(StateHolder.GetString(-2147202771), ResourceStrings.GetCulture()); } }
        public static string rs_Segment { get { return GetRessource(StateHolder.GetString(-2147202758), ResourceStrings.GetCulture()); } }
        public static string rs_SegmentAGauche { get { return GetRessource(StateHolder.GetString(-2147202731), ResourceStrings.GetCulture()); } }
        public static string rs_SegmentAuDessus { get { return GetRessource(StateHolder.GetString(-2147202707), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// Reading rs_Selection costs the same three calls as any of the longer names that start
        /// with it. The length of a property name has no bearing on the lookup.
        /// </summary>
        public static string rs_Selection { get { return GetRessource(StateHolder.GetString(-2147203452), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionAPIOneDrive { get { return GetRessource(StateHolder.GetString(-2147203439), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionChampPlage { get { return GetRessource(StateHolder.GetString(-2147203401), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionChampsIncomplete { get { return GetRessource(StateHolder.GetString(-2147203382), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionCompte { get { return GetRessource(StateHolder.GetString(-2147203337), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionDe { get { return GetRessource(StateHolder.GetString(-2147203570), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionDeLaSource { get { return GetRessource(StateHolder.GetString(-2147203547), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionDeLaSourceLocaleX { get { return GetRessource(StateHolder.GetString(-2147203528), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionDoitContenirUneSeuleCellule { get { return GetRessource(StateHolder.GetString(-2147203484), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionDonnees { get { return GetRessource(StateHolder.GetString(-2147203190), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionDuCompte { get { return GetRessource(StateHolder.GetString(-2147203156), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionDuDossier { get { return GetRessource(StateHolder.GetString(-2147203135), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionDuModele { get { return GetRessource(StateHolder.GetString(-2147203099), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// As with the other names ending in X, the string comes back exactly as GetRessource gives
        /// it. This getter performs no formatting and substitutes no values into it.
        /// </summary>
        public static string rs_SelectionDuModeleRecentX { get { return GetRessource(StateHolder.GetString(-2147203074), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionDuneSource { get { return GetRessource(StateHolder.GetString(-2147203304), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionDuServeurFTPInvalide { get { return GetRessource(StateHolder.GetString(-2147203265), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionEnvironnementEssentialAMigrerVersBE { get { return GetRessource(StateHolder.GetString(-2147203228), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionFeuille { get { return GetRessource(StateHolder.GetString(-2147203950), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionMultiple { get { return GetRessource(StateHolder.GetString(-2147203916), ResourceStrings.GetCulture()); } }
        public static string rs_Selectionner { get { return GetRessource(StateHolder.GetString(-2147203895), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionnerChamp { get { return GetRessource(StateHolder.GetString(-2147203865), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionnerDiffusionSouhaitezModifierTelbeZaCenter { get { return GetRessource(StateHolder.GetString(-2147203848), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionnerPlageCellule { get { return GetRessource(StateHolder.GetString(-2147204034), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionnerTout { get { return GetRessource(StateHolder.GetString(-2147204008), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionnerToutesLesValeurs { get { return GetRessource(StateHolder.GetString(-2147203982), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionnerValeur { get { return GetRessource(StateHolder.GetString(-2147203688), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionnerValeursVide { get { return GetRessource(StateHolder.GetString(-2147203652), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionnezCompte { get { return GetRessource(StateHolder.GetString(-2147203617), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionnezIndicateurAAjouterAuTri { get { return GetRessource(StateHolder.GetString(-2147203597), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// The getter does not wait for or observe culture changes. It passes whichever value
        /// ResourceStrings.GetCulture() returns during this particular read.
        /// </summary>
        public static string rs_SelectionnezLangue { get { return GetRessource(StateHolder.GetString(-2147203802), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionnezPaletteDeCouleurDashboard { get { return GetRessource(StateHolder.GetString(-2147203782), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionnezPaletteDeCouleurProjet { get { return GetRessource(StateHolder.GetString(-2147203733), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// The getter keeps no state of its own, so concurrent reads from several threads share
        /// nothing inside this code. Whether they interfere depends only on the three helpers.
        /// </summary>
        public static string rs_SelectionnezUneCellule { get { return GetRessource(StateHolder.GetString(-2147204449), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionnezUnePlage { get { return GetRessource(StateHolder.GetString(-2147204417), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionOneDrive { get { return GetRessource(StateHolder.GetString(-2147204387), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionProgrammationDansLaquelleIntegrerDiffusion { get { return GetRessource(StateHolder.GetString(-2147204362), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionReportNonAutorised { get { return GetRessource(StateHolder.GetString(-2147204555), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionServeurFTP { get { return GetRessource(StateHolder.GetString(-2147204528), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionUnique { get { return GetRessource(StateHolder.GetString(-2147204489), ResourceStrings.GetCulture()); } }
        public static string rs_SelectionUniqueAvecTout { get { return GetRessource(StateHolder.GetString(-2147204210), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// rs_Semaine and rs_Semaines, three lines below, pass -2147204183 and -2147204107. The
        /// plural is its own lookup, not the singular with a suffix added.
        /// </summary>
        public static string rs_Semaine { get { return GetRessource(StateHolder.GetString(-2147204183), ResourceStrings.GetCulture()); } }
        public static string rs_SemaineDerniere { get { return GetRessource(StateHolder.GetString(-2147204168), ResourceStrings.GetCulture()); } }
        public static string rs_SemaineProchaine { get { return GetRessource(StateHolder.GetString(-2147204141), ResourceStrings.GetCulture()); } }
        public static string rs_Semaines { get { return GetRessource(StateHolder.GetString(-2147204107), ResourceStrings.GetCulture()); } }
        public static string rs_SemainesParentheses { get { return GetRessource(StateHolder.GetString(-2147204345), ResourceStrings.GetCulture()); } }
        public static string rs_Semestrielle { get { return GetRessource(StateHolder.GetString(-2147204326), ResourceStrings.GetCulture()); } }
        public static string rs_Senegal { get { return GetRessource(StateHolder.GetString(-2147204304), ResourceStrings.GetCulture()); } }
        public static string rs_Separateur { get { return GetRessource(StateHolder.GetString(-2147204285), ResourceStrings.GetCulture()); } }
        public static string rs_SeparateurColonne { get { return GetRessource(StateHolder.GetString(-2147204257), ResourceStrings.GetCulture()); } }
        public static string rs_SeparateurDate { get { return GetRessource(StateHolder.GetString(-2147204240), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// Nothing in this getter reads a number format or separator setting. It returns a
        /// looked-up string, and its only culture-related input is ResourceStrings.GetCulture().
        /// </summary>
        public static string rs_SeparateurDecimal { get { return GetRessource(StateHolder.GetString(-2147204984), ResourceStrings.GetCulture()); } }
        public static string rs_SeparateurMillier { get { return GetRessource(StateHolder.GetString(-2147204947), ResourceStrings.GetCulture()); } }
        public static string rs_SeraDepublieLe { get { return GetRessource(StateHolder.GetString(-2147204922), ResourceStrings.GetCulture()); } }
        public static string rs_Serbie { get { return GetRessource(StateHolder.GetString(-2147204898), ResourceStrings.GetCulture()); } }
        public static string rs_Serialisation { get { return GetRessource(StateHolder.GetString(-2147204882), ResourceStrings.GetCulture()); } }
        public static string rs_Serie { get { return GetRessource(StateHolder.GetString(-2147205113), ResourceStrings.GetCulture()); } }
        public static string rs_ServerError { get { return GetRessource(StateHolder.GetString(-2147205100), ResourceStrings.GetCulture()); } }
        public static string rs_ServerErrorDescription { get { return GetRessource(StateHolder.GetString(-2147205085), ResourceStrings.GetCulture()); } }
        public static string rs_ServerRedemarrerVVReconnecter { get { return GetRessource(StateHolder.GetString(-2147205053), ResourceStrings.GetCulture()); } }
        public static string rs_Serveur { get { return GetRessource(StateHolder.GetString(-2147205016), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurAcceptePasSSL { get { return GetRessource(StateHolder.GetString(-2147204997), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurAdNonRenseigne { get { return GetRessource(StateHolder.GetString(-2147204711), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurAPI { get { return GetRessource(StateHolder.GetString(-2147204674), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurAuthentification { get { return GetRessource(StateHolder.GetString(-2147204662), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurAuthentificationPasAccessibleOuAdresseMalRenseigned { get { return GetRessource(StateHolder.GetString(-2147204619), ResourceStrings.GetCulture()); } }
        public static string rs_serveurDefautNonCharge { get { return GetRessource(StateHolder.GetString(-2147204815), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurDoitAvoirNom { get { return GetRessource(StateHolder.GetString(-2147204783), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurFournisseurIdenditeLie { get { return GetRessource(StateHolder.GetString(-2147204748), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// The literals change range here. The line above passes -2147204748, while rs_ServeurFTP
        /// passes -2147172707, so the values in this class do not form one contiguous block and
        /// cannot be inferred from a property's neighbours.
        /// </summary>
        public static string rs_ServeurFTP { get { return GetRessource(StateHolder.GetString(-2147172707), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurInstanceEnCours { get { return GetRessource(StateHolder.GetString(-2147172695), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurLicenceInaccessibleVerificationImpossible { get { return GetRessource(StateHolder.GetString(-2147172663), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurNFR { get { return GetRessource(StateHolder.GetString(-2147172861), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurNfrQueLocalhost { get { return GetRessource(StateHolder.GetString(-2147172833), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurNonDemarreOuPortIncorrect { get { return GetRessource(StateHolder.GetString(-2147172801), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurNonIdentifie { get { return GetRessource(StateHolder.GetString(-2147172767), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurNonOperationnel { get { return GetRessource(StateHolder.GetString(-2147172476), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurRefuseConnexionPeutVenirSSLOuProtocoleServeurTelbeZa { get { return GetRessource(StateHolder.GetString(-2147172444), ResourceStrings.GetCulture()); } }
        public static string rs_ServeursDeTraitement { get { return GetRessource(StateHolder.GetString(-2147172382), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurSecondaire { get { return GetRessource(StateHolder.GetString(-2147172608), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurSecondaireIntrouvable { get { return GetRessource(StateHolder.GetString(-2147172571), ResourceStrings.GetCulture()); } }
        public static string rs_ServeursFTP { get { return GetRessource(StateHolder.GetString(-2147172541), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurSMTP { get { return GetRessource(StateHolder.GetString(-2147172514), ResourceStrings.GetCulture()); } }
        public static string rs_ServeursSecondaires { get { return GetRessource(StateHolder.GetString(-2147172491), ResourceStrings.GetCulture()); } }
        public static string rs_ServeursWeb { get { return GetRessource(StateHolder.GetString(-2147173240), ResourceStrings.GetCulture()); } }
        public static string rs_ServeursWebPourPublicationTableauxBordsEnLigne { get { return GetRessource(StateHolder.GetString(-2147173209), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurTropAncien { get { return GetRessource(StateHolder.GetString(-2147173153), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurX { get { return GetRessource(StateHolder.GetString(-2147173136), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurXNonPresentListeServeurs { get { return GetRessource(StateHolder.GetString(-2147173374), ResourceStrings.GetCulture()); } }
        public static string rs_ServeurXpresentListeServeurs { get { return GetRessource(StateHolder.GetString(-2147173323), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// rs_ServiceArrete and the rs_Service getters after it query no service. Each read returns
        /// looked-up text only, whatever the state of any running service.
        /// </summary>
        public static string rs_ServiceArrete { get { return GetRessource(StateHolder.GetString(-2147173293), ResourceStrings.GetCulture()); } }
        public static string rs_ServiceDemarre { get { return GetRessource(StateHolder.GetString(-2147173272), ResourceStrings.GetCulture()); } }
        public static string rs_ServiceEnAttente { get { return GetRessource(StateHolder.GetString(-2147172992), ResourceStrings.GetCulture()); } }
        public static string rs_ServiceEnCoursArret { get { return GetRessource(StateHolder.GetString(-2147172966), ResourceStrings.GetCulture()); } }
        public static string rs_ServiceEnCoursDemarrage { get { return GetRessource(StateHolder.GetString(-2147172935), ResourceStrings.GetCulture()); } }
        public static string rs_ServiceEnPause { get { return GetRessource(StateHolder.GetString(-2147172904), ResourceStrings.GetCulture()); } }
        public static string rs_ServiceInstallCompteSuivant { get { return GetRessource(StateHolder.GetString(-2147172880), ResourceStrings.GetCulture()); } }
        public static string rs_ServiceInstallLocalSystem { get { return GetRessource(StateHolder.GetString(-2147173089), ResourceStrings.GetCulture()); } }
        public static string rs_ServiceNonInstalle { get { return GetRessource(StateHolder.GetString(-2147173064), ResourceStrings.GetCulture()); } }
        public static string rs_ServicePeutPasDemarrer { get { return GetRessource(StateHolder.GetString(-2147173028), ResourceStrings.GetCulture()); } }
        public static string rs_Services { get { return GetRessource(StateHolder.GetString(-2147172996), ResourceStrings.GetCulture()); } }
        public static string rs_ServiceServerPinkhHoteGerantTCPIP { get { return GetRessource(StateHolder.GetString(-2147173746), ResourceStrings.GetCulture()); } }
        public static string rs_SeSouvenirDeMoi { get { return GetRessource(StateHolder.GetString(-2147173709), ResourceStrings.GetCulture()); } }
        public static string rs_Session { get { return GetRessource(StateHolder.GetString(-2147173686), ResourceStrings.GetCulture()); } }
        public static string rs_SessionExpire { get { return GetRessource(StateHolder.GetString(-2147173659), ResourceStrings.GetCulture()); } }
        public static string rs_SetActionSiNonConforme { get { return GetRessource(StateHolder.GetString(-2147173646), ResourceStrings.GetCulture()); } }
        public static string rs_SetQualiteIsDansPlage { get { return GetRessource(StateHolder.GetString(-2147173870), ResourceStrings.GetCulture()); } }
        public static string rs_SetQualiteIsUnique { get { return GetRessource(StateHolder.GetString(-2147173837), ResourceStrings.GetCulture()); } }
        public static string rs_SetQualitePlageChamp { get { return GetRessource(StateHolder.GetString(-2147173801), ResourceStrings.GetCulture()); } }
        public static string rs_SetQualiteSourcePlage { get { return GetRessource(StateHolder.GetString(-2147173771), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// rs_Settings is spelt in English among mostly French names. The language of a member name
        /// has no effect on the culture passed to GetRessource, which comes only from
        /// ResourceStrings.GetCulture().
        /// </summary>
        public static string rs_Settings { get { return GetRessource(StateHolder.GetString(-2147173494), ResourceStrings.GetCulture()); } }
        public static string rs_SetValeurParDefautSiNonConforme { get { return GetRessource(StateHolder.GetString(-2147173468), ResourceStrings.GetCulture()); } }
        public static string rs_Seuil { get { return GetRessource(StateHolder.GetString(-2147173425), ResourceStrings.GetCulture()); } }
        public static string rs_SeuilBas { get { return GetRessource(StateHolder.GetString(-2147173412), ResourceStrings.GetCulture()); } }
        public static string rs_SeuilHaut { get { return GetRessource(StateHolder.GetString(-2147173394), ResourceStrings.GetCulture()); } }
        public static string rs_SeuilValeurNonAutorise { get { return GetRessource(StateHolder.GetString(-2147173381), ResourceStrings.GetCulture()); } }
        public static string rs_Si { get { return GetRessource(StateHolder.GetString(-2147173605), ResourceStrings.GetCulture()); } }
        public static string rs_SIdentifier { get { return GetRessource(StateHolder.GetString(-2147173585), ResourceStrings.GetCulture()); } }
        public static string rs_SimulationETL { get { return GetRessource(StateHolder.GetString(-2147173574), ResourceStrings.GetCulture()); } }
        public static string rs_SimulationETLModeleUtilisant { get { return GetRessource(StateHolder.GetString(-2147173549), ResourceStrings.GetCulture()); } }
        public static string rs_SimulationETLProjet { get { return GetRessource(StateHolder.GetString(-2147173511), ResourceStrings.GetCulture()); } }
        public static string rs_SimulerExpedition { get { return GetRessource(StateHolder.GetString(-2147174244), ResourceStrings.GetCulture()); } }
        public static string rs_SimulerSur { get { return GetRessource(StateHolder.GetString(-2147174223), ResourceStrings.GetCulture()); } }
        public static string rs_SimulerSurOrdre { get { return GetRessource(StateHolder.GetString(-2147174195), ResourceStrings.GetCulture()); } }
        public static string rs_Singapour { get { return GetRessource(StateHolder.GetString(-2147174172), ResourceStrings.GetCulture()); } }
        public static string rs_Sinon { get { return GetRessource(StateHolder.GetString(-2147174159), ResourceStrings.GetCulture()); } }
        public static string rs_SiretInvalide { get { return GetRessource(StateHolder.GetString(-2147174394), ResourceStrings.GetCulture()); } }
        public static string rs_SiteConsultationTableauxBordsEnLigne { get { return GetRessource(StateHolder.GetString(-2147174369), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// Despite its name, rs_SiValeur compares or tests no value, and neither does the
        /// rs_SiValeurAutre getter below it. They pass -2147174323 and -2147174305 and return text
        /// only.
        /// </summary>
        public static string rs_SiValeur { get { return GetRessource(StateHolder.GetString(-2147174323), ResourceStrings.GetCulture()); } }
        public static string rs_SiValeurAutre { get { return GetRessource(StateHolder.GetString(-2147174305), ResourceStrings.GetCulture()); } }
        public static string rs_SiValeurInferieureA { get { return GetRessource(StateHolder.GetString(-2147174284), ResourceStrings.GetCulture()); } }
        public static string rs_SiValeurNegative { get { return GetRessource(StateHolder.GetString(-2147174005), ResourceStrings.GetCulture()); } }
        public static string rs_SiValeurNulle { get { return GetRessource(StateHolder.GetString(-2147173971), ResourceStrings.GetCulture()); } }
        public static string rs_SiValeurPositive { get { return GetRessource(StateHolder.GetString(-2147173958), ResourceStrings.GetCulture()); } }
        public static string rs_SiValeurSuperieureA { get { return GetRessource(StateHolder.GetString(-2147173924), ResourceStrings.GetCulture()); } }
        public static string rs_Slovaquie { get { return GetRessource(StateHolder.GetString(-2147173901), ResourceStrings.GetCulture()); } }
        public static string rs_Snowflake { get { return GetRessource(StateHolder.GetString(-2147174132), ResourceStrings.GetCulture()); } }
        public static string rs_Somme { get { return GetRessource(StateHolder.GetString(-2147174119), ResourceStrings.GetCulture()); } }
        public static string rs_Sortir { get { return GetRessource(StateHolder.GetString(-2147174098), ResourceStrings.GetCulture()); } }
        public static string rs_SortirDuGroupe { get { return GetRessource(StateHolder.GetString(-2147174082), ResourceStrings.GetCulture()); } }
        public static string rs_SortirFiltre { get { return GetRessource(StateHolder.GetString(-2147174058), ResourceStrings.GetCulture()); } }
        public static string rs_SouhaitezVousAjouterSourceFromClasseurExcelEnCours { get { return GetRessource(StateHolder.GetString(-2147174036), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// Even for a name this long, the getter body is the usual one line, and only -2147174752
        /// sets it apart. Shortening the name affects every caller but not the lookup.
        /// </summary>
        public static string rs_SouhaitezVousConserverDroitsPourTableauBordDupliqued { get { return GetRessource(StateHolder.GetString(-2147174752), ResourceStrings.GetCulture()); } }
        public static string rs_Souligne { get { return GetRessource(StateHolder.GetString(-2147174682), ResourceStrings.GetCulture()); } }
        public static string rs_SoulignerVotreTexte { get { return GetRessource(StateHolder.GetString(-2147174672), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// rs_Source and rs_Sources pass -2147174889 and -2147174627, while rs_SourceLocale and
        /// rs_SourcesLocales pass -2147174507 and -2147174591. Singular and plural forms are
        /// independent lookups.
        /// </summary>
        public static string rs_Source { get { return GetRessource(StateHolder.GetString(-2147174889), ResourceStrings.GetCulture()); } }
        public static string rs_SourceDeDonneesCDataConnectCloud { get { return GetRessource(StateHolder.GetString(-2147174873), ResourceStrings.GetCulture()); } }
        public static string rs_SourceExistePas { get { return GetRessource(StateHolder.GetString(-2147174839), ResourceStrings.GetCulture()); } }
        public static string rs_SourceInstanceEnCours0Introuvable { get { return GetRessource(StateHolder.GetString(-2147174816), ResourceStrings.GetCulture()); } }
        public static string rs_SourceLocale { get { return GetRessource(StateHolder.GetString(-2147174507), ResourceStrings.GetCulture()); } }
        public static string rs_SourceTelbeZa { get { return GetRessource(StateHolder.GetString(-2147174493), ResourceStrings.GetCulture()); } }
        public static string rs_SourceProjet { get { return GetRessource(StateHolder.GetString(-2147174469), ResourceStrings.GetCulture()); } }
        public static string rs_SourceProjet0Introuvable { get { return GetRessource(StateHolder.GetString(-2147174447), ResourceStrings.GetCulture()); } }
        public static string rs_SourceReport0Introuvable { get { return GetRessource(StateHolder.GetString(-2147174413), ResourceStrings.GetCulture()); } }
        public static string rs_Sources { get { return GetRessource(StateHolder.GetString(-2147174627), ResourceStrings.GetCulture()); } }
        public static string rs_SourcesDuClasseur { get { return GetRessource(StateHolder.GetString(-2147174612), ResourceStrings.GetCulture()); } }
        public static string rs_SourcesLocales { get { return GetRessource(StateHolder.GetString(-2147174591), ResourceStrings.GetCulture()); } }
        public static string rs_SourceWebService { get { return GetRessource(StateHolder.GetString(-2147174567), ResourceStrings.GetCulture()); } }
        public static string rs_SourceXModeleYReportNexistePas { get { return GetRessource(StateHolder.GetString(-2147174541), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// rs_SousReport begins a group of related names whose getters share no code beyond the
        /// common three-call pattern. Each can be edited without touching the others.
        /// </summary>
        public static string rs_SousReport { get { return GetRessource(StateHolder.GetString(-2147175269), ResourceStrings.GetCulture()); } }
        public static string rs_SousReportInviteInterdit { get { return GetRessource(StateHolder.GetString(-2147175241), ResourceStrings.GetCulture()); } }
        public static string rs_SousReportListeDeroulanteInterdit { get { return GetRessource(StateHolder.GetString(-2147175215), ResourceStrings.GetCulture()); } }
        public static string rs_SousReportRuptureInterdit { get { return GetRessource(StateHolder.GetString(-2147175174), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// This property returns a single string and does no validation of its own. Any reporting
        /// of errors is left to the code that reads it.
        /// </summary>
        public static string rs_SousReportXInvalideErreursY { get { return GetRessource(StateHolder.GetString(-2147175385), ResourceStrings.GetCulture()); } }
        public static string rs_SousTexte { get { return GetRessource(StateHolder.GetString(-2147175358), ResourceStrings.GetCulture()); } }
        public static string rs_SousTotal { get { return GetRessource(StateHolder.GetString(-2147175329), ResourceStrings.GetCulture()); } }
        /// <summary>
        /// rs_SousTotalColonne passes -2147175320, close to the -2147175329 of rs_SousTotal above
        /// it. The two values are still distinct, so changing either literal affects only its own
        /// property.
        /// </summary>
        public static string rs_SousTotalColonne { get { return GetRessource(StateHolder.GetString(-2147175320), ResourceStrings.GetCulture()); } }
    }
}
