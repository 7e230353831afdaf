/*
 * Exposes a long run of read-only static string properties. Each one, when read, passes a fixed
 * negative integer to StateHolder.GetString and hands the resulting string to this class's
 * GetRessource method, along with whatever ResourceStrings.GetCurrent() returns at that moment.
 * GetRessource's result goes back to the caller unchanged. No value is stored, so every read
 * repeats the three calls, and results follow any change in what ResourceStrings.GetCurrent()
 * yields between reads. The properties hold no state of their own and are linked only by routing
 * through the same three methods, so a change to any of those methods affects every property here
 * at once.
 */
using System.Resources;
using System.Text;

namespace MyTranslation.FW { 
    public static partial class Traduction
    {
        /// <summary>
        /// The expression-bodied getter runs its body on every access, not once. GetRessource is
        /// called unqualified and no using static directive is present, so it resolves to a member
        /// of Traduction itself. C# evaluates arguments left to right:
        /// StateHolder.GetString(-2146967340) runs first, then ResourceStrings.GetCurrent(), and
        /// then GetRessource receives both. Whatever GetRessource returns, null included, reaches
        /// the caller with no check, trimming or fallback added here.
        /// </summary>
        public static string rs_ModeleExistePasProjet => GetRessource(StateHolder.GetString(-2146967340), ResourceStrings.GetCurrent());
        /// <summary>
        /// The property name is never passed to any call, so the lookup depends only on the integer
        /// literal. Renaming the property leaves the returned text the same but breaks every caller
        /// using the old name. Changing the literal changes the result even though the name stays
        /// put.
        /// </summary>
        public static string rs_ModeleExtensionLicenceCommerciale => GetRessource(StateHolder.GetString(-2146967307), ResourceStrings.GetCurrent());
        /// <summary>
        /// Nothing here catches exceptions, so a failure inside StateHolder.GetString,
        /// ResourceStrings.GetCurrent or GetRessource surfaces where a caller reads the property.
        /// That includes a debugger evaluating the property for display. Because arguments run in
        /// order, a throw from StateHolder.GetString means ResourceStrings.GetCurrent is never
        /// called for that read.
        /// </summary>
        public static string rs_ModeleFichierExcel => GetRessource(StateHolder.GetString(-2146967522), ResourceStrings.GetCurrent());
        public static string rs_ModeleFichierPlat => GetRessource(StateHolder.GetString(-2146967502), ResourceStrings.GetCurrent());
        /// <summary>
        /// When adding an entry, copy this shape and give the new property its own literal. Two
        /// properties with the same literal would read the same entry whatever their names say.
        /// </summary>
        public static string rs_ModeleInvalide => GetRessource(StateHolder.GetString(-2146967465), ResourceStrings.GetCurrent());
        public static string rs_ModeleNonAutorised => GetRessource(StateHolder.GetString(-2146967441), ResourceStrings.GetCurrent());
        public static string rs_ModeleNonCharged => GetRessource(StateHolder.GetString(-2146967165), ResourceStrings.GetCurrent());
        public static string rs_ModeleNonPubliedOuNonAccessible => GetRessource(StateHolder.GetString(-2146967131), ResourceStrings.GetCurrent());
        public static string rs_ModeleNonVerrouilledEcrasedParVerrouilled => GetRessource(StateHolder.GetString(-2146967092), ResourceStrings.GetCurrent());
        public static string rs_ModeleObsolete => GetRessource(StateHolder.GetString(-2146967047), ResourceStrings.GetCurrent());
        /// <summary>
        /// The literals do not follow the order of the names: rs_ModeleObsolete uses -2146967047
        /// while this line uses -2146967279. The literal for a new or edited entry therefore cannot
        /// be inferred from the lines around it.
        /// </summary>
        public static string rs_ModeleObsoleteRenduInvisible => GetRessource(StateHolder.GetString(-2146967279), ResourceStrings.GetCurrent());
        public static string rs_ModelePublie => GetRessource(StateHolder.GetString(-2146967233), ResourceStrings.GetCurrent());
        /// <summary>
        /// These are properties rather than constants, so none of them can appear where C# requires
        /// a compile-time constant. That rules out attribute arguments, switch case labels, default
        /// parameter values and const field initialisers. Code needing one of these strings there
        /// has to read the property at run time instead.
        /// </summary>
        public static string rs_Modeles => GetRessource(StateHolder.GetString(-2146967211), ResourceStrings.GetCurrent());
        public static string rs_ModelesAExecuter => GetRessource(StateHolder.GetString(-2146967196), ResourceStrings.GetCurrent());
        public static string rs_ModelesAImporter => GetRessource(StateHolder.GetString(-2146967170), ResourceStrings.GetCurrent());
        /// <summary>
        /// Each read costs three method calls. A caller that reads the same property many times in
        /// a loop, and can accept one value for the whole loop, can read it once into a local. The
        /// local will then not reflect any change in ResourceStrings.GetCurrent() made while the
        /// loop runs.
        /// </summary>
        public static string rs_ModeleSansChargementDisponibleEdtionSupp => GetRessource(StateHolder.GetString(-2146967920), ResourceStrings.GetCurrent());
        public static string rs_ModeleSansChargementMaximumDates => GetRessource(StateHolder.GetString(-2146967870), ResourceStrings.GetCurrent());
        public static string rs_ModeleSansChargementParentheses => GetRessource(StateHolder.GetString(-2146967820), ResourceStrings.GetCurrent());
        public static string rs_ModelesAssocies => GetRessource(StateHolder.GetString(-2146968033), ResourceStrings.GetCurrent());
        public static string rs_ModelesAutreSuppressionTableNonImportablesEditionConnect => GetRessource(StateHolder.GetString(-2146968010), ResourceStrings.GetCurrent());
        public static string rs_ModelesCiDessousSousExtensionLicenceCommerciale => GetRessource(StateHolder.GetString(-2146967952), ResourceStrings.GetCurrent());
        public static string rs_ModeleSimple => GetRessource(StateHolder.GetString(-2146967637), ResourceStrings.GetCurrent());
        /// <summary>
        /// There is no setter, so a caller cannot replace the text of rs_ModeleSimplePrefix or any
        /// other entry by assignment. Any different result has to come from StateHolder.GetString,
        /// ResourceStrings.GetCurrent or GetRessource returning something else.
        /// </summary>
        public static string rs_ModeleSimplePrefix => GetRessource(StateHolder.GetString(-2146967615), ResourceStrings.GetCurrent());
        public static string rs_ModelesIntermediaires => GetRessource(StateHolder.GetString(-2146967579), ResourceStrings.GetCurrent());
        public static string rs_ModelesMigres => GetRessource(StateHolder.GetString(-2146967558), ResourceStrings.GetCurrent());
        public static string rs_ModelesNonSerializedNonImportablesEditionStarter => GetRessource(StateHolder.GetString(-2146967789), ResourceStrings.GetCurrent());
        public static string rs_ModelesNonSerializedNonUtilisablesEditionStarter => GetRessource(StateHolder.GetString(-2146967723), ResourceStrings.GetCurrent());
        public static string rs_ModeleSourceNonAffected => GetRessource(StateHolder.GetString(-2146968433), ResourceStrings.GetCurrent());
        public static string rs_ModeleSourceTableXNonAffected => GetRessource(StateHolder.GetString(-2146968402), ResourceStrings.GetCurrent());
        public static string rs_ModelesPublied => GetRessource(StateHolder.GetString(-2146968361), ResourceStrings.GetCurrent());
        public static string rs_ModelesPubliedRechargedCarVientEtreModifieParY => GetRessource(StateHolder.GetString(-2146968337), ResourceStrings.GetCurrent());
        public static string rs_ModelesPubliesVerrouillesPar0 => GetRessource(StateHolder.GetString(-2146968537), ResourceStrings.GetCurrent());
        public static string rs_ModelesRecents => GetRessource(StateHolder.GetString(-2146968500), ResourceStrings.GetCurrent());
        public static string rs_ModelesSelectionnes => GetRessource(StateHolder.GetString(-2146968476), ResourceStrings.GetCurrent());
        public static string rs_ModelesSources => GetRessource(StateHolder.GetString(-2146968453), ResourceStrings.GetCurrent());
        public static string rs_ModelesSupprimes => GetRessource(StateHolder.GetString(-2146968173), ResourceStrings.GetCurrent());
        public static string rs_ModeleSupprimedOuDepublied => GetRessource(StateHolder.GetString(-2146968139), ResourceStrings.GetCurrent());
        /// <summary>
        /// C# identifiers are case-sensitive. rs_modeleSurAncienneAPI begins its second part with a
        /// lowercase letter, unlike its neighbours, and callers must spell it exactly that way.
        /// </summary>
        public static string rs_modeleSurAncienneAPI => GetRessource(StateHolder.GetString(-2146968111), ResourceStrings.GetCurrent());
        public static string rs_ModelesUtilised => GetRessource(StateHolder.GetString(-2146968073), ResourceStrings.GetCurrent());
        public static string rs_ModelesUtilisedDansTableauBord => GetRessource(StateHolder.GetString(-2146968306), ResourceStrings.GetCurrent());
        public static string rs_ModelesVerrouilledPar0 => GetRessource(StateHolder.GetString(-2146968266), ResourceStrings.GetCurrent());
        public static string rs_ModelesWebServiceNonImportablesEditionStarter => GetRessource(StateHolder.GetString(-2146968234), ResourceStrings.GetCurrent());
        public static string rs_ModelesWebServiceNonUtilisablesEditionStarter => GetRessource(StateHolder.GetString(-2146968945), ResourceStrings.GetCurrent());
        public static string rs_ModeleTexte => GetRessource(StateHolder.GetString(-2146968892), ResourceStrings.GetCurrent());
        /// <summary>
        /// nameof(Traduction.rs_ModeleUtiliseDansAutresModelesSuppressionImpossible) yields the
        /// identifier itself and runs no getter. Only an actual property read triggers the lookup
        /// and returns the looked-up string.
        /// </summary>
        public static string rs_ModeleUtiliseDansAutresModelesSuppressionImpossible => GetRessource(StateHolder.GetString(-2146968877), ResourceStrings.GetCurrent());
        public static string rs_ModeleUtilisedAucunDroit => GetRessource(StateHolder.GetString(-2146969066), ResourceStrings.GetCurrent());
        public static string rs_ModeleUtilisedBy => GetRessource(StateHolder.GetString(-2146969040), ResourceStrings.GetCurrent());
        public static string rs_ModeleVerrouilled => GetRessource(StateHolder.GetString(-2146969014), ResourceStrings.GetCurrent());
        public static string rs_ModeleVerrouilledEcrasedParNonVerrouilled => GetRessource(StateHolder.GetString(-2146968977), ResourceStrings.GetCurrent());
        public static string rs_ModeleWebService => GetRessource(StateHolder.GetString(-2146968680), ResourceStrings.GetCurrent());
        public static string rs_ModeleXComporteChampsDestInvalides => GetRessource(StateHolder.GetString(-2146968654), ResourceStrings.GetCurrent());
        public static string rs_ModeleXComporteTablesInvalides => GetRessource(StateHolder.GetString(-2146968602), ResourceStrings.GetCurrent());
        public static string rs_ModeleXConfigurationInvalide => GetRessource(StateHolder.GetString(-2146968818), ResourceStrings.GetCurrent());
        public static string rs_ModeleXContienPasChampY => GetRessource(StateHolder.GetString(-2146968780), ResourceStrings.GetCurrent());
        public static string rs_ModeleXMLJson => GetRessource(StateHolder.GetString(-2146968745), ResourceStrings.GetCurrent());
        public static string rs_Modelisation => GetRessource(StateHolder.GetString(-2146968724), ResourceStrings.GetCurrent());
        public static string rs_ModelsSupprimedOntDesImpacts => GetRessource(StateHolder.GetString(-2146968710), ResourceStrings.GetCurrent());
        public static string rs_ModeMajInsertionLigneNonSupportePourSortie => GetRessource(StateHolder.GetString(-2146969440), ResourceStrings.GetCurrent());
        public static string rs_ModePlan => GetRessource(StateHolder.GetString(-2146969380), ResourceStrings.GetCurrent());
        public static string rs_ModeUpdateNonSupportePourSortie => GetRessource(StateHolder.GetString(-2146969362), ResourceStrings.GetCurrent());
        public static string rs_ModifcationDesProprietesModeleX => GetRessource(StateHolder.GetString(-2146969583), ResourceStrings.GetCurrent());
        public static string rs_ModifcationDesProprietesPlusieursModeles => GetRessource(StateHolder.GetString(-2146969544), ResourceStrings.GetCurrent());
        public static string rs_ModiferTriSurX => GetRessource(StateHolder.GetString(-2146969494), ResourceStrings.GetCurrent());
        public static string rs_Modification => GetRessource(StateHolder.GetString(-2146969214), ResourceStrings.GetCurrent());
        public static string rs_ModificationActivationChamp => GetRessource(StateHolder.GetString(-2146969192), ResourceStrings.GetCurrent());
        public static string rs_ModificationActivationFiltre => GetRessource(StateHolder.GetString(-2146969145), ResourceStrings.GetCurrent());
        public static string rs_ModificationActivationUtilisateur0 => GetRessource(StateHolder.GetString(-2146969107), ResourceStrings.GetCurrent());
        public static string rs_ModificationAgregation => GetRessource(StateHolder.GetString(-2146969327), ResourceStrings.GetCurrent());
        public static string rs_ModificationAgregationSurChampX => GetRessource(StateHolder.GetString(-2146969295), ResourceStrings.GetCurrent());
        public static string rs_ModificationAgregationSurPlusieursChamps => GetRessource(StateHolder.GetString(-2146969256), ResourceStrings.GetCurrent());
        public static string rs_ModificationAlertesChampX => GetRessource(StateHolder.GetString(-2146969974), ResourceStrings.GetCurrent());
        public static string rs_ModificationArretErreur => GetRessource(StateHolder.GetString(-2146969929), ResourceStrings.GetCurrent());
        public static string rs_ModificationCalculChamp0 => GetRessource(StateHolder.GetString(-2146969898), ResourceStrings.GetCurrent());
        public static string rs_ModificationChampXDuModeleY => GetRessource(StateHolder.GetString(-2146969872), ResourceStrings.GetCurrent());
        public static string rs_ModificationClePrimaireTable0 => GetRessource(StateHolder.GetString(-2146970081), ResourceStrings.GetCurrent());
        public static string rs_ModificationCorpsEmail => GetRessource(StateHolder.GetString(-2146970044), ResourceStrings.GetCurrent());
        public static string rs_ModificationCouleurFondKPI => GetRessource(StateHolder.GetString(-2146970012), ResourceStrings.GetCurrent());
        public static string rs_ModificationCouleurFondReportTexte => GetRessource(StateHolder.GetString(-2146969728), ResourceStrings.GetCurrent());
        public static string rs_ModificationCouleursCarte => GetRessource(StateHolder.GetString(-2146969676), ResourceStrings.GetCurrent());
        public static string rs_ModificationCouleursGraphique => GetRessource(StateHolder.GetString(-2146969647), ResourceStrings.GetCurrent());
        public static string rs_ModificationCouleurTitreReport => GetRessource(StateHolder.GetString(-2146969602), ResourceStrings.GetCurrent());
        public static string rs_ModificationCouleurTranche => GetRessource(StateHolder.GetString(-2146969818), ResourceStrings.GetCurrent());
        public static string rs_ModificationCouleurValeurCIble => GetRessource(StateHolder.GetString(-2146969790), ResourceStrings.GetCurrent());
        /// <summary>
        /// This identifier contains a non-ASCII letter, which C# allows. The source must keep being
        /// saved in an encoding that preserves that letter, or the identifier will change and
        /// callers spelling it with the accented letter will stop compiling.
        /// </summary>
        public static string rs_ModificationDateObsolescenceVerifiezVisibilité => GetRessource(StateHolder.GetString(-2146969750), ResourceStrings.GetCurrent());
        public static string rs_ModificationDeLaConnexion0 => GetRessource(StateHolder.GetString(-2146970462), ResourceStrings.GetCurrent());
        public static string rs_ModificationDeLaDesccriptionDuMot => GetRessource(StateHolder.GetString(-2146970418), ResourceStrings.GetCurrent());
        public static string rs_ModificationDeLaPaletteDuProjet => GetRessource(StateHolder.GetString(-2146970381), ResourceStrings.GetCurrent());
        public static string rs_ModificationDeLInformationDeLOngletX => GetRessource(StateHolder.GetString(-2146970598), ResourceStrings.GetCurrent());
        public static string rs_ModificationDesAutorisations => GetRessource(StateHolder.GetString(-2146970552), ResourceStrings.GetCurrent());
        public static string rs_ModificationDesCouleursDuTheme => GetRessource(StateHolder.GetString(-2146970506), ResourceStrings.GetCurrent());
        public static string rs_ModificationDescriptionSurChampX => GetRessource(StateHolder.GetString(-2146970210), ResourceStrings.GetCurrent());
        public static string rs_ModificationDescriptionSurPlusieursChamps => GetRessource(StateHolder.GetString(-2146970176), ResourceStrings.GetCurrent());
        public static string rs_ModificationDesEtls => GetRessource(StateHolder.GetString(-2146970115), ResourceStrings.GetCurrent());
        /// <summary>
        /// Because Traduction is static, the getters have no instance on which to keep state. Two
        /// threads reading properties here make independent calls and share only whatever state
        /// StateHolder, ResourceStrings and GetRessource keep themselves.
        /// </summary>
        public static string rs_ModificationDico => GetRessource(StateHolder.GetString(-2146970352), ResourceStrings.GetCurrent());
        public static string rs_ModificationDocumentationModele => GetRessource(StateHolder.GetString(-2146970326), ResourceStrings.GetCurrent());
        public static string rs_ModificationDossierX => GetRessource(StateHolder.GetString(-2146970275), ResourceStrings.GetCurrent());
        public static string rs_ModificationDuCompteOneDrive => GetRessource(StateHolder.GetString(-2146970253), ResourceStrings.GetCurrent());
        public static string rs_ModificationDuMasqueAffichageChamp => GetRessource(StateHolder.GetString(-2146970983), ResourceStrings.GetCurrent());
        public static string rs_ModificationDuNomDuMot => GetRessource(StateHolder.GetString(-2146970931), ResourceStrings.GetCurrent());
        public static string rs_ModificationDUnUtilisateur => GetRessource(StateHolder.GetString(-2146970899), ResourceStrings.GetCurrent());
        public static string rs_ModificationDuPartageDeX => GetRessource(StateHolder.GetString(-2146971127), ResourceStrings.GetCurrent());
        public static string rs_ModificationDuSelectDeLaRequete => GetRessource(StateHolder.GetString(-2146971093), ResourceStrings.GetCurrent());
        public static string rs_ModificationElement => GetRessource(StateHolder.GetString(-2146971054), ResourceStrings.GetCurrent());
        public static string rs_ModificationElementSaisie => GetRessource(StateHolder.GetString(-2146971023), ResourceStrings.GetCurrent());
        public static string rs_ModificationEmailErreurDefaut => GetRessource(StateHolder.GetString(-2146970734), ResourceStrings.GetCurrent());
        public static string rs_ModificationExtension => GetRessource(StateHolder.GetString(-2146970693), ResourceStrings.GetCurrent());
        public static string rs_ModificationFormuleValidation => GetRessource(StateHolder.GetString(-2146970664), ResourceStrings.GetCurrent());
        public static string rs_ModificationGroupesUtilisateurX => GetRessource(StateHolder.GetString(-2146970879), ResourceStrings.GetCurrent());
        public static string rs_ModificationIsPublicProgrammation => GetRessource(StateHolder.GetString(-2146970840), ResourceStrings.GetCurrent());
        public static string rs_ModificationLangueDiffusion0 => GetRessource(StateHolder.GetString(-2146970787), ResourceStrings.GetCurrent());
        public static string rs_ModificationLigneCommande => GetRessource(StateHolder.GetString(-2146970757), ResourceStrings.GetCurrent());
        public static string rs_ModificationListeProgrammes => GetRessource(StateHolder.GetString(-2146971484), ResourceStrings.GetCurrent());
        public static string rs_ModificationLocalisationSurChampX => GetRessource(StateHolder.GetString(-2146971453), ResourceStrings.GetCurrent());
        public static string rs_ModificationLocalisationSurPlusieursChamps => GetRessource(StateHolder.GetString(-2146971404), ResourceStrings.GetCurrent());
        public static string rs_ModificationModeleX => GetRessource(StateHolder.GetString(-2146971616), ResourceStrings.GetCurrent());
        public static string rs_ModificationNomIndexChampX => GetRessource(StateHolder.GetString(-2146971577), ResourceStrings.GetCurrent());
        public static string rs_ModificationNomSQLXDuChampY => GetRessource(StateHolder.GetString(-2146971549), ResourceStrings.GetCurrent());
        public static string rs_ModificationObjetEmail => GetRessource(StateHolder.GetString(-2146971250), ResourceStrings.GetCurrent());
        public static string rs_ModificationOneDrives => GetRessource(StateHolder.GetString(-2146971218), ResourceStrings.GetCurrent());
        public static string rs_ModificationOptionsProjet => GetRessource(StateHolder.GetString(-2146971185), ResourceStrings.GetCurrent());
        public static string rs_ModificationOrdreDesTris => GetRessource(StateHolder.GetString(-2146971160), ResourceStrings.GetCurrent());
        public static string rs_ModificationOrdreMobileDeX => GetRessource(StateHolder.GetString(-2146971382), ResourceStrings.GetCurrent());
        public static string rs_ModificationPaletteCouleurs => GetRessource(StateHolder.GetString(-2146971338), ResourceStrings.GetCurrent());
        public static string rs_ModificationParLot => GetRessource(StateHolder.GetString(-2146971299), ResourceStrings.GetCurrent());
        public static string rs_ModificationParLotOk => GetRessource(StateHolder.GetString(-2146971279), ResourceStrings.GetCurrent());
        public static string rs_ModificationParLotTableauBordX => GetRessource(StateHolder.GetString(-2146972009), ResourceStrings.GetCurrent());
        public static string rs_ModificationPodiumChamp0 => GetRessource(StateHolder.GetString(-2146971969), ResourceStrings.GetCurrent());
        public static string rs_ModificationPositionConditions => GetRessource(StateHolder.GetString(-2146971943), ResourceStrings.GetCurrent());
        public static string rs_ModificationProprieteAffichage => GetRessource(StateHolder.GetString(-2146972159), ResourceStrings.GetCurrent());
        public static string rs_ModificationReferencePourCalculDuChamp => GetRessource(StateHolder.GetString(-2146972119), ResourceStrings.GetCurrent());
        public static string rs_ModificationReportInterditeFromViewer => GetRessource(StateHolder.GetString(-2146972071), ResourceStrings.GetCurrent());
        public static string rs_ModificationServeursFTP => GetRessource(StateHolder.GetString(-2146971762), ResourceStrings.GetCurrent());
        public static string rs_ModificationServeurSMTP => GetRessource(StateHolder.GetString(-2146971735), ResourceStrings.GetCurrent());
        public static string rs_ModificationSousTotalChamp => GetRessource(StateHolder.GetString(-2146971704), ResourceStrings.GetCurrent());
        public static string rs_ModificationSousTotauxSurChampX => GetRessource(StateHolder.GetString(-2146971660), ResourceStrings.GetCurrent());
        public static string rs_ModificationsSuivantesPublieesAvecSucces => GetRessource(StateHolder.GetString(-2146971873), ResourceStrings.GetCurrent());
        public static string rs_ModificationsSurLaSelection => GetRessource(StateHolder.GetString(-2146971831), ResourceStrings.GetCurrent());
        public static string rs_ModificationsUtilisateursSerontPerdues => GetRessource(StateHolder.GetString(-2146971788), ResourceStrings.GetCurrent());
        public static string rs_ModificationTableauBordX => GetRessource(StateHolder.GetString(-2146972508), ResourceStrings.GetCurrent());
        public static string rs_ModificationTailleChampX => GetRessource(StateHolder.GetString(-2146972474), ResourceStrings.GetCurrent());
        public static string rs_ModificationTaillePlusieursChamps => GetRessource(StateHolder.GetString(-2146972448), ResourceStrings.GetCurrent());
        public static string rs_ModificationTitreReport => GetRessource(StateHolder.GetString(-2146972651), ResourceStrings.GetCurrent());
        public static string rs_ModificationTokenCData => GetRessource(StateHolder.GetString(-2146972620), ResourceStrings.GetCurrent());
        public static string rs_ModificationTriSurChampX => GetRessource(StateHolder.GetString(-2146972588), ResourceStrings.GetCurrent());
        public static string rs_ModificationTriSurPlusieursChamps => GetRessource(StateHolder.GetString(-2146972554), ResourceStrings.GetCurrent());
        public static string rs_ModificationUtilisateurs => GetRessource(StateHolder.GetString(-2146972261), ResourceStrings.GetCurrent());
        public static string rs_ModificationUtilisateursGroupeX => GetRessource(StateHolder.GetString(-2146972219), ResourceStrings.GetCurrent());
        public static string rs_ModificationValeurParDefaut => GetRessource(StateHolder.GetString(-2146972180), ResourceStrings.GetCurrent());
        public static string rs_ModificationValeursAttributXUutilisateurY => GetRessource(StateHolder.GetString(-2146972405), ResourceStrings.GetCurrent());
        public static string rs_ModificationValeurTranche => GetRessource(StateHolder.GetString(-2146972348), ResourceStrings.GetCurrent());
        public static string rs_ModificationVisibiliteChamp => GetRessource(StateHolder.GetString(-2146972319), ResourceStrings.GetCurrent());
        public static string rs_ModificationVisibiliteFiltre => GetRessource(StateHolder.GetString(-2146973044), ResourceStrings.GetCurrent());
        public static string rs_ModificationVisibilitePlusieursChamps => GetRessource(StateHolder.GetString(-2146973014), ResourceStrings.GetCurrent());
        public static string rs_Modifier => GetRessource(StateHolder.GetString(-2146972965), ResourceStrings.GetCurrent());
        public static string rs_ModifierAdresseDestinataireEmailErreur => GetRessource(StateHolder.GetString(-2146972939), ResourceStrings.GetCurrent());
        public static string rs_ModifierAttributsGroupeDepuisFichierCsv => GetRessource(StateHolder.GetString(-2146973147), ResourceStrings.GetCurrent());
        public static string rs_ModifierAttributsUtilisateurDepuisFichierCsv => GetRessource(StateHolder.GetString(-2146973100), ResourceStrings.GetCurrent());
        public static string rs_ModifierChampObsolete => GetRessource(StateHolder.GetString(-2146972798), ResourceStrings.GetCurrent());
        public static string rs_ModifierChampTransformed => GetRessource(StateHolder.GetString(-2146972765), ResourceStrings.GetCurrent());
        public static string rs_ModifierChampX => GetRessource(StateHolder.GetString(-2146972723), ResourceStrings.GetCurrent());
        public static string rs_ModifierCompte => GetRessource(StateHolder.GetString(-2146972699), ResourceStrings.GetCurrent());
        public static string rs_ModifierConditionValider => GetRessource(StateHolder.GetString(-2146972675), ResourceStrings.GetCurrent());
        public static string rs_ModifierConfiguration => GetRessource(StateHolder.GetString(-2146972897), ResourceStrings.GetCurrent());
        public static string rs_ModifierCouleurFondRapport => GetRessource(StateHolder.GetString(-2146972868), ResourceStrings.GetCurrent());
        public static string rs_ModifierCouleurIndicateurPrincipal => GetRessource(StateHolder.GetString(-2146972840), ResourceStrings.GetCurrent());
        public static string rs_ModifierCouleurSerie => GetRessource(StateHolder.GetString(-2146973556), ResourceStrings.GetCurrent());
        public static string rs_ModifierCouleurTendance => GetRessource(StateHolder.GetString(-2146973534), ResourceStrings.GetCurrent());
        public static string rs_ModifierDeLaRequeteX => GetRessource(StateHolder.GetString(-2146973491), ResourceStrings.GetCurrent());
        public static string rs_ModifierDescription => GetRessource(StateHolder.GetString(-2146973469), ResourceStrings.GetCurrent());
        public static string rs_ModifierDiffusionVersX => GetRessource(StateHolder.GetString(-2146973690), ResourceStrings.GetCurrent());
        public static string rs_ModifierEmailUtilisateurX => GetRessource(StateHolder.GetString(-2146973658), ResourceStrings.GetCurrent());
        public static string rs_ModifierEnvoiEmailErreur => GetRessource(StateHolder.GetString(-2146973629), ResourceStrings.GetCurrent());
        public static string rs_ModifierEnvoiEmailInfo => GetRessource(StateHolder.GetString(-2146973587), ResourceStrings.GetCurrent());
        public static string rs_ModifierFichierDiffuser => GetRessource(StateHolder.GetString(-2146973299), ResourceStrings.GetCurrent());
        public static string rs_ModifierFiltre => GetRessource(StateHolder.GetString(-2146973268), ResourceStrings.GetCurrent());
        /// <summary>
        /// rs_ModifierFiltre and rs_ModifierFiltre0 are separate properties with different
        /// literals, -2146973268 and -2146973244. They therefore perform separate lookups, and
        /// swapping one for the other in a caller can change the string it gets.
        /// </summary>
        public static string rs_ModifierFiltre0 => GetRessource(StateHolder.GetString(-2146973244), ResourceStrings.GetCurrent());
        public static string rs_ModifierJointure => GetRessource(StateHolder.GetString(-2146973217), ResourceStrings.GetCurrent());
        public static string rs_ModifierLaFormuleDuChamp => GetRessource(StateHolder.GetString(-2146973199), ResourceStrings.GetCurrent());
        public static string rs_ModifierLangueUtilisateurX => GetRessource(StateHolder.GetString(-2146973421), ResourceStrings.GetCurrent());
        public static string rs_ModifierLaPalette => GetRessource(StateHolder.GetString(-2146973377), ResourceStrings.GetCurrent());
        public static string rs_ModifierLaValeur => GetRessource(StateHolder.GetString(-2146973360), ResourceStrings.GetCurrent());
        public static string rs_ModifierLeChampCalculed => GetRessource(StateHolder.GetString(-2146973334), ResourceStrings.GetCurrent());
        public static string rs_ModifierLesDestinataires => GetRessource(StateHolder.GetString(-2146974059), ResourceStrings.GetCurrent());
        public static string rs_ModifierLesTablesDeCorrespondance => GetRessource(StateHolder.GetString(-2146974025), ResourceStrings.GetCurrent());
        public static string rs_ModifierLeZoomMapping => GetRessource(StateHolder.GetString(-2146973992), ResourceStrings.GetCurrent());
        public static string rs_ModifierLeZoomProcess => GetRessource(StateHolder.GetString(-2146973959), ResourceStrings.GetCurrent());
        public static string rs_ModifierLiaison => GetRessource(StateHolder.GetString(-2146974178), ResourceStrings.GetCurrent());
        public static string rs_ModifierLienVirtuel => GetRessource(StateHolder.GetString(-2146974159), ResourceStrings.GetCurrent());
        public static string rs_ModifierLimiteConsultationMensuelle => GetRessource(StateHolder.GetString(-2146974124), ResourceStrings.GetCurrent());
        public static string rs_ModifierLoginUtilisateurX => GetRessource(StateHolder.GetString(-2146974085), ResourceStrings.GetCurrent());
        public static string rs_ModifierMobileUtilisateurX => GetRessource(StateHolder.GetString(-2146973788), ResourceStrings.GetCurrent());
        public static string rs_ModifierMotdePasse => GetRessource(StateHolder.GetString(-2146973760), ResourceStrings.GetCurrent());
        public static string rs_ModifierNomGroupeX => GetRessource(StateHolder.GetString(-2146973724), ResourceStrings.GetCurrent());
        public static string rs_ModifierNomUtilisateurX => GetRessource(StateHolder.GetString(-2146973704), ResourceStrings.GetCurrent());
        public static string rs_ModifierObsolescenceDuChampX => GetRessource(StateHolder.GetString(-2146973925), ResourceStrings.GetCurrent());
        public static string rs_ModifierObsolescenceDuModeleX => GetRessource(StateHolder.GetString(-2146973887), ResourceStrings.GetCurrent());
        public static string rs_ModifierOrdreExecModeleConso => GetRessource(StateHolder.GetString(-2146973842), ResourceStrings.GetCurrent());
        public static string rs_ModifierParLot => GetRessource(StateHolder.GetString(-2146974572), ResourceStrings.GetCurrent());
        public static string rs_ModifierPieceJointe => GetRessource(StateHolder.GetString(-2146974548), ResourceStrings.GetCurrent());
        public static string rs_ModifierPorteeDiffusion => GetRessource(StateHolder.GetString(-2146974525), ResourceStrings.GetCurrent());
        public static string rs_ModifierPrenomUtilisateurX => GetRessource(StateHolder.GetString(-2146974494), ResourceStrings.GetCurrent());
        public static string rs_ModifierProprietesJointure => GetRessource(StateHolder.GetString(-2146974706), ResourceStrings.GetCurrent());
        public static string rs_ModifierReporting => GetRessource(StateHolder.GetString(-2146974678), ResourceStrings.GetCurrent());
        public static string rs_ModifierRequete => GetRessource(StateHolder.GetString(-2146974641), ResourceStrings.GetCurrent());
        public static string rs_ModifierSource => GetRessource(StateHolder.GetString(-2146974618), ResourceStrings.GetCurrent());
        public static string rs_ModifierStatutUtilisateurX => GetRessource(StateHolder.GetString(-2146974594), ResourceStrings.GetCurrent());
        public static string rs_ModifierTelephoneUtilisateurX => GetRessource(StateHolder.GetString(-2146974310), ResourceStrings.GetCurrent());
        public static string rs_ModifierTypeGraphique => GetRessource(StateHolder.GetString(-2146974269), ResourceStrings.GetCurrent());
        public static string rs_ModifierTypeGraphiqueSerie => GetRessource(StateHolder.GetString(-2146974240), ResourceStrings.GetCurrent());
        public static string rs_ModifiezOrdreElementsListeGlisserDeposer => GetRessource(StateHolder.GetString(-2146974452), ResourceStrings.GetCurrent());
        public static string rs_ModifiezOrdreElementsListeGlisserDeposerOuFleches => GetRessource(StateHolder.GetString(-2146974402), ResourceStrings.GetCurrent());
        public static string rs_ModifiezOrdreTriElementeGlisserDeposerOuFleches => GetRessource(StateHolder.GetString(-2146974349), ResourceStrings.GetCurrent());
        public static string rs_ModifiezOrdreTriElementFleches => GetRessource(StateHolder.GetString(-2146975062), ResourceStrings.GetCurrent());
        public static string rs_ModifPortNecessiteChangementFichiersConfiguration => GetRessource(StateHolder.GetString(-2146975022), ResourceStrings.GetCurrent());
        public static string rs_ModifPortNecessiteRedemarageService => GetRessource(StateHolder.GetString(-2146975209), ResourceStrings.GetCurrent());
        public static string rs_ModifSSLNecessiteRedemarageService => GetRessource(StateHolder.GetString(-2146975174), ResourceStrings.GetCurrent());
        public static string rs_Mois => GetRessource(StateHolder.GetString(-2146975122), ResourceStrings.GetCurrent());
        public static string rs_MoisDernier => GetRessource(StateHolder.GetString(-2146975108), ResourceStrings.GetCurrent());
        public static string rs_MoisEnCoursX => GetRessource(StateHolder.GetString(-2146974837), ResourceStrings.GetCurrent());
        public static string rs_MoisProchain => GetRessource(StateHolder.GetString(-2146974815), ResourceStrings.GetCurrent());
        public static string rs_Monaco => GetRessource(StateHolder.GetString(-2146974785), ResourceStrings.GetCurrent());
        public static string rs_Monetaire => GetRessource(StateHolder.GetString(-2146974769), ResourceStrings.GetCurrent());
        public static string rs_MonetaireAuto => GetRessource(StateHolder.GetString(-2146974760), ResourceStrings.GetCurrent());
        public static string rs_MonetaireKilo => GetRessource(StateHolder.GetString(-2146974735), ResourceStrings.GetCurrent());
        public static string rs_Monsieur => GetRessource(StateHolder.GetString(-2146974962), ResourceStrings.GetCurrent());
        public static string rs_Monter => GetRessource(StateHolder.GetString(-2146974952), ResourceStrings.GetCurrent());
        public static string rs_MonterFiltre => GetRessource(StateHolder.GetString(-2146974936), ResourceStrings.GetCurrent());
        public static string rs_MonterRequete => GetRessource(StateHolder.GetString(-2146974906), ResourceStrings.GetCurrent());
        public static string rs_Mot => GetRessource(StateHolder.GetString(-2146974881), ResourceStrings.GetCurrent());
        /// <summary>
        /// rs_MotdePasse, rs_MotDePasseActuel, rs_MotdePasseConfirm and rs_ModifierMotdePasse spell
        /// the same part with different letter case. Each spelling is its own identifier, so a
        /// caller using the wrong case fails to compile rather than silently picking a neighbouring
        /// entry.
        /// </summary>
        public static string rs_MotdePasse => GetRessource(StateHolder.GetString(-2146974878), ResourceStrings.GetCurrent());
        public static string rs_MotDePasseActuel => GetRessource(StateHolder.GetString(-2146974850), ResourceStrings.GetCurrent());
        public static string rs_MotDePasseAdmin => GetRessource(StateHolder.GetString(-2146975600), ResourceStrings.GetCurrent());
        public static string rs_MotDePasseAdminServeur => GetRessource(StateHolder.GetString(-2146975573), ResourceStrings.GetCurrent());
        /// <summary>
        /// The partial modifier merges these properties with every other member of Traduction,
        /// GetRessource among them, into one class. A new property name here must not clash with
        /// any member declared in any part of Traduction, or compilation fails.
        /// </summary>
        public static string rs_MotdePasseConfirm => GetRessource(StateHolder.GetString(-2146975541), ResourceStrings.GetCurrent());
    }
}
