/*
 * Exposes a long run of read-only static string properties. Each property produces its text on
 * demand by passing an integer constant to StateHolder.iih, calling ResourceStrings.iir(), and
 * handing both results to GetRessource. Every property has the same call shape, and only the name
 * and the integer constant change from one to the next. Nothing is stored: no field is declared,
 * so every read repeats all three calls and returns whatever GetRessource gives back at that
 * moment. The properties share no state within this code, and they impose no call order beyond
 * anything the called methods require.
 */
namespace MyTranslation.FW
{
	/// <summary>
	/// Classe que vous utiliserez pour récupéer les traductions.
	/// Toutes les méthodes et propriétés sont statiques.
	/// </summary>
	public static partial class Traduction
	{
		#region ...

		/// <summary>
		/// Reading this property calls StateHolder.iih(-2146984042) first and ResourceStrings.iir()
		/// second, because C# evaluates arguments left to right. It then passes both results to
		/// GetRessource and returns that result unchanged. The getter is expression-bodied and has
		/// no backing field, so a second read runs the same three calls again rather than reusing
		/// the first string. A caller that needs one stable value for a whole operation should keep
		/// it in a local.
		/// </summary>
		public static string rs_LaVisualisationValeursChampsConnexionPasEncoreGeree => GetRessource(StateHolder.iih(-2146984042),ResourceStrings.iir());

		/// <summary>
		/// No formatting happens in these getters. They take no arguments and apply none to the
		/// string they return. Any value a message needs inserted must therefore be supplied by the
		/// caller after the read, for example through string.Format. The name gives no guarantee of
		/// how many slots the returned text holds.
		/// </summary>
		public static string rs_LaZoneXDeSourceExistePlus => GetRessource(StateHolder.iih(-2146983979),ResourceStrings.iir());

		/// <summary>
		/// If StateHolder.iih throws, ResourceStrings.iir() and GetRessource are never reached. If
		/// iir throws, GetRessource is skipped. In both cases the exception surfaces directly from
		/// the property read, because nothing here catches it.
		/// </summary>
		public static string rs_LaZoneXExistePasDansClasseur => GetRessource(StateHolder.iih(-2146983946),ResourceStrings.iir());

		/// <summary>
		/// rs_Le and rs_LeCamelCase differ only in their constants, -2146984164 against
		/// -2146984160. No code derives one string from the other, so changing one literal affects
		/// only its own property.
		/// </summary>
		public static string rs_Le => GetRessource(StateHolder.iih(-2146984164),ResourceStrings.iir());

		public static string rs_LeCamelCase => GetRessource(StateHolder.iih(-2146984160),ResourceStrings.iir());

		/// <summary>
		/// Changing the integer literal makes the property return different text, and every caller
		/// still compiles unchanged. A wrong constant therefore shows up only at run time, as wrong
		/// text, never as a build error.
		/// </summary>
		public static string rs_LeChamp0AUneErreurDeFormule => GetRessource(StateHolder.iih(-2146984129),ResourceStrings.iir());

		public static string rs_LeChamp0DuFiltreXPasEteRetrouve => GetRessource(StateHolder.iih(-2146984102),ResourceStrings.iir());

		/// <summary>
		/// No null check is made on either intermediate result. Whatever StateHolder.iih or
		/// ResourceStrings.iir() returns, null included, is passed as it is to GetRessource, and
		/// that method's handling decides the outcome.
		/// </summary>
		public static string rs_LeChampSourceChampXPasEteRetrouve => GetRessource(StateHolder.iih(-2146984819),ResourceStrings.iir());

		public static string rs_LeChampUtilisDansPlageControleDonneesExistePlus => GetRessource(StateHolder.iih(-2146984778),ResourceStrings.iir());

		public static string rs_LeChampUtilisDansPlageControleDonneesMauvaisType => GetRessource(StateHolder.iih(-2146984727),ResourceStrings.iir());

		/// <summary>
		/// Each of these names is a public static member reached as Traduction.rs_..., so renaming
		/// one breaks every caller at compile time. Long names like this one are used exactly as
		/// written.
		/// </summary>
		public static string rs_LeChampXCalculeTableurDoitUtiliserqueChampsYTrouveAmont => GetRessource(StateHolder.iih(-2146984925),ResourceStrings.iir());

		public static string rs_LeChampXDansGroupeLocalisationY => GetRessource(StateHolder.iih(-2146984862),ResourceStrings.iir());

		public static string rs_LeChampXDoitAccompagnerTypeY => GetRessource(StateHolder.iih(-2146984555),ResourceStrings.iir());

		public static string rs_LeChampXPasCalculable => GetRessource(StateHolder.iih(-2146984525),ResourceStrings.iir());

		/// <summary>
		/// This singular property and rs_LesChampsXPasCompatiblentAvecMR further down use separate
		/// constants, -2146984496 and -2146989025. The plural text is not built from the singular
		/// one, so each must be chosen explicitly.
		/// </summary>
		public static string rs_LeChampXPasCompatibleAvecMR => GetRessource(StateHolder.iih(-2146984496),ResourceStrings.iir());

