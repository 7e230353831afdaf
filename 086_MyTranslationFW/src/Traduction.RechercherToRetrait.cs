/*
 * Provides named strings as read-only static properties of Traduction, each getter calling
 * GetRessource with its own property name as the key and the shared _resMan as the second
 * argument. Each key comes from nameof, so it always matches the property's identifier exactly. No
 * value is stored in this code, so every read runs a new GetRessource call. The properties do not
 * depend on one another, so they can be read in any order.
 */
namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// nameof(rs_Reporting) becomes the constant string "rs_Reporting" at compile time, so the
        /// key includes the rs_ prefix and the exact casing. Renaming the property with a
        /// refactoring tool changes the key to match. The stored entry must then be renamed too, or
        /// this getter asks for a key that no longer matches it.
        /// </summary>
        public static string rs_Reporting => GetRessource(nameof(rs_Reporting), _resMan);

        /// <summary>
        /// rs_Reportings differs from rs_Reporting above only by a trailing s. Because nameof
        /// copies the whole identifier, these are two separate keys, and each needs its own stored
        /// entry.
        /// </summary>
        public static string rs_Reportings => GetRessource(nameof(rs_Reportings), _resMan);

        public static string rs_Reports => GetRessource(nameof(rs_Reports), _resMan);

        public static string rs_ReportInvalide => GetRessource(nameof(rs_ReportInvalide), _resMan);

        public static string rs_ReportMaitre => GetRessource(nameof(rs_ReportMaitre), _resMan);

        /// <summary>
        /// However long the identifier, the whole of it is passed as the key. Nothing here
        /// shortens, splits or rewrites it, so "rs_ReportMaitreXNonTrouvedDansDashboardY" reaches
        /// GetRessource unchanged.
        /// </summary>
        public static string rs_ReportMaitreXNonTrouvedDansDashboardY => GetRessource(nameof(rs_ReportMaitreXNonTrouvedDansDashboardY), _resMan);

        public static string rs_ReportPointUnChampIndicateurAbscisseVisible => GetRessource(nameof(rs_ReportPointUnChampIndicateurAbscisseVisible), _resMan);

        public static string rs_ReportPointUnChampSerieOuGranulartieActifVisible => GetRessource(nameof(rs_ReportPointUnChampSerieOuGranulartieActifVisible), _resMan);

        public static string rs_ReportSelectedSansAletreCondition => GetRessource(nameof(rs_ReportSelectedSansAletreCondition), _resMan);

        /// <summary>
        /// An expression-bodied getter has no backing field. A caller that reads rs_ReportSource
        /// ten times in a loop triggers ten GetRessource calls. It can read the value once into a
        /// local to make a single call.
        /// </summary>
        public static string rs_ReportSource => GetRessource(nameof(rs_ReportSource), _resMan);

        public static string rs_ReportVide => GetRessource(nameof(rs_ReportVide), _resMan);

        public static string rs_ReportWaterfallUnChampColonneVisible => GetRessource(nameof(rs_ReportWaterfallUnChampColonneVisible), _resMan);

        public static string rs_ReportWaterfallUnChampIndicateurVisible => GetRessource(nameof(rs_ReportWaterfallUnChampIndicateurVisible), _resMan);

        public static string rs_ReportWaterfallUnChampLigneVisible => GetRessource(nameof(rs_ReportWaterfallUnChampLigneVisible), _resMan);

        /// <summary>
        /// rs_ReportXInvalide and rs_ReportInvalide are distinct identifiers, so they look up
        /// distinct keys. The letter X is part of the key text, and this code gives it no other
        /// meaning.
        /// </summary>
        public static string rs_ReportXInvalide => GetRessource(nameof(rs_ReportXInvalide), _resMan);

        public static string rs_Representation => GetRessource(nameof(rs_Representation), _resMan);

        /// <summary>
        /// Like every member of this class, this getter adds nothing to GetRessource's result. The
        /// returned string is passed to the caller unchanged.
        /// </summary>
        public static string rs_RepubliqueCongo => GetRessource(nameof(rs_RepubliqueCongo), _resMan);

        public static string rs_RepubliqueDemoCongo => GetRessource(nameof(rs_RepubliqueDemoCongo), _resMan);

        public static string rs_RepubliqueTcheque => GetRessource(nameof(rs_RepubliqueTcheque), _resMan);

        public static string rs_Requete => GetRessource(nameof(rs_Requete), _resMan);

        /// <summary>
        /// Every getter in this class passes the same _resMan, so all of these keys resolve through
        /// one shared object. A new string that must come from elsewhere needs a different second
        /// argument, not just a new property.
        /// </summary>
        public static string rs_RequeteEnvoyeeToBDD => GetRessource(nameof(rs_RequeteEnvoyeeToBDD), _resMan);

        public static string rs_RequeteInterdite => GetRessource(nameof(rs_RequeteInterdite), _resMan);

        /// <summary>
        /// The trailing 0 is part of the identifier, so the key is exactly
        /// "rs_RequeteProtegedParExtension0". This getter does not read the digit or fill anything
        /// into the returned string.
        /// </summary>
        public static string rs_RequeteProtegedParExtension0 => GetRessource(nameof(rs_RequeteProtegedParExtension0), _resMan);

        public static string rs_Requetes => GetRessource(nameof(rs_Requetes), _resMan);

        public static string rs_RequeteSQL => GetRessource(nameof(rs_RequeteSQL), _resMan);

        public static string rs_RequeteurExcel => GetRessource(nameof(rs_RequeteurExcel), _resMan);

        public static string rs_RequeteurSQL => GetRessource(nameof(rs_RequeteurSQL), _resMan);

        public static string rs_RequeteurTexte => GetRessource(nameof(rs_RequeteurTexte), _resMan);

        public static string rs_RequeteurWebService => GetRessource(nameof(rs_RequeteurWebService), _resMan);

        /// <summary>
        /// The three rs_ReseauLocal properties share a prefix but pass different full names.
        /// rs_ReseauLocal therefore returns only its own entry and never the Configured or
        /// NonConfigured ones.
        /// </summary>
        public static string rs_ReseauLocal => GetRessource(nameof(rs_ReseauLocal), _resMan);

        public static string rs_ReseauLocalConfigured => GetRessource(nameof(rs_ReseauLocalConfigured), _resMan);

        public static string rs_ReseauLocalNonConfigured => GetRessource(nameof(rs_ReseauLocalNonConfigured), _resMan);

        public static string rs_ReserverEspaceRuptureVide => GetRessource(nameof(rs_ReserverEspaceRuptureVide), _resMan);

        public static string rs_ResetColor => GetRessource(nameof(rs_ResetColor), _resMan);

        public static string rs_RessourcesHumaines => GetRessource(nameof(rs_RessourcesHumaines), _resMan);

        public static string rs_Rest => GetRessource(nameof(rs_Rest), _resMan);

        /// <summary>
        /// Digits inside the name, as in rs_RestDonneeBruteErr404, are copied into the key as text.
        /// Reading this property gives the string stored under "rs_RestDonneeBruteErr404", and no
        /// number is parsed.
        /// </summary>
        public static string rs_RestDonneeBruteErr404 => GetRessource(nameof(rs_RestDonneeBruteErr404), _resMan);

        public static string rs_RestErr401 => GetRessource(nameof(rs_RestErr401), _resMan);

        public static string rs_RestErr401DonneeBrute => GetRessource(nameof(rs_RestErr401DonneeBrute), _resMan);

        public static string rs_RestErrReseaux => GetRessource(nameof(rs_RestErrReseaux), _resMan);

        public static string rs_RestModele404 => GetRessource(nameof(rs_RestModele404), _resMan);

        /// <summary>
        /// The underscore in the middle of this identifier is kept in the key, so it reads
        /// "rs_RestModele500_IDAndSecretMissing". A stored entry spelled without that underscore
        /// would not be the one requested.
        /// </summary>
        public static string rs_RestModele500_IDAndSecretMissing => GetRessource(nameof(rs_RestModele500_IDAndSecretMissing), _resMan);

        public static string rs_RestTimeOut => GetRessource(nameof(rs_RestTimeOut), _resMan);

        public static string rs_RestURINotAvailable => GetRessource(nameof(rs_RestURINotAvailable), _resMan);

        public static string rs_Resume => GetRessource(nameof(rs_Resume), _resMan);

        public static string rs_Retablir => GetRessource(nameof(rs_Retablir), _resMan);

        public static string rs_RetablirDerniereOperation => GetRessource(nameof(rs_RetablirDerniereOperation), _resMan);

        /// <summary>
        /// The properties are get-only and static, so callers cannot assign a replacement text
        /// through them. Any change has to come from what GetRessource returns for this key.
        /// </summary>
        public static string rs_RetablirVersionRedo => GetRessource(nameof(rs_RetablirVersionRedo), _resMan);

        public static string rs_RetenirMotDePasse => GetRessource(nameof(rs_RetenirMotDePasse), _resMan);

        public static string rs_Retirer => GetRessource(nameof(rs_Retirer), _resMan);

        public static string rs_RetirerFonction => GetRessource(nameof(rs_RetirerFonction), _resMan);

        /// <summary>
        /// When adding a member, copy this pattern and pass nameof of the new property itself.
        /// Passing another property's name, say nameof(rs_RetirerFonction) here, would compile but
        /// silently return that other entry.
        /// </summary>
        public static string rs_RetirerFonctionXauChampY => GetRessource(nameof(rs_RetirerFonctionXauChampY), _resMan);

        public static string rs_RetirerServeurDeProjetDansProduitClient => GetRessource(nameof(rs_RetirerServeurDeProjetDansProduitClient), _resMan);

        public static string rs_Retour => GetRessource(nameof(rs_Retour), _resMan);

        public static string rs_RetourAccueil => GetRessource(nameof(rs_RetourAccueil), _resMan);

        public static string rs_RetourALaPageAccueil => GetRessource(nameof(rs_RetourALaPageAccueil), _resMan);

        public static string rs_RetourAPIRestInvalide => GetRessource(nameof(rs_RetourAPIRestInvalide), _resMan);

        public static string rs_RetourAuxParametres => GetRessource(nameof(rs_RetourAuxParametres), _resMan);

        public static string rs_RetourAuxProprietes => GetRessource(nameof(rs_RetourAuxProprietes), _resMan);

        public static string rs_RetourRequete => GetRessource(nameof(rs_RetourRequete), _resMan);

        public static string rs_RetourServeurBEX => GetRessource(nameof(rs_RetourServeurBEX), _resMan);

        public static string rs_RetourVersListeProjets => GetRessource(nameof(rs_RetourVersListeProjets), _resMan);

        /// <summary>
        /// Using nameof rather than a typed literal keeps key and property name from drifting
        /// apart. If the property is renamed, the key follows, and callers still using the old name
        /// fail to compile.
        /// </summary>
        public static string rs_RetraitConditionReport => GetRessource(nameof(rs_RetraitConditionReport), _resMan);

        public static string rs_RetraitDeLaPublicationDeX => GetRessource(nameof(rs_RetraitDeLaPublicationDeX), _resMan);

        public static string rs_RetraitDetailReport => GetRessource(nameof(rs_RetraitDetailReport), _resMan);

        /// <summary>
        /// Members are not in alphabetical order here: the Rechercher entries follow the Retrait
        /// entries. Order has no effect, because each lookup is by name and not by position.
        /// </summary>
        public static string rs_RechercherPoints => GetRessource(nameof(rs_RechercherPoints), _resMan);

        public static string rs_RechercherProprietaire => GetRessource(nameof(rs_RechercherProprietaire), _resMan);

        public static string rs_RechercherUnChamp => GetRessource(nameof(rs_RechercherUnChamp), _resMan);

        public static string rs_RechercherUnDesDestinataires => GetRessource(nameof(rs_RechercherUnDesDestinataires), _resMan);

        public static string rs_RechercherUnElement => GetRessource(nameof(rs_RechercherUnElement), _resMan);

        public static string rs_RechercherUneValeur => GetRessource(nameof(rs_RechercherUneValeur), _resMan);

        public static string rs_RechercherUneValeurExistante => GetRessource(nameof(rs_RechercherUneValeurExistante), _resMan);

        public static string rs_RechercherUnGroupe => GetRessource(nameof(rs_RechercherUnGroupe), _resMan);

        public static string rs_RechercherUnModele => GetRessource(nameof(rs_RechercherUnModele), _resMan);

        public static string rs_RechercherUnUtilisateur => GetRessource(nameof(rs_RechercherUnUtilisateur), _resMan);

        public static string rs_RechercherUtilisateurDansActiveDirectory => GetRessource(nameof(rs_RechercherUtilisateurDansActiveDirectory), _resMan);

        public static string rs_RechercherUtilisateurDansIdentityProvider => GetRessource(nameof(rs_RechercherUtilisateurDansIdentityProvider), _resMan);

        /// <summary>
        /// rs_Reconnecter and rs_Reconnexion are unrelated identifiers despite the shared stem, so
        /// each reads its own key. Reading one never returns the other's text.
        /// </summary>
        public static string rs_Reconnecter => GetRessource(nameof(rs_Reconnecter), _resMan);

        public static string rs_Reconnexion => GetRessource(nameof(rs_Reconnexion), _resMan);

        public static string rs_ReconnexionDashboardRecherge => GetRessource(nameof(rs_ReconnexionDashboardRecherge), _resMan);

        public static string rs_ReconnexionEnCours => GetRessource(nameof(rs_ReconnexionEnCours), _resMan);

        public static string rs_RecupDonneesSousReports => GetRessource(nameof(rs_RecupDonneesSousReports), _resMan);

        public static string rs_RecuperationCommentaireReport => GetRessource(nameof(rs_RecuperationCommentaireReport), _resMan);

        public static string rs_RecuperationDesChampsTablesImpossible => GetRessource(nameof(rs_RecuperationDesChampsTablesImpossible), _resMan);

        public static string rs_RecuperationDesSourcesDeDonnees => GetRessource(nameof(rs_RecuperationDesSourcesDeDonnees), _resMan);

        public static string rs_RecuperationDonneesFichierEnCours => GetRessource(nameof(rs_RecuperationDonneesFichierEnCours), _resMan);

        public static string rs_RecuperationDonneesSource => GetRessource(nameof(rs_RecuperationDonneesSource), _resMan);

        public static string rs_RecuperationElementsDomaine0Termined => GetRessource(nameof(rs_RecuperationElementsDomaine0Termined), _resMan);

        public static string rs_RecuperationEnCours => GetRessource(nameof(rs_RecuperationEnCours), _resMan);

        public static string rs_RecuperationInformationsADEnCours => GetRessource(nameof(rs_RecuperationInformationsADEnCours), _resMan);

        /// <summary>
        /// The "0Sur1" in this identifier is literal key text. GetRessource receives
        /// "rs_RecuperationInformationsGroupe0Sur1", and this getter takes no arguments, so it
        /// cannot fill in any values.
        /// </summary>
        public static string rs_RecuperationInformationsGroupe0Sur1 => GetRessource(nameof(rs_RecuperationInformationsGroupe0Sur1), _resMan);

        public static string rs_RecuperationInformationsUtilisateur0Sur1 => GetRessource(nameof(rs_RecuperationInformationsUtilisateur0Sur1), _resMan);

        public static string rs_RecuperationLiensModeleSourceEnCours => GetRessource(nameof(rs_RecuperationLiensModeleSourceEnCours), _resMan);

        public static string rs_RecuperationMembresgroupe0 => GetRessource(nameof(rs_RecuperationMembresgroupe0), _resMan);

        public static string rs_RecuperationReport => GetRessource(nameof(rs_RecuperationReport), _resMan);

        public static string rs_RecuperationReportClasseur => GetRessource(nameof(rs_RecuperationReportClasseur), _resMan);

        public static string rs_RecuperationReportsAMaj => GetRessource(nameof(rs_RecuperationReportsAMaj), _resMan);

        public static string rs_RecuperationRSDenCours => GetRessource(nameof(rs_RecuperationRSDenCours), _resMan);

        public static string rs_Recuperer => GetRessource(nameof(rs_Recuperer), _resMan);

        public static string rs_RecupererReportActif => GetRessource(nameof(rs_RecupererReportActif), _resMan);

        public static string rs_RecupererTraductionsChampSource => GetRessource(nameof(rs_RecupererTraductionsChampSource), _resMan);

        /// <summary>
        /// Each property is public, so any code that can see Traduction can read it directly, with
        /// no instance needed. That makes every rename here a change to the public surface of the
        /// class.
        /// </summary>
        public static string rs_RedimensionnementDeLaTabeX => GetRessource(nameof(rs_RedimensionnementDeLaTabeX), _resMan);

        public static string rs_RedimensionnementDesColonnes => GetRessource(nameof(rs_RedimensionnementDesColonnes), _resMan);

        public static string rs_Reduire => GetRessource(nameof(rs_Reduire), _resMan);

        public static string rs_ReduireLeRuban => GetRessource(nameof(rs_ReduireLeRuban), _resMan);

        public static string rs_Reessayer => GetRessource(nameof(rs_Reessayer), _resMan);

        /// <summary>
        /// The RefCirc group below follows the same pattern: one key per property, each taken from
        /// that property's own name.
        /// </summary>
        public static string rs_RefCircMessage => GetRessource(nameof(rs_RefCircMessage), _resMan);

        public static string rs_RefCircNomFonctionAggrege => GetRessource(nameof(rs_RefCircNomFonctionAggrege), _resMan);

        public static string rs_RefCircNomFonctionAnalyse => GetRessource(nameof(rs_RefCircNomFonctionAnalyse), _resMan);

        public static string rs_RefCircNomFonctionChamp => GetRessource(nameof(rs_RefCircNomFonctionChamp), _resMan);

        public static string rs_RefCircNomFonctionIndic => GetRessource(nameof(rs_RefCircNomFonctionIndic), _resMan);

        public static string rs_RefCircNomFonctionNonAggrege => GetRessource(nameof(rs_RefCircNomFonctionNonAggrege), _resMan);

        public static string rs_RefCircNomFonctionRupture => GetRessource(nameof(rs_RefCircNomFonctionRupture), _resMan);

        /// <summary>
        /// The 2 in rs_RefCircUtil2Cumul is part of the key. It and rs_RefCircUtilCumul, further
        /// down, are two separate entries and two separate GetRessource calls.
        /// </summary>
        public static string rs_RefCircUtil2Cumul => GetRessource(nameof(rs_RefCircUtil2Cumul), _resMan);

        public static string rs_RefCircUtil2Difference => GetRessource(nameof(rs_RefCircUtil2Difference), _resMan);

        public static string rs_RefCircUtil2Formule => GetRessource(nameof(rs_RefCircUtil2Formule), _resMan);

        public static string rs_RefCircUtil2Podium => GetRessource(nameof(rs_RefCircUtil2Podium), _resMan);

        public static string rs_RefCircUtil2Pourcentage => GetRessource(nameof(rs_RefCircUtil2Pourcentage), _resMan);

        public static string rs_RefCircUtil2Rang => GetRessource(nameof(rs_RefCircUtil2Rang), _resMan);

        public static string rs_RefCircUtil2Total => GetRessource(nameof(rs_RefCircUtil2Total), _resMan);

        public static string rs_RefCircUtil2Tri => GetRessource(nameof(rs_RefCircUtil2Tri), _resMan);

        public static string rs_RefCircUtil2Variation => GetRessource(nameof(rs_RefCircUtil2Variation), _resMan);

        /// <summary>
        /// These members mirror the Util2 series without the 2. Reading rs_RefCircUtilCumul passes
        /// "rs_RefCircUtilCumul", never the Util2 key.
        /// </summary>
        public static string rs_RefCircUtilCumul => GetRessource(nameof(rs_RefCircUtilCumul), _resMan);

        public static string rs_RefCircUtilDifference => GetRessource(nameof(rs_RefCircUtilDifference), _resMan);

        public static string rs_RefCircUtilFormule => GetRessource(nameof(rs_RefCircUtilFormule), _resMan);

        public static string rs_RefCircUtilPodium => GetRessource(nameof(rs_RefCircUtilPodium), _resMan);

        public static string rs_RefCircUtilPourcentage => GetRessource(nameof(rs_RefCircUtilPourcentage), _resMan);

        public static string rs_RefCircUtilRang => GetRessource(nameof(rs_RefCircUtilRang), _resMan);

        public static string rs_RefCircUtilTotal => GetRessource(nameof(rs_RefCircUtilTotal), _resMan);

        public static string rs_RefCircUtilTri => GetRessource(nameof(rs_RefCircUtilTri), _resMan);

        public static string rs_RefCircUtilVariation => GetRessource(nameof(rs_RefCircUtilVariation), _resMan);

        public static string rs_ReferencerProjetExistant => GetRessource(nameof(rs_ReferencerProjetExistant), _resMan);

        public static string rs_ReferencerServeurDeProjetDansProduitClient => GetRessource(nameof(rs_ReferencerServeurDeProjetDansProduitClient), _resMan);

        public static string rs_ReferencesSupprimeesVoulezVousContinuer => GetRessource(nameof(rs_ReferencesSupprimeesVoulezVousContinuer), _resMan);

        public static string rs_Referentiel => GetRessource(nameof(rs_Referentiel), _resMan);

        public static string rs_RefraichissementDesSourcesDeDonnees => GetRessource(nameof(rs_RefraichissementDesSourcesDeDonnees), _resMan);

        public static string rs_RefreshMessage => GetRessource(nameof(rs_RefreshMessage), _resMan);

        public static string rs_RegenerationDesLiaisons => GetRessource(nameof(rs_RegenerationDesLiaisons), _resMan);

        public static string rs_Regenerer => GetRessource(nameof(rs_Regenerer), _resMan);

        public static string rs_RegenererLiaison => GetRessource(nameof(rs_RegenererLiaison), _resMan);

        /// <summary>
        /// Casing is kept as written: this key is "rs_RegenIDDejaEnCours" with a capital ID, while
        /// the next one is "rs_RegenIdTerminer" with Id. Each getter passes its own spelling.
        /// </summary>
        public static string rs_RegenIDDejaEnCours => GetRessource(nameof(rs_RegenIDDejaEnCours), _resMan);

        public static string rs_RegenIdTerminer => GetRessource(nameof(rs_RegenIdTerminer), _resMan);

        public static string rs_RegenrationEnCours => GetRessource(nameof(rs_RegenrationEnCours), _resMan);

        public static string rs_RegExp => GetRessource(nameof(rs_RegExp), _resMan);

        /// <summary>
        /// Abbreviations such as Tcd and Da are copied into the key as written. This code does not
        /// expand them.
        /// </summary>
        public static string rs_RegleCumulTcdCumulDifferentSiPlusieursDa => GetRessource(nameof(rs_RegleCumulTcdCumulDifferentSiPlusieursDa), _resMan);

        public static string rs_RegleCumulTcdPasRangSurChampCalculed => GetRessource(nameof(rs_RegleCumulTcdPasRangSurChampCalculed), _resMan);

        public static string rs_RegleErreurCarteCommuneDepartement => GetRessource(nameof(rs_RegleErreurCarteCommuneDepartement), _resMan);

        public static string rs_ReglePresenceUtilisateurAdmin => GetRessource(nameof(rs_ReglePresenceUtilisateurAdmin), _resMan);

        public static string rs_RegleRangTcdCalculDifferentSiPlusieursDa => GetRessource(nameof(rs_RegleRangTcdCalculDifferentSiPlusieursDa), _resMan);

        public static string rs_RegleRangTcdPasRangSurChampCalculed => GetRessource(nameof(rs_RegleRangTcdPasRangSurChampCalculed), _resMan);

        /// <summary>
        /// rs_Regrouped is a prefix of rs_RegroupedEnCascade, but nameof passes each whole name.
        /// Which entry is returned depends on the full key, not on a shared start.
        /// </summary>
        public static string rs_Regrouped => GetRessource(nameof(rs_Regrouped), _resMan);

        public static string rs_RegroupedEnCascade => GetRessource(nameof(rs_RegroupedEnCascade), _resMan);

        public static string rs_Regroupement => GetRessource(nameof(rs_Regroupement), _resMan);

        /// <summary>
        /// Reading this property only fetches a string. It does not reset anything itself, whatever
        /// the key names.
        /// </summary>
        public static string rs_ReinitialisationTableETLVVContinuer => GetRessource(nameof(rs_ReinitialisationTableETLVVContinuer), _resMan);

        public static string rs_Reinitialiser => GetRessource(nameof(rs_Reinitialiser), _resMan);

        public static string rs_ReinitialiserLaRequete => GetRessource(nameof(rs_ReinitialiserLaRequete), _resMan);

        public static string rs_ReinitialiserLaTableDW => GetRessource(nameof(rs_ReinitialiserLaTableDW), _resMan);

        public static string rs_ReinitialiserLe => GetRessource(nameof(rs_ReinitialiserLe), _resMan);

        public static string rs_ReinitialiserLeFormat => GetRessource(nameof(rs_ReinitialiserLeFormat), _resMan);

        public static string rs_ReinitialiserModificationsDeLaPalette => GetRessource(nameof(rs_ReinitialiserModificationsDeLaPalette), _resMan);

        public static string rs_ReinitialiserNomSource => GetRessource(nameof(rs_ReinitialiserNomSource), _resMan);

        public static string rs_ReinitialiserSelection => GetRessource(nameof(rs_ReinitialiserSelection), _resMan);

        public static string rs_ReinitialiserTableETL => GetRessource(nameof(rs_ReinitialiserTableETL), _resMan);

        public static string rs_ReinitialiserTriFixerHierarchique => GetRessource(nameof(rs_ReinitialiserTriFixerHierarchique), _resMan);

        /// <summary>
        /// rs_RememberMe and rs_RetenirMotDePasse, above, are separate identifiers, so they look up
        /// separate keys even if their stored texts turn out alike.
        /// </summary>
        public static string rs_RememberMe => GetRessource(nameof(rs_RememberMe), _resMan);

        public static string rs_RemoveDiffusionToProgrammation => GetRessource(nameof(rs_RemoveDiffusionToProgrammation), _resMan);

        public static string rs_RemplacementDuChamp0Vers1 => GetRessource(nameof(rs_RemplacementDuChamp0Vers1), _resMan);

        public static string rs_RemplacementSousReport => GetRessource(nameof(rs_RemplacementSousReport), _resMan);

        public static string rs_Remplacer => GetRessource(nameof(rs_Remplacer), _resMan);

        public static string rs_RemplacerChampGraphiqueWaterfall => GetRessource(nameof(rs_RemplacerChampGraphiqueWaterfall), _resMan);

        public static string rs_RemplacerLeReportCompletement => GetRessource(nameof(rs_RemplacerLeReportCompletement), _resMan);

        public static string rs_RemplacerLeSousReport => GetRessource(nameof(rs_RemplacerLeSousReport), _resMan);

        public static string rs_RemplacerNomSQLPar => GetRessource(nameof(rs_RemplacerNomSQLPar), _resMan);

        public static string rs_RemplacerPar => GetRessource(nameof(rs_RemplacerPar), _resMan);

        public static string rs_RemplacerValeursExistantes => GetRessource(nameof(rs_RemplacerValeursExistantes), _resMan);

        public static string rs_RemplacerVidesParZeros => GetRessource(nameof(rs_RemplacerVidesParZeros), _resMan);

        public static string rs_RemplacerVotreTenantID => GetRessource(nameof(rs_RemplacerVotreTenantID), _resMan);

        /// <summary>
        /// The key keeps both the repeated X and the underscore: "rs_RemplacerXParX_X". This getter
        /// formats nothing.
        /// </summary>
        public static string rs_RemplacerXParX_X => GetRessource(nameof(rs_RemplacerXParX_X), _resMan);

        public static string rs_RemplacerZerosParVides => GetRessource(nameof(rs_RemplacerZerosParVides), _resMan);

        /// <summary>
        /// The Remplissage series below works like the rest: the name goes in, and the result of
        /// GetRessource comes back unchanged.
        /// </summary>
        public static string rs_Remplissage => GetRessource(nameof(rs_Remplissage), _resMan);

        public static string rs_RemplissageCellule => GetRessource(nameof(rs_RemplissageCellule), _resMan);

        public static string rs_RemplissageDeuxPoints => GetRessource(nameof(rs_RemplissageDeuxPoints), _resMan);

        public static string rs_RemplissageJauneTexteJauneFonce => GetRessource(nameof(rs_RemplissageJauneTexteJauneFonce), _resMan);

        public static string rs_RemplissageRougeClair => GetRessource(nameof(rs_RemplissageRougeClair), _resMan);

        public static string rs_RemplissageRougeClairTexteRougeFonce => GetRessource(nameof(rs_RemplissageRougeClairTexteRougeFonce), _resMan);

        public static string rs_RemplissageVertTexteVertFonce => GetRessource(nameof(rs_RemplissageVertTexteVertFonce), _resMan);

        public static string rs_RendreChampObsolete => GetRessource(nameof(rs_RendreChampObsolete), _resMan);

        public static string rs_RendreModelObsolete => GetRessource(nameof(rs_RendreModelObsolete), _resMan);

        public static string rs_RendreObsolete => GetRessource(nameof(rs_RendreObsolete), _resMan);

        /// <summary>
        /// Per call, work is constant: building the key costs nothing at run time, since nameof is
        /// resolved at compile time. All remaining cost is in GetRessource.
        /// </summary>
        public static string rs_RenommageDeLaConnexionX => GetRessource(nameof(rs_RenommageDeLaConnexionX), _resMan);

        public static string rs_RenommageDossierPublie => GetRessource(nameof(rs_RenommageDossierPublie), _resMan);

        public static string rs_RenommageDuChamp => GetRessource(nameof(rs_RenommageDuChamp), _resMan);

        public static string rs_RenommageDuChampX => GetRessource(nameof(rs_RenommageDuChampX), _resMan);

        public static string rs_RenommageDuChampXenY => GetRessource(nameof(rs_RenommageDuChampXenY), _resMan);

        public static string rs_RenommageDuDossierX => GetRessource(nameof(rs_RenommageDuDossierX), _resMan);

        public static string rs_RenommageDuDossierXenY => GetRessource(nameof(rs_RenommageDuDossierXenY), _resMan);

        public static string rs_RenommageDuModeleX => GetRessource(nameof(rs_RenommageDuModeleX), _resMan);

        /// <summary>
        /// Like the 0Sur1 names, the "0En1" here is literal key text, and nothing in this getter
        /// fills in values.
        /// </summary>
        public static string rs_RenommageDuReport0En1 => GetRessource(nameof(rs_RenommageDuReport0En1), _resMan);

        public static string rs_RenommageDuReportX => GetRessource(nameof(rs_RenommageDuReportX), _resMan);

        public static string rs_RenommagePageX => GetRessource(nameof(rs_RenommagePageX), _resMan);

        public static string rs_RenommageTable => GetRessource(nameof(rs_RenommageTable), _resMan);

        public static string rs_RenommageTableDW => GetRessource(nameof(rs_RenommageTableDW), _resMan);

        public static string rs_Renommer => GetRessource(nameof(rs_Renommer), _resMan);

        public static string rs_RenommerChamp => GetRessource(nameof(rs_RenommerChamp), _resMan);

        public static string rs_RenommerChampCalculed => GetRessource(nameof(rs_RenommerChampCalculed), _resMan);

        public static string rs_RenommerColonne => GetRessource(nameof(rs_RenommerColonne), _resMan);

        public static string rs_RenommerFichierExistant => GetRessource(nameof(rs_RenommerFichierExistant), _resMan);

        public static string rs_RenommerLaTable => GetRessource(nameof(rs_RenommerLaTable), _resMan);

        public static string rs_RenommerLaValeur => GetRessource(nameof(rs_RenommerLaValeur), _resMan);

        public static string rs_RenommerLeChamp => GetRessource(nameof(rs_RenommerLeChamp), _resMan);

        public static string rs_RenommerLiaison => GetRessource(nameof(rs_RenommerLiaison), _resMan);

        public static string rs_RenommerSousReport => GetRessource(nameof(rs_RenommerSousReport), _resMan);

        public static string rs_RenommerTableX => GetRessource(nameof(rs_RenommerTableX), _resMan);

        public static string rs_RenommerXenY => GetRessource(nameof(rs_RenommerXenY), _resMan);

        /// <summary>
        /// rs_RenommmerXEnY differs from rs_RenommerXenY above by a third m and an uppercase E.
        /// Because nameof keeps exact spelling, these are two keys, and editing either stored entry
        /// leaves the other unchanged.
        /// </summary>
        public static string rs_RenommmerXEnY => GetRessource(nameof(rs_RenommmerXEnY), _resMan);

        public static string rs_RenvoiALaLigneAuto => GetRessource(nameof(rs_RenvoiALaLigneAuto), _resMan);

        public static string rs_RepartitionSeuils => GetRessource(nameof(rs_RepartitionSeuils), _resMan);

        public static string rs_RepertoireSourcePasTrouve => GetRessource(nameof(rs_RepertoireSourcePasTrouve), _resMan);

        public static string rs_Repeter => GetRessource(nameof(rs_Repeter), _resMan);

        public static string rs_RepeterTousLes => GetRessource(nameof(rs_RepeterTousLes), _resMan);

        public static string rs_RepeterToutesLes => GetRessource(nameof(rs_RepeterToutesLes), _resMan);

        /// <summary>
        /// rs_RepetitionHorz, rs_RepetitionHorzEtVert and rs_RepetitionVert each make their own
        /// call. Reading the combined one does not merge the other two.
        /// </summary>
        public static string rs_RepetitionHorz => GetRessource(nameof(rs_RepetitionHorz), _resMan);

        public static string rs_RepetitionHorzEtVert => GetRessource(nameof(rs_RepetitionHorzEtVert), _resMan);

        public static string rs_RepetitionVert => GetRessource(nameof(rs_RepetitionVert), _resMan);

        /// <summary>
        /// rs_Report is the shortest of many rs_Report* names and looks up only the key
        /// "rs_Report". The longer names that start the same way are unrelated keys.
        /// </summary>
        public static string rs_Report => GetRessource(nameof(rs_Report), _resMan);

        public static string rs_ReportActifIdentiqueReportEnCoursAjouterToutDeMeme => GetRessource(nameof(rs_ReportActifIdentiqueReportEnCoursAjouterToutDeMeme), _resMan);

        public static string rs_ReportAnnuleParX => GetRessource(nameof(rs_ReportAnnuleParX), _resMan);

        public static string rs_ReportCamembertUnChampIndicateurVisible => GetRessource(nameof(rs_ReportCamembertUnChampIndicateurVisible), _resMan);

        public static string rs_ReportCarteUnChampChoropletheVisible => GetRessource(nameof(rs_ReportCarteUnChampChoropletheVisible), _resMan);

        public static string rs_ReportClasseur0NonCharge => GetRessource(nameof(rs_ReportClasseur0NonCharge), _resMan);

        public static string rs_ReportComporteChampsInvalide => GetRessource(nameof(rs_ReportComporteChampsInvalide), _resMan);

        /// <summary>
        /// The 0 here is kept as text in the key "rs_ReportContient0Elem". The getter returns the
        /// stored string without placing any count into it.
        /// </summary>
        public static string rs_ReportContient0Elem => GetRessource(nameof(rs_ReportContient0Elem), _resMan);

        public static string rs_ReportContient0ElementsObsoletesRemplacer => GetRessource(nameof(rs_ReportContient0ElementsObsoletesRemplacer), _resMan);

        public static string rs_ReportContientElementsObsoletes => GetRessource(nameof(rs_ReportContientElementsObsoletes), _resMan);

        public static string rs_ReportContientUnElementObsoleteRemplacer => GetRessource(nameof(rs_ReportContientUnElementObsoleteRemplacer), _resMan);

        public static string rs_ReportDetails => GetRessource(nameof(rs_ReportDetails), _resMan);

        public static string rs_ReportFinal => GetRessource(nameof(rs_ReportFinal), _resMan);

        public static string rs_ReportFinalInvalide => GetRessource(nameof(rs_ReportFinalInvalide), _resMan);

        public static string rs_ReportGraphiqueChampSerieVisibleDernierePosition => GetRessource(nameof(rs_ReportGraphiqueChampSerieVisibleDernierePosition), _resMan);

        public static string rs_ReportGraphiqueDernierChampAbscisseVisible => GetRessource(nameof(rs_ReportGraphiqueDernierChampAbscisseVisible), _resMan);

        /// <summary>
        /// This last member follows the same pattern as all the rest. A maintainer adding more
        /// strings can append them anywhere in the class body, since position does not affect
        /// lookup.
        /// </summary>
        public static string rs_ReportGraphiqueUnChampSerieVisible => GetRessource(nameof(rs_ReportGraphiqueUnChampSerieVisible), _resMan);
    }
}
