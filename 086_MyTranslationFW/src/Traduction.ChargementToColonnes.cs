/*
 * Provides a block of read-only static string properties on the static partial class Traduction,
 * and each one is resolved on demand through GetRessource. Every getter passes GetRessource two
 * arguments: the result of StateHolder.iih called with the integer literal written on that line,
 * and the result of ResourceStrings.iir(). Nothing is cached or stored in fields here, so each
 * read repeats both calls and the GetRessource lookup, and returns whatever GetRessource yields at
 * that moment. The properties hold no state of their own and need no particular call order, so
 * callers simply read them by name.
 */
using System.Resources;

namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        #region r

        /// <summary>
        /// Reading this property calls StateHolder.iih(-2147071150) before ResourceStrings.iir(),
        /// because C# evaluates arguments left to right. It then returns GetRessource's result
        /// unchanged. If any of the three calls throws, the exception reaches the caller, since the
        /// getter has no handling of its own.
        /// </summary>
        public static string rs_ChargementInformationsUtilisateur => GetRessource(StateHolder.iih(-2147071150), ResourceStrings.iir());
        /// <summary>
        /// Like every entry here, this is an expression-bodied property rather than a field with an
        /// initializer. Nothing is computed when the type is initialized: the lookup runs only when
        /// the property is read, and again on every read.
        /// </summary>
        public static string rs_ChargementInfosUtilisateursGroupesRecuperedDepuisDomaineX => GetRessource(StateHolder.iih(-2147071865), ResourceStrings.iir());

        public static string rs_ChargementLicences => GetRessource(StateHolder.iih(-2147071808), ResourceStrings.iir());
        
        /// <summary>
        /// Only the integer literal tells this getter apart from its neighbours, because the second
        /// argument is ResourceStrings.iir() on every line. A new entry copied from here without
        /// changing -2147071772 would make exactly the same calls as rs_ChargementListSource and so
        /// return the same text.
        /// </summary>
        public static string rs_ChargementListSource => GetRessource(StateHolder.iih(-2147071772), ResourceStrings.iir());

        public static string rs_ChargementModelesEnCours => GetRessource(StateHolder.iih(-2147071750), ResourceStrings.iir());

        public static string rs_ChargementModeleX => GetRessource(StateHolder.iih(-2147071964), ResourceStrings.iir());

        public static string rs_ChargementPreference => GetRessource(StateHolder.iih(-2147071943), ResourceStrings.iir());

        public static string rs_ChargementProjet => GetRessource(StateHolder.iih(-2147071905), ResourceStrings.iir());

        public static string rs_ChargementProjetEnCours => GetRessource(StateHolder.iih(-2147071887), ResourceStrings.iir());

        /// <summary>
        /// The five rs_ChargementProjetServeur_ properties are independent lookups, each with its
        /// own literal. Nothing here groups them, checks that a caller picks one of them, or
        /// converts any value into one of them, so choosing the right one is up to the code that
        /// reads them.
        /// </summary>
        public static string rs_ChargementProjetServeur_Charge => GetRessource(StateHolder.iih(-2147071600), ResourceStrings.iir());

        public static string rs_ChargementProjetServeur_ChargementPlanifie => GetRessource(StateHolder.iih(-2147071560), ResourceStrings.iir());

        public static string rs_ChargementProjetServeur_EnCoursDeChargement => GetRessource(StateHolder.iih(-2147071500), ResourceStrings.iir());

        public static string rs_ChargementProjetServeur_EnErreur => GetRessource(StateHolder.iih(-2147071709), ResourceStrings.iir());

        public static string rs_ChargementProjetServeur_NonCharge => GetRessource(StateHolder.iih(-2147071659), ResourceStrings.iir());

        public static string rs_ChargementReport => GetRessource(StateHolder.iih(-2147071618), ResourceStrings.iir());

        /// <summary>
        /// rs_ChargementReport0 is not derived from rs_ChargementReport. It passes its own literal,
        /// -2147072368 instead of -2147071618, so the two can return unrelated text, and renaming
        /// or removing one has no effect on the other.
        /// </summary>
        public static string rs_ChargementReport0 => GetRessource(StateHolder.iih(-2147072368), ResourceStrings.iir());

        public static string rs_ChargementReportMaitre => GetRessource(StateHolder.iih(-2147072331), ResourceStrings.iir());

        public static string rs_ChargementReportMaitreEchoued => GetRessource(StateHolder.iih(-2147072299), ResourceStrings.iir());

        public static string rs_ChargementSource => GetRessource(StateHolder.iih(-2147072270), ResourceStrings.iir());

        public static string rs_ChargementSourceInstanceEnCours => GetRessource(StateHolder.iih(-2147072492), ResourceStrings.iir());

        public static string rs_ChargementUneTableDeCorrespondance => GetRessource(StateHolder.iih(-2147072449), ResourceStrings.iir());

        public static string rs_ChargementWindowImport => GetRessource(StateHolder.iih(-2147072413), ResourceStrings.iir());

        /// <summary>
        /// Every property is public and static, so no Traduction instance is needed. Renaming a
        /// property breaks each caller at compile time. Changing only its literal compiles cleanly
        /// but silently changes the text those callers receive.
        /// </summary>
        public static string rs_ChargerPremierNiveauAD => GetRessource(StateHolder.iih(-2147072125), ResourceStrings.iir());

        public static string rs_ChargerReportSelectionne => GetRessource(StateHolder.iih(-2147072093), ResourceStrings.iir());

        public static string rs_ChartNoData => GetRessource(StateHolder.iih(-2147072051), ResourceStrings.iir());

        /// <summary>
        /// Worked case: reading rs_Chaud twice in a row makes two calls to
        /// StateHolder.iih(-2147072040), two to ResourceStrings.iir() and two to GetRessource,
        /// because the getter keeps no copy. A caller that needs the same text many times in a loop
        /// can read it once into a local variable.
        /// </summary>
        public static string rs_Chaud => GetRessource(StateHolder.iih(-2147072040), ResourceStrings.iir());

        public static string rs_CheminAcces => GetRessource(StateHolder.iih(-2147072023), ResourceStrings.iir());

        /// <summary>
        /// The literals do not follow the order of the names. rs_CheminAcces uses -2147072023,
        /// while rs_CheminCelluleMalRenseigne, declared next, uses the lower -2147072252. Sorting,
        /// moving or regrouping these declarations is therefore harmless, since each getter carries
        /// its own literal.
        /// </summary>
        public static string rs_CheminCelluleMalRenseigne => GetRessource(StateHolder.iih(-2147072252), ResourceStrings.iir());

        public static string rs_CheminCellules => GetRessource(StateHolder.iih(-2147072223), ResourceStrings.iir());

        public static string rs_CheminClasseurPasTrouveSiOneDriveOuServeurDistantRecupererLocal => GetRessource(StateHolder.iih(-2147072199), ResourceStrings.iir());

        public static string rs_CheminDestinationMigration => GetRessource(StateHolder.iih(-2147072896), ResourceStrings.iir());

        public static string rs_CheminDestinationVide => GetRessource(StateHolder.iih(-2147072852), ResourceStrings.iir());

        public static string rs_CheminJournalActivite => GetRessource(StateHolder.iih(-2147072819), ResourceStrings.iir());

        public static string rs_CheminMySystemInvalide => GetRessource(StateHolder.iih(-2147072798), ResourceStrings.iir());

        /// <summary>
        /// As with rs_ChargementReport0, the trailing 0 makes this a separate property with literal
        /// -2147073022, distinct from the -2147072798 used by rs_CheminMySystemInvalide. Neither
        /// getter reads the other, so the two must be maintained independently.
        /// </summary>
        public static string rs_CheminMySystemInvalide0 => GetRessource(StateHolder.iih(-2147073022), ResourceStrings.iir());

        public static string rs_CheminMySystemsNonConfigured => GetRessource(StateHolder.iih(-2147072979), ResourceStrings.iir());

        public static string rs_CheminProduitCenter => GetRessource(StateHolder.iih(-2147072949), ResourceStrings.iir());

        public static string rs_CheminProjetLocal => GetRessource(StateHolder.iih(-2147072914), ResourceStrings.iir());

        public static string rs_CheminProjetReseau => GetRessource(StateHolder.iih(-2147072637), ResourceStrings.iir());

        public static string rs_CheminRenseignerVide => GetRessource(StateHolder.iih(-2147072601), ResourceStrings.iir());

        public static string rs_ChevronVoirLeDetail => GetRessource(StateHolder.iih(-2147072571), ResourceStrings.iir());

        public static string rs_Chine => GetRessource(StateHolder.iih(-2147072552), ResourceStrings.iir());

        /// <summary>
        /// No getter takes input from its caller, so the call site cannot change the result. Any
        /// difference between two reads of the same property can only come from what
        /// StateHolder.iih, ResourceStrings.iir or GetRessource return at that moment.
        /// </summary>
        public static string rs_ChoisirIdentityProviderType => GetRessource(StateHolder.iih(-2147072535), ResourceStrings.iir());

        public static string rs_ChoisirSource => GetRessource(StateHolder.iih(-2147072748), ResourceStrings.iir());

        public static string rs_ChoisirSourceDansBibliotheque => GetRessource(StateHolder.iih(-2147072723), ResourceStrings.iir());

        public static string rs_ChoisirUneSeuleValeur => GetRessource(StateHolder.iih(-2147072694), ResourceStrings.iir());

        public static string rs_ChoisirValeurPourFiltreAttribut => GetRessource(StateHolder.iih(-2147072661), ResourceStrings.iir());

        public static string rs_ChoisirValeurPourFiltreVariable => GetRessource(StateHolder.iih(-2147073390), ResourceStrings.iir());

        /// <summary>
        /// The identifier rs_ChoisissezLePréfixe contains an accented letter, which C# allows in
        /// names. Callers must spell it with the same character, and the source must stay in an
        /// encoding that keeps it. Its neighbour rs_ChoisissezLeSuffixe has no such letter.
        /// </summary>
        public static string rs_ChoisissezLePréfixe => GetRessource(StateHolder.iih(-2147073339), ResourceStrings.iir());

        public static string rs_ChoisissezLeSuffixe => GetRessource(StateHolder.iih(-2147073320), ResourceStrings.iir());

        public static string rs_ChoixAdministrateurPourProjet => GetRessource(StateHolder.iih(-2147073281), ResourceStrings.iir());

        /// <summary>
        /// C# identifiers are case-sensitive, so rs_ChoixAPI, rs_cli_compteARenseigner and every
        /// other name here must be referenced exactly as written. A reference that differs only in
        /// letter case is a compile error, not a lookup of the same text.
        /// </summary>
        public static string rs_ChoixAPI => GetRessource(StateHolder.iih(-2147073500), ResourceStrings.iir());

        public static string rs_ChoixCheminCenter => GetRessource(StateHolder.iih(-2147073482), ResourceStrings.iir());

        public static string rs_ChoixCodePostal => GetRessource(StateHolder.iih(-2147073461), ResourceStrings.iir());

        public static string rs_ChoixCompte => GetRessource(StateHolder.iih(-2147073438), ResourceStrings.iir());

        public static string rs_ChoixConsultationsMensuellesAutorised => GetRessource(StateHolder.iih(-2147073415), ResourceStrings.iir());

        public static string rs_ChoixDeLaLangueDAdmin => GetRessource(StateHolder.iih(-2147073106), ResourceStrings.iir());

        public static string rs_ChoixDeLaLicence => GetRessource(StateHolder.iih(-2147073073), ResourceStrings.iir());

        public static string rs_ChoixDeLaVariable => GetRessource(StateHolder.iih(-2147073055), ResourceStrings.iir());

        public static string rs_ChoixDesCouleurs => GetRessource(StateHolder.iih(-2147073030), ResourceStrings.iir());

        public static string rs_ChoixDesDiffusions => GetRessource(StateHolder.iih(-2147073252), ResourceStrings.iir());

        public static string rs_ChoixDesreportsAMettreAJour => GetRessource(StateHolder.iih(-2147073232), ResourceStrings.iir());

        public static string rs_ChoixDossier => GetRessource(StateHolder.iih(-2147073185), ResourceStrings.iir());

        public static string rs_ChoixDrive => GetRessource(StateHolder.iih(-2147073163), ResourceStrings.iir());

        public static string rs_ChoixDuDesFichiers => GetRessource(StateHolder.iih(-2147073919), ResourceStrings.iir());

        public static string rs_ChoixDuDesProjetsADeconnecter => GetRessource(StateHolder.iih(-2147073883), ResourceStrings.iir());

        public static string rs_ChoixDuFichier => GetRessource(StateHolder.iih(-2147073854), ResourceStrings.iir());

        public static string rs_ChoixDuProjetEssentialOuBE => GetRessource(StateHolder.iih(-2147073830), ResourceStrings.iir());

        /// <summary>
        /// rs_ChoixFichier and rs_ChoixDuFichier, declared a few entries earlier, are separate
        /// lookups with literals -2147074042 and -2147073854. Names that look alike here never
        /// imply shared text. Each getter goes through GetRessource with its own value.
        /// </summary>
        public static string rs_ChoixFichier => GetRessource(StateHolder.iih(-2147074042), ResourceStrings.iir());

        public static string rs_ChoixIndicateur => GetRessource(StateHolder.iih(-2147074020), ResourceStrings.iir());

        public static string rs_ChoixJours => GetRessource(StateHolder.iih(-2147073993), ResourceStrings.iir());

        public static string rs_ChoixLangue => GetRessource(StateHolder.iih(-2147073981), ResourceStrings.iir());

        public static string rs_ChoixLangueCourt => GetRessource(StateHolder.iih(-2147073954), ResourceStrings.iir());

        public static string rs_ChoixModeles => GetRessource(StateHolder.iih(-2147073936), ResourceStrings.iir());

        public static string rs_ChoixOuiNonSuppressionPaletteProjet => GetRessource(StateHolder.iih(-2147073650), ResourceStrings.iir());

        public static string rs_ChoixReinitFormat => GetRessource(StateHolder.iih(-2147073603), ResourceStrings.iir());

        public static string rs_ChoixRequete => GetRessource(StateHolder.iih(-2147073578), ResourceStrings.iir());

        public static string rs_ChoixSauvegarde => GetRessource(StateHolder.iih(-2147073556), ResourceStrings.iir());

        public static string rs_ChoixServeur => GetRessource(StateHolder.iih(-2147073785), ResourceStrings.iir());

        public static string rs_ChoixServeurCompteHebergementProjet => GetRessource(StateHolder.iih(-2147073763), ResourceStrings.iir());

        public static string rs_ChoixServeurFTP => GetRessource(StateHolder.iih(-2147073728), ResourceStrings.iir());

        public static string rs_ChoixTableConsolidee => GetRessource(StateHolder.iih(-2147073701), ResourceStrings.iir());

        public static string rs_ChoixUtilisateur => GetRessource(StateHolder.iih(-2147073671), ResourceStrings.iir());

        /// <summary>
        /// Nothing here requires the literals to be contiguous, ordered or unique. Here the values
        /// move from the -2147073xxx and -2147074xxx range to -2147041645. A duplicated literal
        /// would still compile, and the two properties would then make identical calls.
        /// </summary>
        public static string rs_ChpIntrouvable => GetRessource(StateHolder.iih(-2147041645), ResourceStrings.iir());

        public static string rs_Cible => GetRessource(StateHolder.iih(-2147041621), ResourceStrings.iir());

        /// <summary>
        /// rs_Classeur and rs_Classeurs, declared later, differ only by a final letter in their
        /// names, yet each passes its own literal (-2147041608 and -2147041510). Callers must
        /// choose between them by name, because neither getter falls back to the other.
        /// </summary>
        public static string rs_Classeur => GetRessource(StateHolder.iih(-2147041608), ResourceStrings.iir());

        public static string rs_Classeur0DejaOuvertDansExcel => GetRessource(StateHolder.iih(-2147041590), ResourceStrings.iir());

        public static string rs_Classeur0DiffusionContientElementsEnErreur => GetRessource(StateHolder.iih(-2147041552), ResourceStrings.iir());

        public static string rs_ClasseurContient0ElementsObsoletes => GetRessource(StateHolder.iih(-2147041748), ResourceStrings.iir());

        public static string rs_ClasseurContientAucuneFeuilleZoneNommedX => GetRessource(StateHolder.iih(-2147041712), ResourceStrings.iir());

        public static string rs_ClasseurContientUnElementObsolete => GetRessource(StateHolder.iih(-2147041406), ResourceStrings.iir());

        public static string rs_ClasseurEntier => GetRessource(StateHolder.iih(-2147041353), ResourceStrings.iir());

        public static string rs_ClasseurExcel => GetRessource(StateHolder.iih(-2147041329), ResourceStrings.iir());

        public static string rs_ClasseurNecessiteEnregistreAvantDePouvoirEtreDiffuse => GetRessource(StateHolder.iih(-2147041308), ResourceStrings.iir());

        public static string rs_Classeurs => GetRessource(StateHolder.iih(-2147041510), ResourceStrings.iir());

        public static string rs_ClasseursBE => GetRessource(StateHolder.iih(-2147041481), ResourceStrings.iir());

        public static string rs_ClasseursMigres => GetRessource(StateHolder.iih(-2147041470), ResourceStrings.iir());

        public static string rs_ClasseurSource => GetRessource(StateHolder.iih(-2147041435), ResourceStrings.iir());

        public static string rs_Classic => GetRessource(StateHolder.iih(-2147041411), ResourceStrings.iir());

        /// <summary>
        /// rs_Cle starts a run of properties whose names begin with Cle or Clef. Each is still a
        /// single GetRessource call. The shared beginning of the names creates no grouping, no
        /// shared value and no dependency among them.
        /// </summary>
        public static string rs_Cle => GetRessource(StateHolder.iih(-2147042164), ResourceStrings.iir());

        public static string rs_CleActivation => GetRessource(StateHolder.iih(-2147042157), ResourceStrings.iir());

        public static string rs_CleActivationInvalide => GetRessource(StateHolder.iih(-2147042136), ResourceStrings.iir());

        public static string rs_CleActivationNonValide => GetRessource(StateHolder.iih(-2147042103), ResourceStrings.iir());

        public static string rs_CleActivationNonVide => GetRessource(StateHolder.iih(-2147042071), ResourceStrings.iir());

        public static string rs_CleAuthentificationPourEmbedded => GetRessource(StateHolder.iih(-2147042289), ResourceStrings.iir());

        public static string rs_CleDeLicence => GetRessource(StateHolder.iih(-2147042250), ResourceStrings.iir());

        public static string rs_CleDeProduit => GetRessource(StateHolder.iih(-2147042228), ResourceStrings.iir());

        public static string rs_CleDesactivation => GetRessource(StateHolder.iih(-2147042214), ResourceStrings.iir());

        public static string rs_CleEnregistrement => GetRessource(StateHolder.iih(-2147042180), ResourceStrings.iir());

        public static string rs_CleEntree => GetRessource(StateHolder.iih(-2147041903), ResourceStrings.iir());

        /// <summary>
        /// rs_ClefEnDouble (literal -2147041886) and rs_ClefsEnDouble (literal -2147041864) are two
        /// distinct entries. Swapping one for the other in a caller compiles without complaint, so
        /// only the name chosen decides which text is returned.
        /// </summary>
        public static string rs_ClefEnDouble => GetRessource(StateHolder.iih(-2147041886), ResourceStrings.iir());

        public static string rs_ClefsEnDouble => GetRessource(StateHolder.iih(-2147041864), ResourceStrings.iir());

        public static string rs_ClefsProduitsSuivantesInvalides => GetRessource(StateHolder.iih(-2147041839), ResourceStrings.iir());

        public static string rs_CleLicence => GetRessource(StateHolder.iih(-2147041800), ResourceStrings.iir());

        public static string rs_CleLicenseDoitEtreRenseignee => GetRessource(StateHolder.iih(-2147042028), ResourceStrings.iir());

        public static string rs_ClePrimaire => GetRessource(StateHolder.iih(-2147041998), ResourceStrings.iir());

        public static string rs_ClePrimaireSurChampX => GetRessource(StateHolder.iih(-2147041975), ResourceStrings.iir());

        public static string rs_ClePrimaireSurPlusieursChamps => GetRessource(StateHolder.iih(-2147041937), ResourceStrings.iir());

        /// <summary>
        /// rs_CleProduit and rs_CleProduitDoitEtreRenseignee have different literals and are not
        /// checked against each other. Long descriptive names like those that follow are ordinary
        /// identifiers with no effect on the lookup. Only the literal and the two calls matter.
        /// </summary>
        public static string rs_CleProduit => GetRessource(StateHolder.iih(-2147042668), ResourceStrings.iir());

        public static string rs_CleProduitDoitEtreRenseignee => GetRessource(StateHolder.iih(-2147042656), ResourceStrings.iir());

        public static string rs_CleProduitPasRetrouveeOuErreurEnvoiDesDonneesDeLExtension => GetRessource(StateHolder.iih(-2147042610), ResourceStrings.iir());

        public static string rs_ClePublicationManuellePasRetrouvedPourCeCompte => GetRessource(StateHolder.iih(-2147042805), ResourceStrings.iir());

        public static string rs_ClePublique => GetRessource(StateHolder.iih(-2147042749), ResourceStrings.iir());

        public static string rs_CleServeurNonRenseigner => GetRessource(StateHolder.iih(-2147042722), ResourceStrings.iir());

        public static string rs_CleTraitement => GetRessource(StateHolder.iih(-2147042695), ResourceStrings.iir());

        public static string rs_CleXAbsenteRetourServeurAuthentification => GetRessource(StateHolder.iih(-2147042410), ResourceStrings.iir());

        /// <summary>
        /// Properties whose names begin with rs_cli_ follow exactly the same expression as the
        /// rest. The prefix is only part of the identifier, and nothing in the getter treats these
        /// entries differently from the others in the class.
        /// </summary>
        public static string rs_cli_AddServeurSecondaire => GetRessource(StateHolder.iih(-2147042368), ResourceStrings.iir());

        public static string rs_cli_AfficherProprietesConnexion => GetRessource(StateHolder.iih(-2147042334), ResourceStrings.iir());

        public static string rs_cli_AppiquerObsolescence => GetRessource(StateHolder.iih(-2147042539), ResourceStrings.iir());

        public static string rs_cli_AuthentifiedSurServeurAvecPwd => GetRessource(StateHolder.iih(-2147042505), ResourceStrings.iir());

        public static string rs_cli_CheminProjetARef => GetRessource(StateHolder.iih(-2147042472), ResourceStrings.iir());

        public static string rs_cli_CommandeObsolete => GetRessource(StateHolder.iih(-2147042434), ResourceStrings.iir());

        /// <summary>
        /// This getter takes no parameters and applies no formatting of its own. Whatever text
        /// GetRessource returns is handed back exactly as received, so any values a caller wants
        /// combined with it must be added by that caller after reading the property.
        /// </summary>
        public static string rs_cli_Compte0Licence1Ajouted => GetRessource(StateHolder.iih(-2147043172), ResourceStrings.iir());

        public static string rs_cli_Compte0Licence1Modified => GetRessource(StateHolder.iih(-2147043144), ResourceStrings.iir());

        public static string rs_cli_Compte0Licence1Removed => GetRessource(StateHolder.iih(-2147043097), ResourceStrings.iir());

        public static string rs_cli_compteARenseigner => GetRessource(StateHolder.iih(-2147043325), ResourceStrings.iir());

        public static string rs_cli_CompteIntrouvable0Serveur1 => GetRessource(StateHolder.iih(-2147043296), ResourceStrings.iir());

        public static string rs_cli_ConfigureActiveDirectory => GetRessource(StateHolder.iih(-2147043256), ResourceStrings.iir());

        public static string rs_cli_ConfigureEntraID => GetRessource(StateHolder.iih(-2147043210), ResourceStrings.iir());

        public static string rs_cli_CreerNouveauProjet => GetRessource(StateHolder.iih(-2147042924), ResourceStrings.iir());

        public static string rs_cli_DemandeSelectionCompte => GetRessource(StateHolder.iih(-2147042892), ResourceStrings.iir());

        public static string rs_cli_DescriptionCommandeAccountCreate => GetRessource(StateHolder.iih(-2147042864), ResourceStrings.iir());

        public static string rs_cli_DescriptionCommandeInfo => GetRessource(StateHolder.iih(-2147043066), ResourceStrings.iir());

        public static string rs_cli_DescriptionCommandeListBalancing => GetRessource(StateHolder.iih(-2147043027), ResourceStrings.iir());

        public static string rs_cli_DescriptionCommandeListeProjet => GetRessource(StateHolder.iih(-2147042989), ResourceStrings.iir());

        public static string rs_cli_DescriptionCommandeListerCompteLicence => GetRessource(StateHolder.iih(-2147043705), ResourceStrings.iir());

        /// <summary>
        /// The literals in the rs_cli_ run jump around just as elsewhere: -2147043661 here follows
        /// -2147043705. So, as throughout the region, a literal cannot be inferred from a
        /// property's neighbours when adding an entry, and has to be written out explicitly.
        /// </summary>
        public static string rs_cli_DescriptionCommandeRemoveIDP => GetRessource(StateHolder.iih(-2147043661), ResourceStrings.iir());

        public static string rs_cli_DescriptionCommandeServeurSet => GetRessource(StateHolder.iih(-2147043611), ResourceStrings.iir());

        public static string rs_cli_DescriptionCommandeServeurSetCenterURL => GetRessource(StateHolder.iih(-2147043826), ResourceStrings.iir());

        public static string rs_cli_DescriptionCommandeSupprimerCompteLicence => GetRessource(StateHolder.iih(-2147043782), ResourceStrings.iir());

        public static string rs_cli_DescriptionConfigureFournisseurIdentite => GetRessource(StateHolder.iih(-2147043725), ResourceStrings.iir());

        public static string rs_cli_DescriptionDereferencerProjet => GetRessource(StateHolder.iih(-2147043410), ResourceStrings.iir());

        public static string rs_cli_DescriptionLogin => GetRessource(StateHolder.iih(-2147043373), ResourceStrings.iir());

        public static string rs_cli_DescriptionLogout => GetRessource(StateHolder.iih(-2147043343), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleBalancing => GetRessource(StateHolder.iih(-2147043562), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleEmbedded => GetRessource(StateHolder.iih(-2147043522), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleGroupesLicences => GetRessource(StateHolder.iih(-2147043481), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleLicence => GetRessource(StateHolder.iih(-2147044203), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleLocal => GetRessource(StateHolder.iih(-2147044173), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleLocalClient => GetRessource(StateHolder.iih(-2147044129), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleLocalServer => GetRessource(StateHolder.iih(-2147044351), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleProjectGroups => GetRessource(StateHolder.iih(-2147044309), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleProjectUsers => GetRessource(StateHolder.iih(-2147044257), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleProjet => GetRessource(StateHolder.iih(-2147043968), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleServeur => GetRessource(StateHolder.iih(-2147043921), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleServeurCompte => GetRessource(StateHolder.iih(-2147043883), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleServeurConf => GetRessource(StateHolder.iih(-2147043847), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleServeurProjets => GetRessource(StateHolder.iih(-2147044061), ResourceStrings.iir());

        public static string rs_cli_DescriptionModuleUsersLicences => GetRessource(StateHolder.iih(-2147044010), ResourceStrings.iir());

        public static string rs_cli_DescriptionRootCommand => GetRessource(StateHolder.iih(-2147043974), ResourceStrings.iir());

        public static string rs_cli_DescriptionSelectProject => GetRessource(StateHolder.iih(-2147044698), ResourceStrings.iir());

        public static string rs_cli_DescriptionSetAccount => GetRessource(StateHolder.iih(-2147044660), ResourceStrings.iir());

        /// <summary>
        /// Because the properties are static and touch no field declared in this class, concurrent
        /// reads from several threads involve no state held here. Whether such reads are safe
        /// depends entirely on StateHolder.iih, ResourceStrings.iir and GetRessource.
        /// </summary>
        public static string rs_cli_ErreurParametre => GetRessource(StateHolder.iih(-2147044631), ResourceStrings.iir());

        public static string rs_cli_FormatSortie => GetRessource(StateHolder.iih(-2147044852), ResourceStrings.iir());

        public static string rs_cli_GestionImportUtilisateurs => GetRessource(StateHolder.iih(-2147044826), ResourceStrings.iir());

        public static string rs_cli_GestionMaintenanceProjet => GetRessource(StateHolder.iih(-2147044785), ResourceStrings.iir());

        public static string rs_cli_Help => GetRessource(StateHolder.iih(-2147044747), ResourceStrings.iir());

        public static string rs_cli_ListeComptes => GetRessource(StateHolder.iih(-2147044473), ResourceStrings.iir());

        public static string rs_cli_ListeParametresBDD => GetRessource(StateHolder.iih(-2147044455), ResourceStrings.iir());

        public static string rs_cli_ListerConnexions => GetRessource(StateHolder.iih(-2147044423), ResourceStrings.iir());

        public static string rs_cli_LoginAdminProjet => GetRessource(StateHolder.iih(-2147044385), ResourceStrings.iir());

        public static string rs_cli_ModifierProprietesConnexion => GetRessource(StateHolder.iih(-2147044355), ResourceStrings.iir());

        public static string rs_cli_noeudRacine => GetRessource(StateHolder.iih(-2147044572), ResourceStrings.iir());

        public static string rs_cli_NomBddPourMultiBase => GetRessource(StateHolder.iih(-2147044545), ResourceStrings.iir());

        public static string rs_cli_NomCompletConnexion => GetRessource(StateHolder.iih(-2147044514), ResourceStrings.iir());

        public static string rs_cli_NomCompteLicenceARemove => GetRessource(StateHolder.iih(-2147044487), ResourceStrings.iir());

        public static string rs_cli_NomOuAdresseServeur => GetRessource(StateHolder.iih(-2147045212), ResourceStrings.iir());

        public static string rs_cli_NomProjetRemove => GetRessource(StateHolder.iih(-2147045177), ResourceStrings.iir());

        public static string rs_cli_NonAuthentifiedSurServeurAvecPwd => GetRessource(StateHolder.iih(-2147045158), ResourceStrings.iir());

        /// <summary>
        /// If GetRessource returns null or an empty string, this property passes that value
        /// straight through. No fallback text or null check exists in any getter here, so code that
        /// displays the value gets whatever GetRessource produced for that case.
        /// </summary>
        public static string rs_cli_Options0RequiseOptionsConnectionProjetNePeuventEtreRenseigneesIsolement => GetRessource(StateHolder.iih(-2147045368), ResourceStrings.iir());

        public static string rs_cli_Projet0Added => GetRessource(StateHolder.iih(-2147045273), ResourceStrings.iir());

        public static string rs_cli_Projet0Cree => GetRessource(StateHolder.iih(-2147045255), ResourceStrings.iir());

        public static string rs_cli_Projet0Deleted => GetRessource(StateHolder.iih(-2147044976), ResourceStrings.iir());

        public static string rs_cli_RefreshTokens => GetRessource(StateHolder.iih(-2147044940), ResourceStrings.iir());

        public static string rs_cli_RemoveServeurSecondaire => GetRessource(StateHolder.iih(-2147044919), ResourceStrings.iir());

        public static string rs_cli_requis => GetRessource(StateHolder.iih(-2147044876), ResourceStrings.iir());

        public static string rs_cli_ServeurErreurArgOuOption => GetRessource(StateHolder.iih(-2147045120), ResourceStrings.iir());

        public static string rs_cli_sslError => GetRessource(StateHolder.iih(-2147045074), ResourceStrings.iir());

        public static string rs_cli_TestServeurSecondaire => GetRessource(StateHolder.iih(-2147045052), ResourceStrings.iir());

        public static string rs_cli_UnCOmpteDoitEtreSelectionnedPourSelectProjet => GetRessource(StateHolder.iih(-2147045023), ResourceStrings.iir());

        public static string rs_cli_UtilisateurNonLoggued => GetRessource(StateHolder.iih(-2147045733), ResourceStrings.iir());

        /// <summary>
        /// Reading a property never writes anything in this class. Callers can therefore read these
        /// properties in any order and as often as needed, and the result of one read never changes
        /// the input to a later one.
        /// </summary>
        public static string rs_cli_ValeurDe0DoitEtreCompriseEntre1Et2 => GetRessource(StateHolder.iih(-2147045692), ResourceStrings.iir());

        public static string rs_cli_VeuillezSelectionnerProjet => GetRessource(StateHolder.iih(-2147045644), ResourceStrings.iir());

        public static string rs_cli_VeuillezSelectServerADereferencer => GetRessource(StateHolder.iih(-2147045860), ResourceStrings.iir());

        /// <summary>
        /// rs_ClientAncien and rs_ClientTropAncien, declared a few entries later, are independent
        /// lookups with literals -2147045811 and -2147045458. Neither is built from the other's
        /// text.
        /// </summary>
        public static string rs_ClientAncien => GetRessource(StateHolder.iih(-2147045811), ResourceStrings.iir());

        public static string rs_ClientSecret => GetRessource(StateHolder.iih(-2147045797), ResourceStrings.iir());

        public static string rs_ClientSecretOperationPasReversibleVVContinuer => GetRessource(StateHolder.iih(-2147045775), ResourceStrings.iir());

        public static string rs_ClientTropAncien => GetRessource(StateHolder.iih(-2147045458), ResourceStrings.iir());

        public static string rs_Cliquez => GetRessource(StateHolder.iih(-2147045440), ResourceStrings.iir());

        public static string rs_CliquezFlecheAutreNomUtilisateurOuCompte => GetRessource(StateHolder.iih(-2147045421), ResourceStrings.iir());

        public static string rs_CliquezIciPourModifierFichierAImporter => GetRessource(StateHolder.iih(-2147045619), ResourceStrings.iir());

        public static string rs_CliquezPrecedentAutreNomUtilisateurOuCompte => GetRessource(StateHolder.iih(-2147045571), ResourceStrings.iir());

        public static string rs_CliquezSur => GetRessource(StateHolder.iih(-2147045528), ResourceStrings.iir());

        /// <summary>
        /// rs_Cloud follows the same pattern with literal -2147046268. Like every getter, it is
        /// evaluated lazily on each access, so no work is done for properties that callers never
        /// read.
        /// </summary>
        public static string rs_Cloud => GetRessource(StateHolder.iih(-2147046268), ResourceStrings.iir());

        public static string rs_CocheOptionInviteRenseignerCleProduit => GetRessource(StateHolder.iih(-2147046251), ResourceStrings.iir());
        /// <summary>
        /// Declaring this property directly below the previous one, with no blank line between
        /// them, has no effect. Each property is self-contained, and its getter runs only when the
        /// property itself is read.
        /// </summary>
        public static string rs_CocherChampsUtilisesDansReportUniquement => GetRessource(StateHolder.iih(-2147046214), ResourceStrings.iir());

        public static string rs_CochezPourQueSegmentCreeNouvelleLigneColonne => GetRessource(StateHolder.iih(-2147046156), ResourceStrings.iir());

        public static string rs_CodeActivationInvalide => GetRessource(StateHolder.iih(-2147046366), ResourceStrings.iir());

        public static string rs_CodeActivationNonValide => GetRessource(StateHolder.iih(-2147046334), ResourceStrings.iir());

        public static string rs_CodeActivationNonVide => GetRessource(StateHolder.iih(-2147046291), ResourceStrings.iir());

        /// <summary>
        /// rs_CodeErreurXY, like every other getter here, returns a string and takes no arguments.
        /// Nothing here inserts codes or other values into the text; that remains with the caller.
        /// </summary>
        public static string rs_CodeErreurXY => GetRessource(StateHolder.iih(-2147046014), ResourceStrings.iir());

        public static string rs_CodeInvalideOuPerime => GetRessource(StateHolder.iih(-2147045992), ResourceStrings.iir());

        public static string rs_CodePostal => GetRessource(StateHolder.iih(-2147045954), ResourceStrings.iir());

        public static string rs_CodePostalInexistant => GetRessource(StateHolder.iih(-2147045942), ResourceStrings.iir());

        public static string rs_CodePostalInvalide => GetRessource(StateHolder.iih(-2147045912), ResourceStrings.iir());

        /// <summary>
        /// rs_Coller and the rs_Coller… and rs_Collez… properties after it each pass a distinct
        /// literal (rs_Coller uses -2147046132). Their shared name beginnings do not create a
        /// shared value.
        /// </summary>
        public static string rs_Coller => GetRessource(StateHolder.iih(-2147046132), ResourceStrings.iir());

        public static string rs_CollerAvecRedim => GetRessource(StateHolder.iih(-2147046116), ResourceStrings.iir());

        public static string rs_CollerCleRetournDessous => GetRessource(StateHolder.iih(-2147046089), ResourceStrings.iir());

        public static string rs_CollerDonneesPressePapier => GetRessource(StateHolder.iih(-2147046058), ResourceStrings.iir());

        public static string rs_CollerDonneesPressePapierPoint => GetRessource(StateHolder.iih(-2147046029), ResourceStrings.iir());

        public static string rs_CollerFormat => GetRessource(StateHolder.iih(-2147046757), ResourceStrings.iir());

        public static string rs_CollezLaCleDeLicenceEnvoyeeParMail => GetRessource(StateHolder.iih(-2147046735), ResourceStrings.iir());

        /// <summary>
        /// rs_Colonne (-2147046683) and rs_Colonnes (-2147046668) are separate lookups, so a caller
        /// needing one of them must use that exact property.
        /// </summary>
        public static string rs_Colonne => GetRessource(StateHolder.iih(-2147046683), ResourceStrings.iir());

        /// <summary>
        /// A new entry added after this one needs a name not already declared on Traduction, or the
        /// class fails to compile. It also needs its own literal, or it will make the same calls as
        /// the property whose literal it copies.
        /// </summary>
        public static string rs_Colonnes => GetRessource(StateHolder.iih(-2147046668), ResourceStrings.iir());

        #endregion
    }
}