		public static string rs_LeChampXPasRetrouveDansModeleY => GetRessource(StateHolder.iih(-2146984449),ResourceStrings.iir());

		public static string rs_LeChampXPeutPasUtiliserChampAgregeCalculeTelbeZa => GetRessource(StateHolder.iih(-2146984665),ResourceStrings.iir());

		public static string rs_LeCheminAncienFichierDoitPasEtreVide => GetRessource(StateHolder.iih(-2146984616),ResourceStrings.iir());

		/// <summary>
		/// rs_LeCheminDestinationPasValide and rs_LeCheminDestinationPasValideX are independent.
		/// Their constants are -2146985330 and -2146985292, and neither getter calls the other, so
		/// a caller picks between them by name.
		/// </summary>
		public static string rs_LeCheminDestinationPasValide => GetRessource(StateHolder.iih(-2146985330),ResourceStrings.iir());

		public static string rs_LeCheminDestinationPasValideX => GetRessource(StateHolder.iih(-2146985292),ResourceStrings.iir());

		public static string rs_LeCheminFichierDestDoitPasEtreVide => GetRessource(StateHolder.iih(-2146985251),ResourceStrings.iir());

		public static string rs_LeCheminFichierSourcePasValide => GetRessource(StateHolder.iih(-2146985471),ResourceStrings.iir());

		public static string rs_LeCheminVersLeCenterNesPasConfigurerDemanderAVotreAdmin => GetRessource(StateHolder.iih(-2146985431),ResourceStrings.iir());

		public static string rs_LeCheminXEstInvalideNomEmplacementFichier => GetRessource(StateHolder.iih(-2146985368),ResourceStrings.iir());

		public static string rs_LeCheminXEstInvalideSlashAntiSlash => GetRessource(StateHolder.iih(-2146985051),ResourceStrings.iir());

		/// <summary>
		/// The getters declare and touch no field. Concurrent reads from several threads share
		/// nothing in these lines, so any shared state involved lives in StateHolder.iih,
		/// ResourceStrings.iir or GetRessource.
		/// </summary>
		public static string rs_LeClasseurMetTropTempsOuvrir => GetRessource(StateHolder.iih(-2146985015),ResourceStrings.iir());

		public static string rs_LeCommentaireNestPasRetrouveVeuillezRelancer => GetRessource(StateHolder.iih(-2146984969),ResourceStrings.iir());

		public static string rs_LeComposantDevraitEtrePresentDansListeContenant => GetRessource(StateHolder.iih(-2146985171),ResourceStrings.iir());

		public static string rs_LeCompteOneDrivePasRetrouve => GetRessource(StateHolder.iih(-2146985116),ResourceStrings.iir());

		public static string rs_LeComptePasConnecteIdP => GetRessource(StateHolder.iih(-2146985853),ResourceStrings.iir());

		public static string rs_LeComptePasRetrouve => GetRessource(StateHolder.iih(-2146985821),ResourceStrings.iir());

		public static string rs_LeConnexionAvecLeServeurXaEtePerdu => GetRessource(StateHolder.iih(-2146985786),ResourceStrings.iir());

		public static string rs_LeCritereSelectionDefiniDansFiltresModele => GetRessource(StateHolder.iih(-2146985750),ResourceStrings.iir());

		/// <summary>
		/// rs_Lecteur and rs_Lecteurs each make their own call, with constants -2146985945 and
		/// -2146985930. No pluralising logic exists here, so the right form is chosen by picking
		/// the property.
		/// </summary>
		public static string rs_Lecteur => GetRessource(StateHolder.iih(-2146985945),ResourceStrings.iir());

		public static string rs_Lecteurs => GetRessource(StateHolder.iih(-2146985930),ResourceStrings.iir());

		public static string rs_Lecture => GetRessource(StateHolder.iih(-2146985920),ResourceStrings.iir());

		/// <summary>
		/// The dashboard variant here and rs_LeModeleXEteRechargCarVientEtreModifieY further down
		/// have parallel names but separate constants, -2146985901 and -2146987383. Editing one
		/// leaves the other untouched.
		/// </summary>
		public static string rs_LeDashboardXEteRechargCarVientEtreModifieY => GetRessource(StateHolder.iih(-2146985901),ResourceStrings.iir());

		public static string rs_LeDashboardXpasRetrouve => GetRessource(StateHolder.iih(-2146985585),ResourceStrings.iir());

		public static string rs_LeDeplacementDuChampXDesactiveraLesRegroupements => GetRessource(StateHolder.iih(-2146985554),ResourceStrings.iir());

		public static string rs_LeDernierChampNonAgregePeutPasAvoirSousTotal => GetRessource(StateHolder.iih(-2146985504),ResourceStrings.iir());

		public static string rs_LeDossierContenantParametrageDuProjetConserve => GetRessource(StateHolder.iih(-2146985698),ResourceStrings.iir());

		public static string rs_LeDossierEstPasAccessible => GetRessource(StateHolder.iih(-2146985641),ResourceStrings.iir());

