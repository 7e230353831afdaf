/*
 * Exposes a long run of read-only static string properties on Traduction, each producing its text
 * on demand through the same three-call lookup. Every getter passes its own integer literal to
 * StateHolder.Resolve, reads ResourceStrings.Current(), and returns whatever GetRessource gives
 * back for that pair. No field or cache is kept, so each read repeats all three calls and reflects
 * what ResourceStrings.Current() yields at that moment. Callers depend only on the property names,
 * while the lookup depends only on the literals, so the two can be changed independently.
 * GetRessource is called unqualified inside a static class, so it is a member of Traduction
 * itself.
 */
using System.Resources;

namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Every property below follows this pattern: a get-only accessor with no backing field. C#
        /// evaluates arguments left to right, so StateHolder.Resolve runs before
        /// ResourceStrings.Current(). GetRessource is reached only when both return normally, and
        /// an exception from either one propagates unchanged to whoever read the property.
        /// </summary>
        public static string rs_GraphiqueCombined
        {
            // The literal -2147001767 is the only input that picks this entry. The property name
            // is never passed on, so renaming rs_GraphiqueCombined breaks callers at compile time
            // but leaves the lookup untouched. Editing the number does the reverse: it changes
            // which text comes back while every caller still compiles.
            get { return GetRessource(StateHolder.Resolve(-2147001767), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Literals do not follow name order. This entry uses -2147001742, 25 above its
        /// predecessor, while rs_GraphiquesCombinesEmpiles100 further down falls to -2147002239. A
        /// key can never be worked out from neighbouring properties, so it must be copied exactly
        /// when entries are added or moved.
        /// </summary>
        public static string rs_GraphiqueCombinesManqueCourbe
        {
            get { return GetRessource(StateHolder.Resolve(-2147001742), ResourceStrings.Current()); }
        }
        public static string rs_GraphiqueCombinesManqueHistogramme
        {
            get { return GetRessource(StateHolder.Resolve(-2147001445), ResourceStrings.Current()); }
        }
        public static string rs_GraphiqueDoitContenirIndicateurActifVisible
        {
            get { return GetRessource(StateHolder.Resolve(-2147001393), ResourceStrings.Current()); }
        }
        /// <summary>
        /// A long identifier changes nothing at run time. The accessor makes the same three calls
        /// as its short-named neighbours, and its literal -2147001350 is the only part that sets it
        /// apart.
        /// </summary>
        public static string rs_GraphiqueReport0TableauDeBord1ContientValeursIncorrectesAxeOrdonnees
        {
            get { return GetRessource(StateHolder.Resolve(-2147001350), ResourceStrings.Current()); }
        }
        public static string rs_Graphiques
        {
            get { return GetRessource(StateHolder.Resolve(-2147001528), ResourceStrings.Current()); }
        }
        public static string rs_GraphiquesCombinesEmpiles
        {
            get { return GetRessource(StateHolder.Resolve(-2147001500), ResourceStrings.Current()); }
        }
        /// <summary>
        /// The key falls here from -2147001500 on the previous entry to -2147002239, a drop of 739.
        /// Sorting or regrouping these properties is harmless only if each literal moves together
        /// with its own property. Swapping two literals would silently swap the texts two callers
        /// receive.
        /// </summary>
        public static string rs_GraphiquesCombinesEmpiles100
        {
            get { return GetRessource(StateHolder.Resolve(-2147002239), ResourceStrings.Current()); }
        }
        public static string rs_Gras
        {
            get { return GetRessource(StateHolder.Resolve(-2147002193), ResourceStrings.Current()); }
        }
        public static string rs_GrisesParentheses
        {
            get { return GetRessource(StateHolder.Resolve(-2147002179), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Nothing is done to the value GetRessource returns: no trimming, formatting or null
        /// check. Whatever it yields, including null if it ever returns one, reaches the caller as
        /// is, so code that needs a non-null string must check for itself.
        /// </summary>
        public static string rs_Groupe
        {
            get { return GetRessource(StateHolder.Resolve(-2147002154), ResourceStrings.Current()); }
        }
        public static string rs_GroupeIntrouvable
        {
            get { return GetRessource(StateHolder.Resolve(-2147002138), ResourceStrings.Current()); }
        }
        /// <summary>
        /// No parameters are taken, so any value a caller wants inserted into the text has to be
        /// applied after the property returns. This accessor only performs the keyed lookup with
        /// -2147002117.
        /// </summary>
        public static string rs_GroupePortantLeNomXEstUnGroupeProtegeEtNePeutPasEtreImporte
        {
            get { return GetRessource(StateHolder.Resolve(-2147002117), ResourceStrings.Current()); }
        }
        public static string rs_GroupePortantLeNomXFigurePlusieursFoisEtNePeutPasEtreImporte
        {
            get { return GetRessource(StateHolder.Resolve(-2147002298), ResourceStrings.Current()); }
        }
        /// <summary>
        /// ResourceStrings.Current() is called on every read rather than captured once. Two reads
        /// of this property taken before and after a change in what Current() returns may therefore
        /// give different strings, and a caller that stores the result keeps the old one until it
        /// reads again.
        /// </summary>
        public static string rs_GroupePortantNomXExistePasSurDomaineY
        {
            get { return GetRessource(StateHolder.Resolve(-2147001972), ResourceStrings.Current()); }
        }
        public static string rs_GroupePortantNomXPasReferencedDansProjetLigneY
        {
            get { return GetRessource(StateHolder.Resolve(-2147001923), ResourceStrings.Current()); }
        }
        /// <summary>
        /// These are properties, not constants, so none of them can appear where C# needs a
        /// compile-time constant, such as a const initializer, an attribute argument or a switch
        /// case label. A caller needing the text in such a place must read it at run time instead.
        /// </summary>
        public static string rs_GroupeProvenantDeLExtension0
        {
            get { return GetRessource(StateHolder.Resolve(-2147001867), ResourceStrings.Current()); }
        }
        public static string rs_Groupes
        {
            get { return GetRessource(StateHolder.Resolve(-2147002093), ResourceStrings.Current()); }
        }
        /// <summary>
        /// These are static members of a static class, so callers write
        /// Traduction.rs_GroupesActiveDirectory with no instance to create. With no setter, any
        /// assignment to the property is a compile error.
        /// </summary>
        public static string rs_GroupesActiveDirectory
        {
            get { return GetRessource(StateHolder.Resolve(-2147002078), ResourceStrings.Current()); }
        }
        public static string rs_GroupesADUtilisedPourAffectationLicences
        {
            get { return GetRessource(StateHolder.Resolve(-2147002046), ResourceStrings.Current()); }
        }
        public static string rs_GroupesAjouted
        {
            get { return GetRessource(StateHolder.Resolve(-2147001988), ResourceStrings.Current()); }
        }
        public static string rs_GroupesDUtilisateurs
        {
            // From rs_Groupes to rs_GroupesAjouted the literal climbs in small steps (-2147002093,
            // -2147002078, -2147002046, -2147001988), then falls by 744 here to -2147002732. Runs
            // like this restart all through the list, which is why no entry's key can be guessed
            // from its position.
            get { return GetRessource(StateHolder.Resolve(-2147002732), ResourceStrings.Current()); }
        }
        public static string rs_GroupesIdentityProvider
        {
            get { return GetRessource(StateHolder.Resolve(-2147002710), ResourceStrings.Current()); }
        }
        public static string rs_GroupesIdPUtilisedPourAffectationLicences
        {
            get { return GetRessource(StateHolder.Resolve(-2147002667), ResourceStrings.Current()); }
        }
        public static string rs_GroupesSupprimed
        {
            get { return GetRessource(StateHolder.Resolve(-2147002874), ResourceStrings.Current()); }
        }
        public static string rs_GroupesSurcharged
        {
            get { return GetRessource(StateHolder.Resolve(-2147002856), ResourceStrings.Current()); }
        }
        /// <summary>
        /// If two properties carried the same literal, nothing in the getters themselves would tell
        /// them apart, since both would make identical calls. When adding an entry, check that its
        /// number is not already used in this list.
        /// </summary>
        public static string rs_GroupeXDoitContenirAuMoinsUnUtilisateur
        {
            get { return GetRessource(StateHolder.Resolve(-2147002819), ResourceStrings.Current()); }
        }
        public static string rs_GroupeXPasEteTrouveSurDomaineY
        {
            get { return GetRessource(StateHolder.Resolve(-2147002772), ResourceStrings.Current()); }
        }
        /// <summary>
        /// The getter tests no condition before the lookup. Whether the returned text fits the
        /// situation is decided solely by which property the caller picks, so choosing the wrong
        /// one compiles and runs with no sign of the mistake.
        /// </summary>
        public static string rs_GuidCenter
        {
            get { return GetRessource(StateHolder.Resolve(-2147002476), ResourceStrings.Current()); }
        }
        public static string rs_GuidCenterIncorrect
        {
            get { return GetRessource(StateHolder.Resolve(-2147002464), ResourceStrings.Current()); }
        }
        public static string rs_GuidCenterNonConfigure
        {
            get { return GetRessource(StateHolder.Resolve(-2147002425), ResourceStrings.Current()); }
        }
        public static string rs_GuidLoginIncorrect
        {
            get { return GetRessource(StateHolder.Resolve(-2147002393), ResourceStrings.Current()); }
        }
        public static string rs_Guinee
        {
            get { return GetRessource(StateHolder.Resolve(-2147002373), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Each read costs three method calls. In a loop that shows the same text many times,
        /// reading rs_H2Point once into a local avoids repeating the lookup, at the price of not
        /// seeing a change in ResourceStrings.Current() made during the loop.
        /// </summary>
        public static string rs_H2Point
        {
            get { return GetRessource(StateHolder.Resolve(-2147002613), ResourceStrings.Current()); }
        }
        /// <summary>
        /// An identifier with a lower-case letter after the prefix behaves exactly like the others.
        /// Case affects only how callers spell it, and the lookup still depends solely on
        /// -2147002598.
        /// </summary>
        public static string rs_hasTotauxModelesInMulti
        {
            get { return GetRessource(StateHolder.Resolve(-2147002598), ResourceStrings.Current()); }
        }
        public static string rs_Haut
        {
            get { return GetRessource(StateHolder.Resolve(-2147002555), ResourceStrings.Current()); }
        }
        public static string rs_Hauteur
        {
            get { return GetRessource(StateHolder.Resolve(-2147002549), ResourceStrings.Current()); }
        }
        public static string rs_HauteurDesSegments
        {
            get { return GetRessource(StateHolder.Resolve(-2147002534), ResourceStrings.Current()); }
        }
        public static string rs_HauteurGraphique
        {
            get { return GetRessource(StateHolder.Resolve(-2147002498), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Here the keys restart again: rs_HauteurGraphique above uses -2147002498, and this entry
        /// drops by 750 to -2147003248.
        /// </summary>
        public static string rs_HauteurJauge
        {
            get { return GetRessource(StateHolder.Resolve(-2147003248), ResourceStrings.Current()); }
        }
        public static string rs_Header
        {
            get { return GetRessource(StateHolder.Resolve(-2147003218), ResourceStrings.Current()); }
        }
        public static string rs_Hebdomadaire
        {
            get { return GetRessource(StateHolder.Resolve(-2147003202), ResourceStrings.Current()); }
        }
        public static string rs_HebergementRestauration
        {
            get { return GetRessource(StateHolder.Resolve(-2147003180), ResourceStrings.Current()); }
        }
        public static string rs_Herited
        {
            get { return GetRessource(StateHolder.Resolve(-2147003145), ResourceStrings.Current()); }
        }
        public static string rs_Heure
        {
            get { return GetRessource(StateHolder.Resolve(-2147003386), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Digits inside an identifier, as in rs_Heure2AntHeure1, are only part of the name. They
        /// are never passed to GetRessource or used in the getter, which still supplies nothing but
        /// -2147003369 and the result of ResourceStrings.Current().
        /// </summary>
        public static string rs_Heure2AntHeure1
        {
            get { return GetRessource(StateHolder.Resolve(-2147003369), ResourceStrings.Current()); }
        }
        public static string rs_HeureCourte
        {
            get { return GetRessource(StateHolder.Resolve(-2147003346), ResourceStrings.Current()); }
        }
        public static string rs_HeureFormuleExcel
        {
            get { return GetRessource(StateHolder.Resolve(-2147003323), ResourceStrings.Current()); }
        }
        public static string rs_HeureInitiale
        {
            get { return GetRessource(StateHolder.Resolve(-2147003298), ResourceStrings.Current()); }
        }
        public static string rs_HeureLongue
        {
            get { return GetRessource(StateHolder.Resolve(-2147003273), ResourceStrings.Current()); }
        }
        public static string rs_Heures
        {
            get { return GetRessource(StateHolder.Resolve(-2147003006), ResourceStrings.Current()); }
        }
        public static string rs_HeuresParentheses
        {
            get { return GetRessource(StateHolder.Resolve(-2147002990), ResourceStrings.Current()); }
        }
        public static string rs_HeureZone
        {
            get { return GetRessource(StateHolder.Resolve(-2147002953), ResourceStrings.Current()); }
        }
        public static string rs_Hier
        {
            get { return GetRessource(StateHolder.Resolve(-2147002944), ResourceStrings.Current()); }
        }
        /// <summary>
        /// The first read of any of these properties may also be the first use of StateHolder and
        /// ResourceStrings. If either type has a static initializer that throws, the failure
        /// surfaces here as a TypeInitializationException rather than at program start.
        /// </summary>
        public static string rs_Hist3D
        {
            get { return GetRessource(StateHolder.Resolve(-2147002922), ResourceStrings.Current()); }
        }
        public static string rs_Hist3DCone
        {
            get { return GetRessource(StateHolder.Resolve(-2147002906), ResourceStrings.Current()); }
        }
        public static string rs_Hist3DCylindre
        {
            get { return GetRessource(StateHolder.Resolve(-2147002894), ResourceStrings.Current()); }
        }
        public static string rs_Hist3DGroupe
        {
            get { return GetRessource(StateHolder.Resolve(-2147003126), ResourceStrings.Current()); }
        }
        public static string rs_Hist3DPyramide
        {
            get { return GetRessource(StateHolder.Resolve(-2147003104), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Entries that share a name stem are resolved independently. rs_HistEmpile and
        /// rs_HistEmpile100 use -2147003080 and -2147003052, and nothing links their texts beyond
        /// what GetRessource returns for each key.
        /// </summary>
        public static string rs_HistEmpile
        {
            get { return GetRessource(StateHolder.Resolve(-2147003080), ResourceStrings.Current()); }
        }
        public static string rs_HistEmpile100
        {
            get { return GetRessource(StateHolder.Resolve(-2147003052), ResourceStrings.Current()); }
        }
        public static string rs_HistEmpile100Cone
        {
            get { return GetRessource(StateHolder.Resolve(-2147003027), ResourceStrings.Current()); }
        }
        public static string rs_HistEmpile100Cylindre
        {
            // The literal drops by 743, from -2147003027 on rs_HistEmpile100Cone to -2147003770
            // here, even though these names sort together.
            get { return GetRessource(StateHolder.Resolve(-2147003770), ResourceStrings.Current()); }
        }
        public static string rs_HistEmpile100En3D
        {
            get { return GetRessource(StateHolder.Resolve(-2147003737), ResourceStrings.Current()); }
        }
        public static string rs_HistEmpile100Pyramide
        {
            get { return GetRessource(StateHolder.Resolve(-2147003720), ResourceStrings.Current()); }
        }
        public static string rs_HistEmpileCone
        {
            get { return GetRessource(StateHolder.Resolve(-2147003687), ResourceStrings.Current()); }
        }
        public static string rs_HistEmpileCylindre
        {
            get { return GetRessource(StateHolder.Resolve(-2147003663), ResourceStrings.Current()); }
        }
        public static string rs_HistEmpileEn3D
        {
            get { return GetRessource(StateHolder.Resolve(-2147003883), ResourceStrings.Current()); }
        }
        public static string rs_HistEmpilePyramide
        {
            get { return GetRessource(StateHolder.Resolve(-2147003859), ResourceStrings.Current()); }
        }
        public static string rs_HistGroupe
        {
            get { return GetRessource(StateHolder.Resolve(-2147003839), ResourceStrings.Current()); }
        }
        public static string rs_HistGroupeCone
        {
            get { return GetRessource(StateHolder.Resolve(-2147003811), ResourceStrings.Current()); }
        }
        public static string rs_HistGroupeCylindre
        {
            get { return GetRessource(StateHolder.Resolve(-2147003787), ResourceStrings.Current()); }
        }
        public static string rs_HistGroupePyramide
        {
            get { return GetRessource(StateHolder.Resolve(-2147003511), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Singular and plural names such as rs_Histogramme and rs_Histogrammes are separate
        /// lookups, at -2147003475 and -2147003464. The code chooses neither from a count, so
        /// callers pick the property that matches their number of items.
        /// </summary>
        public static string rs_Histogramme
        {
            get { return GetRessource(StateHolder.Resolve(-2147003475), ResourceStrings.Current()); }
        }
        public static string rs_Histogrammes
        {
            get { return GetRessource(StateHolder.Resolve(-2147003464), ResourceStrings.Current()); }
        }
        public static string rs_HistogrammeStandard
        {
            get { return GetRessource(StateHolder.Resolve(-2147003434), ResourceStrings.Current()); }
        }
        public static string rs_HistoriqueDeLaDiffusionVersionsEtMisesAJour
        {
            get { return GetRessource(StateHolder.Resolve(-2147003403), ResourceStrings.Current()); }
        }
        public static string rs_HistoriqueDesVersions
        {
            get { return GetRessource(StateHolder.Resolve(-2147003616), ResourceStrings.Current()); }
        }
        public static string rs_Horaire
        {
            get { return GetRessource(StateHolder.Resolve(-2147003583), ResourceStrings.Current()); }
        }
        public static string rs_Horizontale
        {
            get { return GetRessource(StateHolder.Resolve(-2147003568), ResourceStrings.Current()); }
        }
        public static string rs_Horodatage
        {
            get { return GetRessource(StateHolder.Resolve(-2147003537), ResourceStrings.Current()); }
        }
        public static string rs_HorodaterLeReport
        {
            get { return GetRessource(StateHolder.Resolve(-2147003525), ResourceStrings.Current()); }
        }
        /// <summary>
        /// rs_HTML restarts the keys at -2147004260, a drop of 735 from rs_HorodaterLeReport's
        /// -2147003525.
        /// </summary>
        public static string rs_HTML
        {
            get { return GetRessource(StateHolder.Resolve(-2147004260), ResourceStrings.Current()); }
        }
        public static string rs_HyperFile
        {
            get { return GetRessource(StateHolder.Resolve(-2147004254), ResourceStrings.Current()); }
        }
        public static string rs_HyperFileOleDB
        {
            get { return GetRessource(StateHolder.Resolve(-2147004225), ResourceStrings.Current()); }
        }
        public static string rs_Ici
        {
            get { return GetRessource(StateHolder.Resolve(-2147004201), ResourceStrings.Current()); }
        }
        public static string rs_IconeTableauDeBord
        {
            get { return GetRessource(StateHolder.Resolve(-2147004198), ResourceStrings.Current()); }
        }
        public static string rs_IDClient
        {
            get { return GetRessource(StateHolder.Resolve(-2147004162), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Callers refer to entries by name only. An identifier that differs from a neighbour's by
        /// one letter, as rs_Identifant0 does from rs_Identifiant, still maps to its own literal:
        /// -2147004408 here against -2147004377 below.
        /// </summary>
        public static string rs_Identifant0
        {
            get { return GetRessource(StateHolder.Resolve(-2147004408), ResourceStrings.Current()); }
        }
        public static string rs_Identifiant
        {
            get { return GetRessource(StateHolder.Resolve(-2147004377), ResourceStrings.Current()); }
        }
        public static string rs_IdentifiantConnexion
        {
            get { return GetRessource(StateHolder.Resolve(-2147004366), ResourceStrings.Current()); }
        }
        public static string rs_IdentifiantDeLExtension_0_
        {
            get { return GetRessource(StateHolder.Resolve(-2147004336), ResourceStrings.Current()); }
        }
        public static string rs_IdentifiantFacultatif
        {
            get { return GetRessource(StateHolder.Resolve(-2147004292), ResourceStrings.Current()); }
        }
        public static string rs_IdentifiantLanceur
        {
            get { return GetRessource(StateHolder.Resolve(-2147004003), ResourceStrings.Current()); }
        }
        public static string rs_IdentifiantNonUniqueMettreAJour
        {
            get { return GetRessource(StateHolder.Resolve(-2147003983), ResourceStrings.Current()); }
        }
        public static string rs_Identifiants
        {
            get { return GetRessource(StateHolder.Resolve(-2147003944), ResourceStrings.Current()); }
        }
        public static string rs_IdentifierExpediteur
        {
            get { return GetRessource(StateHolder.Resolve(-2147003914), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Each getter is self-contained and none reads another property. Removing an entry
        /// therefore leaves the rest untouched, and any caller that did read it stops compiling,
        /// which is a quick way to find every use.
        /// </summary>
        public static string rs_IdentityProvider
        {
            get { return GetRessource(StateHolder.Resolve(-2147004140), ResourceStrings.Current()); }
        }
        public static string rs_IdpNonAccessible
        {
            get { return GetRessource(StateHolder.Resolve(-2147004114), ResourceStrings.Current()); }
        }
        public static string rs_Iframe
        {
            get { return GetRessource(StateHolder.Resolve(-2147004096), ResourceStrings.Current()); }
        }
        public static string rs_IgnorerSelection
        {
            get { return GetRessource(StateHolder.Resolve(-2147004080), ResourceStrings.Current()); }
        }
        public static string rs_IleMaurice
        {
            get { return GetRessource(StateHolder.Resolve(-2147004054), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Sentence-like identifiers follow the same rule as short ones. The getter neither builds
        /// nor checks the text; it just returns GetRessource's answer for -2147004794.
        /// </summary>
        public static string rs_IlEstConseilleRealiserFiltreSurChampSource
        {
            get { return GetRessource(StateHolder.Resolve(-2147004794), ResourceStrings.Current()); }
        }
        public static string rs_IlEstPasPossibleEnleverLibelleChampsAyantFiltreColonnes
        {
            get { return GetRessource(StateHolder.Resolve(-2147004750), ResourceStrings.Current()); }
        }
        public static string rs_IlFautAuMoinsUnChampPourETL
        {
            get { return GetRessource(StateHolder.Resolve(-2147004675), ResourceStrings.Current()); }
        }
        public static string rs_IlFautChampsAgregesDansListingPourAjouterSousTotal
        {
            get { return GetRessource(StateHolder.Resolve(-2147004904), ResourceStrings.Current()); }
        }
        public static string rs_IlManqueUnETEntreXetY
        {
            get { return GetRessource(StateHolder.Resolve(-2147004836), ResourceStrings.Current()); }
        }
        public static string rs_IlManqueXTablesDansConnexionsEtc
        {
            get { return GetRessource(StateHolder.Resolve(-2147004803), ResourceStrings.Current()); }
        }
        public static string rs_IlNEstPasPossibleConnecterAvecUnGroupeUtilisateurs
        {
            get { return GetRessource(StateHolder.Resolve(-2147004505), ResourceStrings.Current()); }
        }
        public static string rs_IlPasPossibleFaireZoomSsTotalListingPossedantChampAgregeTrie
        {
            get { return GetRessource(StateHolder.Resolve(-2147004453), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Each literal is a leading minus applied to a positive int literal. 2147004639 is below
        /// int.MaxValue of 2147483647, so the literal itself is an int and negating it cannot
        /// overflow.
        /// </summary>
        public static string rs_IlyaEuXErreursLapremiereEst
        {
            get { return GetRessource(StateHolder.Resolve(-2147004639), ResourceStrings.Current()); }
        }
        public static string rs_Image
        {
            get { return GetRessource(StateHolder.Resolve(-2147004596), ResourceStrings.Current()); }
        }
        public static string rs_ImageExportedDepuis
        {
            get { return GetRessource(StateHolder.Resolve(-2147004579), ResourceStrings.Current()); }
        }
        public static string rs_Impacts
        {
            get { return GetRessource(StateHolder.Resolve(-2147004560), ResourceStrings.Current()); }
        }
        /// <summary>
        /// The keys restart once more, dropping from -2147004560 on rs_Impacts to -2147005309 here,
        /// a step of 749.
        /// </summary>
        public static string rs_ImportAbortedADPasActivedPourCompteX
        {
            get { return GetRessource(StateHolder.Resolve(-2147005309), ResourceStrings.Current()); }
        }
        public static string rs_ImportADSuccess
        {
            get { return GetRessource(StateHolder.Resolve(-2147005263), ResourceStrings.Current()); }
        }
        public static string rs_ImportAttributsEnCours
        {
            get { return GetRessource(StateHolder.Resolve(-2147005240), ResourceStrings.Current()); }
        }
        public static string rs_ImportAttributsGroupesSuccess
        {
            get { return GetRessource(StateHolder.Resolve(-2147005208), ResourceStrings.Current()); }
        }
        public static string rs_ImportAttributsUtilisateursSuccess
        {
            get { return GetRessource(StateHolder.Resolve(-2147005423), ResourceStrings.Current()); }
        }
        public static string rs_ImportDeCertainsUtilisateursFailed
        {
            get { return GetRessource(StateHolder.Resolve(-2147005371), ResourceStrings.Current()); }
        }
        public static string rs_ImportDictionnaireMasquesInvalides
        {
            get { return GetRessource(StateHolder.Resolve(-2147005335), ResourceStrings.Current()); }
        }
        public static string rs_ImportDoitAvoirProjetEnregistred
        {
            get { return GetRessource(StateHolder.Resolve(-2147005027), ResourceStrings.Current()); }
        }
        public static string rs_ImportDUneExtension
        {
            get { return GetRessource(StateHolder.Resolve(-2147004985), ResourceStrings.Current()); }
        }
        public static string rs_ImportEnCours
        {
            get { return GetRessource(StateHolder.Resolve(-2147004966), ResourceStrings.Current()); }
        }
        /// <summary>
        /// To add an entry, copy this shape exactly and change only the identifier and the literal.
        /// The ResourceStrings.Current() argument and the call to GetRessource stay the same for
        /// every property in this list.
        /// </summary>
        public static string rs_Importer
        {
            get { return GetRessource(StateHolder.Resolve(-2147004941), ResourceStrings.Current()); }
        }
        public static string rs_ImporterAPartirLigne
        {
            get { return GetRessource(StateHolder.Resolve(-2147005171), ResourceStrings.Current()); }
        }
        public static string rs_ImporterDepuisActiveDirectory
        {
            get { return GetRessource(StateHolder.Resolve(-2147005149), ResourceStrings.Current()); }
        }
        public static string rs_ImporterDepuisIdentityProvider
        {
            get { return GetRessource(StateHolder.Resolve(-2147005112), ResourceStrings.Current()); }
        }
        public static string rs_ImporterDictionnaire
        {
            get { return GetRessource(StateHolder.Resolve(-2147005072), ResourceStrings.Current()); }
        }
        public static string rs_ImporterDonneesMemeCheminEltSelctionned
        {
            get { return GetRessource(StateHolder.Resolve(-2147005802), ResourceStrings.Current()); }
        }
        public static string rs_ImporterExporter
        {
            get { return GetRessource(StateHolder.Resolve(-2147005759), ResourceStrings.Current()); }
        }
        public static string rs_ImporterGroupesActiveDirectory
        {
            get { return GetRessource(StateHolder.Resolve(-2147005733), ResourceStrings.Current()); }
        }
        public static string rs_ImporterGroupesIdentityProvider
        {
            get { return GetRessource(StateHolder.Resolve(-2147005949), ResourceStrings.Current()); }
        }
        public static string rs_ImportErreurConnexionRemplaceDossier
        {
            get { return GetRessource(StateHolder.Resolve(-2147005910), ResourceStrings.Current()); }
        }
        public static string rs_ImportErreurDossierRemplaceConnexion
        {
            get { return GetRessource(StateHolder.Resolve(-2147005864), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Getters here take no lock and touch no field of Traduction. Any concurrency behaviour
        /// when several threads read properties at once comes entirely from StateHolder.Resolve,
        /// ResourceStrings.Current() and GetRessource.
        /// </summary>
        public static string rs_ImportErreurModeleVerouilleRemplaceNonVerrouille
        {
            get { return GetRessource(StateHolder.Resolve(-2147005554), ResourceStrings.Current()); }
        }
        public static string rs_ImporterSourceLocale
        {
            get { return GetRessource(StateHolder.Resolve(-2147005504), ResourceStrings.Current()); }
        }
        public static string rs_ImporterUneExtension
        {
            get { return GetRessource(StateHolder.Resolve(-2147005466), ResourceStrings.Current()); }
        }
        public static string rs_ImportExtensionAnnuled
        {
            get { return GetRessource(StateHolder.Resolve(-2147005692), ResourceStrings.Current()); }
        }
        public static string rs_ImportGroupesAdEnCours
        {
            get { return GetRessource(StateHolder.Resolve(-2147005660), ResourceStrings.Current()); }
        }
        public static string rs_ImportGroupesADFailed
        {
            get { return GetRessource(StateHolder.Resolve(-2147005628), ResourceStrings.Current()); }
        }
        public static string rs_ImportOk
        {
            get { return GetRessource(StateHolder.Resolve(-2147005595), ResourceStrings.Current()); }
        }
        public static string rs_ImportSuccess
        {
            get { return GetRessource(StateHolder.Resolve(-2147005577), ResourceStrings.Current()); }
        }
        public static string rs_ImportTermined
        {
            get { return GetRessource(StateHolder.Resolve(-2147006324), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Identifiers mixing wordings, such as rs_ImportUsersProjectsFailed, are handled no
        /// differently. The identifier is never turned into a key, so its wording has no bearing on
        /// the lookup.
        /// </summary>
        public static string rs_ImportUsersProjectsFailed
        {
            get { return GetRessource(StateHolder.Resolve(-2147006300), ResourceStrings.Current()); }
        }
        public static string rs_ImportUtilisateursEnCours
        {
            get { return GetRessource(StateHolder.Resolve(-2147006271), ResourceStrings.Current()); }
        }
        public static string rs_ImportUtilisateursProjectSuccess
        {
            get { return GetRessource(StateHolder.Resolve(-2147006238), ResourceStrings.Current()); }
        }
        public static string rs_ImportUtilisateursSuccess
        {
            get { return GetRessource(StateHolder.Resolve(-2147006444), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleAccederFichierLogErreur
        {
            get { return GetRessource(StateHolder.Resolve(-2147006415), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleAccederLogExpeditionError
        {
            get { return GetRessource(StateHolder.Resolve(-2147006374), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleAppliquerConditionBaseeChampCalculed
        {
            get { return GetRessource(StateHolder.Resolve(-2147006071), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Even the longest names here compile to a getter that differs from the others only in its
        /// int literal. A caller reading this property pays the same three calls as for rs_Gras.
        /// </summary>
        public static string rs_ImpossibleAppliquerConditionRapportsConditionBasesSurModelesDifferents
        {
            get { return GetRessource(StateHolder.Resolve(-2147006015), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleAppliquerConditionSurMultiReport
        {
            get { return GetRessource(StateHolder.Resolve(-2147006191), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleAssocierRapportsBasesModelesDifferents
        {
            get { return GetRessource(StateHolder.Resolve(-2147006131), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleChangerDestinationModeleDW
        {
            get { return GetRessource(StateHolder.Resolve(-2147006841), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleChangerTypeChampAgreged
        {
            get { return GetRessource(StateHolder.Resolve(-2147006795), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleChangerTypeChampConso
        {
            get { return GetRessource(StateHolder.Resolve(-2147006754), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleChangerTypeChampDatabaseName
        {
            get { return GetRessource(StateHolder.Resolve(-2147006975), ResourceStrings.Current()); }
        }
        /// <summary>
        /// Nothing in this accessor reads the caller's thread, arguments or surrounding state
        /// directly. What the returned value depends on is entirely what StateHolder.Resolve,
        /// ResourceStrings.Current() and GetRessource do with -2147006927.
        /// </summary>
        public static string rs_ImpossibleConnecterCompteOneDriveX
        {
            get { return GetRessource(StateHolder.Resolve(-2147006927), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleConnecterCompteService
        {
            get { return GetRessource(StateHolder.Resolve(-2147006875), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleConnexionUser0
        {
            get { return GetRessource(StateHolder.Resolve(-2147006577), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleCreerExtension
        {
            get { return GetRessource(StateHolder.Resolve(-2147006551), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleCreerTable
        {
            get { return GetRessource(StateHolder.Resolve(-2147006517), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleCroiserReportFinal
        {
            get { return GetRessource(StateHolder.Resolve(-2147006487), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleDeChargerLaSourceX
        {
            get { return GetRessource(StateHolder.Resolve(-2147006697), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleDeLireLaBaseDeDonnee
        {
            get { return GetRessource(StateHolder.Resolve(-2147006659), ResourceStrings.Current()); }
        }
        /// <summary>
        /// The keys are not spaced evenly. This one is 40 above its predecessor -2147006659, while
        /// the next entry falls by 678 to -2147007297, so the gaps carry no meaning a maintainer
        /// can rely on.
        /// </summary>
        public static string rs_ImpossibleDeRecupererDureeDeConservationDesLogsDUtilisationDesModelesEtDesChamps
        {
            get { return GetRessource(StateHolder.Resolve(-2147006619), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleDeRecupererLEtatDActivationDesLogsDUtilisationDesModelesEtDesChamps
        {
            get { return GetRessource(StateHolder.Resolve(-2147007297), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleDeTesterLaConnexion
        {
            get { return GetRessource(StateHolder.Resolve(-2147007468), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleDExporterProjetContenantElementsVerrouilles
        {
            get { return GetRessource(StateHolder.Resolve(-2147007427), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleDOuvrirLaRequeteSQLSurConnexion0
        {
            get { return GetRessource(StateHolder.Resolve(-2147007374), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleEnregistrerLeFichier
        {
            get { return GetRessource(StateHolder.Resolve(-2147007058), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleETLModeleSansChargement
        {
            get { return GetRessource(StateHolder.Resolve(-2147007018), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleModeleCSVModeleSource
        {
            get { return GetRessource(StateHolder.Resolve(-2147006981), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleModeleSansChargementSourceModeleSimple
        {
            get { return GetRessource(StateHolder.Resolve(-2147007198), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleOuvrirFichier
        {
            get { return GetRessource(StateHolder.Resolve(-2147007132), ResourceStrings.Current()); }
        }
        /// <summary>
        /// The key falls here from -2147007132 to -2147007865, a step of 733. The next few entries
        /// then rise to -2147007758 before dropping again at
        /// rs_ImpossibleSupprimerModeleModeleHerite.
        /// </summary>
        public static string rs_ImpossibleOuvrirProjetGrayDepuisData
        {
            get { return GetRessource(StateHolder.Resolve(-2147007865), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleRecupererToken
        {
            get { return GetRessource(StateHolder.Resolve(-2147007819), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleRecupInfoClasseur
        {
            get { return GetRessource(StateHolder.Resolve(-2147007785), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleRetrouverReportSelection
        {
            get { return GetRessource(StateHolder.Resolve(-2147007758), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleSupprimerModeleModeleHerite
        {
            get { return GetRessource(StateHolder.Resolve(-2147007962), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleSupprimerModeleModelesHeritent
        {
            get { return GetRessource(StateHolder.Resolve(-2147007913), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleSupprimerTable
        {
            get { return GetRessource(StateHolder.Resolve(-2147007615), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleSupprimerUtilisateurAdmin
        {
            get { return GetRessource(StateHolder.Resolve(-2147007581), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleTelechargerFichierHorsProjet
        {
            get { return GetRessource(StateHolder.Resolve(-2147007530), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleTrouverETL0Projet1
        {
            get { return GetRessource(StateHolder.Resolve(-2147007738), ResourceStrings.Current()); }
        }
        public static string rs_ImpossibleTrouverProgrammation0Projet1
        {
            get { return GetRessource(StateHolder.Resolve(-2147007700), ResourceStrings.Current()); }
        }
        /// <summary>
        /// The order of declaration has no effect on behaviour. Each static property is independent
        /// and reads no other, so moving rs_Imprimer or any neighbour within the class changes
        /// nothing at run time.
        /// </summary>
        public static string rs_Imprimer
        {
            get { return GetRessource(StateHolder.Resolve(-2147007652), ResourceStrings.Current()); }
        }
        public static string rs_Inactif
        {
            get { return GetRessource(StateHolder.Resolve(-2147007634), ResourceStrings.Current()); }
        }
        public static string rs_IncidentAvecTableur
        {
            get { return GetRessource(StateHolder.Resolve(-2147007623), ResourceStrings.Current()); }
        }
        public static string rs_IncidentSurvenu
        {
            get { return GetRessource(StateHolder.Resolve(-2147008356), ResourceStrings.Current()); }
        }
        public static string rs_IncompatibiliteVersionClientServer
        {
            get { return GetRessource(StateHolder.Resolve(-2147008329), ResourceStrings.Current()); }
        }
        public static string rs_Inconnu
        {
            get { return GetRessource(StateHolder.Resolve(-2147008293), ResourceStrings.Current()); }
        }
        public static string rs_IncrementationInterneTelechargementPasFonctionne
        {
            get { return GetRessource(StateHolder.Resolve(-2147008278), ResourceStrings.Current()); }
        }
        public static string rs_InculreModelesSourcesETL
        {
            // Literals stay well inside int range. -2147008468 here is 475180 above int.MinValue
            // of -2147483648, so no suffix or cast is needed and the compiler treats it as a plain
            // int.
            get { return GetRessource(StateHolder.Resolve(-2147008468), ResourceStrings.Current()); }
        }
        public static string rs_Inde
        {
            get { return GetRessource(StateHolder.Resolve(-2147008434), ResourceStrings.Current()); }
        }
        public static string rs_Index
        {
            get { return GetRessource(StateHolder.Resolve(-2147008420), ResourceStrings.Current()); }
        }
        public static string rs_IndexationDesChampsDeJointures
        {
            get { return GetRessource(StateHolder.Resolve(-2147008403), ResourceStrings.Current()); }
        }
        public static string rs_IndexationDesChampsDeJointuresPasOptimisee
        {
            get { return GetRessource(StateHolder.Resolve(-2147008107), ResourceStrings.Current()); }
        }
        public static string rs_IndexerLesChampsXetY
        {
            get { return GetRessource(StateHolder.Resolve(-2147008063), ResourceStrings.Current()); }
        }
        public static string rs_IndexesAjouted
        {
            get { return GetRessource(StateHolder.Resolve(-2147008025), ResourceStrings.Current()); }
        }
        public static string rs_IndexesSupprimed
        {
            get { return GetRessource(StateHolder.Resolve(-2147008001), ResourceStrings.Current()); }
        }
        public static string rs_IndexFonctionChercheAPartirDoitEtreSupperieurA0
        {
            get { return GetRessource(StateHolder.Resolve(-2147008239), ResourceStrings.Current()); }
        }
        public static string rs_IndexNegatif
        {
            get { return GetRessource(StateHolder.Resolve(-2147008184), ResourceStrings.Current()); }
        }
        public static string rs_IndexOptionnel
        {
            get { return GetRessource(StateHolder.Resolve(-2147008154), ResourceStrings.Current()); }
        }
        public static string rs_IndexSurChampX
        {
            get { return GetRessource(StateHolder.Resolve(-2147008130), ResourceStrings.Current()); }
        }
        public static string rs_IndexSurPlusieursChamps
        {
            // The keys jump upward here, from -2147008130 on rs_IndexSurChampX to -2146976106, a
            // rise of 32024, and the following entries stay in that higher range. The call shape
            // is unchanged, so this is still the same kind of lookup.
            get { return GetRessource(StateHolder.Resolve(-2146976106), ResourceStrings.Current()); }
        }
        public static string rs_Indicateur
        {
            get { return GetRessource(StateHolder.Resolve(-2146976079), ResourceStrings.Current()); }
        }
        public static string rs_IndicateurAbscisse
        {
            get { return GetRessource(StateHolder.Resolve(-2146976051), ResourceStrings.Current()); }
        }
        public static string rs_IndicateurChoroplethe
        {
            get { return GetRessource(StateHolder.Resolve(-2146976031), ResourceStrings.Current()); }
        }
        public static string rs_IndicateurCourbe
        {
            get { return GetRessource(StateHolder.Resolve(-2146976250), ResourceStrings.Current()); }
        }
        public static string rs_IndicateurDeComparaison
        {
            get { return GetRessource(StateHolder.Resolve(-2146976232), ResourceStrings.Current()); }
        }
        public static string rs_IndicateurDeComparaison2
        {
            get { return GetRessource(StateHolder.Resolve(-2146976197), ResourceStrings.Current()); }
        }
        public static string rs_IndicateurEnAmontDesDimensions
        {
            get { return GetRessource(StateHolder.Resolve(-2146976155), ResourceStrings.Current()); }
        }
        /// <summary>
        /// rs_IndicateurHistogramme sits at -2146975859, 296 above the previous entry's
        /// -2146976155. Entries whose names start alike are still looked up only by their own
        /// numbers.
        /// </summary>
        public static string rs_IndicateurHistogramme
        {
            get { return GetRessource(StateHolder.Resolve(-2146975859), ResourceStrings.Current()); }
        }
        public static string rs_IndicateurMarqueur
        {
            get { return GetRessource(StateHolder.Resolve(-2146975838), ResourceStrings.Current()); }
        }
        public static string rs_IndicateurOrdonnee
        {
            get { return GetRessource(StateHolder.Resolve(-2146975802), ResourceStrings.Current()); }
        }
        public static string rs_IndicateurPrincipal
        {
            get { return GetRessource(StateHolder.Resolve(-2146975782), ResourceStrings.Current()); }
        }
        public static string rs_IndicateurTaille
        {
            get { return GetRessource(StateHolder.Resolve(-2146975751), ResourceStrings.Current()); }
        }
        public static string rs_IndicateurTypeChoroplethe
        {
            get { return GetRessource(StateHolder.Resolve(-2146975981), ResourceStrings.Current()); }
        }
        public static string rs_IndicateurTypeMarqueur
        {
            get { return GetRessource(StateHolder.Resolve(-2146975940), ResourceStrings.Current()); }
        }
        public static string rs_Indice
        {
            get { return GetRessource(StateHolder.Resolve(-2146975908), ResourceStrings.Current()); }
        }
        public static string rs_Indonesie
        {
            get { return GetRessource(StateHolder.Resolve(-2146975892), ResourceStrings.Current()); }
        }
        public static string rs_IndustrieManufacturiere
        {
            get { return GetRessource(StateHolder.Resolve(-2146975879), ResourceStrings.Current()); }
        }
        public static string rs_IndustriesExtractives
        {
            // rs_IndustriesExtractives drops by 737, from rs_IndustrieManufacturiere's -2146975879
            // to -2146976616, so entries whose names look related can be far apart in key.
            get { return GetRessource(StateHolder.Resolve(-2146976616), ResourceStrings.Current()); }
        }
        public static string rs_InferieurA
        {
            get { return GetRessource(StateHolder.Resolve(-2146976583), ResourceStrings.Current()); }
        }
        public static string rs_InferieurEgalA
        {
            get { return GetRessource(StateHolder.Resolve(-2146976555), ResourceStrings.Current()); }
        }
        public static string rs_InfoAllDocument
        {
            get { return GetRessource(StateHolder.Resolve(-2146976531), ResourceStrings.Current()); }
        }
        public static string rs_InfoAllPRez
        {
            get { return GetRessource(StateHolder.Resolve(-2146976764), ResourceStrings.Current()); }
        }
        public static string rs_InfoBandeauEmbeddedActif
        {
            get { return GetRessource(StateHolder.Resolve(-2146976749), ResourceStrings.Current()); }
        }
        public static string rs_InfoBandeauEmbeddedInactif
        {
            get { return GetRessource(StateHolder.Resolve(-2146976707), ResourceStrings.Current()); }
        }
        /// <summary>
        /// C# identifiers are case-sensitive, so rs_Infobulle and rs_InfoBulleAuthorityURI are
        /// distinct members. A caller must match the exact casing to reach each one.
        /// </summary>
        public static string rs_Infobulle
        {
            get { return GetRessource(StateHolder.Resolve(-2146976679), ResourceStrings.Current()); }
        }
        public static string rs_InfoBulleAuthorityURI
        {
            get { return GetRessource(StateHolder.Resolve(-2146976662), ResourceStrings.Current()); }
        }
        /// <summary>
        /// This is the last entry of the list, at -2146976373. Extending the list only takes
        /// another property of the same shape with its own literal, and nothing else here has to
        /// change, because each getter is reached directly by name.
        /// </summary>
        public static string rs_Infobulles
        {
            get { return GetRessource(StateHolder.Resolve(-2146976373), ResourceStrings.Current()); }
        }
    }
}
