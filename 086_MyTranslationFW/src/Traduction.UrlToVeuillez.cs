/*
 * Exposes a long run of read-only, static, localized text properties on the Traduction class. Each
 * one is a getter with the same two-step shape: it turns an integer literal into a key with
 * StateHolder.iih, gets a second argument from ResourceStrings.iir(), and returns whatever
 * GetRessource gives back for that pair. No getter stores its result, and none depends on another
 * getter, so they can be read in any order. The only thing that tells one property from another is
 * its integer literal.
 */
namespace MyTranslation.FW
{
    public static partial class Traduction
    {
      /// <summary>
      /// There is no backing field, so every read of this property runs StateHolder.iih,
      /// ResourceStrings.iir and GetRessource again. A caller that reads the same text many times
      /// in a loop pays that cost each time, and it can keep the result in a local instead.
      /// </summary>
      public static string rs_UrlPasValide
	    {
		    get
			    {
				        // C# evaluates arguments from left to right. StateHolder.iih(-2147157450)
				        // therefore runs first, then ResourceStrings.iir(), and GetRessource runs
				        // only after both return. If either call throws, GetRessource is never
				        // reached and the exception reaches the reader of the property.
				        return GetRessource(StateHolder.iih(-2147157450), ResourceStrings.iir());
				    }
			 }
			public static string rs_URLSuivanteNomDeLaPropriete
	    {
		    get
			    {
				        // Within the file, the integer literals do not follow the order of the
				        // property names. This one, -2147157428, is higher than the -2147157450
				        // just above, but rs_Utilisateur0InactifSurDomaine1 further down uses
				        // -2147157864, which is lower. Never work out a key from its neighbours.
				        // When moving or copying an entry, carry its exact literal with it.
				        return GetRessource(StateHolder.iih(-2147157428), ResourceStrings.iir());
				    }
			 }
			public static string rs_UserDejaConnecte
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157397), ResourceStrings.iir());
				    }
			 }
			public static string rs_UserName
	    {
		    get
			    {
				        // Here the key jumps from -2147157397 on the previous property to
				        // -2147157107. The gap of 290 shows again that the literals are not
				        // consecutive and cannot be inserted by counting.
				        return GetRessource(StateHolder.iih(-2147157107), ResourceStrings.iir());
				    }
			 }
			public static string rs_UserNameRequired
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157089), ResourceStrings.iir());
				    }
			 }
			public static string rs_UserXConnectedAuProjetYProduitZ
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157071), ResourceStrings.iir());
				    }
			 }
			public static string rs_UserXDeconnectedDuProjetYProduitZ
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157032), ResourceStrings.iir());
				    }
			 }
			public static string rs_UserXPasAccessDashboardYProjetZ
	    {
		    get
			    {
				        // The property name and the text it returns are tied together only by this
				        // literal. Renaming the property leaves the lookup unchanged and only
				        // breaks callers at compile time. Editing the literal compiles cleanly but
				        // silently changes the text every caller receives.
				        return GetRessource(StateHolder.iih(-2147157235), ResourceStrings.iir());
				    }
			 }
			public static string rs_Utilisateur
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157196), ResourceStrings.iir());
				    }
			 }
			public static string rs_Utilisateur0APasAccesAFonctionalite1
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157181), ResourceStrings.iir());
				    }
			 }
			public static string rs_Utilisateur0APasAccesAuProduit1
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157135), ResourceStrings.iir());
				    }
			 }
			public static string rs_Utilisateur0InactifSurDomaine1
	    {
		    get
			    {
				        // This entry's key, -2147157864, is lower than that of the entry above it
				        // (-2147157135). This is another case where the alphabetical order of the
				        // names and the numeric order of the keys disagree.
				        return GetRessource(StateHolder.iih(-2147157864), ResourceStrings.iir());
				    }
			 }
			public static string rs_Utilisateur0NaPasDeNom
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157824), ResourceStrings.iir());
				    }
			 }
			public static string rs_Utilisateur0NaPasDePrenom
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157792), ResourceStrings.iir());
				    }
			 }
			/// <summary>
			/// These properties have only a getter, so callers cannot assign to them. The text can
			/// only change through what GetRessource returns for the same key and second argument.
			/// </summary>
			public static string rs_UtilisateurADSansLicence
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158003), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurADWXPeutPasEtreAjoutedAuGroupeADYLigneZ
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157969), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurAvecEmail0NonRetrouve
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157917), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurAvecLicence
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157611), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurAvecSidXPasEteTrouveSurDomaineY
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157579), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurBloqued
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157535), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurDefaut
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157755), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurDesactiveAD
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157730), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurDesactiveCompteIdPNePeutEtreActiveProjet
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157698), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurEstInactif
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147157635), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurExterneSansLicence
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158382), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurFournisseurIdentite
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158341), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurInactif
	    {
		    // rs_UtilisateurInactif, declared here, and rs_UtilisateurEstInactif, declared a few
		    // entries above, are separate members with separate literals (-2147158301 and
		    // -2147157635). Callers get whichever text is tied to the exact name they use.
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158301), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurInexistant
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158521), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurLicence0MailNonModified
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158492), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurLicence0NomNonModified
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158456), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurLicence0PrenonNonModified
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158403), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurNommeXPasEteTrouveSurDomaineY
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158109), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurPortantIdentifiantXNonRetrouved
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158051), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurPortantLoginXExistePasDomaineY
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158263), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurPortantLoginXExistePasSurDomaineY
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158214), ResourceStrings.iir());
				    }
			 }
			public static string rs_Utilisateurs
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158160), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursAdded
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158898), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursAImporter
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158877), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursAjouted
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158848), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurSansLicence
	    {
		    get
			    {
				        // rs_UtilisateurSansLicence and rs_UtilisateursSansLicence, declared
				        // further down, differ by one letter. They read different keys,
				        // -2147158809 and -2147158754, so a typo in a caller still compiles if it
				        // matches the other name, and it silently returns the other text.
				        return GetRessource(StateHolder.iih(-2147158809), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursAvecLicence
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159033), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursAvecLicenceIgnored
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159002), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursConnected
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158962), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursConnectesAuProjet
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158929), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursDuProjet
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158636), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursEnDefaut
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158614), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursIgnored
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158584), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursPrevenuDeVotreSouhaitDArret
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158545), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursSansLicence
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158754), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursSansLicenceIgnored
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158727), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursSurcharged
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147158687), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateursUpdated
	    {
		    get
			    {
				        // Like every other getter, this one passes ResourceStrings.iir() as the
				        // second argument unchanged. The same call appears in all of them, so any
				        // change to what that call returns affects every property here at once.
				        return GetRessource(StateHolder.iih(-2147159423), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurWXYPourraPasEtreImportedCarADPasActivedPourCompteZ
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159388), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurXEstAdministrateurProjetAutorisationsNonModifiables
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159315), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurXExistePasPourCompteY
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159499), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurXYCorrectementAjouted
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159457), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisateurXYCorrectementMisAJour
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159167), ResourceStrings.iir());
				    }
			 }
			/// <summary>
			/// C# names are case-sensitive. rs_utilisationAxeSecondaire, with a lowercase u, is a
			/// separate member from anything spelled rs_Utilisation…, and callers must match its
			/// case exactly. rs_validationSuppresionBaseDeDonnee and rs_validationVidageJournal
			/// further down follow the same rule next to rs_Validation.
			/// </summary>
			public static string rs_utilisationAxeSecondaire
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159126), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtilisationIdentityProviderPasActive
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159084), ResourceStrings.iir());
				    }
			 }
			public static string rs_Utilisations
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159046), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtiliserAccoladeValeurPourInsererValeurHyperlien
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159280), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtiliserCleActivation
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159222), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtiliserCommand0PourSyntaxe
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159189), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtiliserDelaiExecutionConnexion
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159914), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtiliserEmailErreurParDefaut
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159879), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtiliserExcelPourMettreAJourDiffusions
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159833), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtiliserLaPaletteDuProjet
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160041), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtiliserLesOptionsRegionalesDuSysteme
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160016), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtiliserParametrePaginationPremierAppel
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159967), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtiliserProtocoleTLS
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159664), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtiliserProxyPourSerialisation
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159626), ResourceStrings.iir());
				    }
			 }
			public static string rs_UtiliserSourceExcel
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159586), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValableDepuisLe
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159555), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValableJusqua
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159788), ResourceStrings.iir());
				    }
			 }
			public static string rs_Valeur
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159763), ResourceStrings.iir());
				    }
			 }
			public static string rs_Valeur1IsNotDate
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159747), ResourceStrings.iir());
				    }
			 }
			public static string rs_Valeur1IsNotHeure
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159721), ResourceStrings.iir());
				    }
			 }
			public static string rs_Valeur1IsNotNumerique
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147159704), ResourceStrings.iir());
				    }
			 }
			/// <summary>
			/// rs_Valeur2 is a distinct member from rs_Valeur above it and reads its own key,
			/// -2147160439. A name that is a prefix of another has no link to it in the lookup.
			/// </summary>
			public static string rs_Valeur2
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160439), ResourceStrings.iir());
				    }
			 }
			public static string rs_Valeur2InfValeur1
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160424), ResourceStrings.iir());
				    }
			 }
			public static string rs_Valeur2IsNotDate
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160387), ResourceStrings.iir());
				    }
			 }
			public static string rs_Valeur2IsNotHeure
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160361), ResourceStrings.iir());
				    }
			 }
			public static string rs_Valeur2IsNotNumerique
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160344), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurAccolade
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160567), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurAlerteDoitEtreRenseignee
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160543), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurAlerteNonValide
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160503), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurApresExtraction
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160466), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurBasseDoitEtreDecimale
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160177), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurBasseDoitEtreEntiere
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160150), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurCible
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160106), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurCibleInvalide
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160083), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurCompriseEntre1Et1000
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160320), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurDoitCommencerPar_OuParLettre
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160276), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurDoitEtreRenseigned
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160240), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurDoitNonNulle
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160206), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurDuSeuil
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160938), ResourceStrings.iir());
				    }
			 }
			/// <summary>
			/// rs_ValeurExisteDejaDansReport (-2147160913) and rs_ValeursExistentDejaDansReport,
			/// declared further down (-2147161206), look alike but read different keys. The same
			/// holds for the …DansTableur pair.
			/// </summary>
			public static string rs_ValeurExisteDejaDansReport
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160913), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurExisteDejaDansTableur
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160885), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurHauteDoitEtreDecimale
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160842), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurHauteDoitEtreEntiere
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161059), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurInferieureDoitEtreRenseigned
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161031), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurInitialePagination
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160979), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurInititale
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160689), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurNAlerteNonValide
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160666), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurNeDoitContenirNiEspaceNiCaractereInterdit
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160634), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurParDefaut
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160583), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurPasDecimal
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160816), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurPasEntier
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160790), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurPersonnalisee
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160755), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurPresenteDansUnePlage
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147160736), ResourceStrings.iir());
				    }
			 }
			public static string rs_Valeurs
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161460), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursAutorisees0
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161441), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursChampX
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161421), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursDeAttribut
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161400), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursDeAttributX
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161363), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursDisponibles
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161599), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursDouble
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161563), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursDuChamp
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161550), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursDynamiques
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161526), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurSelectionneeParDefaut
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161489), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursExistentDejaDansReport
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161206), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursExistentDejaDansTableur
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161165), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursFixes
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161125), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursInexistantes
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161103), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursInferieuresMoyenne
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161324), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursIntermediaires
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161295), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursNulles
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161258), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursParDefaut
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161233), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursRenseignedOrdreCroissant
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161983), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursSelectionnables
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161944), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursSelectionnees
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161912), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeursSuperieuresMoyenne
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161874), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurSuperieureDoitEtreRenseigned
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162101), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurXDejaPresenteDansListe
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162049), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValeurXintraduisibleEnDate
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162011), ResourceStrings.iir());
				    }
			 }
			/// <summary>
			/// rs_Validate, rs_Validation and rs_Valider, declared further down, each have their
			/// own literal. Nothing in this class maps one to another or falls back from one to
			/// another.
			/// </summary>
			public static string rs_Validate
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161727), ResourceStrings.iir());
				    }
			 }
			public static string rs_Validation
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161709), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValidationImpossible
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161681), ResourceStrings.iir());
				    }
			 }
			public static string rs_validationSuppresionBaseDeDonnee
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161651), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValidationTransaction
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161609), ResourceStrings.iir());
				    }
			 }
			public static string rs_validationVidageJournal
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161836), ResourceStrings.iir());
				    }
			 }
			public static string rs_Valider
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161801), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValiderCertificat
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161786), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValiderUndoRedo
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161765), ResourceStrings.iir());
				    }
			 }
			public static string rs_ValiditeDuCertificat
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147161742), ResourceStrings.iir());
				    }
			 }
			public static string rs_Variable
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162480), ResourceStrings.iir());
				    }
			 }
			public static string rs_Variables
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162462), ResourceStrings.iir());
				    }
			 }
			public static string rs_VariablesAttached
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162433), ResourceStrings.iir());
				    }
			 }
			public static string rs_Variation
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162416), ResourceStrings.iir());
				    }
			 }
			public static string rs_VariationPrct
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162387), ResourceStrings.iir());
				    }
			 }
			public static string rs_Vendredi
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162374), ResourceStrings.iir());
				    }
			 }
			public static string rs_VerifConnexionX
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162604), ResourceStrings.iir());
				    }
			 }
			public static string rs_VerificationCheminReseau
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162577), ResourceStrings.iir());
				    }
			 }
			public static string rs_VerificationDonneesFichierEnCours
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162551), ResourceStrings.iir());
				    }
			 }
			public static string rs_VerificationJointure
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162510), ResourceStrings.iir());
				    }
			 }
			public static string rs_VerificationLicences
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162224), ResourceStrings.iir());
				    }
			 }
			public static string rs_VerificationVersionServeur
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162186), ResourceStrings.iir());
				    }
			 }
			public static string rs_Verifier
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162158), ResourceStrings.iir());
				    }
			 }
			public static string rs_VerifierCompatibiliteFichier
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162132), ResourceStrings.iir());
				    }
			 }
			public static string rs_VerifierExistanceTablesDansBases
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162358), ResourceStrings.iir());
				    }
			 }
			public static string rs_VerifierJointure
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162308), ResourceStrings.iir());
				    }
			 }
			public static string rs_VerifierRegleSSL
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162282), ResourceStrings.iir());
				    }
			 }
			public static string rs_VerifModeleX
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162264), ResourceStrings.iir());
				    }
			 }
			public static string rs_Verrouilled
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163002), ResourceStrings.iir());
				    }
			 }
			public static string rs_VerrouillerExport
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162979), ResourceStrings.iir());
				    }
			 }
			public static string rs_VerrouillerExtension
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162954), ResourceStrings.iir());
				    }
			 }
			public static string rs_VerrouillerLaPosition
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162924), ResourceStrings.iir());
				    }
			 }
			public static string rs_Vers1erIndicateurComparaison
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162891), ResourceStrings.iir());
				    }
			 }
			public static string rs_Vers2ndIndicateurComparaison
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163117), ResourceStrings.iir());
				    }
			 }
			/// <summary>
			/// Adding a new entry means copying one of these getters with a new, unique property
			/// name and its own literal. Any two properties that share a literal return the same
			/// text, because the key is the only thing that differs between getters.
			/// </summary>
			public static string rs_Version
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163079), ResourceStrings.iir());
				    }
			 }
			public static string rs_VersionAEteEffaceAvecSucces
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163064), ResourceStrings.iir());
				    }
			 }
			public static string rs_VersionClient
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163017), ResourceStrings.iir());
				    }
			 }
			public static string rs_VersionCLR
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162740), ResourceStrings.iir());
				    }
			 }
			public static string rs_VersionJournalInvalide
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162728), ResourceStrings.iir());
				    }
			 }
			public static string rs_VersionMobile
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162696), ResourceStrings.iir());
				    }
			 }
			public static string rs_VersionServeur
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162671), ResourceStrings.iir());
				    }
			 }
			public static string rs_VersionService
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162647), ResourceStrings.iir());
				    }
			 }
			public static string rs_VersionSystemeExploitation
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162879), ResourceStrings.iir());
				    }
			 }
			public static string rs_VersionX
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162835), ResourceStrings.iir());
				    }
			 }
			public static string rs_VersionXDisponible
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162817), ResourceStrings.iir());
				    }
			 }
			public static string rs_Verticale
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162797), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAccepterPolitiqueConfidentialite
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147162772), ResourceStrings.iir());
				    }
			 }
			/// <summary>
			/// All of the rs_VeuillezAttendreFin… properties that follow use the same lookup shape
			/// as the rest of the class. Their common prefix has no effect on the lookup; only each
			/// one's literal decides which entry GetRessource reads.
			/// </summary>
			public static string rs_VeuillezAttendreFinAPropos
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163490), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinCollagePowerPoint
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163462), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinCollageWord
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163416), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinConsolidationReport
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163632), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinCopiePowerPoint
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163584), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinCopieWord
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163532), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinCreationSourceExcel
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163246), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinCroisementReport
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163198), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinDeconnexion
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163151), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinDelete
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163367), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinMajPowerPoint
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163334), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinMajWord
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163284), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinMiseAJour
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164024), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinModifParLot
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163978), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinOpen
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163938), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinPreferences
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163911), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinUndoRedo
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164127), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAttendreFinZoom
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164084), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezAuthentifierCDataConnectCloud
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164049), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezChoisirBaseDeDonnee
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163748), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezChoisirChampCpCorrespondantChampX
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163717), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezChoisirFichier
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163660), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezChoisirFichiersAConsolider
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163884), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezConsulterAideEnLignePourRenseignerParams
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163848), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezContacterAdminAutoriserComptesOneDrive
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147163790), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezCopierUnEltDansExcel
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164502), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezDAbordOuvrirLeBuilder
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164464), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezDefinirSuffixeURLWebService
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164423), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezDefinirURI
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164628), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezDefinirURLWebService
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164608), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezFermerFenetre0
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164562), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezLancerCommandeEnAdmin
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164274), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezLancerEnAdmin
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164233), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezNePasRenseignerProtocole
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164204), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezOuvrirClasseur0PourCopierSelection
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164162), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezOuvrirExcelAvantApplication
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164374), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezOuvrirPptAvantApplication
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164327), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezOuvrirUnePresentation
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147165054), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezRedemarrerServiceAuthentificationPrendreCompteModifications
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147165013), ResourceStrings.iir());
				    }
			 }
			/// <summary>
			/// The getter's result is returned without being checked. Whatever GetRessource
			/// produces for this key, whether empty text or anything else, reaches the caller as it
			/// is.
			/// </summary>
			public static string rs_VeuillezRenseignerChoix
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164930), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezRenseignerClientSecret
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147165159), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezRenseignerCodeEnregistrement
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147165119), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezRenseignerCodePostal
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147165065), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezRenseignerDepartementMetier
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164771), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezRenseignerEffectif
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164736), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezRenseignerEmail
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164692), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezRenseignerFonction
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164913), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezRenseignerIdClient
	    {
		    get
			    {
				        return GetRessource(StateHolder.iih(-2147164885), ResourceStrings.iir());
				    }
			 }
			public static string rs_VeuillezRenseignerIdentifiant
	    {
		    get
			    {
				        // This is the last getter in the class. A new entry belongs before the
				        // class's closing brace and keeps the same shape: StateHolder.iih on its
				        // literal, ResourceStrings.iir() as the second argument, and the result of
				        // GetRessource returned directly.
				        return GetRessource(StateHolder.iih(-2147164841), ResourceStrings.iir());
				    }
			 }
	  }
}