		/// <summary>
		/// rs_LeFichierImporteCorrecpondModeleFichier and rs_LeFichierImporteCorrecpondProjet
		/// differ only by their name suffix and by their constants, -2146985616 and -2146986333.
		/// Callers must spell the identifiers exactly as declared.
		/// </summary>
		public static string rs_LeFichierImporteCorrecpondModeleFichier => GetRessource(StateHolder.iih(-2146985616),ResourceStrings.iir());

		public static string rs_LeFichierImporteCorrecpondProjet => GetRessource(StateHolder.iih(-2146986333),ResourceStrings.iir());

		public static string rs_LeFichierSourceEstPasPresentSurServeur => GetRessource(StateHolder.iih(-2146986283),ResourceStrings.iir());

		public static string rs_LeFichierSourceXEnregistreDansDossierDataMySystem => GetRessource(StateHolder.iih(-2146986491),ResourceStrings.iir());

		public static string rs_LeFichierXEstDejaDiffuse => GetRessource(StateHolder.iih(-2146986434),ResourceStrings.iir());

		public static string rs_LeFichierXEstPasUnFichierExportCorrect => GetRessource(StateHolder.iih(-2146986408),ResourceStrings.iir());

		public static string rs_LeFichierXNExistePas => GetRessource(StateHolder.iih(-2146986104),ResourceStrings.iir());

		/// <summary>
		/// This property and the five that follow it, through rs_LegendeEnBas, form a group of six.
		/// Each has its own constant and takes no parameter, so choosing the text for a given
		/// position means reading a different property, not passing a value.
		/// </summary>
		public static string rs_Legende => GetRessource(StateHolder.iih(-2146986066),ResourceStrings.iir());

		public static string rs_LegendeADroite => GetRessource(StateHolder.iih(-2146986055),ResourceStrings.iir());

		public static string rs_LegendeAGauche => GetRessource(StateHolder.iih(-2146986031),ResourceStrings.iir());

		public static string rs_LegendeAucune => GetRessource(StateHolder.iih(-2146986007),ResourceStrings.iir());

		public static string rs_LegendeAuDessus => GetRessource(StateHolder.iih(-2146986234),ResourceStrings.iir());

		public static string rs_LegendeEnBas => GetRessource(StateHolder.iih(-2146986215),ResourceStrings.iir());

		public static string rs_LeGroupeXNeContientAucunUtilisateurAffecteParChangement => GetRessource(StateHolder.iih(-2146986185),ResourceStrings.iir());

		public static string rs_LeLancementProgrammationXAuraLieu => GetRessource(StateHolder.iih(-2146986122),ResourceStrings.iir());

		public static string rs_LeLesUtilisateursNePeuventPasEtreAjouterAvecUnLoginSansLicence => GetRessource(StateHolder.iih(-2146986853),ResourceStrings.iir());

		/// <summary>
		/// rs_LeLogin and rs_LeLoginNePeutPasEtreVide are separate reads with constants -2146986781
		/// and -2146986766. The longer string is not composed from the shorter one.
		/// </summary>
		public static string rs_LeLogin => GetRessource(StateHolder.iih(-2146986781),ResourceStrings.iir());

		public static string rs_LeLoginNePeutPasEtreVide => GetRessource(StateHolder.iih(-2146986766),ResourceStrings.iir());

		public static string rs_LeLoginXEstDejaUtiliseParUnAutreUtilisateur => GetRessource(StateHolder.iih(-2146986980),ResourceStrings.iir());

		/// <summary>
		/// Members are laid out in case-insensitive order of their names. That is why rs_LEmail
		/// follows rs_LeLoginXEstDejaUtiliseParUnAutreUtilisateur, and why
		/// rs_LEnvoiFichiersCommenceraXPrendraFinY follows rs_LeNomXEstDejaUtiliseParUnAutreGroupe.
		/// A new member can be slotted in by the same rule.
		/// </summary>
		public static string rs_LEmail => GetRessource(StateHolder.iih(-2146986933),ResourceStrings.iir());

		public static string rs_LEmailNePeutPasEtreVide => GetRessource(StateHolder.iih(-2146986917),ResourceStrings.iir());

		public static string rs_LEmailSiErreurPeutPasEtreModifieCarUtiliseX => GetRessource(StateHolder.iih(-2146986886),ResourceStrings.iir());

		public static string rs_LeModeleEstPasAccessible => GetRessource(StateHolder.iih(-2146986575),ResourceStrings.iir());

		public static string rs_LeModeleUtilisDansPlageControleDonneesExistePlus => GetRessource(StateHolder.iih(-2146986541),ResourceStrings.iir());

		public static string rs_LeModeleXEstEnLectureSeulVousAvezDroitsLesModelesYY => GetRessource(StateHolder.iih(-2146986731),ResourceStrings.iir());

		public static string rs_LeModeleXEstLectureSeulCarVousPasDroitsEritureModeleY => GetRessource(StateHolder.iih(-2146986680),ResourceStrings.iir());

		public static string rs_LeModeleXEteRechargCarVientEtreModifieY => GetRessource(StateHolder.iih(-2146987383),ResourceStrings.iir());

