/*
 * Exposes a block of read-only static string properties on the partial static class Traduction.
 * Each one returns whatever GetRessource yields for two arguments it builds when read:
 * StateHolder.iih applied to that property's own negative integer literal, and the result of
 * ResourceStrings.iir(). The literal is the only thing that differs from one property to the next.
 * No field is declared and nothing is cached, so every read repeats both calls and the lookup, and
 * two reads can differ if what those methods consult has changed. The properties do not depend on
 * one another and can be read in any order.
 */
namespace MyTranslation.FW
{
public static partial class Traduction {
 /// <summary>
 /// C# evaluates arguments left to right, so each read runs StateHolder.iih on the literal first,
 /// then ResourceStrings.iir(), and only then GetRessource. An exception from iih skips both later
 /// calls, and one from iir skips GetRessource. In either case the exception surfaces from this
 /// property's getter.
 /// </summary>
 public static string rs_PositionTitreParDefaut { get { return GetRessource(StateHolder.iih(-2147218727), ResourceStrings.iir()); } }
  /// <summary>
  /// This literal (-2147218695) is larger than the one above (-2147218727), while the next one
  /// (-2147218933) is smaller. The literals follow no numeric order that matches the alphabetical
  /// order of the names. Neighbouring entries therefore say nothing about the value a new entry
  /// needs.
  /// </summary>
  public static string rs_Positive { get { return GetRessource(StateHolder.iih(-2147218695), ResourceStrings.iir()); } }
  /// <summary>
  /// When adding an entry by copying a line, change the integer literal along with the name. A
  /// copied literal still compiles, and it leaves two differently named properties making identical
  /// calls and returning the same result.
  /// </summary>
  public static string rs_PossedeEltVerrouilled { get { return GetRessource(StateHolder.iih(-2147218933), ResourceStrings.iir()); } }
  public static string rs_Poste { get { return GetRessource(StateHolder.iih(-2147218904), ResourceStrings.iir()); } }
  public static string rs_PosteConfigured { get { return GetRessource(StateHolder.iih(-2147218887), ResourceStrings.iir()); } }
  public static string rs_Postes { get { return GetRessource(StateHolder.iih(-2147218864), ResourceStrings.iir()); } }
  public static string rs_PostesConfigureds { get { return GetRessource(StateHolder.iih(-2147218848), ResourceStrings.iir()); } }
  public static string rs_PostesUtilises { get { return GetRessource(StateHolder.iih(-2147218555), ResourceStrings.iir()); } }
  /// <summary>
  /// Being static with only a getter, this is read as Traduction.rs_PostgreSQL and can't be
  /// assigned. To change the text it returns, the inputs consulted by StateHolder.iih,
  /// ResourceStrings.iir() or GetRessource have to change, not this line.
  /// </summary>
  public static string rs_PostgreSQL { get { return GetRessource(StateHolder.iih(-2147218531), ResourceStrings.iir()); } }
  public static string rs_PourActiverLicenceSaisissezCleTraitement { get { return GetRessource(StateHolder.iih(-2147218519), ResourceStrings.iir()); } }
  public static string rs_PourAjouterUneTable { get { return GetRessource(StateHolder.iih(-2147218469), ResourceStrings.iir()); } }
  public static string rs_Pourcentage { get { return GetRessource(StateHolder.iih(-2147218434), ResourceStrings.iir()); } }
  public static string rs_Pourcentages { get { return GetRessource(StateHolder.iih(-2147218667), ResourceStrings.iir()); } }
  public static string rs_PourCorrigerProblemeRetirerUtilisateursGestion { get { return GetRessource(StateHolder.iih(-2147218653), ResourceStrings.iir()); } }
  public static string rs_PourCorrigerVerifiezConnexionEtConfigFournisseurIdentiteOuRetirerUtilisateurs { get { return GetRessource(StateHolder.iih(-2147218597), ResourceStrings.iir()); } }
  public static string rs_PourTelechargerVersionMiseAJour { get { return GetRessource(StateHolder.iih(-2147219280), ResourceStrings.iir()); } }
  /// <summary>
  /// Each access runs the full chain of three calls. Code that reads one of these properties inside
  /// a loop repeats that work on every pass. Reading it once into a local before the loop yields
  /// the same string, provided the state behind the calls does not change in between.
  /// </summary>
  public static string rs_Precedent { get { return GetRessource(StateHolder.iih(-2147219237), ResourceStrings.iir()); } }
  public static string rs_PrecedenteTentativeConnexionAnnuleeOuEchoueeVeuillezPatienterConnectCloud { get { return GetRessource(StateHolder.iih(-2147219212), ResourceStrings.iir()); } }
  public static string rs_PrecedentInteropTcd { get { return GetRessource(StateHolder.iih(-2147219391), ResourceStrings.iir()); } }
  public static string rs_PrecisezFormatDonneesFichierLocal { get { return GetRessource(StateHolder.iih(-2147219356), ResourceStrings.iir()); } }
  public static string rs_Preferences { get { return GetRessource(StateHolder.iih(-2147219063), ResourceStrings.iir()); } }
  public static string rs_PreferencesEtc { get { return GetRessource(StateHolder.iih(-2147219036), ResourceStrings.iir()); } }
  public static string rs_Prefixe { get { return GetRessource(StateHolder.iih(-2147219012), ResourceStrings.iir()); } }
  public static string rs_PrefixerNomSQLPar { get { return GetRessource(StateHolder.iih(-2147218993), ResourceStrings.iir()); } }
  public static string rs_PrefixerPar { get { return GetRessource(StateHolder.iih(-2147218976), ResourceStrings.iir()); } }
  public static string rs_Premier { get { return GetRessource(StateHolder.iih(-2147218945), ResourceStrings.iir()); } }
  public static string rs_Premiere { get { return GetRessource(StateHolder.iih(-2147219186), ResourceStrings.iir()); } }
  public static string rs_PremiereCelluleIndicateurEn { get { return GetRessource(StateHolder.iih(-2147219176), ResourceStrings.iir()); } }
  public static string rs_PremiereColonne { get { return GetRessource(StateHolder.iih(-2147219129), ResourceStrings.iir()); } }
  public static string rs_PremiereConnexion { get { return GetRessource(StateHolder.iih(-2147219106), ResourceStrings.iir()); } }
  public static string rs_PremiereLettreMaj { get { return GetRessource(StateHolder.iih(-2147219085), ResourceStrings.iir()); } }
  public static string rs_PremiereLigne { get { return GetRessource(StateHolder.iih(-2147219820), ResourceStrings.iir()); } }
  public static string rs_PremiereLigneContientLibelles { get { return GetRessource(StateHolder.iih(-2147219795), ResourceStrings.iir()); } }
  public static string rs_PremiereLigneEtColonne { get { return GetRessource(StateHolder.iih(-2147219766), ResourceStrings.iir()); } }
  public static string rs_PremierEnChiffre { get { return GetRessource(StateHolder.iih(-2147219734), ResourceStrings.iir()); } }
  public static string rs_Prenom { get { return GetRessource(StateHolder.iih(-2147219956), ResourceStrings.iir()); } }
  public static string rs_Prescripteur { get { return GetRessource(StateHolder.iih(-2147219940), ResourceStrings.iir()); } }
  public static string rs_Preselection { get { return GetRessource(StateHolder.iih(-2147219926), ResourceStrings.iir()); } }
  public static string rs_Presentation { get { return GetRessource(StateHolder.iih(-2147219904), ResourceStrings.iir()); } }
  public static string rs_Pret { get { return GetRessource(StateHolder.iih(-2147219874), ResourceStrings.iir()); } }
  public static string rs_PrevenirUtilisateurs { get { return GetRessource(StateHolder.iih(-2147219860), ResourceStrings.iir()); } }
  public static string rs_Previsualisation { get { return GetRessource(StateHolder.iih(-2147219582), ResourceStrings.iir()); } }
  /// <summary>
  /// C# identifiers are case-sensitive, so this lower-case name is exactly what callers must write.
  /// A capitalized spelling would name a different member and would not resolve to this property.
  /// </summary>
  public static string rs_principal { get { return GetRessource(StateHolder.iih(-2147219548), ResourceStrings.iir()); } }
  public static string rs_Probleme { get { return GetRessource(StateHolder.iih(-2147219535), ResourceStrings.iir()); } }
  public static string rs_ProblemeCenterNonAccessible { get { return GetRessource(StateHolder.iih(-2147219517), ResourceStrings.iir()); } }
  public static string rs_ProblemeChamp { get { return GetRessource(StateHolder.iih(-2147219474), ResourceStrings.iir()); } }
  /// <summary>
  /// Despite the shared stem, this property and rs_ProblemeChamp above pass different literals
  /// (-2147219705 versus -2147219474). They reach StateHolder.iih with different inputs and are
  /// separate entries, so neither can stand in for the other.
  /// </summary>
  public static string rs_ProblemeChamp0 { get { return GetRessource(StateHolder.iih(-2147219705), ResourceStrings.iir()); } }
  public static string rs_ProblemeChargementGroupeX { get { return GetRessource(StateHolder.iih(-2147219681), ResourceStrings.iir()); } }
  public static string rs_ProblemeChargementUtilisateurX { get { return GetRessource(StateHolder.iih(-2147219656), ResourceStrings.iir()); } }
  public static string rs_ProblemeConfigration { get { return GetRessource(StateHolder.iih(-2147219616), ResourceStrings.iir()); } }
  public static string rs_ProblemeConnexionAuDomaine { get { return GetRessource(StateHolder.iih(-2147220346), ResourceStrings.iir()); } }
  public static string rs_ProblemeConnexionIdentityProvider { get { return GetRessource(StateHolder.iih(-2147220318), ResourceStrings.iir()); } }
  public static string rs_ProblemeConnexionProjet0LoginIncorrect { get { return GetRessource(StateHolder.iih(-2147220265), ResourceStrings.iir()); } }
  public static string rs_ProblemeDecryptageLicences { get { return GetRessource(StateHolder.iih(-2147220473), ResourceStrings.iir()); } }
  public static string rs_ProblemeInitialisationComplementModele { get { return GetRessource(StateHolder.iih(-2147220445), ResourceStrings.iir()); } }
  public static string rs_ProblemeRecuperationGroupeEmbedded { get { return GetRessource(StateHolder.iih(-2147220397), ResourceStrings.iir()); } }
  public static string rs_ProblemeReport { get { return GetRessource(StateHolder.iih(-2147220089), ResourceStrings.iir()); } }
  public static string rs_ProblemesRencontesDurantChargementReports { get { return GetRessource(StateHolder.iih(-2147220065), ResourceStrings.iir()); } }
  public static string rs_ProblemesRencontesDurantMiseJour { get { return GetRessource(StateHolder.iih(-2147220024), ResourceStrings.iir()); } }
  public static string rs_ProblemeTriBinaireConnexionDW { get { return GetRessource(StateHolder.iih(-2147219982), ResourceStrings.iir()); } }
  public static string rs_ProblemeTriBinaireConnexionSource { get { return GetRessource(StateHolder.iih(-2147220197), ResourceStrings.iir()); } }
  /// <summary>
  /// Because Traduction is partial, every property here belongs to one type together with all
  /// members declared under that class name in other files. Redeclaring an existing name in any
  /// part is a compile error, so a duplicated entry is caught at build time rather than silently
  /// shadowing the first.
  /// </summary>
  public static string rs_Process { get { return GetRessource(StateHolder.iih(-2147220148), ResourceStrings.iir()); } }
  public static string rs_Processus64Bits { get { return GetRessource(StateHolder.iih(-2147220129), ResourceStrings.iir()); } }
  public static string rs_ProcessusAuthentificationOAuth20TermineFermerOnglet { get { return GetRessource(StateHolder.iih(-2147220106), ResourceStrings.iir()); } }
  public static string rs_ProductAcces { get { return GetRessource(StateHolder.iih(-2147220811), ResourceStrings.iir()); } }
  public static string rs_ProductAccesAndNamed { get { return GetRessource(StateHolder.iih(-2147220797), ResourceStrings.iir()); } }
  public static string rs_ProductAccesAndOrNamed { get { return GetRessource(StateHolder.iih(-2147220767), ResourceStrings.iir()); } }
  public static string rs_ProductAccesNamed { get { return GetRessource(StateHolder.iih(-2147220991), ResourceStrings.iir()); } }
  public static string rs_ProductAlreadyActive { get { return GetRessource(StateHolder.iih(-2147220966), ResourceStrings.iir()); } }
  public static string rs_ProductionDistributionEauAssainissementGestionDechetsDepollution { get { return GetRessource(StateHolder.iih(-2147220936), ResourceStrings.iir()); } }
  public static string rs_ProductionEtDistributionElectriciteGazVapeurAirConditionne { get { return GetRessource(StateHolder.iih(-2147220606), ResourceStrings.iir()); } }
  public static string rs_Produit { get { return GetRessource(StateHolder.iih(-2147220530), ResourceStrings.iir()); } }
  public static string rs_ProduitCartesienTropGrand { get { return GetRessource(StateHolder.iih(-2147220519), ResourceStrings.iir()); } }
  public static string rs_ProduitFreemiumActived { get { return GetRessource(StateHolder.iih(-2147220486), ResourceStrings.iir()); } }
  public static string rs_Produits { get { return GetRessource(StateHolder.iih(-2147220710), ResourceStrings.iir()); } }
  public static string rs_ProduitXPasInstalledSurPoste { get { return GetRessource(StateHolder.iih(-2147220684), ResourceStrings.iir()); } }
  public static string rs_Profil { get { return GetRessource(StateHolder.iih(-2147220654), ResourceStrings.iir()); } }
  public static string rs_ProfilInvalidSelection { get { return GetRessource(StateHolder.iih(-2147220638), ResourceStrings.iir()); } }
  public static string rs_ProfilNonVide { get { return GetRessource(StateHolder.iih(-2147221374), ResourceStrings.iir()); } }
  public static string rs_Programmation { get { return GetRessource(StateHolder.iih(-2147221349), ResourceStrings.iir()); } }
  public static string rs_Programmation0EnCours { get { return GetRessource(StateHolder.iih(-2147221328), ResourceStrings.iir()); } }
  public static string rs_Programmation0EstInvalideNeDoitPasContenirDeCaracteresSpeciaux { get { return GetRessource(StateHolder.iih(-2147221295), ResourceStrings.iir()); } }
  public static string rs_Programmation0Introuvable { get { return GetRessource(StateHolder.iih(-2147221479), ResourceStrings.iir()); } }
  public static string rs_Programmation0Termined { get { return GetRessource(StateHolder.iih(-2147221446), ResourceStrings.iir()); } }
  public static string rs_ProgrammationAnnuled { get { return GetRessource(StateHolder.iih(-2147221414), ResourceStrings.iir()); } }
  public static string rs_ProgrammationEnCoursPar { get { return GetRessource(StateHolder.iih(-2147221384), ResourceStrings.iir()); } }
  public static string rs_ProgrammationInvalide { get { return GetRessource(StateHolder.iih(-2147221093), ResourceStrings.iir()); } }
  /// <summary>
  /// This identifier contains the accented letter é, which C# accepts in names. Callers, and any
  /// search for the property by name, must match that character exactly. An unaccented spelling
  /// names a different, undeclared member and fails to compile.
  /// </summary>
  public static string rs_ProgrammationModifiéParY { get { return GetRessource(StateHolder.iih(-2147221064), ResourceStrings.iir()); } }
  public static string rs_ProgrammationProvenantDeLExtension0 { get { return GetRessource(StateHolder.iih(-2147221030), ResourceStrings.iir()); } }
  public static string rs_ProgrammationPublique { get { return GetRessource(StateHolder.iih(-2147221239), ResourceStrings.iir()); } }
  public static string rs_Programmations { get { return GetRessource(StateHolder.iih(-2147221202), ResourceStrings.iir()); } }
  public static string rs_ProgrammationsNonTrouved { get { return GetRessource(StateHolder.iih(-2147221178), ResourceStrings.iir()); } }
  public static string rs_ProgrammationWLancedSurProjetXLoginYProduitZ { get { return GetRessource(StateHolder.iih(-2147221152), ResourceStrings.iir()); } }
  /// <summary>
  /// The literal jumps here from -2147221152 in the property above to -2147189090, a difference of
  /// 32062. Its size carries no tie to position in this file. Reordering or regrouping lines
  /// changes nothing at run time, because each getter stands alone.
  /// </summary>
  public static string rs_ProgrammationWTerminedSurProjetXLoginYProduitZ { get { return GetRessource(StateHolder.iih(-2147189090), ResourceStrings.iir()); } }
  public static string rs_Programmes { get { return GetRessource(StateHolder.iih(-2147189034), ResourceStrings.iir()); } }
  public static string rs_Progression { get { return GetRessource(StateHolder.iih(-2147189022), ResourceStrings.iir()); } }
  public static string rs_ProgressionActualisation { get { return GetRessource(StateHolder.iih(-2147188999), ResourceStrings.iir()); } }
  public static string rs_ProgressionChargementAD_Finalisation { get { return GetRessource(StateHolder.iih(-2147189221), ResourceStrings.iir()); } }
  public static string rs_ProgressionChargementAD_Groupes { get { return GetRessource(StateHolder.iih(-2147189175), ResourceStrings.iir()); } }
  public static string rs_ProgressionChargementAD_Initialisation { get { return GetRessource(StateHolder.iih(-2147189136), ResourceStrings.iir()); } }
  public static string rs_ProgressionChargementAD_Utilisateurs { get { return GetRessource(StateHolder.iih(-2147188832), ResourceStrings.iir()); } }
  public static string rs_ProjectName { get { return GetRessource(StateHolder.iih(-2147188778), ResourceStrings.iir()); } }
  public static string rs_Projet { get { return GetRessource(StateHolder.iih(-2147188755), ResourceStrings.iir()); } }
  public static string rs_Projet0DejaExistantSurServeur { get { return GetRessource(StateHolder.iih(-2147188739), ResourceStrings.iir()); } }
  public static string rs_Projet0DejaPresenteDansProjets { get { return GetRessource(StateHolder.iih(-2147188966), ResourceStrings.iir()); } }
  public static string rs_Projet0Introuvable { get { return GetRessource(StateHolder.iih(-2147188926), ResourceStrings.iir()); } }
  public static string rs_Projet0IntrouvableDansSource { get { return GetRessource(StateHolder.iih(-2147188890), ResourceStrings.iir()); } }
  public static string rs_Projet0IntrouvableSurServeur1 { get { return GetRessource(StateHolder.iih(-2147189620), ResourceStrings.iir()); } }
  public static string rs_Projet0IntrouvableSurServeur1VerifierDroits { get { return GetRessource(StateHolder.iih(-2147189579), ResourceStrings.iir()); } }
  public static string rs_Projet0LieRapportPasRetrouveSoitExistePasSoitPasDroitAccess { get { return GetRessource(StateHolder.iih(-2147189536), ResourceStrings.iir()); } }
  public static string rs_Projet0NonRetrouveOuNonScanne { get { return GetRessource(StateHolder.iih(-2147189713), ResourceStrings.iir()); } }
  public static string rs_Projet0PasRetrouveSoitExistePasSoitPasDroitAccess { get { return GetRessource(StateHolder.iih(-2147189676), ResourceStrings.iir()); } }
  public static string rs_ProjetAssocieClientIdXPasRetrouve { get { return GetRessource(StateHolder.iih(-2147189367), ResourceStrings.iir()); } }
  public static string rs_ProjetBEAucunModeleAMigrer { get { return GetRessource(StateHolder.iih(-2147189326), ResourceStrings.iir()); } }
  public static string rs_ProjetDejaBE { get { return GetRessource(StateHolder.iih(-2147189282), ResourceStrings.iir()); } }
  /// <summary>
  /// None of these getters reads or writes a field of its own, so concurrent reads from several
  /// threads share nothing inside this class. Any interaction between threads happens only within
  /// the three methods each getter calls.
  /// </summary>
  public static string rs_ProjetDoitEtreRenseigned { get { return GetRessource(StateHolder.iih(-2147189260), ResourceStrings.iir()); } }
  public static string rs_ProjetEnregistred { get { return GetRessource(StateHolder.iih(-2147189482), ResourceStrings.iir()); } }
  public static string rs_ProjetExistant { get { return GetRessource(StateHolder.iih(-2147189461), ResourceStrings.iir()); } }
  public static string rs_ProjetExtensionActive { get { return GetRessource(StateHolder.iih(-2147189437), ResourceStrings.iir()); } }
  public static string rs_ProjetGrayTropAncien { get { return GetRessource(StateHolder.iih(-2147189408), ResourceStrings.iir()); } }
  public static string rs_ProjetImportElementIncompatible { get { return GetRessource(StateHolder.iih(-2147190138), ResourceStrings.iir()); } }
  public static string rs_ProjetLocal { get { return GetRessource(StateHolder.iih(-2147190103), ResourceStrings.iir()); } }
  public static string rs_ProjetMemeNomExisteSurServeurX { get { return GetRessource(StateHolder.iih(-2147190076), ResourceStrings.iir()); } }
  public static string rs_ProjetNonRetrouveOuNonScanne { get { return GetRessource(StateHolder.iih(-2147190036), ResourceStrings.iir()); } }
  public static string rs_ProjetNonTrouved { get { return GetRessource(StateHolder.iih(-2147190262), ResourceStrings.iir()); } }
  public static string rs_ProjetPasRetrouvedSurServeurLicences { get { return GetRessource(StateHolder.iih(-2147190228), ResourceStrings.iir()); } }
  public static string rs_ProjetPrevisuInconnu { get { return GetRessource(StateHolder.iih(-2147190190), ResourceStrings.iir()); } }
  public static string rs_Projets { get { return GetRessource(StateHolder.iih(-2147190160), ResourceStrings.iir()); } }
  public static string rs_ProjetsConcernes { get { return GetRessource(StateHolder.iih(-2147189885), ResourceStrings.iir()); } }
  public static string rs_ProjetUtilisePar { get { return GetRessource(StateHolder.iih(-2147189851), ResourceStrings.iir()); } }
  public static string rs_ProjetXVientEtreModified { get { return GetRessource(StateHolder.iih(-2147189825), ResourceStrings.iir()); } }
  public static string rs_ProlongationReussie { get { return GetRessource(StateHolder.iih(-2147189799), ResourceStrings.iir()); } }
  public static string rs_PropHauteurGraphe { get { return GetRessource(StateHolder.iih(-2147189764), ResourceStrings.iir()); } }
  public static string rs_PropLargeurGraphe { get { return GetRessource(StateHolder.iih(-2147189999), ResourceStrings.iir()); } }
  public static string rs_ProposerOuvertureFichierSuiteAExport { get { return GetRessource(StateHolder.iih(-2147189974), ResourceStrings.iir()); } }
  public static string rs_PropositionRendreFichierAccessibleOuCocherCaseEnregistrer { get { return GetRessource(StateHolder.iih(-2147189928), ResourceStrings.iir()); } }
  public static string rs_Proprietaire { get { return GetRessource(StateHolder.iih(-2147190619), ResourceStrings.iir()); } }
  public static string rs_ProprietaireDashboard { get { return GetRessource(StateHolder.iih(-2147190605), ResourceStrings.iir()); } }
  public static string rs_ProprietairePink { get { return GetRessource(StateHolder.iih(-2147190576), ResourceStrings.iir()); } }
  public static string rs_Proprietaires { get { return GetRessource(StateHolder.iih(-2147190550), ResourceStrings.iir()); } }
  public static string rs_ProprieteChamp { get { return GetRessource(StateHolder.iih(-2147190781), ResourceStrings.iir()); } }
  public static string rs_ProprieteDeLaConnexion { get { return GetRessource(StateHolder.iih(-2147190757), ResourceStrings.iir()); } }
  public static string rs_ProprieteDuChamp { get { return GetRessource(StateHolder.iih(-2147190725), ResourceStrings.iir()); } }
  public static string rs_ProprietedunFiltre { get { return GetRessource(StateHolder.iih(-2147190691), ResourceStrings.iir()); } }
  public static string rs_ProprieteJointure { get { return GetRessource(StateHolder.iih(-2147190671), ResourceStrings.iir()); } }
  public static string rs_ProprieteLiaison { get { return GetRessource(StateHolder.iih(-2147190390), ResourceStrings.iir()); } }
  public static string rs_ProprieteLienVirtuel { get { return GetRessource(StateHolder.iih(-2147190356), ResourceStrings.iir()); } }
  public static string rs_ProprietePeutEtreReinitialisedQueParAdministrateurProjet { get { return GetRessource(StateHolder.iih(-2147190334), ResourceStrings.iir()); } }
  public static string rs_Proprietes { get { return GetRessource(StateHolder.iih(-2147190516), ResourceStrings.iir()); } }
  public static string rs_ProprietesAvancees { get { return GetRessource(StateHolder.iih(-2147190504), ResourceStrings.iir()); } }
  public static string rs_ProprietesChampCalculed { get { return GetRessource(StateHolder.iih(-2147190468), ResourceStrings.iir()); } }
  public static string rs_ProprietesduModele { get { return GetRessource(StateHolder.iih(-2147190433), ResourceStrings.iir()); } }
  public static string rs_ProprietesTableauDeBord { get { return GetRessource(StateHolder.iih(-2147190413), ResourceStrings.iir()); } }
  public static string rs_Protocole { get { return GetRessource(StateHolder.iih(-2147191150), ResourceStrings.iir()); } }
  public static string rs_ProtocoleFTP { get { return GetRessource(StateHolder.iih(-2147191121), ResourceStrings.iir()); } }
  public static string rs_ProtocoleFTPS { get { return GetRessource(StateHolder.iih(-2147191099), ResourceStrings.iir()); } }
  public static string rs_ProtocoleSFTP { get { return GetRessource(StateHolder.iih(-2147191086), ResourceStrings.iir()); } }
  public static string rs_Proxy { get { return GetRessource(StateHolder.iih(-2147191061), ResourceStrings.iir()); } }
  /// <summary>
  /// This property and rs_PtVirgule2Necessaire below differ only by the digit in their names and by
  /// their literals (-2147191048 and -2147191266). The digit is part of the identifier, not an
  /// argument, so code picking between them at run time must name each property explicitly.
  /// </summary>
  public static string rs_PtVirgule1Necessaire { get { return GetRessource(StateHolder.iih(-2147191048), ResourceStrings.iir()); } }
  public static string rs_PtVirgule2Necessaire { get { return GetRessource(StateHolder.iih(-2147191266), ResourceStrings.iir()); } }
  public static string rs_Public { get { return GetRessource(StateHolder.iih(-2147191236), ResourceStrings.iir()); } }
  public static string rs_Publication { get { return GetRessource(StateHolder.iih(-2147191220), ResourceStrings.iir()); } }
  public static string rs_PublicationDe { get { return GetRessource(StateHolder.iih(-2147191205), ResourceStrings.iir()); } }
  public static string rs_PublicationEmbedded { get { return GetRessource(StateHolder.iih(-2147191184), ResourceStrings.iir()); } }
  public static string rs_PublicationManuelleDejaEnAttentePourCeCompte { get { return GetRessource(StateHolder.iih(-2147190889), ResourceStrings.iir()); } }
  public static string rs_PublicationPeutPasEtreModifieeCarUtiliseParX { get { return GetRessource(StateHolder.iih(-2147190835), ResourceStrings.iir()); } }
  public static string rs_PublicationTerminee { get { return GetRessource(StateHolder.iih(-2147190789), ResourceStrings.iir()); } }
  public static string rs_PublicationUsers { get { return GetRessource(StateHolder.iih(-2147191010), ResourceStrings.iir()); } }
  public static string rs_Publied { get { return GetRessource(StateHolder.iih(-2147190992), ResourceStrings.iir()); } }
  public static string rs_Publier { get { return GetRessource(StateHolder.iih(-2147190973), ResourceStrings.iir()); } }
  public static string rs_PublierLesModifications { get { return GetRessource(StateHolder.iih(-2147190958), ResourceStrings.iir()); } }
  public static string rs_PublierListeProjets { get { return GetRessource(StateHolder.iih(-2147190915), ResourceStrings.iir()); } }
  public static string rs_Puces { get { return GetRessource(StateHolder.iih(-2147191664), ResourceStrings.iir()); } }
  public static string rs_Puissance { get { return GetRessource(StateHolder.iih(-2147191647), ResourceStrings.iir()); } }
  public static string rs_Pyramide { get { return GetRessource(StateHolder.iih(-2147191630), ResourceStrings.iir()); } }
  public static string rs_Pyramides { get { return GetRessource(StateHolder.iih(-2147191604), ResourceStrings.iir()); } }
  public static string rs_Quadrimestrielle { get { return GetRessource(StateHolder.iih(-2147191591), ResourceStrings.iir()); } }
  public static string rs_Qualification { get { return GetRessource(StateHolder.iih(-2147191565), ResourceStrings.iir()); } }
  public static string rs_Qualite { get { return GetRessource(StateHolder.iih(-2147191800), ResourceStrings.iir()); } }
  public static string rs_QualiteDisponibleEditionSupp { get { return GetRessource(StateHolder.iih(-2147191781), ResourceStrings.iir()); } }
  public static string rs_QualiteDonnee { get { return GetRessource(StateHolder.iih(-2147191743), ResourceStrings.iir()); } }
  public static string rs_QualiteModele1UtiliseModele2EnDW { get { return GetRessource(StateHolder.iih(-2147191714), ResourceStrings.iir()); } }
  public static string rs_QualiteModelePlageAvecErreur { get { return GetRessource(StateHolder.iih(-2147191424), ResourceStrings.iir()); } }
  public static string rs_Quatrieme { get { return GetRessource(StateHolder.iih(-2147191378), ResourceStrings.iir()); } }
  public static string rs_QuatriemeEnChiffre { get { return GetRessource(StateHolder.iih(-2147191365), ResourceStrings.iir()); } }
  public static string rs_QuelEstLeNomDeLaZone { get { return GetRessource(StateHolder.iih(-2147191329), ResourceStrings.iir()); } }
  public static string rs_Query { get { return GetRessource(StateHolder.iih(-2147191299), ResourceStrings.iir()); } }
  public static string rs_Question { get { return GetRessource(StateHolder.iih(-2147191550), ResourceStrings.iir()); } }
  public static string rs_Quinconce { get { return GetRessource(StateHolder.iih(-2147191524), ResourceStrings.iir()); } }
  public static string rs_Quitter { get { return GetRessource(StateHolder.iih(-2147191511), ResourceStrings.iir()); } }
  public static string rs_QuitterX { get { return GetRessource(StateHolder.iih(-2147191496), ResourceStrings.iir()); } }
  public static string rs_Quotidienne { get { return GetRessource(StateHolder.iih(-2147191478), ResourceStrings.iir()); } }
  public static string rs_Radar { get { return GetRessource(StateHolder.iih(-2147191455), ResourceStrings.iir()); } }
  public static string rs_RadarMarqueur { get { return GetRessource(StateHolder.iih(-2147191434), ResourceStrings.iir()); } }
  public static string rs_RadarPlein { get { return GetRessource(StateHolder.iih(-2147192177), ResourceStrings.iir()); } }
  public static string rs_Rafraichir { get { return GetRessource(StateHolder.iih(-2147192165), ResourceStrings.iir()); } }
  public static string rs_RafraichirListeSources { get { return GetRessource(StateHolder.iih(-2147192137), ResourceStrings.iir()); } }
  public static string rs_RafraichirValeurAutomatiquement { get { return GetRessource(StateHolder.iih(-2147192105), ResourceStrings.iir()); } }
  public static string rs_RafraichirZone { get { return GetRessource(StateHolder.iih(-2147192066), ResourceStrings.iir()); } }
  public static string rs_RaisonSauvegardeFichierXL { get { return GetRessource(StateHolder.iih(-2147192298), ResourceStrings.iir()); } }
  public static string rs_Rang { get { return GetRessource(StateHolder.iih(-2147192269), ResourceStrings.iir()); } }
  public static string rs_RangPasAssocieAutreCalcul { get { return GetRessource(StateHolder.iih(-2147192255), ResourceStrings.iir()); } }
  public static string rs_Rapport { get { return GetRessource(StateHolder.iih(-2147192222), ResourceStrings.iir()); } }
  public static string rs_RapportDashboardErreurChargementCarModeleSupprimed { get { return GetRessource(StateHolder.iih(-2147192195), ResourceStrings.iir()); } }
  public static string rs_RapportEnErreur { get { return GetRessource(StateHolder.iih(-2147191887), ResourceStrings.iir()); } }
  public static string rs_RapportErreurChargementCarModeleSupprimed { get { return GetRessource(StateHolder.iih(-2147191864), ResourceStrings.iir()); } }
  public static string rs_RapportErreurChargementCarModeleSupprimedVVReinitialiser { get { return GetRessource(StateHolder.iih(-2147192059), ResourceStrings.iir()); } }
  public static string rs_RapportIntrouvableDansTableauDeBord0 { get { return GetRessource(StateHolder.iih(-2147191993), ResourceStrings.iir()); } }
  public static string rs_RapportMaitreRapportSelectionnedNePeutEtreDetail { get { return GetRessource(StateHolder.iih(-2147191947), ResourceStrings.iir()); } }
  public static string rs_RapportPasImportedErreursSurvenuesLorsChargement { get { return GetRessource(StateHolder.iih(-2147192657), ResourceStrings.iir()); } }
  public static string rs_RapportPeutPasEtreAffichedCarModeleSupprimed { get { return GetRessource(StateHolder.iih(-2147192607), ResourceStrings.iir()); } }
  public static string rs_RapportPeutPasEtreAffichedCarParametrageContientIncoherences { get { return GetRessource(StateHolder.iih(-2147192801), ResourceStrings.iir()); } }
  public static string rs_RapportsTypeXPasUtilisablesDansCenter { get { return GetRessource(StateHolder.iih(-2147192731), ResourceStrings.iir()); } }
  public static string rs_RattacherAUtilisateurAvecLicence { get { return GetRessource(StateHolder.iih(-2147192438), ResourceStrings.iir()); } }
  /// <summary>
  /// The rs_rc_ prefix is simply part of this name and the next one. These two are ordinary members
  /// of Traduction and follow the same three-call path as every other entry.
  /// </summary>
  public static string rs_rc_Comparaison1 { get { return GetRessource(StateHolder.iih(-2147192388), ResourceStrings.iir()); } }
  public static string rs_rc_Comparaison2 { get { return GetRessource(StateHolder.iih(-2147192361), ResourceStrings.iir()); } }
  public static string rs_ReactiverSelection { get { return GetRessource(StateHolder.iih(-2147192338), ResourceStrings.iir()); } }
  public static string rs_RecalculerZoomManuellement { get { return GetRessource(StateHolder.iih(-2147192574), ResourceStrings.iir()); } }
  public static string rs_RecenserProblemesProjet { get { return GetRessource(StateHolder.iih(-2147192530), ResourceStrings.iir()); } }
  public static string rs_RecevoirUneCopie { get { return GetRessource(StateHolder.iih(-2147192503), ResourceStrings.iir()); } }
  public static string rs_RechargementDashboard { get { return GetRessource(StateHolder.iih(-2147192477), ResourceStrings.iir()); } }
  public static string rs_RechargementETLDesc { get { return GetRessource(StateHolder.iih(-2147193216), ResourceStrings.iir()); } }
  public static string rs_RechargementETLTitle { get { return GetRessource(StateHolder.iih(-2147193177), ResourceStrings.iir()); } }
  public static string rs_Recharger { get { return GetRessource(StateHolder.iih(-2147193147), ResourceStrings.iir()); } }
  public static string rs_Recherche { get { return GetRessource(StateHolder.iih(-2147193130), ResourceStrings.iir()); } }
  public static string rs_RechercheDuReportEnCours { get { return GetRessource(StateHolder.iih(-2147193117), ResourceStrings.iir()); } }
  public static string rs_RechercheEnCoursEtc { get { return GetRessource(StateHolder.iih(-2147193331), ResourceStrings.iir()); } }
  public static string rs_RechercheExcel { get { return GetRessource(StateHolder.iih(-2147193312), ResourceStrings.iir()); } }
  public static string rs_Rechercher { get { return GetRessource(StateHolder.iih(-2147193288), ResourceStrings.iir()); } }
  public static string rs_RechercherCertificat { get { return GetRessource(StateHolder.iih(-2147193260), ResourceStrings.iir()); } }
  public static string rs_RechercherDansListeDesGroupesUtilisateur { get { return GetRessource(StateHolder.iih(-2147193238), ResourceStrings.iir()); } }
  public static string rs_RechercherDansListeDesUtilisateursDuGroupe { get { return GetRessource(StateHolder.iih(-2147192924), ResourceStrings.iir()); } }
  public static string rs_RechercherDansListeDeTousLesGroupes { get { return GetRessource(StateHolder.iih(-2147192880), ResourceStrings.iir()); } }
  public static string rs_RechercherDansListeDeTousUtilisateursDuGroupe { get { return GetRessource(StateHolder.iih(-2147193081), ResourceStrings.iir()); } }
  public static string rs_RechercherDansListeUtilisateursProjet { get { return GetRessource(StateHolder.iih(-2147193028), ResourceStrings.iir()); } }
  public static string rs_RechercherElementTexte { get { return GetRessource(StateHolder.iih(-2147192979), ResourceStrings.iir()); } }
  public static string rs_RechercherExpediteur { get { return GetRessource(StateHolder.iih(-2147193715), ResourceStrings.iir()); } }
  public static string rs_RechercherExtension { get { return GetRessource(StateHolder.iih(-2147193693), ResourceStrings.iir()); } }
  /// <summary>
  /// Every property here takes no parameters, so a caller cannot pass context into the lookup. Any
  /// variation in the returned text, whether from the literal's mapping or from what
  /// ResourceStrings.iir() returns, has to come from inside StateHolder.iih, ResourceStrings.iir()
  /// or GetRessource.
  /// </summary>
  public static string rs_RechercherGroupeDansIdentityProvider { get { return GetRessource(StateHolder.iih(-2147193658), ResourceStrings.iir()); } }
  }
}
