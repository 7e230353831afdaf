#pragma warning disable 1591

namespace MyTranslation.FW
{
	public static partial class Traduction
	{
		public static string rs_MotDePasseFacultatif
		{
			get { return GetRessource(StateHolder.iih(-2146975508), ResourceStrings.iir()); }
		}
		public static string rs_MotDePasseFaux
		{
			get { return GetRessource(StateHolder.iih(-2146975742), ResourceStrings.iir()); }
		}
		public static string rs_MotdePasseInvalide
		{
			get { return GetRessource(StateHolder.iih(-2146975718), ResourceStrings.iir()); }
		}
		public static string rs_MotdePasseNew
		{
			get { return GetRessource(StateHolder.iih(-2146975682), ResourceStrings.iir()); }
		}
		public static string rs_MotdePasseNonIdentiques
		{
			get { return GetRessource(StateHolder.iih(-2146975657), ResourceStrings.iir()); }
		}
		public static string rs_MotDePasseOublie
		{
			get { return GetRessource(StateHolder.iih(-2146975626), ResourceStrings.iir()); }
		}
		public static string rs_MotDePasseProvisoire
		{
			get { return GetRessource(StateHolder.iih(-2146975352), ResourceStrings.iir()); }
		}
		public static string rs_MotDePasseProvisoireExplication
		{
			get { return GetRessource(StateHolder.iih(-2146975314), ResourceStrings.iir()); }
		}
		public static string rs_MotDePasseProvisoireTitle
		{
			get { return GetRessource(StateHolder.iih(-2146975279), ResourceStrings.iir()); }
		}
		public static string rs_MouvementLocalisationInterditActionAnnuled
		{
			get { return GetRessource(StateHolder.iih(-2146975246), ResourceStrings.iir()); }
		}
		public static string rs_Moyenne
		{
			get { return GetRessource(StateHolder.iih(-2146975442), ResourceStrings.iir()); }
		}
		public static string rs_MSCibleParCheminReseauNeCorrespondPasAuMSLocal
		{
			get { return GetRessource(StateHolder.iih(-2146975431), ResourceStrings.iir()); }
		}
		public static string rs_Multiplication
		{
			get { return GetRessource(StateHolder.iih(-2146975375), ResourceStrings.iir()); }
		}
		public static string rs_MultiRapportConsolided
		{
			get { return GetRessource(StateHolder.iih(-2147205495), ResourceStrings.iir()); }
		}
		public static string rs_MultiRapportCroised
		{
			get { return GetRessource(StateHolder.iih(-2147205463), ResourceStrings.iir()); }
		}
		public static string rs_MultiReport
		{
			get { return GetRessource(StateHolder.iih(-2147205428), ResourceStrings.iir()); }
		}
		public static string rs_MultiReportPeutPasEtreDetail
		{
			get { return GetRessource(StateHolder.iih(-2147205413), ResourceStrings.iir()); }
		}
		public static string rs_MultiRequete
		{
			get { return GetRessource(StateHolder.iih(-2147205631), ResourceStrings.iir()); }
		}
		public static string rs_TelbeZaCenterEssential
		{
			get { return GetRessource(StateHolder.iih(-2147205601), ResourceStrings.iir()); }
		}
		public static string rs_TelbeZaFreemium
		{
			get { return GetRessource(StateHolder.iih(-2147205570), ResourceStrings.iir()); }
		}
		public static string rs_MySQL
		{
			get { return GetRessource(StateHolder.iih(-2147205552), ResourceStrings.iir()); }
		}
		public static string rs_MySystem
		{
			get { return GetRessource(StateHolder.iih(-2147205535), ResourceStrings.iir()); }
		}
		public static string rs_MySystemInaccessible
		{
			get { return GetRessource(StateHolder.iih(-2147205517), ResourceStrings.iir()); }
		}
		public static string rs_NAAJouter
		{
			get { return GetRessource(StateHolder.iih(-2147205231), ResourceStrings.iir()); }
		}
		public static string rs_NAjouted
		{
			get { return GetRessource(StateHolder.iih(-2147205214), ResourceStrings.iir()); }
		}
		public static string rs_NamedAccess
		{
			get { return GetRessource(StateHolder.iih(-2147205188), ResourceStrings.iir()); }
		}
		public static string rs_NAModifier
		{
			get { return GetRessource(StateHolder.iih(-2147205173), ResourceStrings.iir()); }
		}
		public static string rs_NASupprimer
		{
			get { return GetRessource(StateHolder.iih(-2147205145), ResourceStrings.iir()); }
		}
		public static string rs_Natif
		{
			get { return GetRessource(StateHolder.iih(-2147205134), ResourceStrings.iir()); }
		}
		public static string rs_Nature
		{
			get { return GetRessource(StateHolder.iih(-2147205373), ResourceStrings.iir()); }
		}
		public static string rs_NavigationVers
		{
			get { return GetRessource(StateHolder.iih(-2147205357), ResourceStrings.iir()); }
		}
		public static string rs_Nb_Annee
		{
			get { return GetRessource(StateHolder.iih(-2147205333), ResourceStrings.iir()); }
		}
		public static string rs_Nb_Car
		{
			get { return GetRessource(StateHolder.iih(-2147205307), ResourceStrings.iir()); }
		}
		public static string rs_Nb_Decimale
		{
			get { return GetRessource(StateHolder.iih(-2147205291), ResourceStrings.iir()); }
		}
		public static string rs_Nb_Heure
		{
			get { return GetRessource(StateHolder.iih(-2147205280), ResourceStrings.iir()); }
		}
		public static string rs_Nb_Jour
		{
			get { return GetRessource(StateHolder.iih(-2147205262), ResourceStrings.iir()); }
		}
		public static string rs_Nb_Minute
		{
			get { return GetRessource(StateHolder.iih(-2147206003), ResourceStrings.iir()); }
		}
		public static string rs_Nb_Mois
		{
			get { return GetRessource(StateHolder.iih(-2147205986), ResourceStrings.iir()); }
		}
		public static string rs_Nb_Seconde
		{
			get { return GetRessource(StateHolder.iih(-2147205975), ResourceStrings.iir()); }
		}
		public static string rs_Nb_Semaine
		{
			get { return GetRessource(StateHolder.iih(-2147205947), ResourceStrings.iir()); }
		}
		public static string rs_NbCellulesListing
		{
			get { return GetRessource(StateHolder.iih(-2147205935), ResourceStrings.iir()); }
		}
		public static string rs_NbCellulesTropGrand
		{
			get { return GetRessource(StateHolder.iih(-2147205910), ResourceStrings.iir()); }
		}
		public static string rs_NbColonnesTropGrand
		{
			get { return GetRessource(StateHolder.iih(-2147206135), ResourceStrings.iir()); }
		}
		public static string rs_NbLigneSimulation
		{
			get { return GetRessource(StateHolder.iih(-2147206100), ResourceStrings.iir()); }
		}
		public static string rs_NbLignesTropGrand
		{
			get { return GetRessource(StateHolder.iih(-2147206079), ResourceStrings.iir()); }
		}
		public static string rs_NbMaxModelesSimultaned
		{
			get { return GetRessource(StateHolder.iih(-2147206054), ResourceStrings.iir()); }
		}
		public static string rs_NbOccurencesDifferentes
		{
			get { return GetRessource(StateHolder.iih(-2147206022), ResourceStrings.iir()); }
		}
		public static string rs_NbOccurencesVisibles
		{
			get { return GetRessource(StateHolder.iih(-2147205723), ResourceStrings.iir()); }
		}
		public static string rs_NbreDeValeursTropImportantListeDeroulantePassezEnInvite
		{
			get { return GetRessource(StateHolder.iih(-2147205701), ResourceStrings.iir()); }
		}
		public static string rs_NbreTranchesRepartitionPlageValeurs
		{
			get { return GetRessource(StateHolder.iih(-2147205638), ResourceStrings.iir()); }
		}
		public static string rs_NbValeursSelectionnable
		{
			get { return GetRessource(StateHolder.iih(-2147205847), ResourceStrings.iir()); }
		}
		public static string rs_NeCommencePasPar
		{
			get { return GetRessource(StateHolder.iih(-2147205816), ResourceStrings.iir()); }
		}
		public static string rs_NeContientPas
		{
			get { return GetRessource(StateHolder.iih(-2147205790), ResourceStrings.iir()); }
		}
		public static string rs_NeFinitPasPar
		{
			get { return GetRessource(StateHolder.iih(-2147205765), ResourceStrings.iir()); }
		}
		public static string rs_Negative
		{
			get { return GetRessource(StateHolder.iih(-2147206512), ResourceStrings.iir()); }
		}
		public static string rs_Nepal
		{
			get { return GetRessource(StateHolder.iih(-2147206494), ResourceStrings.iir()); }
		}
		public static string rs_NePasAfficher
		{
			get { return GetRessource(StateHolder.iih(-2147206477), ResourceStrings.iir()); }
		}
		public static string rs_NePasAppliquerFormat
		{
			get { return GetRessource(StateHolder.iih(-2147206456), ResourceStrings.iir()); }
		}
		public static string rs_NePasRevendre
		{
			get { return GetRessource(StateHolder.iih(-2147206418), ResourceStrings.iir()); }
		}
		public static string rs_NePlusAfficher
		{
			get { return GetRessource(StateHolder.iih(-2147206649), ResourceStrings.iir()); }
		}
		public static string rs_NePlusAfficherCeMessage
		{
			get { return GetRessource(StateHolder.iih(-2147206625), ResourceStrings.iir()); }
		}
		public static string rs_NePlusAutoriserDrive
		{
			get { return GetRessource(StateHolder.iih(-2147206594), ResourceStrings.iir()); }
		}
		public static string rs_NeRienFaire
		{
			get { return GetRessource(StateHolder.iih(-2147206564), ResourceStrings.iir()); }
		}
		public static string rs_NeSaisPas
		{
			get { return GetRessource(StateHolder.iih(-2147206549), ResourceStrings.iir()); }
		}
		public static string rs_NEstPasRenseigne
		{
			get { return GetRessource(StateHolder.iih(-2147206268), ResourceStrings.iir()); }
		}
		public static string rs_Nettoyage
		{
			get { return GetRessource(StateHolder.iih(-2147206242), ResourceStrings.iir()); }
		}
		public static string rs_NettoyageFichierLogs
		{
			get { return GetRessource(StateHolder.iih(-2147206229), ResourceStrings.iir()); }
		}
		public static string rs_Neutre
		{
			get { return GetRessource(StateHolder.iih(-2147206199), ResourceStrings.iir()); }
		}
		public static string rs_New
		{
			get { return GetRessource(StateHolder.iih(-2147206183), ResourceStrings.iir()); }
		}
		public static string rs_NFR
		{
			get { return GetRessource(StateHolder.iih(-2147206164), ResourceStrings.iir()); }
		}
		public static string rs_Niger
		{
			get { return GetRessource(StateHolder.iih(-2147206157), ResourceStrings.iir()); }
		}
		public static string rs_NiveauZoomParDefaut
		{
			get { return GetRessource(StateHolder.iih(-2147206400), ResourceStrings.iir()); }
		}
		public static string rs_NModified
		{
			get { return GetRessource(StateHolder.iih(-2147206361), ResourceStrings.iir()); }
		}
		public static string rs_No
		{
			get { return GetRessource(StateHolder.iih(-2147206352), ResourceStrings.iir()); }
		}
		public static string rs_NoAccesOrNamedKeySpecified
		{
			get { return GetRessource(StateHolder.iih(-2147206332), ResourceStrings.iir()); }
		}
		public static string rs_NoDocument
		{
			get { return GetRessource(StateHolder.iih(-2147206304), ResourceStrings.iir()); }
		}
		public static string rs_NoEmptyLogin
		{
			get { return GetRessource(StateHolder.iih(-2147206276), ResourceStrings.iir()); }
		}
		public static string rs_NoFolder
		{
			get { return GetRessource(StateHolder.iih(-2147207030), ResourceStrings.iir()); }
		}
		public static string rs_NoLoginSet
		{
			get { return GetRessource(StateHolder.iih(-2147207004), ResourceStrings.iir()); }
		}
		public static string rs_Nom
		{
			get { return GetRessource(StateHolder.iih(-2147206992), ResourceStrings.iir()); }
		}
		public static string rs_Nom0InvalideNeDoitPasContenirDeSymbolesOuCaracteresSpeciaux
		{
			get { return GetRessource(StateHolder.iih(-2147206969), ResourceStrings.iir()); }
		}
		public static string rs_Nom2Points
		{
			get { return GetRessource(StateHolder.iih(-2147207166), ResourceStrings.iir()); }
		}
		public static string rs_NomAffiched
		{
			get { return GetRessource(StateHolder.iih(-2147207138), ResourceStrings.iir()); }
		}
		public static string rs_Nombre
		{
			get { return GetRessource(StateHolder.iih(-2147207115), ResourceStrings.iir()); }
		}
		public static string rs_NombreConnecte
		{
			get { return GetRessource(StateHolder.iih(-2147207099), ResourceStrings.iir()); }
		}
		public static string rs_NombreCouleurs
		{
			get { return GetRessource(StateHolder.iih(-2147207075), ResourceStrings.iir()); }
		}
		public static string rs_NombreDe
		{
			get { return GetRessource(StateHolder.iih(-2147207051), ResourceStrings.iir()); }
		}
		public static string rs_NombreDeCaractèresAExtraire
		{
			get { return GetRessource(StateHolder.iih(-2147206777), ResourceStrings.iir()); }
		}
		public static string rs_NombreDeLicenceDispo
		{
			get { return GetRessource(StateHolder.iih(-2147206750), ResourceStrings.iir()); }
		}
		public static string rs_NombreDeLigne
		{
			get { return GetRessource(StateHolder.iih(-2147206720), ResourceStrings.iir()); }
		}
		public static string rs_NombreDeLignesDeLaJointureXValeurs
		{
			get { return GetRessource(StateHolder.iih(-2147206695), ResourceStrings.iir()); }
		}
		public static string rs_NombreDeSansDoublon
		{
			get { return GetRessource(StateHolder.iih(-2147206899), ResourceStrings.iir()); }
		}
		public static string rs_NombreElements
		{
			get { return GetRessource(StateHolder.iih(-2147206880), ResourceStrings.iir()); }
		}
		public static string rs_NombreLicencesDisponibles
		{
			get { return GetRessource(StateHolder.iih(-2147206856), ResourceStrings.iir()); }
		}
		public static string rs_NombreLicencesNFRDisponibles
		{
			get { return GetRessource(StateHolder.iih(-2147206811), ResourceStrings.iir()); }
		}
		public static string rs_NombreMailsTooltip
		{
			get { return GetRessource(StateHolder.iih(-2147207549), ResourceStrings.iir()); }
		}
		public static string rs_NombreMAJConservees
		{
			get { return GetRessource(StateHolder.iih(-2147207513), ResourceStrings.iir()); }
		}
		public static string rs_NombreMaxCellulesReportTableau
		{
			get { return GetRessource(StateHolder.iih(-2147207494), ResourceStrings.iir()); }
		}
		public static string rs_NombreReportEnCours
		{
			get { return GetRessource(StateHolder.iih(-2147207454), ResourceStrings.iir()); }
		}
		public static string rs_NombreRequeteurEnCoursExecution
		{
			get { return GetRessource(StateHolder.iih(-2147207679), ResourceStrings.iir()); }
		}
		public static string rs_NombreUtilisateursConnected
		{
			get { return GetRessource(StateHolder.iih(-2147207640), ResourceStrings.iir()); }
		}
		public static string rs_NomChampInvalide
		{
			get { return GetRessource(StateHolder.iih(-2147207593), ResourceStrings.iir()); }
		}
		public static string rs_NomChampLiaison
		{
			get { return GetRessource(StateHolder.iih(-2147207575), ResourceStrings.iir()); }
		}
		public static string rs_NomCommune
		{
			get { return GetRessource(StateHolder.iih(-2147207296), ResourceStrings.iir()); }
		}
		public static string rs_NomCompletModele0CopiedDansPressePapier
		{
			get { return GetRessource(StateHolder.iih(-2147207268), ResourceStrings.iir()); }
		}
		public static string rs_NomConditionUniqueDashboard
		{
			get { return GetRessource(StateHolder.iih(-2147207217), ResourceStrings.iir()); }
		}
		public static string rs_NomConnecteur
		{
			get { return GetRessource(StateHolder.iih(-2147207190), ResourceStrings.iir()); }
		}
		public static string rs_NomDansLaBase
		{
			get { return GetRessource(StateHolder.iih(-2147207421), ResourceStrings.iir()); }
		}
		public static string rs_NomDeETL
		{
			get { return GetRessource(StateHolder.iih(-2147207400), ResourceStrings.iir()); }
		}
		public static string rs_NomDeFichierInterdit
		{
			get { return GetRessource(StateHolder.iih(-2147207382), ResourceStrings.iir()); }
		}
		public static string rs_NomDeFichierInvalide
		{
			get { return GetRessource(StateHolder.iih(-2147207352), ResourceStrings.iir()); }
		}
		public static string rs_NomDejaUtilisedParAutreGroupe
		{
			get { return GetRessource(StateHolder.iih(-2147207314), ResourceStrings.iir()); }
		}
		public static string rs_NomDeLaCondition
		{
			get { return GetRessource(StateHolder.iih(-2147208041), ResourceStrings.iir()); }
		}
		public static string rs_NomDeLaConnexion
		{
			get { return GetRessource(StateHolder.iih(-2147208023), ResourceStrings.iir()); }
		}
		public static string rs_NomDeLaFeuille
		{
			get { return GetRessource(StateHolder.iih(-2147207997), ResourceStrings.iir()); }
		}
		public static string rs_NomDeLaPalette
		{
			get { return GetRessource(StateHolder.iih(-2147207973), ResourceStrings.iir()); }
		}
		public static string rs_NomDeLaSourceDeDonnee
		{
			get { return GetRessource(StateHolder.iih(-2147207949), ResourceStrings.iir()); }
		}
		public static string rs_NomDeLaTable
		{
			get { return GetRessource(StateHolder.iih(-2147208176), ResourceStrings.iir()); }
		}
		public static string rs_NomDeLaValeur
		{
			get { return GetRessource(StateHolder.iih(-2147208146), ResourceStrings.iir()); }
		}
		public static string rs_NomDepartement
		{
			get { return GetRessource(StateHolder.iih(-2147208121), ResourceStrings.iir()); }
		}
		public static string rs_NomDepartementInexistant
		{
			get { return GetRessource(StateHolder.iih(-2147208097), ResourceStrings.iir()); }
		}
		public static string rs_NomDeZoneIncorrect
		{
			get { return GetRessource(StateHolder.iih(-2147208071), ResourceStrings.iir()); }
		}
		public static string rs_NomDiffusion
		{
			get { return GetRessource(StateHolder.iih(-2147207779), ResourceStrings.iir()); }
		}
		public static string rs_NomDoiventEtreUniques
		{
			get { return GetRessource(StateHolder.iih(-2147207765), ResourceStrings.iir()); }
		}
		public static string rs_NomDomaineReseau
		{
			get { return GetRessource(StateHolder.iih(-2147207736), ResourceStrings.iir()); }
		}
		public static string rs_NomDossier
		{
			get { return GetRessource(StateHolder.iih(-2147207710), ResourceStrings.iir()); }
		}
		public static string rs_NomDuChamp
		{
			get { return GetRessource(StateHolder.iih(-2147207682), ResourceStrings.iir()); }
		}
		public static string rs_NomDuCompte
		{
			get { return GetRessource(StateHolder.iih(-2147207926), ResourceStrings.iir()); }
		}
		public static string rs_NomDuCompteProfilRattache
		{
			get { return GetRessource(StateHolder.iih(-2147207903), ResourceStrings.iir()); }
		}
		public static string rs_NomDuFichier
		{
			get { return GetRessource(StateHolder.iih(-2147207870), ResourceStrings.iir()); }
		}
		public static string rs_NomDuGroupe
		{
			get { return GetRessource(StateHolder.iih(-2147207848), ResourceStrings.iir()); }
		}
		public static string rs_NomDuNouveauReport
		{
			get { return GetRessource(StateHolder.iih(-2147207817), ResourceStrings.iir()); }
		}
		public static string rs_NomDuProjet
		{
			get { return GetRessource(StateHolder.iih(-2147208565), ResourceStrings.iir()); }
		}
		public static string rs_NomDuReportAjouted
		{
			get { return GetRessource(StateHolder.iih(-2147208538), ResourceStrings.iir()); }
		}
		public static string rs_NomDuReportEnCours
		{
			get { return GetRessource(StateHolder.iih(-2147208518), ResourceStrings.iir()); }
		}
		public static string rs_NomEtCheminDuFichier
		{
			get { return GetRessource(StateHolder.iih(-2147208482), ResourceStrings.iir()); }
		}
		public static string rs_NomEtIncrementOffset
		{
			get { return GetRessource(StateHolder.iih(-2147208452), ResourceStrings.iir()); }
		}
		public static string rs_NomExtension
		{
			get { return GetRessource(StateHolder.iih(-2147208686), ResourceStrings.iir()); }
		}
		public static string rs_NomFeuilleChampNomEstVide
		{
			get { return GetRessource(StateHolder.iih(-2147208664), ResourceStrings.iir()); }
		}
		public static string rs_NomFeuilleNecessairePourTCD
		{
			get { return GetRessource(StateHolder.iih(-2147208619), ResourceStrings.iir()); }
		}
		public static string rs_NomFeuilleNomContientCaracteresSuivants
		{
			get { return GetRessource(StateHolder.iih(-2147208592), ResourceStrings.iir()); }
		}
		public static string rs_NomFeuilleNomDepasse31Caracteres
		{
			get { return GetRessource(StateHolder.iih(-2147208285), ResourceStrings.iir()); }
		}
		public static string rs_NomFeuilleOuZoneDoitEtreRenseigned
		{
			get { return GetRessource(StateHolder.iih(-2147208235), ResourceStrings.iir()); }
		}
		public static string rs_NomGroupeAChercher
		{
			get { return GetRessource(StateHolder.iih(-2147208199), ResourceStrings.iir()); }
		}
		public static string rs_NomGroupeXApparaitPlusieursFoisDansFichierImported
		{
			get { return GetRessource(StateHolder.iih(-2147208419), ResourceStrings.iir()); }
		}
		public static string rs_NomIndexChampXInvalide
		{
			get { return GetRessource(StateHolder.iih(-2147208367), ResourceStrings.iir()); }
		}
		public static string rs_NomIndexChampXPeutPasEtreMotCleSQL
		{
			get { return GetRessource(StateHolder.iih(-2147208335), ResourceStrings.iir()); }
		}
		public static string rs_NomIndexDoitUniqueDansProjet
		{
			get { return GetRessource(StateHolder.iih(-2147209051), ResourceStrings.iir()); }
		}
		public static string rs_NomLanceur
		{
			get { return GetRessource(StateHolder.iih(-2147209021), ResourceStrings.iir()); }
		}
		public static string rs_NomLangue0Invalide
		{
			get { return GetRessource(StateHolder.iih(-2147208993), ResourceStrings.iir()); }
		}
		public static string rs_NommageAutomatiqueTable
		{
			get { return GetRessource(StateHolder.iih(-2147208973), ResourceStrings.iir()); }
		}
		public static string rs_NomModele
		{
			get { return GetRessource(StateHolder.iih(-2147209198), ResourceStrings.iir()); }
		}
		public static string rs_NomOneDriveDoitEtreUnique
		{
			get { return GetRessource(StateHolder.iih(-2147209169), ResourceStrings.iir()); }
		}
		public static string rs_NomOrdinateurLocal
		{
			get { return GetRessource(StateHolder.iih(-2147209144), ResourceStrings.iir()); }
		}
		public static string rs_NomPageNePeutEtreVide
		{
			get { return GetRessource(StateHolder.iih(-2147209108), ResourceStrings.iir()); }
		}
		public static string rs_NomParametre
		{
			get { return GetRessource(StateHolder.iih(-2147208819), ResourceStrings.iir()); }
		}
		public static string rs_NomPays
		{
			get { return GetRessource(StateHolder.iih(-2147208805), ResourceStrings.iir()); }
		}
		public static string rs_NomPaysInexistant
		{
			get { return GetRessource(StateHolder.iih(-2147208790), ResourceStrings.iir()); }
		}
		public static string rs_NomProjetObligatoire
		{
			get { return GetRessource(StateHolder.iih(-2147208753), ResourceStrings.iir()); }
		}
		public static string rs_NomPropre
		{
			get { return GetRessource(StateHolder.iih(-2147208723), ResourceStrings.iir()); }
		}
		public static string rs_NomRegion
		{
			get { return GetRessource(StateHolder.iih(-2147208706), ResourceStrings.iir()); }
		}
		public static string rs_NomServerObligatoire
		{
			get { return GetRessource(StateHolder.iih(-2147208949), ResourceStrings.iir()); }
		}
		public static string rs_NomServeurDoitEtreUnique
		{
			get { return GetRessource(StateHolder.iih(-2147208919), ResourceStrings.iir()); }
		}
		public static string rs_NomSourceNonRenseigned
		{
			get { return GetRessource(StateHolder.iih(-2147208885), ResourceStrings.iir()); }
		}
		public static string rs_NomSQL
		{
			get { return GetRessource(StateHolder.iih(-2147208853), ResourceStrings.iir()); }
		}
		public static string rs_NomSQLChampsDoitEtreUnique
		{
			get { return GetRessource(StateHolder.iih(-2147208837), ResourceStrings.iir()); }
		}
		public static string rs_NomSQLChampXInvalide
		{
			get { return GetRessource(StateHolder.iih(-2147209561), ResourceStrings.iir()); }
		}
		public static string rs_NomSQLChampXPeutPasEtreMotCleSQL
		{
			get { return GetRessource(StateHolder.iih(-2147209531), ResourceStrings.iir()); }
		}
		public static string rs_NomTableCorrespondancePeutPasEtreVide
		{
			get { return GetRessource(StateHolder.iih(-2147209489), ResourceStrings.iir()); }
		}
		public static string rs_NomUtilisateurWindows
		{
			get { return GetRessource(StateHolder.iih(-2147209700), ResourceStrings.iir()); }
		}
		public static string rs_NomVotreSociete
		{
			get { return GetRessource(StateHolder.iih(-2147209667), ResourceStrings.iir()); }
		}
		public static string rs_NomZone
		{
			get { return GetRessource(StateHolder.iih(-2147209644), ResourceStrings.iir()); }
		}
		public static string rs_NomZoneConflitPredefinitTableur
		{
			get { return GetRessource(StateHolder.iih(-2147209625), ResourceStrings.iir()); }
		}
		public static string rs_NomZoneNecessaireEnTCD
		{
			get { return GetRessource(StateHolder.iih(-2147209330), ResourceStrings.iir()); }
		}
		public static string rs_NomZoneReport
		{
			get { return GetRessource(StateHolder.iih(-2147209298), ResourceStrings.iir()); }
		}
		public static string rs_Non
		{
			get { return GetRessource(StateHolder.iih(-2147209273), ResourceStrings.iir()); }
		}
		public static string rs_NonAffiches
		{
			get { return GetRessource(StateHolder.iih(-2147209270), ResourceStrings.iir()); }
		}
		public static string rs_NonAutoriseCreationADistance
		{
			get { return GetRessource(StateHolder.iih(-2147209247), ResourceStrings.iir()); }
		}
		public static string rs_NonComprisEntre
		{
			get { return GetRessource(StateHolder.iih(-2147209457), ResourceStrings.iir()); }
		}
		public static string rs_NonConnecte
		{
			get { return GetRessource(StateHolder.iih(-2147209434), ResourceStrings.iir()); }
		}
		public static string rs_NonDefini
		{
			get { return GetRessource(StateHolder.iih(-2147209411), ResourceStrings.iir()); }
		}
		public static string rs_NonMinuscules
		{
			get { return GetRessource(StateHolder.iih(-2147209394), ResourceStrings.iir()); }
		}
		public static string rs_NonModifiable
		{
			get { return GetRessource(StateHolder.iih(-2147209369), ResourceStrings.iir()); }
		}
		public static string rs_NoRegisterDone
		{
			get { return GetRessource(StateHolder.iih(-2147209348), ResourceStrings.iir()); }
		}
		public static string rs_NoReporting
		{
			get { return GetRessource(StateHolder.iih(-2147210092), ResourceStrings.iir()); }
		}
		public static string rs_Normal
		{
			get { return GetRessource(StateHolder.iih(-2147210077), ResourceStrings.iir()); }
		}
		public static string rs_NoSiret
		{
			get { return GetRessource(StateHolder.iih(-2147210061), ResourceStrings.iir()); }
		}
		public static string rs_NoUnRegisterDone
		{
			get { return GetRessource(StateHolder.iih(-2147210046), ResourceStrings.iir()); }
		}
		public static string rs_NousPreparonsVotreExtension
		{
			get { return GetRessource(StateHolder.iih(-2147210012), ResourceStrings.iir()); }
		}
		public static string rs_NousSelectionnonsVosElements
		{
			get { return GetRessource(StateHolder.iih(-2147210237), ResourceStrings.iir()); }
		}
		public static string rs_Nouveau
		{
			get { return GetRessource(StateHolder.iih(-2147210199), ResourceStrings.iir()); }
		}
		public static string rs_NouveauChamp
		{
			get { return GetRessource(StateHolder.iih(-2147210184), ResourceStrings.iir()); }
		}
		public static string rs_NouveauChamp_0_
		{
			get { return GetRessource(StateHolder.iih(-2147210154), ResourceStrings.iir()); }
		}
		public static string rs_NouveauClasseur
		{
			get { return GetRessource(StateHolder.iih(-2147210135), ResourceStrings.iir()); }
		}
		public static string rs_NouveauDashboard
		{
			get { return GetRessource(StateHolder.iih(-2147209856), ResourceStrings.iir()); }
		}
		public static string rs_NouveauDossier
		{
			get { return GetRessource(StateHolder.iih(-2147209830), ResourceStrings.iir()); }
		}
		public static string rs_NouveauFiltre
		{
			get { return GetRessource(StateHolder.iih(-2147209806), ResourceStrings.iir()); }
		}
		public static string rs_NouveauFiltre0
		{
			get { return GetRessource(StateHolder.iih(-2147209781), ResourceStrings.iir()); }
		}
		public static string rs_NouveauGroupe
		{
			get { return GetRessource(StateHolder.iih(-2147209757), ResourceStrings.iir()); }
		}
		public static string rs_NouveauMasque
		{
			get { return GetRessource(StateHolder.iih(-2147209736), ResourceStrings.iir()); }
		}
		public static string rs_NouveauModele
		{
			get { return GetRessource(StateHolder.iih(-2147209967), ResourceStrings.iir()); }
		}
		public static string rs_NouveauMotDePasse
		{
			get { return GetRessource(StateHolder.iih(-2147209938), ResourceStrings.iir()); }
		}
		public static string rs_NouveauNomReport
		{
			get { return GetRessource(StateHolder.iih(-2147209917), ResourceStrings.iir()); }
		}
		public static string rs_NouveauProjet
		{
			get { return GetRessource(StateHolder.iih(-2147209883), ResourceStrings.iir()); }
		}
		public static string rs_NouveauReport
		{
			get { return GetRessource(StateHolder.iih(-2147209870), ResourceStrings.iir()); }
		}
		public static string rs_NouveauServeur
		{
			get { return GetRessource(StateHolder.iih(-2147210613), ResourceStrings.iir()); }
		}
		public static string rs_NouveauTableauDeBord
		{
			get { return GetRessource(StateHolder.iih(-2147210589), ResourceStrings.iir()); }
		}
		public static string rs_NouvelElement
		{
			get { return GetRessource(StateHolder.iih(-2147210559), ResourceStrings.iir()); }
		}
		public static string rs_NouvelElementSaisie
		{
			get { return GetRessource(StateHolder.iih(-2147210530), ResourceStrings.iir()); }
		}
		public static string rs_NouvelleCle
		{
			get { return GetRessource(StateHolder.iih(-2147210499), ResourceStrings.iir()); }
		}
		public static string rs_NouvelleConnexion
		{
			get { return GetRessource(StateHolder.iih(-2147210744), ResourceStrings.iir()); }
		}
		public static string rs_NouvelleDiffusion
		{
			get { return GetRessource(StateHolder.iih(-2147210707), ResourceStrings.iir()); }
		}
		public static string rs_NouvelleDiffusionVersX
		{
			get { return GetRessource(StateHolder.iih(-2147210682), ResourceStrings.iir()); }
		}
		public static string rs_NouvelleExtension
		{
			get { return GetRessource(StateHolder.iih(-2147210650), ResourceStrings.iir()); }
		}
		public static string rs_NouvelleInvite
		{
			get { return GetRessource(StateHolder.iih(-2147210629), ResourceStrings.iir()); }
		}
		public static string rs_NouvelleLangue
		{
			get { return GetRessource(StateHolder.iih(-2147210349), ResourceStrings.iir()); }
		}
		public static string rs_NouvelleListe
		{
			get { return GetRessource(StateHolder.iih(-2147210325), ResourceStrings.iir()); }
		}
		public static string rs_NouvellePage
		{
			get { return GetRessource(StateHolder.iih(-2147210304), ResourceStrings.iir()); }
		}
		public static string rs_NouvelleSource
		{
			get { return GetRessource(StateHolder.iih(-2147210274), ResourceStrings.iir()); }
		}
		public static string rs_NouvelleTable
		{
			get { return GetRessource(StateHolder.iih(-2147210250), ResourceStrings.iir()); }
		}
		public static string rs_NouvelleVersionDeVotreDocument
		{
			get { return GetRessource(StateHolder.iih(-2147210481), ResourceStrings.iir()); }
		}
		public static string rs_NouvelUtilisateur
		{
			get { return GetRessource(StateHolder.iih(-2147210441), ResourceStrings.iir()); }
		}
		public static string rs_NSupprimed
		{
			get { return GetRessource(StateHolder.iih(-2147210424), ResourceStrings.iir()); }
		}
		public static string rs_NuageDePoints
		{
			get { return GetRessource(StateHolder.iih(-2147210396), ResourceStrings.iir()); }
		}
		public static string rs_NuagePointCourbeDroite
		{
			get { return GetRessource(StateHolder.iih(-2147210371), ResourceStrings.iir()); }
		}
		public static string rs_NuagePointCourbeDroiteMarqueur
		{
			get { return GetRessource(StateHolder.iih(-2147211107), ResourceStrings.iir()); }
		}
		public static string rs_NuagePointCourbeLisse
		{
			get { return GetRessource(StateHolder.iih(-2147211067), ResourceStrings.iir()); }
		}
		public static string rs_NuagePointCourbeLisseMarqueur
		{
			get { return GetRessource(StateHolder.iih(-2147211046), ResourceStrings.iir()); }
		}
		public static string rs_NuagePointMarqueur
		{
			get { return GetRessource(StateHolder.iih(-2147211261), ResourceStrings.iir()); }
		}
		public static string rs_NuanceBleuRouge
		{
			get { return GetRessource(StateHolder.iih(-2147211225), ResourceStrings.iir()); }
		}
		public static string rs_NuanceJauneRouge
		{
			get { return GetRessource(StateHolder.iih(-2147211202), ResourceStrings.iir()); }
		}
		public static string rs_NuanceJauneVert
		{
			get { return GetRessource(StateHolder.iih(-2147211184), ResourceStrings.iir()); }
		}
		public static string rs_NuanceRougeBleu
		{
			get { return GetRessource(StateHolder.iih(-2147211157), ResourceStrings.iir()); }
		}
		public static string rs_NuanceRougeJaune
		{
			get { return GetRessource(StateHolder.iih(-2147210878), ResourceStrings.iir()); }
		}
		public static string rs_NuanceRougeVert
		{
			get { return GetRessource(StateHolder.iih(-2147210844), ResourceStrings.iir()); }
		}
		public static string rs_NuanceVertJaune
		{
			get { return GetRessource(StateHolder.iih(-2147210817), ResourceStrings.iir()); }
		}
		public static string rs_NuanceVertRouge
		{
			get { return GetRessource(StateHolder.iih(-2147210794), ResourceStrings.iir()); }
		}
		public static string rs_Nuancier
		{
			get { return GetRessource(StateHolder.iih(-2147210775), ResourceStrings.iir()); }
		}
		public static string rs_Num2InfNum1
		{
			get { return GetRessource(StateHolder.iih(-2147210757), ResourceStrings.iir()); }
		}
		public static string rs_Numerique
		{
			get { return GetRessource(StateHolder.iih(-2147210986), ResourceStrings.iir()); }
		}
		public static string rs_NumeriqueAuto
		{
			get { return GetRessource(StateHolder.iih(-2147210973), ResourceStrings.iir()); }
		}
		public static string rs_Numero
		{
			get { return GetRessource(StateHolder.iih(-2147210952), ResourceStrings.iir()); }
		}
		public static string rs_NumeroBuild
		{
			get { return GetRessource(StateHolder.iih(-2147210936), ResourceStrings.iir()); }
		}
		public static string rs_NumeroColonne
		{
			get { return GetRessource(StateHolder.iih(-2147210905), ResourceStrings.iir()); }
		}
		public static string rs_NumeroDepartement
		{
			get { return GetRessource(StateHolder.iih(-2147210884), ResourceStrings.iir()); }
		}
		public static string rs_NumeroDepartementInexistant
		{
			get { return GetRessource(StateHolder.iih(-2147211631), ResourceStrings.iir()); }
		}
		public static string rs_NumeroSerie
		{
			get { return GetRessource(StateHolder.iih(-2147211588), ResourceStrings.iir()); }
		}
		public static string rs_Numerotation
		{
			get { return GetRessource(StateHolder.iih(-2147211573), ResourceStrings.iir()); }
		}
	}
}

#pragma warning restore 1591