		public static string rs_LeModeleXPasEteTrouveLeLienSeraSupprimeListeDesModelesRecents => GetRessource(StateHolder.iih(-2146987336),ResourceStrings.iir());

		public static string rs_LeModeleXPeutPasEtreModifieCarUtiliseParYMaisPeutEtreUtilise => GetRessource(StateHolder.iih(-2146987519),ResourceStrings.iir());

		/// <summary>
		/// This identifier contains an accented letter, which C# permits. It is therefore a
		/// distinct name from the unaccented rs_LeModeleX... properties around it, and callers must
		/// type the accent to reach it.
		/// </summary>
		public static string rs_LeModèleXPeutPasEtreModifieCarUtiliseY => GetRessource(StateHolder.iih(-2146987441),ResourceStrings.iir());

		public static string rs_LeMotDePasseEteModifie => GetRessource(StateHolder.iih(-2146987393),ResourceStrings.iir());

		public static string rs_LeMotDePasseNePeutPasEtreVide => GetRessource(StateHolder.iih(-2146987105),ResourceStrings.iir());

		public static string rs_LeMotEstDejaPresentDansLeGlossaire => GetRessource(StateHolder.iih(-2146987068),ResourceStrings.iir());

		public static string rs_LeMotEstVide => GetRessource(StateHolder.iih(-2146987032),ResourceStrings.iir());

		public static string rs_LeMotNAPasDeDescription => GetRessource(StateHolder.iih(-2146987258),ResourceStrings.iir());

		public static string rs_LeNombreDeLicencesDisponibleEstInsuffisant => GetRessource(StateHolder.iih(-2146987231),ResourceStrings.iir());

		/// <summary>
		/// rs_LeNomIndexDeXNeDoitPasDepasserYCarac and rs_LeNomSQLDeXNeDoitPasDepasserYCarac carry
		/// no length value in code. Any limit shown to the user must be supplied by the caller,
		/// since the getters return text only.
		/// </summary>
		public static string rs_LeNomIndexDeXNeDoitPasDepasserYCarac => GetRessource(StateHolder.iih(-2146987171),ResourceStrings.iir());

		public static string rs_LeNomNePeutPasEtreVide => GetRessource(StateHolder.iih(-2146987901),ResourceStrings.iir());

		public static string rs_LeNomSQLDeXNeDoitPasDepasserYCarac => GetRessource(StateHolder.iih(-2146987869),ResourceStrings.iir());

		public static string rs_LeNomSQLNeDoitPasEtreVide => GetRessource(StateHolder.iih(-2146987817),ResourceStrings.iir());

		public static string rs_LeNomSQLTableEstDejaUtilise => GetRessource(StateHolder.iih(-2146987792),ResourceStrings.iir());

		public static string rs_LeNomTableNeDoitPasDepasserXCarac => GetRessource(StateHolder.iih(-2146988001),ResourceStrings.iir());

		public static string rs_LeNomXDevraitEtreUnique => GetRessource(StateHolder.iih(-2146987968),ResourceStrings.iir());

		public static string rs_LeNomXEstDejaUtiliseParUnAutreGroupe => GetRessource(StateHolder.iih(-2146987933),ResourceStrings.iir());

		public static string rs_LEnvoiFichiersCommenceraXPrendraFinY => GetRessource(StateHolder.iih(-2146987631),ResourceStrings.iir());

		public static string rs_LeParametreXDoitEtreRenseigne => GetRessource(StateHolder.iih(-2146987577),ResourceStrings.iir());

		public static string rs_LePartageNEstDisponibleQueSurProjetsTCPIP => GetRessource(StateHolder.iih(-2146987540),ResourceStrings.iir());

		public static string rs_LePortDoitEtreRenseigned => GetRessource(StateHolder.iih(-2146987751),ResourceStrings.iir());

		public static string rs_LePortUtiliserParAutreService => GetRessource(StateHolder.iih(-2146987717),ResourceStrings.iir());

		public static string rs_LePrenomNePeutPasEtreVide => GetRessource(StateHolder.iih(-2146987680),ResourceStrings.iir());

		public static string rs_LeProcessusNaPasDemarer => GetRessource(StateHolder.iih(-2146988403),ResourceStrings.iir());

		public static string rs_LeProduitNePeutPasLireLeCommentaire => GetRessource(StateHolder.iih(-2146988372),ResourceStrings.iir());

		public static string rs_LeProjetNeProposePasDeLangue => GetRessource(StateHolder.iih(-2146988333),ResourceStrings.iir());

		public static string rs_LeProjetPasEnregistrerVoulezVousEnregistrer => GetRessource(StateHolder.iih(-2146988295),ResourceStrings.iir());

		public static string rs_LeProjetSurLequelVousTravaillezAEteModifie => GetRessource(StateHolder.iih(-2146988492),ResourceStrings.iir());

		public static string rs_LeProjetXEstCourUtilisationParY => GetRessource(StateHolder.iih(-2146988448),ResourceStrings.iir());

		public static string rs_LeProjetXPasCompte => GetRessource(StateHolder.iih(-2146988149),ResourceStrings.iir());

