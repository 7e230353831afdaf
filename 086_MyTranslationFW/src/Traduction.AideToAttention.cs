/*
 * Exposes a block of localized text entries as read-only static string properties on Traduction.
 * Every property in this block has the same shape: it passes a fixed integer to StateHolder.iih,
 * calls ResourceStrings.iir(), and hands both results to GetRessource, whose return value becomes
 * the property's value. Nothing here stores the result, so every read repeats all three calls. The
 * integer literal is the only thing that tells one property's call apart from another's. Callers
 * get the string exactly as GetRessource returns it.
 */
using System.Runtime.CompilerServices;
using System.Resources;

namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// This is the template that every property below follows. The =&gt; makes this a getter
        /// that runs on every read, not a field set once, so no string is kept between reads. C#
        /// evaluates arguments left to right, so StateHolder.iih runs before ResourceStrings.iir()
        /// each time. There is no try/catch, so any exception from iih, iir or GetRessource reaches
        /// whoever reads the property. To add an entry, copy this line and change the name and the
        /// literal. Reusing a literal would make two properties issue identical calls.
        /// </summary>
        public static string rs_AideFormatDate => GetRessource(StateHolder.iih(-2147081263), ResourceStrings.iir());
        public static string rs_AideLargeurFixeContenu => GetRessource(StateHolder.iih(-2147081239), ResourceStrings.iir());
        public static string rs_AideLargeurFixeTitre => GetRessource(StateHolder.iih(-2147081463), ResourceStrings.iir());
        /// <summary>
        /// Each property in this run sends its own literal to iih. Renaming a property while
        /// keeping its literal leaves the call unchanged and only breaks code that uses the old
        /// name. Changing the literal while keeping the name changes the argument for every caller,
        /// and nothing at compile time will flag it.
        /// </summary>
        public static string rs_AideLigneCommandeAdministrator => GetRessource(StateHolder.iih(-2147081425), ResourceStrings.iir());
        public static string rs_AideLigneCommandeBuilder => GetRessource(StateHolder.iih(-2147081385), ResourceStrings.iir());
        public static string rs_AideLigneCommandeCyritia => GetRessource(StateHolder.iih(-2147081359), ResourceStrings.iir());
        public static string rs_AideLigneCommandeMessenger => GetRessource(StateHolder.iih(-2147082093), ResourceStrings.iir());
        public static string rs_AideLigneCommandeTelbeZa => GetRessource(StateHolder.iih(-2147082049), ResourceStrings.iir());
        public static string rs_AideMaxAllowedMemory => GetRessource(StateHolder.iih(-2147082024), ResourceStrings.iir());
        public static string rs_AideNbCellulesReport => GetRessource(StateHolder.iih(-2147081986), ResourceStrings.iir());
        /// <summary>
        /// These three properties differ from one another only in the integer passed to iih. The
        /// trailing digit in each name plays no part in the lookup. Each getter runs its calls on
        /// its own and shares nothing with the others.
        /// </summary>
        public static string rs_AidePremiereConnexion1 => GetRessource(StateHolder.iih(-2147082212), ResourceStrings.iir());
        public static string rs_AidePremiereConnexion2 => GetRessource(StateHolder.iih(-2147082180), ResourceStrings.iir());
        public static string rs_AidePremiereConnexion3 => GetRessource(StateHolder.iih(-2147082148), ResourceStrings.iir());
        /// <summary>
        /// The literals in this file are not in ascending or descending order as the names move
        /// through the alphabet. Do not sort or renumber them to match the name order, because each
        /// property is bound to its literal and not to its position.
        /// </summary>
        public static string rs_Aire => GetRessource(StateHolder.iih(-2147082116), ResourceStrings.iir());
        public static string rs_Aire3D => GetRessource(StateHolder.iih(-2147081854), ResourceStrings.iir());
        public static string rs_AireEmpile => GetRessource(StateHolder.iih(-2147081838), ResourceStrings.iir());
        public static string rs_AireEmpile100 => GetRessource(StateHolder.iih(-2147081810), ResourceStrings.iir());
        public static string rs_AireEmpile100En3D => GetRessource(StateHolder.iih(-2147081785), ResourceStrings.iir());
        public static string rs_AireEmpile3D => GetRessource(StateHolder.iih(-2147081768), ResourceStrings.iir());
        public static string rs_Aires => GetRessource(StateHolder.iih(-2147081738), ResourceStrings.iir());
        public static string rs_AiresCourbes => GetRessource(StateHolder.iih(-2147081977), ResourceStrings.iir());
        /// <summary>
        /// A caller that reads one of these properties several times in a loop repeats iih, iir and
        /// GetRessource on every pass. Reading it once into a local gives a single string to reuse
        /// for the rest of that loop.
        /// </summary>
        public static string rs_AjoutAccessTokenDans => GetRessource(StateHolder.iih(-2147081955), ResourceStrings.iir());
        public static string rs_AjoutChampLiaison => GetRessource(StateHolder.iih(-2147081933), ResourceStrings.iir());
        public static string rs_AjoutConditionReport => GetRessource(StateHolder.iih(-2147081900), ResourceStrings.iir());
        public static string rs_AjoutConditionX => GetRessource(StateHolder.iih(-2147081878), ResourceStrings.iir());
        public static string rs_AjoutDansMesChampsCalculed => GetRessource(StateHolder.iih(-2147082611), ResourceStrings.iir());
        public static string rs_AjoutDe0Champ => GetRessource(StateHolder.iih(-2147082583), ResourceStrings.iir());
        /// <summary>
        /// Names that contain X, Y or 0, such as this one, return text that has not been changed in
        /// any way. No string.Format or other substitution happens in this file. If a caller needs
        /// to combine the text with other values, it must do that itself after reading the
        /// property.
        /// </summary>
        public static string rs_AjoutDeLaJointureEntreXEtY => GetRessource(StateHolder.iih(-2147082554), ResourceStrings.iir());
        public static string rs_AjoutDeLaRequeteX => GetRessource(StateHolder.iih(-2147082526), ResourceStrings.iir());
        public static string rs_AjoutDePlusieursUtilisateurs => GetRessource(StateHolder.iih(-2147082745), ResourceStrings.iir());
        public static string rs_AjoutDetailReport => GetRessource(StateHolder.iih(-2147082707), ResourceStrings.iir());
        public static string rs_AjoutDuLienVirtuelEntreXEtY => GetRessource(StateHolder.iih(-2147082682), ResourceStrings.iir());
        public static string rs_AjoutDUneLiaisonDeConsolidation => GetRessource(StateHolder.iih(-2147082643), ResourceStrings.iir());
        public static string rs_AjoutDUneTranche => GetRessource(StateHolder.iih(-2147082348), ResourceStrings.iir());
        public static string rs_AjoutDUnUtilisateur => GetRessource(StateHolder.iih(-2147082322), ResourceStrings.iir());
        public static string rs_AjoutDUnUtilisateurSansLicence => GetRessource(StateHolder.iih(-2147082291), ResourceStrings.iir());
        public static string rs_AjoutDuServeurXY => GetRessource(StateHolder.iih(-2147082251), ResourceStrings.iir());
        public static string rs_AjoutDutilisateursDansGroupe0 => GetRessource(StateHolder.iih(-2147082481), ResourceStrings.iir());
        /// <summary>
        /// The property is static, so callers write Traduction.rs_Name without creating an
        /// instance. Traduction is a static class, so no instance can be created in any case. The
        /// value comes only from GetRessource and the two helper calls; it does not depend on any
        /// state held by the caller.
        /// </summary>
        public static string rs_Ajouter => GetRessource(StateHolder.iih(-2147082444), ResourceStrings.iir());
        public static string rs_AjouterAttributsDepuisFichierCsv => GetRessource(StateHolder.iih(-2147082425), ResourceStrings.iir());
        public static string rs_AjouterAuMapping => GetRessource(StateHolder.iih(-2147082391), ResourceStrings.iir());
        public static string rs_AjouterChamp => GetRessource(StateHolder.iih(-2147083133), ResourceStrings.iir());
        public static string rs_AjouterChampCalculed => GetRessource(StateHolder.iih(-2147083111), ResourceStrings.iir());
        public static string rs_AjouterChampListing => GetRessource(StateHolder.iih(-2147083073), ResourceStrings.iir());
        public static string rs_AjouterChampsReport => GetRessource(StateHolder.iih(-2147083054), ResourceStrings.iir());
        public static string rs_AjouterChampTransformed => GetRessource(StateHolder.iih(-2147083023), ResourceStrings.iir());
        public static string rs_AjouterDashboard => GetRessource(StateHolder.iih(-2147083248), ResourceStrings.iir());
        public static string rs_AjouterDesUtilisateurs => GetRessource(StateHolder.iih(-2147083222), ResourceStrings.iir());
        public static string rs_AjouterDesUtilisateursManuellement => GetRessource(StateHolder.iih(-2147083190), ResourceStrings.iir());
        public static string rs_AjouterDiffusion => GetRessource(StateHolder.iih(-2147083138), ResourceStrings.iir());
        public static string rs_AjouterDossier => GetRessource(StateHolder.iih(-2147082864), ResourceStrings.iir());
        public static string rs_AjouterDossierPublication => GetRessource(StateHolder.iih(-2147082840), ResourceStrings.iir());
        public static string rs_AjouterElement => GetRessource(StateHolder.iih(-2147082795), ResourceStrings.iir());
        public static string rs_AjouterExcel => GetRessource(StateHolder.iih(-2147082771), ResourceStrings.iir());
        public static string rs_AjouterExtension => GetRessource(StateHolder.iih(-2147082757), ResourceStrings.iir());
        public static string rs_AjouterFichier => GetRessource(StateHolder.iih(-2147082979), ResourceStrings.iir());
        public static string rs_AjouterJointure => GetRessource(StateHolder.iih(-2147082955), ResourceStrings.iir());
        public static string rs_AjouterLaTable => GetRessource(StateHolder.iih(-2147082932), ResourceStrings.iir());
        public static string rs_AjouterLaTable0 => GetRessource(StateHolder.iih(-2147082908), ResourceStrings.iir());
        public static string rs_AjouterLecteurs => GetRessource(StateHolder.iih(-2147082881), ResourceStrings.iir());
        public static string rs_AjouterLeModele0 => GetRessource(StateHolder.iih(-2147083626), ResourceStrings.iir());
        public static string rs_AjouterLeReportEnSousReport => GetRessource(StateHolder.iih(-2147083608), ResourceStrings.iir());
        public static string rs_AjouterLiaison => GetRessource(StateHolder.iih(-2147083561), ResourceStrings.iir());
        public static string rs_AjouterLienVirtuel => GetRessource(StateHolder.iih(-2147083537), ResourceStrings.iir());
        public static string rs_AjouterMentionDimensionsDisponibles => GetRessource(StateHolder.iih(-2147083773), ResourceStrings.iir());
        public static string rs_AjouterModele => GetRessource(StateHolder.iih(-2147083722), ResourceStrings.iir());
        public static string rs_AjouterModeleFichier => GetRessource(StateHolder.iih(-2147083697), ResourceStrings.iir());
        public static string rs_AjouterModifierGroupesAdDepuisFichierCsv => GetRessource(StateHolder.iih(-2147083667), ResourceStrings.iir());
        public static string rs_AjouterModifierGroupesDepuisFichierCsv => GetRessource(StateHolder.iih(-2147083361), ResourceStrings.iir());
        public static string rs_AjouterModifierGroupesIdPDepuisFichierCsv => GetRessource(StateHolder.iih(-2147083313), ResourceStrings.iir());
        public static string rs_AjouterModifierUnFiltre => GetRessource(StateHolder.iih(-2147083272), ResourceStrings.iir());
        public static string rs_AjouterModifierUtilisateursLicenceDepuisFichierCsv => GetRessource(StateHolder.iih(-2147083493), ResourceStrings.iir());
        public static string rs_AjouterModifierUtilisateursProjetDepuisFichierCsv => GetRessource(StateHolder.iih(-2147083425), ResourceStrings.iir());
        /// <summary>
        /// As above, the literal passed to iih is the only input that differs in this line.
        /// ResourceStrings.iir() is called with no arguments in every property, and GetRessource
        /// receives its result on every read.
        /// </summary>
        public static string rs_AjouterNouvelAttribut => GetRessource(StateHolder.iih(-2147084144), ResourceStrings.iir());
        public static string rs_AjouterParametre => GetRessource(StateHolder.iih(-2147084111), ResourceStrings.iir());
        public static string rs_AjouterProprietaires => GetRessource(StateHolder.iih(-2147084085), ResourceStrings.iir());
        public static string rs_AjouterRequete => GetRessource(StateHolder.iih(-2147084055), ResourceStrings.iir());
        public static string rs_AjouterSeuil => GetRessource(StateHolder.iih(-2147084287), ResourceStrings.iir());
        public static string rs_AjouterSourceExcelInstanceEnCours => GetRessource(StateHolder.iih(-2147084257), ResourceStrings.iir());
        public static string rs_AjouterSourceWebService => GetRessource(StateHolder.iih(-2147084224), ResourceStrings.iir());
        public static string rs_AjouterTitreGraphique => GetRessource(StateHolder.iih(-2147084189), ResourceStrings.iir());
        public static string rs_AjouterTraduction => GetRessource(StateHolder.iih(-2147083904), ResourceStrings.iir());
        public static string rs_AjouterUnChamp => GetRessource(StateHolder.iih(-2147083867), ResourceStrings.iir());
        public static string rs_AjouterUnDesDestinataires => GetRessource(StateHolder.iih(-2147083843), ResourceStrings.iir());
        public static string rs_AjouterUnDesUtilisateurs => GetRessource(StateHolder.iih(-2147083810), ResourceStrings.iir());
        public static string rs_AjouterUneCondition => GetRessource(StateHolder.iih(-2147083784), ResourceStrings.iir());
        public static string rs_AjouterUneCouleur => GetRessource(StateHolder.iih(-2147084001), ResourceStrings.iir());
        public static string rs_AjouterUneLangue => GetRessource(StateHolder.iih(-2147083984), ResourceStrings.iir());
        public static string rs_AjouterUnElement => GetRessource(StateHolder.iih(-2147083958), ResourceStrings.iir());
        public static string rs_AjouterUneLicenceManuellement => GetRessource(StateHolder.iih(-2147083924), ResourceStrings.iir());
        public static string rs_AjouterUneLigne => GetRessource(StateHolder.iih(-2147084651), ResourceStrings.iir());
        public static string rs_AjouterUneLigneDeCommande => GetRessource(StateHolder.iih(-2147084628), ResourceStrings.iir());
        public static string rs_AjouterUnePage => GetRessource(StateHolder.iih(-2147084599), ResourceStrings.iir());
        public static string rs_AjouterUnePalette => GetRessource(StateHolder.iih(-2147084575), ResourceStrings.iir());
        public static string rs_AjouterUnFichier => GetRessource(StateHolder.iih(-2147084550), ResourceStrings.iir());
        public static string rs_AjouterunFichierDepuis => GetRessource(StateHolder.iih(-2147084772), ResourceStrings.iir());
        public static string rs_AjouterUnFichierDiffuser => GetRessource(StateHolder.iih(-2147084740), ResourceStrings.iir());
        public static string rs_AjouterUnGroupe => GetRessource(StateHolder.iih(-2147084706), ResourceStrings.iir());
        public static string rs_AjouterUnMot => GetRessource(StateHolder.iih(-2147084687), ResourceStrings.iir());
        public static string rs_AjouterUnProjet => GetRessource(StateHolder.iih(-2147084401), ResourceStrings.iir());
        public static string rs_AjouterUnTexte => GetRessource(StateHolder.iih(-2147084378), ResourceStrings.iir());
        public static string rs_AjouterUnUtilisateur => GetRessource(StateHolder.iih(-2147084354), ResourceStrings.iir());
        public static string rs_AjouterUtilisateursDansGroupesDepuisFichierCsv => GetRessource(StateHolder.iih(-2147084324), ResourceStrings.iir());
        public static string rs_AjouterUtilisateursDepuisFichierCsv => GetRessource(StateHolder.iih(-2147084524), ResourceStrings.iir());
        public static string rs_AjouterValeur => GetRessource(StateHolder.iih(-2147084485), ResourceStrings.iir());
        public static string rs_AjouterValeurChampDansTitreReport => GetRessource(StateHolder.iih(-2147084464), ResourceStrings.iir());
        /// <summary>
        /// The literals in this run jump back and forth, the same as in the earlier runs. Each name
        /// stays tied to its own literal, so removing or reordering lines has no effect on the
        /// values the other properties return.
        /// </summary>
        public static string rs_AjouterValeurPerso => GetRessource(StateHolder.iih(-2147085179), ResourceStrings.iir());
        public static string rs_AjouterValeurRuptureAuTitreReport => GetRessource(StateHolder.iih(-2147085159), ResourceStrings.iir());
        public static string rs_AjouterValeurs => GetRessource(StateHolder.iih(-2147085118), ResourceStrings.iir());
        public static string rs_AjouterValeurVide => GetRessource(StateHolder.iih(-2147085094), ResourceStrings.iir());
        public static string rs_AjoutETL => GetRessource(StateHolder.iih(-2147085057), ResourceStrings.iir());
        public static string rs_AjoutExtension => GetRessource(StateHolder.iih(-2147085303), ResourceStrings.iir());
        public static string rs_AjoutItemGlossaireX => GetRessource(StateHolder.iih(-2147085279), ResourceStrings.iir());
        public static string rs_AjoutLigne => GetRessource(StateHolder.iih(-2147085244), ResourceStrings.iir());
        public static string rs_AjoutModeleXauxETLs => GetRessource(StateHolder.iih(-2147085232), ResourceStrings.iir());
        public static string rs_AjoutModifMiseEnFormeSerie => GetRessource(StateHolder.iih(-2147085193), ResourceStrings.iir());
        public static string rs_AjoutPlusieursChampsDansReport => GetRessource(StateHolder.iih(-2147084909), ResourceStrings.iir());
        public static string rs_AjoutPrefixeChamp => GetRessource(StateHolder.iih(-2147084869), ResourceStrings.iir());
        public static string rs_AjoutPrefixeChamps => GetRessource(StateHolder.iih(-2147084836), ResourceStrings.iir());
        public static string rs_AjoutPrefixeDossier => GetRessource(StateHolder.iih(-2147084816), ResourceStrings.iir());
        public static string rs_AjoutProjet => GetRessource(StateHolder.iih(-2147085033), ResourceStrings.iir());
        public static string rs_AjoutProjet0 => GetRessource(StateHolder.iih(-2147085022), ResourceStrings.iir());
        public static string rs_AjoutReport => GetRessource(StateHolder.iih(-2147085000), ResourceStrings.iir());
        public static string rs_AjoutServeur0 => GetRessource(StateHolder.iih(-2147084969), ResourceStrings.iir());
        public static string rs_AjoutSparklinesADroite => GetRessource(StateHolder.iih(-2147084948), ResourceStrings.iir());
        public static string rs_AjoutSparklinesAGauche => GetRessource(StateHolder.iih(-2147085684), ResourceStrings.iir());
        public static string rs_AjoutSparklinesEnBas => GetRessource(StateHolder.iih(-2147085652), ResourceStrings.iir());
        public static string rs_AjoutSparklinesEnHaut => GetRessource(StateHolder.iih(-2147085630), ResourceStrings.iir());
        public static string rs_AjoutSuffixeChamp => GetRessource(StateHolder.iih(-2147085597), ResourceStrings.iir());
        public static string rs_AjoutSuffixeChamps => GetRessource(StateHolder.iih(-2147085820), ResourceStrings.iir());
        public static string rs_AjoutSuffixeDossier => GetRessource(StateHolder.iih(-2147085800), ResourceStrings.iir());
        public static string rs_AjoutSuppressionDeColonnesALaMaj => GetRessource(StateHolder.iih(-2147085761), ResourceStrings.iir());
        public static string rs_AjoutSuppressionDeLignesALaMaj => GetRessource(StateHolder.iih(-2147085727), ResourceStrings.iir());
        public static string rs_AjoutUneProgrammation => GetRessource(StateHolder.iih(-2147085431), ResourceStrings.iir());
        public static string rs_AjoutUtilisateurLicenceDansProjet => GetRessource(StateHolder.iih(-2147085394), ResourceStrings.iir());
        public static string rs_AjoutUtilisateursFailed => GetRessource(StateHolder.iih(-2147085357), ResourceStrings.iir());
        /// <summary>
        /// Even a very long property name has no bearing on the call. Only the literal and the
        /// results of the two helper calls reach GetRessource, so the name can be shortened without
        /// changing the text returned, as long as every caller is updated.
        /// </summary>
        public static string rs_ALafinDeLmportLesUtilisateurPerdrontLeursModificationsVeuillezLesAvertir => GetRessource(StateHolder.iih(-2147085326), ResourceStrings.iir());
        public static string rs_ALAideDeVotreCompteTelbeZa => GetRessource(StateHolder.iih(-2147085492), ResourceStrings.iir());
        public static string rs_Alerte => GetRessource(StateHolder.iih(-2147085461), ResourceStrings.iir());
        public static string rs_AlerteBarre => GetRessource(StateHolder.iih(-2147085445), ResourceStrings.iir());
        public static string rs_AlerteChampReport => GetRessource(StateHolder.iih(-2147086186), ResourceStrings.iir());
        public static string rs_AlerteElementObsolete => GetRessource(StateHolder.iih(-2147086165), ResourceStrings.iir());
        public static string rs_AlerteGrayIncompatible => GetRessource(StateHolder.iih(-2147086136), ResourceStrings.iir());
        public static string rs_AlerteIcone => GetRessource(StateHolder.iih(-2147086104), ResourceStrings.iir());
        public static string rs_AlerteNuance => GetRessource(StateHolder.iih(-2147086329), ResourceStrings.iir());
        public static string rs_Alertes => GetRessource(StateHolder.iih(-2147086307), ResourceStrings.iir());
        public static string rs_AlerteSurbrillance => GetRessource(StateHolder.iih(-2147086292), ResourceStrings.iir());
        public static string rs_AlerteValeur => GetRessource(StateHolder.iih(-2147086272), ResourceStrings.iir());
        public static string rs_Algerie => GetRessource(StateHolder.iih(-2147086242), ResourceStrings.iir());
        public static string rs_AliasDeLaTable => GetRessource(StateHolder.iih(-2147086231), ResourceStrings.iir());
        public static string rs_AliasserLaTable => GetRessource(StateHolder.iih(-2147085951), ResourceStrings.iir());
        public static string rs_AliasserLesChamps => GetRessource(StateHolder.iih(-2147085928), ResourceStrings.iir());
        public static string rs_AliasserTable => GetRessource(StateHolder.iih(-2147085891), ResourceStrings.iir());
        public static string rs_Alignement => GetRessource(StateHolder.iih(-2147085878), ResourceStrings.iir());
        public static string rs_AlignementDesIndicateurs => GetRessource(StateHolder.iih(-2147085850), ResourceStrings.iir());
        public static string rs_AlignerADroite => GetRessource(StateHolder.iih(-2147086080), ResourceStrings.iir());
        public static string rs_AlignerAGauche => GetRessource(StateHolder.iih(-2147086056), ResourceStrings.iir());
        public static string rs_AlignerContenuMargeDroite => GetRessource(StateHolder.iih(-2147086032), ResourceStrings.iir());
        public static string rs_AlignerContenuMargeGauche => GetRessource(StateHolder.iih(-2147085987), ResourceStrings.iir());
        public static string rs_AllDocuments => GetRessource(StateHolder.iih(-2147085954), ResourceStrings.iir());
        public static string rs_Allemagne => GetRessource(StateHolder.iih(-2147086700), ResourceStrings.iir());
        public static string rs_AllerALaLigne => GetRessource(StateHolder.iih(-2147086687), ResourceStrings.iir());
        /// <summary>
        /// These getters run the same three calls with different literals. No property reads
        /// another property or a shared cache, so each one's result depends only on its own literal
        /// and on what iih, iir and GetRessource return at the moment of the read.
        /// </summary>
        public static string rs_Analyse => GetRessource(StateHolder.iih(-2147086658), ResourceStrings.iir());
        public static string rs_Analyser => GetRessource(StateHolder.iih(-2147086647), ResourceStrings.iir());
        public static string rs_AnalyserDependancesChamp => GetRessource(StateHolder.iih(-2147086629), ResourceStrings.iir());
        public static string rs_AnalyserDependancesModele => GetRessource(StateHolder.iih(-2147086843), ResourceStrings.iir());
        public static string rs_AnalyserImpactChamp => GetRessource(StateHolder.iih(-2147086810), ResourceStrings.iir());
        public static string rs_AnalyserImpactModele => GetRessource(StateHolder.iih(-2147086779), ResourceStrings.iir());
        public static string rs_Ancien => GetRessource(StateHolder.iih(-2147086757), ResourceStrings.iir());
        public static string rs_AncienMotdePasse => GetRessource(StateHolder.iih(-2147086741), ResourceStrings.iir());
        public static string rs_AnciennesCouleursV5 => GetRessource(StateHolder.iih(-2147086451), ResourceStrings.iir());
        public static string rs_Ancrage => GetRessource(StateHolder.iih(-2147086432), ResourceStrings.iir());
        public static string rs_AncrerSelection => GetRessource(StateHolder.iih(-2147086413), ResourceStrings.iir());
        public static string rs_AncrerTable => GetRessource(StateHolder.iih(-2147086390), ResourceStrings.iir());
        public static string rs_AncrerTableX => GetRessource(StateHolder.iih(-2147086367), ResourceStrings.iir());
        public static string rs_AncrerTout => GetRessource(StateHolder.iih(-2147086337), ResourceStrings.iir());
        public static string rs_Andorre => GetRessource(StateHolder.iih(-2147086581), ResourceStrings.iir());
        public static string rs_Anglais => GetRessource(StateHolder.iih(-2147086566), ResourceStrings.iir());
        public static string rs_AnglesArrondis => GetRessource(StateHolder.iih(-2147086539), ResourceStrings.iir());
        public static string rs_Angola => GetRessource(StateHolder.iih(-2147086515), ResourceStrings.iir());
        public static string rs_Anneau => GetRessource(StateHolder.iih(-2147086499), ResourceStrings.iir());
        public static string rs_AnneauEclate => GetRessource(StateHolder.iih(-2147086483), ResourceStrings.iir());
        public static string rs_Annee => GetRessource(StateHolder.iih(-2147086469), ResourceStrings.iir());
        public static string rs_Annuelle => GetRessource(StateHolder.iih(-2147087224), ResourceStrings.iir());
        public static string rs_Annule => GetRessource(StateHolder.iih(-2147087206), ResourceStrings.iir());
        public static string rs_Annuler => GetRessource(StateHolder.iih(-2147087190), ResourceStrings.iir());
        public static string rs_AnnulerDerniereOperation => GetRessource(StateHolder.iih(-2147087163), ResourceStrings.iir());
        public static string rs_AnnulerETL => GetRessource(StateHolder.iih(-2147087129), ResourceStrings.iir());
        public static string rs_AnnulerExpedition => GetRessource(StateHolder.iih(-2147087117), ResourceStrings.iir());
        public static string rs_AnnulerObsolescenceDuChampX => GetRessource(StateHolder.iih(-2147087340), ResourceStrings.iir());
        public static string rs_AnnulerObsolescenceDuModeleX => GetRessource(StateHolder.iih(-2147087309), ResourceStrings.iir());
        public static string rs_AnnulerObsolete => GetRessource(StateHolder.iih(-2147087271), ResourceStrings.iir());
        public static string rs_AnnulerRetablir => GetRessource(StateHolder.iih(-2147087248), ResourceStrings.iir());
        public static string rs_AnnulerVersionUndo => GetRessource(StateHolder.iih(-2147086965), ResourceStrings.iir());
        public static string rs_Apercu => GetRessource(StateHolder.iih(-2147086929), ResourceStrings.iir());
        public static string rs_ApercuDesDonnees => GetRessource(StateHolder.iih(-2147086913), ResourceStrings.iir());
        public static string rs_ApercuDuTableauDeBordX => GetRessource(StateHolder.iih(-2147086895), ResourceStrings.iir());
        /// <summary>
        /// The literal here follows the same pattern. Because the getter recomputes on every
        /// access, a caller that keeps the returned string holds the value from its own read; a
        /// later read of the property calls GetRessource again.
        /// </summary>
        public static string rs_API => GetRessource(StateHolder.iih(-2147086863), ResourceStrings.iir());
        public static string rs_APIGraph => GetRessource(StateHolder.iih(-2147087100), ResourceStrings.iir());
        public static string rs_APIOneDrive => GetRessource(StateHolder.iih(-2147087082), ResourceStrings.iir());
        public static string rs_ApiXEmbedded => GetRessource(StateHolder.iih(-2147087059), ResourceStrings.iir());
        public static string rs_App0NaPasLesDroitsEcritureDossierMySsystems => GetRessource(StateHolder.iih(-2147087045), ResourceStrings.iir());
        public static string rs_Apparence => GetRessource(StateHolder.iih(-2147086986), ResourceStrings.iir());
        public static string rs_Appels => GetRessource(StateHolder.iih(-2147087741), ResourceStrings.iir());
        public static string rs_ApplicationDuDictionnaireAuxChampsDuProjet => GetRessource(StateHolder.iih(-2147087725), ResourceStrings.iir());
        public static string rs_ApplicationMiseEnForme => GetRessource(StateHolder.iih(-2147087665), ResourceStrings.iir());
        public static string rs_ApplicationPreferencesReportEnCoursLibelleUndoRedo => GetRessource(StateHolder.iih(-2147087633), ResourceStrings.iir());
        public static string rs_ApplicationTypePersonnalisedSurChampX => GetRessource(StateHolder.iih(-2147087837), ResourceStrings.iir());
        public static string rs_ApplicationTypePersonnalisedSurPlusieursChamps => GetRessource(StateHolder.iih(-2147087792), ResourceStrings.iir());
        /// <summary>
        /// Like the others, this getter passes its literal through iih and sends the result,
        /// together with ResourceStrings.iir(), to GetRessource on every access.
        /// </summary>
        public static string rs_Appliquer => GetRessource(StateHolder.iih(-2147087480), ResourceStrings.iir());
        public static string rs_AppliquerAuxElementsSelectionnes => GetRessource(StateHolder.iih(-2147087451), ResourceStrings.iir());
        public static string rs_AppliquerAuxExtensionsSelectionned => GetRessource(StateHolder.iih(-2147087409), ResourceStrings.iir());
        public static string rs_AppliquerAuxUtilisateursSelectionnes => GetRessource(StateHolder.iih(-2147087373), ResourceStrings.iir());
        public static string rs_AppliquerChoixTousElements => GetRessource(StateHolder.iih(-2147087583), ResourceStrings.iir());
        public static string rs_AppliquerFonction => GetRessource(StateHolder.iih(-2147087539), ResourceStrings.iir());
        public static string rs_AppliquerFormat => GetRessource(StateHolder.iih(-2147087514), ResourceStrings.iir());
        public static string rs_AppliquerFormatExecution => GetRessource(StateHolder.iih(-2147087495), ResourceStrings.iir());
        public static string rs_AppliquerSystematiquementFiltre => GetRessource(StateHolder.iih(-2147088229), ResourceStrings.iir());
        public static string rs_AppliquerTotauxEtSousTotaux => GetRessource(StateHolder.iih(-2147088190), ResourceStrings.iir());
        public static string rs_AppliquesUniquementRequetesSurTableChampX => GetRessource(StateHolder.iih(-2147088151), ResourceStrings.iir());
        public static string rs_ApplyTag => GetRessource(StateHolder.iih(-2147088358), ResourceStrings.iir());
        public static string rs_Apres => GetRessource(StateHolder.iih(-2147088332), ResourceStrings.iir());
        public static string rs_AProposEtAideEnLigne => GetRessource(StateHolder.iih(-2147088315), ResourceStrings.iir());
        public static string rs_AProposEtc => GetRessource(StateHolder.iih(-2147088293), ResourceStrings.iir());
        public static string rs_ArabieSaoudite => GetRessource(StateHolder.iih(-2147088265), ResourceStrings.iir());
        public static string rs_ArchivageDesVersionsPrecedentes => GetRessource(StateHolder.iih(-2147087985), ResourceStrings.iir());
        public static string rs_Archive => GetRessource(StateHolder.iih(-2147087946), ResourceStrings.iir());
        public static string rs_Argentine => GetRessource(StateHolder.iih(-2147087935), ResourceStrings.iir());
        public static string rs_Argument0NonReconnu => GetRessource(StateHolder.iih(-2147087918), ResourceStrings.iir());
        public static string rs_Arguments => GetRessource(StateHolder.iih(-2147087887), ResourceStrings.iir());
        public static string rs_ArreteExecutionSiErreur => GetRessource(StateHolder.iih(-2147088126), ResourceStrings.iir());
        public static string rs_Arreter => GetRessource(StateHolder.iih(-2147088083), ResourceStrings.iir());
        public static string rs_ArretService => GetRessource(StateHolder.iih(-2147088068), ResourceStrings.iir());
        public static string rs_ArtsSpectacles => GetRessource(StateHolder.iih(-2147088054), ResourceStrings.iir());
        /// <summary>
        /// Digits in a property name mean nothing to the call. Only the integer argument changes
        /// from line to line.
        /// </summary>
        public static string rs_AS400 => GetRessource(StateHolder.iih(-2147088030), ResourceStrings.iir());
        public static string rs_AS400OleDB => GetRessource(StateHolder.iih(-2147088013), ResourceStrings.iir());
        public static string rs_AssociationImpossibleCarModelesDifferents => GetRessource(StateHolder.iih(-2147088753), ResourceStrings.iir());
        public static string rs_AssociationImpossibleCarModelesDifferentsMultiReport => GetRessource(StateHolder.iih(-2147088712), ResourceStrings.iir());
        public static string rs_AstuceDuJour => GetRessource(StateHolder.iih(-2147088642), ResourceStrings.iir());
        public static string rs_AttentionChaineCaracteresVide => GetRessource(StateHolder.iih(-2147088876), ResourceStrings.iir());
        public static string rs_AttentionExportElementsDependantsHerited => GetRessource(StateHolder.iih(-2147088835), ResourceStrings.iir());
        /// <summary>
        /// This is the last property in the block, and it has the same shape as the first. Any new
        /// entries added after it should keep this shape: a public static string getter that calls
        /// GetRessource with StateHolder.iih on its own literal and with ResourceStrings.iir().
        /// </summary>
        public static string rs_AttentionLe0SuivantEstObsolete => GetRessource(StateHolder.iih(-2147088785), ResourceStrings.iir());
    }
}