		public static string rs_LeProjetXPasRetourve => GetRessource(StateHolder.iih(-2146988113),ResourceStrings.iir());

		public static string rs_LeReportAOuvrirAppartientAUnAutreProjet => GetRessource(StateHolder.iih(-2146988083),ResourceStrings.iir());

		public static string rs_LeReportSeBaseSurUneSourceLocaleCEstIncompatiblePage => GetRessource(StateHolder.iih(-2146988036),ResourceStrings.iir());

		public static string rs_LesAlertesAffichentQueSuLigneColonneOptionFusionnerCellules => GetRessource(StateHolder.iih(-2146988238),ResourceStrings.iir());

		public static string rs_LesAutresReportsVontEtreSupprimes => GetRessource(StateHolder.iih(-2146988167),ResourceStrings.iir());

		public static string rs_LesChampsSelectionnesSerontMAJDansTousModelesProjet => GetRessource(StateHolder.iih(-2146988894),ResourceStrings.iir());

		public static string rs_LesChampsSuivantsFormentReferenceCirculaireX => GetRessource(StateHolder.iih(-2146988831),ResourceStrings.iir());

		public static string rs_LesChampsXPasCompatiblentAvecMR => GetRessource(StateHolder.iih(-2146989025),ResourceStrings.iir());

		public static string rs_LesChampsXSontCalculablent => GetRessource(StateHolder.iih(-2146988986),ResourceStrings.iir());

		public static string rs_LesDonneesOntBienEteExportedDansPpt => GetRessource(StateHolder.iih(-2146988958),ResourceStrings.iir());

		public static string rs_LeServeurLicenceNa => GetRessource(StateHolder.iih(-2146988655),ResourceStrings.iir());

		public static string rs_LeServeurNePeuxPasEtreVide => GetRessource(StateHolder.iih(-2146988619),ResourceStrings.iir());

		public static string rs_LeServeursFTPOntEteMdifiesParX => GetRessource(StateHolder.iih(-2146988591),ResourceStrings.iir());

		public static string rs_LeServeurSMTPEstConfiguredPourCeProjet => GetRessource(StateHolder.iih(-2146988551),ResourceStrings.iir());

		public static string rs_LeServeurSMTPEstPasRenseigne => GetRessource(StateHolder.iih(-2146988759),ResourceStrings.iir());

		public static string rs_LeServeurSMTPEstPasRenseigneEnvoiMailImpossible => GetRessource(StateHolder.iih(-2146988713),ResourceStrings.iir());

		public static string rs_LeServeursOneDriveOntEteMdifiesParX => GetRessource(StateHolder.iih(-2146989426),ResourceStrings.iir());

		public static string rs_LeServeurSortantRequiertAuthentification => GetRessource(StateHolder.iih(-2146989379),ResourceStrings.iir());

		public static string rs_LeServiceDoitEtreRedemarrerPourQueModificationSoitPriseEnCompte => GetRessource(StateHolder.iih(-2146989329),ResourceStrings.iir());

		public static string rs_LeServiceEstPasCorrectementLanceMerciRedemarrer => GetRessource(StateHolder.iih(-2146989514),ResourceStrings.iir());

		public static string rs_LeServiceLlancerTesterConnexionServeurSecondaire => GetRessource(StateHolder.iih(-2146989463),ResourceStrings.iir());

		public static string rs_LeServiceNEstPasLance => GetRessource(StateHolder.iih(-2146989149),ResourceStrings.iir());

		public static string rs_LesFormulesXetYneSontPasCompatibles => GetRessource(StateHolder.iih(-2146989120),ResourceStrings.iir());

		public static string rs_LesIndexesDuModele0SontDejaAJour => GetRessource(StateHolder.iih(-2146989065),ResourceStrings.iir());

		/// <summary>
		/// Three properties, for the blocked, unblocked and deleted outcomes, use constants
		/// -2146989287, -2146989244 and -2146989203. Nothing here selects among them by state, so
		/// the calling code must read the one matching what actually happened.
		/// </summary>
		public static string rs_LesLicencesOntBienEteBloque => GetRessource(StateHolder.iih(-2146989287),ResourceStrings.iir());

		public static string rs_LesLicencesOntBienEteDebloque => GetRessource(StateHolder.iih(-2146989244),ResourceStrings.iir());

		public static string rs_LesLicencesOntBienEteSupprime => GetRessource(StateHolder.iih(-2146989203),ResourceStrings.iir());

		public static string rs_LesLicencesOntPasDesactiveesCertainesClesSontIntrouvables => GetRessource(StateHolder.iih(-2146989942),ResourceStrings.iir());

		public static string rs_LesParametresDuX => GetRessource(StateHolder.iih(-2146989865),ResourceStrings.iir());

		public static string rs_LesPreferencesDuX => GetRessource(StateHolder.iih(-2146989847),ResourceStrings.iir());

		public static string rs_LesSourcesLocalesPasUtilisableDiffusion => GetRessource(StateHolder.iih(-2146990078),ResourceStrings.iir());

		public static string rs_LesSousTotauxAvancesAccessibleMenuContextuel => GetRessource(StateHolder.iih(-2146990019),ResourceStrings.iir());

		public static string rs_LesSousTotauxDuChampX => GetRessource(StateHolder.iih(-2146989973),ResourceStrings.iir());

		/// <summary>
		/// The column-totals and row-totals properties use constants -2146989688 and -2146989650.
		/// Swapping them at a call site would compile silently, because both are plain string
		/// properties.
		/// </summary>
		public static string rs_LesTotauxDesColonnes => GetRessource(StateHolder.iih(-2146989688),ResourceStrings.iir());

		public static string rs_LesTotauxDesLignes => GetRessource(StateHolder.iih(-2146989650),ResourceStrings.iir());

		public static string rs_LeTelechargementDuFichier0SestBienPassed => GetRessource(StateHolder.iih(-2146989630),ResourceStrings.iir());

		/// <summary>
		/// Like rs_LeModèleXPeutPasEtreModifieCarUtiliseY, this name contains an accented letter.
		/// Callers must match it character for character, because identifiers are compared exactly.
		/// </summary>
		public static string rs_LeTestDiffusionEnvoieMessagesExpéditeur => GetRessource(StateHolder.iih(-2146989572),ResourceStrings.iir());

		public static string rs_Liaison0DeuxPoints1 => GetRessource(StateHolder.iih(-2146989777),ResourceStrings.iir());

		public static string rs_Liban => GetRessource(StateHolder.iih(-2146989758),ResourceStrings.iir());

		public static string rs_Libelle => GetRessource(StateHolder.iih(-2146989741),ResourceStrings.iir());

		public static string rs_LibelleAutre => GetRessource(StateHolder.iih(-2146989726),ResourceStrings.iir());

		public static string rs_LibelleCellule => GetRessource(StateHolder.iih(-2146989704),ResourceStrings.iir());

		public static string rs_LibelleColonnes => GetRessource(StateHolder.iih(-2146990448),ResourceStrings.iir());

		public static string rs_LibelleDtailNbErreurs => GetRessource(StateHolder.iih(-2146990421),ResourceStrings.iir());

		public static string rs_LibelleDynamique => GetRessource(StateHolder.iih(-2146990392),ResourceStrings.iir());

		/// <summary>
		/// The separator-named properties, rs_LibelleEspace, rs_LibellePointVirgule,
		/// rs_LibelleTabulation and rs_LibelleVirgule, return GetRessource text only. No separator
		/// character is produced in this code, so a caller that needs the character itself must
		/// supply it separately.
		/// </summary>
		public static string rs_LibelleEspace => GetRessource(StateHolder.iih(-2146990366),ResourceStrings.iir());

		public static string rs_LibelleLignes => GetRessource(StateHolder.iih(-2146990341),ResourceStrings.iir());

		public static string rs_LibellePasSupporterRestCData => GetRessource(StateHolder.iih(-2146990576),ResourceStrings.iir());

		public static string rs_LibellePointVirgule => GetRessource(StateHolder.iih(-2146990530),ResourceStrings.iir());

		public static string rs_Libelles => GetRessource(StateHolder.iih(-2146990499),ResourceStrings.iir());

		public static string rs_LibelleTabulation => GetRessource(StateHolder.iih(-2146990481),ResourceStrings.iir());

		/// <summary>
		/// The three rs_LibelleTypePersonnalised variants, plain, PlusieursChamps and SurChampX,
		/// are independent reads. Their constants are -2146990208, -2146990174 and -2146990115.
		/// </summary>
		public static string rs_LibelleTypePersonnalised => GetRessource(StateHolder.iih(-2146990208),ResourceStrings.iir());

		public static string rs_LibelleTypePersonnalisedPlusieursChamps => GetRessource(StateHolder.iih(-2146990174),ResourceStrings.iir());

		public static string rs_LibelleTypePersonnalisedSurChampX => GetRessource(StateHolder.iih(-2146990115),ResourceStrings.iir());

		public static string rs_LibelleValeur => GetRessource(StateHolder.iih(-2146990330),ResourceStrings.iir());

		public static string rs_LibelleVirgule => GetRessource(StateHolder.iih(-2146990305),ResourceStrings.iir());

		/// <summary>
		/// The four Liberer properties run from rs_LibererSelection to rs_LibererTout. Each makes
		/// its own GetRessource call, and rs_LibererTableX is not rs_LibererTable with anything
		/// appended in code.
		/// </summary>
		public static string rs_LibererSelection => GetRessource(StateHolder.iih(-2146990281),ResourceStrings.iir());

		public static string rs_LibererTable => GetRessource(StateHolder.iih(-2146990263),ResourceStrings.iir());

		public static string rs_LibererTableX => GetRessource(StateHolder.iih(-2146990233),ResourceStrings.iir());

		public static string rs_LibererTout => GetRessource(StateHolder.iih(-2146990212),ResourceStrings.iir());

		public static string rs_Libre => GetRessource(StateHolder.iih(-2146990965),ResourceStrings.iir());

		/// <summary>
		/// rs_Licence, rs_Licences, rs_LicenceSingulier and rs_LicencesPluriel are four separate
		/// properties with four separate constants. Code that wants a singular or plural form must
		/// name the exact property it means.
		/// </summary>
		public static string rs_Licence => GetRessource(StateHolder.iih(-2146990952),ResourceStrings.iir());

		public static string rs_LicenceCenter => GetRessource(StateHolder.iih(-2146990933),ResourceStrings.iir());

		public static string rs_LicenceCommerciale => GetRessource(StateHolder.iih(-2146990912),ResourceStrings.iir());

		public static string rs_LicenceEnAttenteActivation => GetRessource(StateHolder.iih(-2146990876),ResourceStrings.iir());

		/// <summary>
		/// Seven properties begin with rs_LicenceExtension, from here through
		/// rs_LicenceExtensionNonActive. They carry no licence state, so the caller decides which
		/// situation applies and reads the matching one.
		/// </summary>
		public static string rs_LicenceExtension0ActivePourElement1 => GetRessource(StateHolder.iih(-2146991104),ResourceStrings.iir());

		public static string rs_LicenceExtension0DateExpireePourElement1ContactResponsable => GetRessource(StateHolder.iih(-2146991049),ResourceStrings.iir());

		public static string rs_LicenceExtension0DateExpirePourElement1 => GetRessource(StateHolder.iih(-2146990989),ResourceStrings.iir());

		public static string rs_LicenceExtension0NonActiveContactResponsable => GetRessource(StateHolder.iih(-2146990686),ResourceStrings.iir());

		public static string rs_LicenceExtension0NonActivePouElement1ContactResponsable => GetRessource(StateHolder.iih(-2146990632),ResourceStrings.iir());

		public static string rs_LicenceExtension0NonActivePourElement1 => GetRessource(StateHolder.iih(-2146990821),ResourceStrings.iir());

		public static string rs_LicenceExtensionNonActive => GetRessource(StateHolder.iih(-2146990773),ResourceStrings.iir());

		public static string rs_LicenceInsideNonAutoriseFichierDiffuse => GetRessource(StateHolder.iih(-2146990732),ResourceStrings.iir());

		public static string rs_LicenceLectureBuilder => GetRessource(StateHolder.iih(-2146991452),ResourceStrings.iir());

		public static string rs_LicenceLectureProduits => GetRessource(StateHolder.iih(-2146991419),ResourceStrings.iir());

		public static string rs_LicenceManager => GetRessource(StateHolder.iih(-2146991387),ResourceStrings.iir());

		public static string rs_LicenceNFRNePeutEtreRevendue => GetRessource(StateHolder.iih(-2146991363),ResourceStrings.iir());

		/// <summary>
		/// rs_LicenceNonValide and rs_LicenceNonVide have similar names but use constants
		/// -2146991589 and -2146991555. Mixing them up compiles and only changes the text returned.
		/// </summary>
		public static string rs_LicenceNonValide => GetRessource(StateHolder.iih(-2146991589),ResourceStrings.iir());

		public static string rs_LicenceNonVide => GetRessource(StateHolder.iih(-2146991555),ResourceStrings.iir());

		public static string rs_Licences => GetRessource(StateHolder.iih(-2146991531),ResourceStrings.iir());

		public static string rs_LicencesAcquisition => GetRessource(StateHolder.iih(-2146991513),ResourceStrings.iir());

		public static string rs_LicencesAcquisitionsAttribuees => GetRessource(StateHolder.iih(-2146991494),ResourceStrings.iir());

		public static string rs_LicencesEtComptes => GetRessource(StateHolder.iih(-2146991198),ResourceStrings.iir());

		public static string rs_LicenceSingulier => GetRessource(StateHolder.iih(-2146991161),ResourceStrings.iir());

		public static string rs_LicencesLocatives => GetRessource(StateHolder.iih(-2146991143),ResourceStrings.iir());

		public static string rs_LicencesLocativesAttribuees => GetRessource(StateHolder.iih(-2146991118),ResourceStrings.iir());

		public static string rs_LicencesNFRAcquisitionsAttribuees => GetRessource(StateHolder.iih(-2146991335),ResourceStrings.iir());

		public static string rs_LicencesNFRLocativesAttribuees => GetRessource(StateHolder.iih(-2146991294),ResourceStrings.iir());

		public static string rs_LicencesPluriel => GetRessource(StateHolder.iih(-2146991254),ResourceStrings.iir());

		public static string rs_LicencesUtilisateurs => GetRessource(StateHolder.iih(-2146991987),ResourceStrings.iir());

		public static string rs_LicencesX => GetRessource(StateHolder.iih(-2146991965),ResourceStrings.iir());

		public static string rs_LicenceViewer => GetRessource(StateHolder.iih(-2146991940),ResourceStrings.iir());

		public static string rs_LIdentifiantNePeutPasEtreVide => GetRessource(StateHolder.iih(-2146991915),ResourceStrings.iir());

		public static string rs_LienHypertexte => GetRessource(StateHolder.iih(-2146991886),ResourceStrings.iir());

		public static string rs_LienHypertexteDetail => GetRessource(StateHolder.iih(-2146992118),ResourceStrings.iir());

		public static string rs_LiensHypertextes => GetRessource(StateHolder.iih(-2146992088),ResourceStrings.iir());

		public static string rs_LiensVirtuels => GetRessource(StateHolder.iih(-2146992062),ResourceStrings.iir());

		public static string rs_LiePaletteTableauDeBordAPaletteDuProjet => GetRessource(StateHolder.iih(-2146992037),ResourceStrings.iir());

		/// <summary>
		/// rs_Ligne, rs_Lignes and rs_LignesMinuscule each call GetRessource separately. No casing
		/// is applied here (there is no ToLower call), so the lower-case form is whatever its own
		/// constant yields.
		/// </summary>
		public static string rs_Ligne => GetRessource(StateHolder.iih(-2146991734),ResourceStrings.iir());

		public static string rs_LigneCommande0Invalide => GetRessource(StateHolder.iih(-2146991717),ResourceStrings.iir());

		/// <summary>
		/// This identifier starts with a lower-case l, unlike its neighbours. C# names are
		/// case-sensitive, so rs_LigneCommandeSucces would not resolve to it. It still sits in
		/// case-insensitive order between rs_LigneCommande0Invalide and rs_LigneDeCommande.
		/// </summary>
		public static string rs_ligneCommandeSucces => GetRessource(StateHolder.iih(-2146991685),ResourceStrings.iir());

		public static string rs_LigneDeCommande => GetRessource(StateHolder.iih(-2146991650),ResourceStrings.iir());

		public static string rs_LigneParBloc => GetRessource(StateHolder.iih(-2146991631),ResourceStrings.iir());

		public static string rs_Lignes => GetRessource(StateHolder.iih(-2146991857),ResourceStrings.iir());

		public static string rs_LignesAAfficher => GetRessource(StateHolder.iih(-2146991841),ResourceStrings.iir());

		public static string rs_LignesCellules => GetRessource(StateHolder.iih(-2146991818),ResourceStrings.iir());

		public static string rs_LignesImpactees => GetRessource(StateHolder.iih(-2146991794),ResourceStrings.iir());

		public static string rs_LignesMinuscule => GetRessource(StateHolder.iih(-2146991775),ResourceStrings.iir());

		public static string rs_LigneXColonneY => GetRessource(StateHolder.iih(-2146991752),ResourceStrings.iir());

		/// <summary>
		/// The constant here is far from the previous property's -2146991752. No code compares,
		/// sorts or steps through these constants, so their spacing has no effect.
		/// </summary>
		public static string rs_LigneXContientPasBonNombreElements => GetRessource(StateHolder.iih(-2146959728),ResourceStrings.iir());

		public static string rs_LigneXPeutPasEtreTraitedCarAucunDesChampsYOuZSontRenseigned => GetRessource(StateHolder.iih(-2146959676),ResourceStrings.iir());

		/// <summary>
		/// The three rs_Limitations...Starter properties are plain text reads. No limit is checked
		/// or enforced in these getters.
		/// </summary>
		public static string rs_LimitationsConnexionsStarter => GetRessource(StateHolder.iih(-2146959869),ResourceStrings.iir());

		public static string rs_LimitationsConnexionsWebServiceStarter => GetRessource(StateHolder.iih(-2146959831),ResourceStrings.iir());

		public static string rs_LimitationsCroisementModeleStarter => GetRessource(StateHolder.iih(-2146959783),ResourceStrings.iir());

		public static string rs_Limite => GetRessource(StateHolder.iih(-2146959475),ResourceStrings.iir());

		public static string rs_LImportContientFichierSourceVoulezVousRecuperer => GetRessource(StateHolder.iih(-2146959459),ResourceStrings.iir());

		public static string rs_LireLaSuite => GetRessource(StateHolder.iih(-2146959404),ResourceStrings.iir());

		/// <summary>
		/// rs_Liste and the later rs_ListeDeroulante are independent reads with constants
		/// -2146959389 and -2146960256. A longer name is never derived from a shorter one.
		/// </summary>
		public static string rs_Liste => GetRessource(StateHolder.iih(-2146959389),ResourceStrings.iir());

		public static string rs_ListeBasesDonneesDefinissantTableEtc => GetRessource(StateHolder.iih(-2146959376),ResourceStrings.iir());

		public static string rs_ListeConditions => GetRessource(StateHolder.iih(-2146959578),ResourceStrings.iir());

		public static string rs_ListeDeChampNonInitialisedPourTable0 => GetRessource(StateHolder.iih(-2146959559),ResourceStrings.iir());

		public static string rs_ListeDeDiffusions => GetRessource(StateHolder.iih(-2146959505),ResourceStrings.iir());

		/// <summary>
		/// Each member of this region follows the same one-line expression-bodied pattern, a name
		/// plus one integer constant. Because the class is static, every member is reached as
		/// Traduction.rs_..., with no instance to create first.
		/// </summary>
		public static string rs_ListeDeroulante => GetRessource(StateHolder.iih(-2146960256),ResourceStrings.iir());

		#endregion
	}
}
