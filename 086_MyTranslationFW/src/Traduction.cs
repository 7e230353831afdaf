/*
 * Exposes localized user-interface strings as static get-only properties. Each property is a thin
 * wrapper that hands its own key and the culture returned by ResourceStrings.Cult() to
 * GetRessource. GetRessource asks the dictionary from ResourceStrings.GetDico() for the text in
 * that culture, retries in fr-FR when the result is null or empty, and otherwise returns a marker
 * built from the key, so no property returns null or an empty string. ChangerCulture passes a new
 * culture to ResourceStrings.ReloadAllDico and then sets the calling thread's UI and formatting
 * cultures. Nothing is cached in this class, so every property read performs a fresh lookup.
 */
namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        //==================================================================
        public static void ChangerCulture(System.Globalization.CultureInfo ci)
        {
            // The dictionaries are reloaded before either culture is assigned. If ReloadAllDico
            // throws, the thread keeps its previous UI and formatting cultures, and the two stay
            // consistent with each other.
            ResourceStrings.ReloadAllDico(ci);
            // Thread.CurrentUICulture belongs to the calling thread only, so threads that are
            // already running keep their own UI culture after this call.
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
            // Setting CultureInfo.CurrentCulture changes number, date and casing rules for the
            // calling thread, so formatting follows ci as well as the language. For example, fr-FR
            // gives a comma as the decimal separator.
            System.Globalization.CultureInfo.CurrentCulture = ci;
        }


        //========================================================================================
        public static string GetRessource(string nomRessource, System.Globalization.CultureInfo ci)
        {
            // GetDico() is called on every lookup instead of being held in a field of this class,
            // so nothing here keeps a dictionary reference from one call to the next.
            string txt = ResourceStrings.GetDico().GetString(nomRessource, ci);

            // Eviter l'affichage du noreférence par défaut quand la ressource n'est pas traduite 
            if (string.IsNullOrEmpty(txt))
            {
                // The retry always uses the specific culture fr-FR, and a new CultureInfo is built
                // on each miss. Null and empty results are treated alike, so a translation left
                // blank also falls back to French. Text made only of spaces is not empty and is
                // returned as it is. When ci is already fr-FR, this repeats the same query.
                txt = ResourceStrings.GetDico().GetString(nomRessource, new System.Globalization.CultureInfo("fr-FR"));
            }

            // Reached only when both the requested culture and fr-FR gave null or empty text.
            if (string.IsNullOrEmpty(txt))
            {
                // With key rs_Aide missing in both cultures, the result is "***NOREFERENCE***
                // rs_Aide", which names the missing key in the displayed text.
                return "***NOREFERENCE*** " + nomRessource;
            }

            // Here txt is known to be non-empty, so every return path yields a non-empty string
            // and callers need no null check on any property of this class.
            return txt;
        }

        //========================================================================================
        public static string rs_0EstDevenuObsolete
        {
            // Every property below follows one pattern: a static accessor with only a getter,
            // whose key literal is spelled exactly like the property name. The literal, not the
            // property name, reaches the dictionary, and nameof is not used. Renaming the property
            // alone therefore keeps the old key, and a typo in the literal still compiles but
            // shows the marker at run time.
            get
            {
                // The culture is fetched from ResourceStrings.Cult() at each read and not captured
                // when the class loads, so the same property can return different text before and
                // after a culture change.
                return GetRessource("rs_0EstDevenuObsolete", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// The getter returns the stored text exactly as found. If it holds placeholders, any
        /// substitution is left to the caller, because this class formats nothing.
        /// </summary>
        public static string rs_0Obsolete
        {
            get
            {
                return GetRessource("rs_0Obsolete", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// No exception handling surrounds the lookup here or in GetRessource, so an exception
        /// thrown by Cult, GetDico or GetString reaches the code that read the property.
        /// </summary>
        public static string rs_0Ou1DoitEtreRenseigned
        {
            get
            {
                return GetRessource("rs_0Ou1DoitEtreRenseigned", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Digits after the rs_ prefix are ordinary characters of the key. GetRessource gives them
        /// no meaning and passes them through verbatim.
        /// </summary>
        public static string rs_10PourcentMoinsElevees
        {
            get
            {
                return GetRessource("rs_10PourcentMoinsElevees", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// This key and rs_10PourcentMoinsElevees are looked up independently. One may be
        /// translated while the other falls back to fr-FR or shows the marker.
        /// </summary>
        public static string rs_10PourcentPlusElevees
        {
            get
            {
                return GetRessource("rs_10PourcentPlusElevees", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Each read performs at least one dictionary query, and a second whenever the current
        /// culture lacks the entry. Code that uses the text many times in a loop can read it once
        /// into a local.
        /// </summary>
        public static string rs_10ValeursMoinsElevees
        {
            get
            {
                return GetRessource("rs_10ValeursMoinsElevees", ResourceStrings.Cult());
            }
        }
        public static string rs_10ValeursPlusElevees
        {
            get
            {
                return GetRessource("rs_10ValeursPlusElevees", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// If the current culture has non-empty text for this key, that text is returned and fr-FR
        /// is never consulted. The French entry matters only when the current one is null or empty.
        /// </summary>
        public static string rs_1ereValeurListe
        {
            get
            {
                return GetRessource("rs_1ereValeurListe", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Short keys get no special treatment, and a one-letter suffix such as this is looked up
        /// like any other name.
        /// </summary>
        public static string rs_A
        {
            get
            {
                return GetRessource("rs_A", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// There is no setter, so callers cannot override a string through this class. Changing the
        /// text means changing the resource data reached through GetDico.
        /// </summary>
        public static string rs_Aaccent
        {
            get
            {
                return GetRessource("rs_Aaccent", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Worked chain for this key with Cult() returning en-US: the en-US text is returned if it
        /// is present and non-empty; otherwise the fr-FR text; otherwise "***NOREFERENCE***
        /// rs_About".
        /// </summary>
        public static string rs_About
        {
            get
            {
                return GetRessource("rs_About", ResourceStrings.Cult());
            }
        }
        public static string rs_Abscisse
        {
            get
            {
                return GetRessource("rs_Abscisse", ResourceStrings.Cult());
            }
        }
        public static string rs_AbscisseDuGraphique
        {
            get
            {
                // Arguments are evaluated left to right, so the literal and then Cult() are
                // resolved before GetRessource runs. GetDico is reached only after Cult() has
                // returned, and if Cult() throws, no dictionary is touched.
                return GetRessource("rs_AbscisseDuGraphique", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// A long key is still one literal passed unchanged to GetString. GetRessource neither
        /// splits, trims nor shortens it.
        /// </summary>
        public static string rs_AbsenceDansXBasesSurYVoirDetail
        {
            get
            {
                return GetRessource("rs_AbsenceDansXBasesSurYVoirDetail", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// A read writes nothing in this class: no field is set and no culture is assigned.
        /// Properties can therefore be read in any order and any number of times.
        /// </summary>
        public static string rs_Acceder
        {
            get
            {
                return GetRessource("rs_Acceder", ResourceStrings.Cult());
            }
        }
        public static string rs_AccederAAdminLicences
        {
            get
            {
                return GetRessource("rs_AccederAAdminLicences", ResourceStrings.Cult());
            }
        }
        public static string rs_AccederAModificationParLot
        {
            get
            {
                return GetRessource("rs_AccederAModificationParLot", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// This class checks no key in advance, so a missing entry goes unnoticed until the code
        /// path that reads this property runs and displays the marker.
        /// </summary>
        public static string rs_AccederAuPortailTelbeZa
        {
            get
            {
                return GetRessource("rs_AccederAuPortailTelbeZa", ResourceStrings.Cult());
            }
        }
        public static string rs_AccederChampsModele
        {
            get
            {
                return GetRessource("rs_AccederChampsModele", ResourceStrings.Cult());
            }
        }
        public static string rs_AccederDictionnaireTraductions
        {
            get
            {
                return GetRessource("rs_AccederDictionnaireTraductions", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Key literals are compile-time constants, so a read allocates no key string. Allocation
        /// here happens only for the fr-FR CultureInfo on a fallback and for the concatenated
        /// marker on a total miss.
        /// </summary>
        public static string rs_AccederIndexation
        {
            get
            {
                return GetRessource("rs_AccederIndexation", ResourceStrings.Cult());
            }
        }
        public static string rs_Acces
        {
            get
            {
                return GetRessource("rs_Acces", ResourceStrings.Cult());
            }
        }
        public static string rs_AccesAApplication
        {
            get
            {
                return GetRessource("rs_AccesAApplication", ResourceStrings.Cult());
            }
        }
        public static string rs_AccesAuxDonnees
        {
            get
            {
                return GetRessource("rs_AccesAuxDonnees", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// The getter never reads Thread.CurrentUICulture itself, so the culture used is exactly
        /// what ResourceStrings.Cult() returns. The thread setting made by ChangerCulture matters
        /// here only through that call.
        /// </summary>
        public static string rs_AccesCenterNonConfigured
        {
            get
            {
                return GetRessource("rs_AccesCenterNonConfigured", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Text that is only blanks counts as found, because the test is IsNullOrEmpty. Such a
        /// translation is shown instead of the French one.
        /// </summary>
        public static string rs_AccesConsultationDonneesNecessiteAuthentification
        {
            get
            {
                return GetRessource("rs_AccesConsultationDonneesNecessiteAuthentification", ResourceStrings.Cult());
            }
        }
        public static string rs_AccesListeTableDeLaConnexionNecessiteAuthentification
        {
            get
            {
                return GetRessource("rs_AccesListeTableDeLaConnexionNecessiteAuthentification", ResourceStrings.Cult());
            }
        }
        public static string rs_AccesModeEmbedded
        {
            get
            {
                return GetRessource("rs_AccesModeEmbedded", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// If Cult() returns a neutral or invariant culture, the first query uses it as given, and
        /// fr-FR is still tried when that yields nothing.
        /// </summary>
        public static string rs_AccesPublic
        {
            get
            {
                return GetRessource("rs_AccesPublic", ResourceStrings.Cult());
            }
        }
        public static string rs_AccesPublicEnLecture
        {
            get
            {
                return GetRessource("rs_AccesPublicEnLecture", ResourceStrings.Cult());
            }
        }
        public static string rs_AccesPublicEnModification
        {
            get
            {
                return GetRessource("rs_AccesPublicEnModification", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// The literal must stay in step with the dictionary entry character for character. Editing
        /// it alone turns a working string into the marker text.
        /// </summary>
        public static string rs_AccesRefusedAModelesOuChampsUtilised
        {
            get
            {
                return GetRessource("rs_AccesRefusedAModelesOuChampsUtilised", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Callers can tell a real translation from a missing one only by checking for the
        /// "***NOREFERENCE*** " prefix, since both come back as ordinary non-empty strings.
        /// </summary>
        public static string rs_AccesRepertoireDestinationOK
        {
            get
            {
                return GetRessource("rs_AccesRepertoireDestinationOK", ResourceStrings.Cult());
            }
        }
        public static string rs_AccesRessourcePasAutorise
        {
            get
            {
                return GetRessource("rs_AccesRessourcePasAutorise", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// rs_Access and rs_Acces above are different literals and therefore different keys, and
        /// each property reaches only its own entry.
        /// </summary>
        public static string rs_Access
        {
            get
            {
                return GetRessource("rs_Access", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// The XYZ letters are part of the key name only. GetRessource substitutes nothing, so the
        /// returned text is whatever the entry holds.
        /// </summary>
        public static string rs_AccesServeurXYZ
        {
            get
            {
                return GetRessource("rs_AccesServeurXYZ", ResourceStrings.Cult());
            }
        }
        public static string rs_AccessibleUtilisateurs0
        {
            get
            {
                return GetRessource("rs_AccessibleUtilisateurs0", ResourceStrings.Cult());
            }
        }
        public static string rs_AccessOleDB
        {
            get
            {
                return GetRessource("rs_AccessOleDB", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Key length is not limited by this code. The literal goes unchanged to GetString and is
        /// also appended unchanged to the marker when nothing is found.
        /// </summary>
        public static string rs_AccesTableauBordNecessiteAuthentificationSurApplicationTierce
        {
            get
            {
                return GetRessource("rs_AccesTableauBordNecessiteAuthentificationSurApplicationTierce", ResourceStrings.Cult());
            }
        }
        public static string rs_AccesTempsReelDonneesFichier
        {
            get
            {
                return GetRessource("rs_AccesTempsReelDonneesFichier", ResourceStrings.Cult());
            }
        }
        public static string rs_Accueil
        {
            get
            {
                return GetRessource("rs_Accueil", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// No lock is taken in this class, so how a read here orders against a concurrent
        /// ChangerCulture on another thread depends only on ResourceStrings.
        /// </summary>
        public static string rs_Achat
        {
            get
            {
                return GetRessource("rs_Achat", ResourceStrings.Cult());
            }
        }
        public static string rs_AcheterVersionComplete
        {
            get
            {
                return GetRessource("rs_AcheterVersionComplete", ResourceStrings.Cult());
            }
        }
        public static string rs_AZalralinDuListing
        {
            get
            {
                return GetRessource("rs_AZalralinDuListing", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// If the entry exists only in a culture other than French, users of any other culture see
        /// the marker, because the retry tries fr-FR and nothing else.
        /// </summary>
        public static string rs_AZalralinDuTableau
        {
            get
            {
                return GetRessource("rs_AZalralinDuTableau", ResourceStrings.Cult());
            }
        }
        public static string rs_Acquisition
        {
            get
            {
                return GetRessource("rs_Acquisition", ResourceStrings.Cult());
            }
        }
        public static string rs_Actif
        {
            get
            {
                return GetRessource("rs_Actif", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Adding a French entry alone is enough to stop the marker appearing for this key in every
        /// culture that lacks it, since each miss falls back to fr-FR.
        /// </summary>
        public static string rs_ActifPourGraphique
        {
            get
            {
                return GetRessource("rs_ActifPourGraphique", ResourceStrings.Cult());
            }
        }
        public static string rs_Action
        {
            get
            {
                return GetRessource("rs_Action", ResourceStrings.Cult());
            }
        }
        public static string rs_ActionALaRecupDuReport
        {
            get
            {
                return GetRessource("rs_ActionALaRecupDuReport", ResourceStrings.Cult());
            }
        }
        public static string rs_ActionDArchivage
        {
            get
            {
                return GetRessource("rs_ActionDArchivage", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// When Cult() itself returns fr-FR and the entry is absent, both queries search the same
        /// culture and the second cannot succeed, so the marker follows directly.
        /// </summary>
        public static string rs_ActionDemandeeEntraineraPerteParametrageActuelSouhaitezVousContinuer
        {
            get
            {
                return GetRessource("rs_ActionDemandeeEntraineraPerteParametrageActuelSouhaitezVousContinuer", ResourceStrings.Cult());
            }
        }
        public static string rs_ActionNonConformeMiseADefaut
        {
            get
            {
                return GetRessource("rs_ActionNonConformeMiseADefaut", ResourceStrings.Cult());
            }
        }
        public static string rs_Actions
        {
            get
            {
                return GetRessource("rs_Actions", ResourceStrings.Cult());
            }
        }
        public static string rs_ActionSiNonConforme
        {
            get
            {
                return GetRessource("rs_ActionSiNonConforme", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Because the result is never empty, a label bound to this text does not go blank through
        /// a missing translation. It shows French or the marker instead.
        /// </summary>
        public static string rs_ActionSurLesExtensions
        {
            get
            {
                return GetRessource("rs_ActionSurLesExtensions", ResourceStrings.Cult());
            }
        }
        public static string rs_ActionSurLesGroupes
        {
            get
            {
                return GetRessource("rs_ActionSurLesGroupes", ResourceStrings.Cult());
            }
        }
        public static string rs_ActionSurLesUtilisateurs
        {
            get
            {
                return GetRessource("rs_ActionSurLesUtilisateurs", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Each key literal appears in exactly one getter of this class, so each entry is tied to
        /// one property, and reading one property never returns another property's entry.
        /// </summary>
        public static string rs_Activation
        {
            get
            {
                return GetRessource("rs_Activation", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Apart from the explicit fr-FR retry, this code walks no parent cultures. Any fallback
        /// between related cultures is up to GetString.
        /// </summary>
        public static string rs_ActivationAD
        {
            get
            {
                return GetRessource("rs_ActivationAD", ResourceStrings.Cult());
            }
        }
        public static string rs_ActivationEmbeddedEnAttentePublication
        {
            get
            {
                return GetRessource("rs_ActivationEmbeddedEnAttentePublication", ResourceStrings.Cult());
            }
        }
        public static string rs_ActivationEmbeddedNecessiteEnregistrementProjetVVContinuer
        {
            get
            {
                return GetRessource("rs_ActivationEmbeddedNecessiteEnregistrementProjetVVContinuer", ResourceStrings.Cult());
            }
        }
        public static string rs_ActivationLicenceEmbeddedContenu
        {
            get
            {
                return GetRessource("rs_ActivationLicenceEmbeddedContenu", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// This key and rs_ActivationLicenceEmbeddedContenu are queried separately, so both entries
        /// must exist in a culture for both texts to appear in it.
        /// </summary>
        public static string rs_ActivationLicenceEmbeddedTitre
        {
            get
            {
                return GetRessource("rs_ActivationLicenceEmbeddedTitre", ResourceStrings.Cult());
            }
        }
        public static string rs_ActivationLicences
        {
            get
            {
                return GetRessource("rs_ActivationLicences", ResourceStrings.Cult());
            }
        }
        public static string rs_ActivationManuelleDeLicence
        {
            get
            {
                return GetRessource("rs_ActivationManuelleDeLicence", ResourceStrings.Cult());
            }
        }
        public static string rs_ActivationReussi
        {
            get
            {
                return GetRessource("rs_ActivationReussi", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Only the retry culture is fixed, and the first query uses whatever Cult() returned. One
        /// key can therefore give three outcomes depending on the active culture: its own
        /// translation, French, or the marker.
        /// </summary>
        public static string rs_ActivationSousTotaux
        {
            get
            {
                return GetRessource("rs_ActivationSousTotaux", ResourceStrings.Cult());
            }
        }
        public static string rs_ActivationTitreReport
        {
            get
            {
                return GetRessource("rs_ActivationTitreReport", ResourceStrings.Cult());
            }
        }
        public static string rs_Active
        {
            get
            {
                return GetRessource("rs_Active", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiveDirectory
        {
            get
            {
                return GetRessource("rs_ActiveDirectory", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// The caller receives only the string and cannot tell whether it came from the requested
        /// culture or from the fr-FR retry.
        /// </summary>
        public static string rs_Activer
        {
            get
            {
                return GetRessource("rs_Activer", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiverConnexionSecurisee
        {
            get
            {
                return GetRessource("rs_ActiverConnexionSecurisee", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiverDansReport
        {
            get
            {
                return GetRessource("rs_ActiverDansReport", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// The lookup runs inside the getter, so evaluating this property in a debugger watch
        /// window also calls Cult, GetDico and GetString.
        /// </summary>
        public static string rs_ActiverGraphique
        {
            get
            {
                return GetRessource("rs_ActiverGraphique", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiverJournalActivite
        {
            get
            {
                return GetRessource("rs_ActiverJournalActivite", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiverLesJauges
        {
            get
            {
                return GetRessource("rs_ActiverLesJauges", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Adding a new string needs both a resource entry and a property like this one, with the
        /// same name in the literal. The property alone yields the marker until the entry exists.
        /// </summary>
        public static string rs_ActiverLicence
        {
            get
            {
                return GetRessource("rs_ActiverLicence", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiverLicenceLocative
        {
            get
            {
                return GetRessource("rs_ActiverLicenceLocative", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiverLicenceNFR
        {
            get
            {
                return GetRessource("rs_ActiverLicenceNFR", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiverLicenceNFRLocative
        {
            get
            {
                return GetRessource("rs_ActiverLicenceNFRLocative", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiverLicenceXSurGroupeY
        {
            get
            {
                return GetRessource("rs_ActiverLicenceXSurGroupeY", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiverManuellement
        {
            get
            {
                return GetRessource("rs_ActiverManuellement", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// The getter has no backing field and keeps no earlier result, so any change visible
        /// through GetDico is seen on the next read.
        /// </summary>
        public static string rs_ActiverModeDebug
        {
            get
            {
                return GetRessource("rs_ActiverModeDebug", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiverPodium
        {
            get
            {
                return GetRessource("rs_ActiverPodium", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiverQualiteDonnee
        {
            get
            {
                return GetRessource("rs_ActiverQualiteDonnee", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// This code does not limit which cultures Cult() may return. Any culture without an entry
        /// for this key simply takes the French or marker path.
        /// </summary>
        public static string rs_ActiverRecurrence
        {
            get
            {
                return GetRessource("rs_ActiverRecurrence", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiverServeurNFR
        {
            get
            {
                return GetRessource("rs_ActiverServeurNFR", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiverSupportSVN
        {
            get
            {
                return GetRessource("rs_ActiverSupportSVN", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// The class is static and holds no instance state, so nothing has to be initialized here
        /// before a read. Properties depend only on ResourceStrings being usable.
        /// </summary>
        public static string rs_ActiverSynchronisationGroupe
        {
            get
            {
                return GetRessource("rs_ActiverSynchronisationGroupe", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiverUtilisateur
        {
            get
            {
                return GetRessource("rs_ActiverUtilisateur", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Static members on a static class cannot be overridden per instance. Code that needs
        /// different text for this key must change the data behind ResourceStrings.
        /// </summary>
        public static string rs_ActiverUtilisationUnActiveDirectory
        {
            get
            {
                return GetRessource("rs_ActiverUtilisationUnActiveDirectory", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiviteExtraTerritoriales
        {
            get
            {
                return GetRessource("rs_ActiviteExtraTerritoriales", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiviteImmobiliaires
        {
            get
            {
                return GetRessource("rs_ActiviteImmobiliaires", ResourceStrings.Cult());
            }
        }
        public static string rs_ActiviteServicesAdministratifSoutien
        {
            get
            {
                return GetRessource("rs_ActiviteServicesAdministratifSoutien", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// The same property yields different strings in different cultures. Logic that compares a
        /// returned value against fixed text only holds for one culture, whereas the key literal
        /// stays constant.
        /// </summary>
        public static string rs_ActiviteSpeScientifiqueEtTechnique
        {
            get
            {
                return GetRessource("rs_ActiviteSpeScientifiqueEtTechnique", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualisationAutomatiqueListeDesTables
        {
            get
            {
                return GetRessource("rs_ActualisationAutomatiqueListeDesTables", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Once obtained, the returned string carries no culture of its own, so a later change of
        /// CurrentCulture does not alter it.
        /// </summary>
        public static string rs_ActualisationEnCours
        {
            get
            {
                return GetRessource("rs_ActualisationEnCours", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualisationTcdClasseursVolumineuxProblemesPerformances
        {
            get
            {
                return GetRessource("rs_ActualisationTcdClasseursVolumineuxProblemesPerformances", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualisationVisualisation
        {
            get
            {
                return GetRessource("rs_ActualisationVisualisation", ResourceStrings.Cult());
            }
        }
        public static string rs_Actualiser
        {
            get
            {
                return GetRessource("rs_Actualiser", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Many keys share the rs_Actualiser prefix, but each is still a whole, separate literal.
        /// GetRessource does no prefix matching or grouping.
        /// </summary>
        public static string rs_ActualiserApercu
        {
            get
            {
                return GetRessource("rs_ActualiserApercu", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserChampsTables
        {
            get
            {
                return GetRessource("rs_ActualiserChampsTables", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserChampTable
        {
            get
            {
                return GetRessource("rs_ActualiserChampTable", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserDonnees
        {
            get
            {
                return GetRessource("rs_ActualiserDonnees", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserLaDiapositive
        {
            get
            {
                return GetRessource("rs_ActualiserLaDiapositive", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// The culture is resolved before the dictionary is asked, so a culture change on another
        /// thread between Cult() returning and GetString running does not affect this read.
        /// </summary>
        public static string rs_ActualiserLaListeDesValeurs
        {
            get
            {
                return GetRessource("rs_ActualiserLaListeDesValeurs", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserLaPage
        {
            get
            {
                return GetRessource("rs_ActualiserLaPage", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserLaPresentation
        {
            get
            {
                return GetRessource("rs_ActualiserLaPresentation", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserLeDocument
        {
            get
            {
                return GetRessource("rs_ActualiserLeDocument", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserLesDonneedSourceReport
        {
            get
            {
                return GetRessource("rs_ActualiserLesDonneedSourceReport", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserLesTables
        {
            get
            {
                return GetRessource("rs_ActualiserLesTables", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// The mixed case inside this literal, including the lower-case l, is kept verbatim and
        /// passed to GetString unchanged.
        /// </summary>
        public static string rs_ActualiserleX
        {
            get
            {
                return GetRessource("rs_ActualiserleX", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserListeTable
        {
            get
            {
                return GetRessource("rs_ActualiserListeTable", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserReport
        {
            get
            {
                return GetRessource("rs_ActualiserReport", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserSelection
        {
            get
            {
                return GetRessource("rs_ActualiserSelection", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserSource
        {
            get
            {
                return GetRessource("rs_ActualiserSource", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// rs_ActualiserSource and rs_ActualiserSources differ by one letter and are two distinct
        /// keys with two entries.
        /// </summary>
        public static string rs_ActualiserSources
        {
            get
            {
                return GetRessource("rs_ActualiserSources", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserStructureReporting
        {
            get
            {
                return GetRessource("rs_ActualiserStructureReporting", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserTcd
        {
            get
            {
                return GetRessource("rs_ActualiserTcd", ResourceStrings.Cult());
            }
        }
        public static string rs_ActualiserValeursChamp
        {
            get
            {
                return GetRessource("rs_ActualiserValeursChamp", ResourceStrings.Cult());
            }
        }
        public static string rs_AdaptedALaFenetre
        {
            get
            {
                return GetRessource("rs_AdaptedALaFenetre", ResourceStrings.Cult());
            }
        }
        public static string rs_AdapteeAuReport
        {
            get
            {
                return GetRessource("rs_AdapteeAuReport", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// This getter adds no thread-specific logic. A read from a background thread uses whatever
        /// culture Cult() returns on that thread at that moment.
        /// </summary>
        public static string rs_AdapterHauteurTableauDeBord
        {
            get
            {
                return GetRessource("rs_AdapterHauteurTableauDeBord", ResourceStrings.Cult());
            }
        }
        public static string rs_AdapterLaTaille
        {
            get
            {
                return GetRessource("rs_AdapterLaTaille", ResourceStrings.Cult());
            }
        }
        public static string rs_AddActivationKey
        {
            get
            {
                return GetRessource("rs_AddActivationKey", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// English or French words inside a key are only key characters. The language of a key says
        /// nothing about which culture's entry is returned.
        /// </summary>
        public static string rs_AddDiffusionToProgrammation
        {
            get
            {
                return GetRessource("rs_AddDiffusionToProgrammation", ResourceStrings.Cult());
            }
        }
        public static string rs_AddInputLogin
        {
            get
            {
                return GetRessource("rs_AddInputLogin", ResourceStrings.Cult());
            }
        }
        public static string rs_Addition
        {
            get
            {
                return GetRessource("rs_Addition", ResourceStrings.Cult());
            }
        }
        public static string rs_AdditionTypeRetourImpossible
        {
            get
            {
                return GetRessource("rs_AdditionTypeRetourImpossible", ResourceStrings.Cult());
            }
        }
        public static string rs_AddTag
        {
            get
            {
                return GetRessource("rs_AddTag", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// The marker depends on the key alone: a total miss for this key gives "***NOREFERENCE***
        /// rs_Admin" whatever culture is active, and the prefix itself is never translated.
        /// </summary>
        public static string rs_Admin
        {
            get
            {
                return GetRessource("rs_Admin", ResourceStrings.Cult());
            }
        }
        public static string rs_Administration
        {
            get
            {
                return GetRessource("rs_Administration", ResourceStrings.Cult());
            }
        }
        public static string rs_AdministrationPublique
        {
            get
            {
                return GetRessource("rs_AdministrationPublique", ResourceStrings.Cult());
            }
        }
        public static string rs_AdministrerLesServeurs
        {
            get
            {
                return GetRessource("rs_AdministrerLesServeurs", ResourceStrings.Cult());
            }
        }
        public static string rs_AdministrerLicencesComptes
        {
            get
            {
                return GetRessource("rs_AdministrerLicencesComptes", ResourceStrings.Cult());
            }
        }
        public static string rs_AdminODBC
        {
            get
            {
                return GetRessource("rs_AdminODBC", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// This property takes no argument. To obtain the same entry in a culture other than the
        /// one from Cult(), call GetRessource with the literal and that culture, which changes no
        /// thread setting.
        /// </summary>
        public static string rs_Adresse
        {
            get
            {
                return GetRessource("rs_Adresse", ResourceStrings.Cult());
            }
        }
        public static string rs_AdresseAPIMalConfigure
        {
            get
            {
                return GetRessource("rs_AdresseAPIMalConfigure", ResourceStrings.Cult());
            }
        }
        public static string rs_AdresseAPINonRenseignee
        {
            get
            {
                return GetRessource("rs_AdresseAPINonRenseignee", ResourceStrings.Cult());
            }
        }
        public static string rs_AdresseAuthentificationMalConfigure
        {
            get
            {
                return GetRessource("rs_AdresseAuthentificationMalConfigure", ResourceStrings.Cult());
            }
        }
        public static string rs_AdresseAuthNonRenseignee
        {
            get
            {
                return GetRessource("rs_AdresseAuthNonRenseignee", ResourceStrings.Cult());
            }
        }
        public static string rs_AdresseCenterClientNonRenseignee
        {
            get
            {
                return GetRessource("rs_AdresseCenterClientNonRenseignee", ResourceStrings.Cult());
            }
        }
        public static string rs_AdresseCenterMalConfigure
        {
            get
            {
                return GetRessource("rs_AdresseCenterMalConfigure", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// GetRessource returns the marker instead of throwing when nothing is found, so a missing
        /// key does not stop the caller and shows up only as text.
        /// </summary>
        public static string rs_AdresseDestinataireInvalide
        {
            get
            {
                return GetRessource("rs_AdresseDestinataireInvalide", ResourceStrings.Cult());
            }
        }
        public static string rs_AdresseDuXPasRenseignedY
        {
            get
            {
                return GetRessource("rs_AdresseDuXPasRenseignedY", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Getters differ only in their literal, so any bulk edit of this class must keep each
        /// literal equal to its property name to preserve the one-to-one mapping.
        /// </summary>
        public static string rs_AdresseEmailDejaUtiliseeAutreUtilisateurSansLicence
        {
            get
            {
                return GetRessource("rs_AdresseEmailDejaUtiliseeAutreUtilisateurSansLicence", ResourceStrings.Cult());
            }
        }
        public static string rs_AdresseEmailDestinatairePasValide
        {
            get
            {
                return GetRessource("rs_AdresseEmailDestinatairePasValide", ResourceStrings.Cult());
            }
        }
        public static string rs_AdresseExpediteurInvalide
        {
            get
            {
                return GetRessource("rs_AdresseExpediteurInvalide", ResourceStrings.Cult());
            }
        }
        public static string rs_AdresseExterneDuServeur
        {
            get
            {
                return GetRessource("rs_AdresseExterneDuServeur", ResourceStrings.Cult());
            }
        }
        public static string rs_AdresseServeur
        {
            get
            {
                return GetRessource("rs_AdresseServeur", ResourceStrings.Cult());
            }
        }
        public static string rs_AdresseServeurAuthentificationPasRenseigned
        {
            get
            {
                return GetRessource("rs_AdresseServeurAuthentificationPasRenseigned", ResourceStrings.Cult());
            }
        }
        public static string rs_AdresseServeurRenseigneeInvalide
        {
            get
            {
                return GetRessource("rs_AdresseServeurRenseigneeInvalide", ResourceStrings.Cult());
            }
        }
        public static string rs_AdresseSiteInternet
        {
            get
            {
                return GetRessource("rs_AdresseSiteInternet", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// The capitalization of the property name is carried into the key unchanged, so the key
        /// sent here is exactly rs_ADroite.
        /// </summary>
        public static string rs_ADroite
        {
            get
            {
                return GetRessource("rs_ADroite", ResourceStrings.Cult());
            }
        }
        public static string rs_AffectationCouleurs
        {
            get
            {
                return GetRessource("rs_AffectationCouleurs", ResourceStrings.Cult());
            }
        }
        public static string rs_AffecterAdministrateurAuProjet
        {
            get
            {
                return GetRessource("rs_AffecterAdministrateurAuProjet", ResourceStrings.Cult());
            }
        }
        public static string rs_AffecterNonFiltre
        {
            get
            {
                return GetRessource("rs_AffecterNonFiltre", ResourceStrings.Cult());
            }
        }
        public static string rs_AffecterProjetCompte
        {
            get
            {
                return GetRessource("rs_AffecterProjetCompte", ResourceStrings.Cult());
            }
        }
        public static string rs_AffectionDeLaPageXAuMotY
        {
            get
            {
                return GetRessource("rs_AffectionDeLaPageXAuMotY", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// This class escapes nothing, so markup, format braces or line breaks stored in the entry
        /// reach the caller unchanged.
        /// </summary>
        public static string rs_Affichage
        {
            get
            {
                return GetRessource("rs_Affichage", ResourceStrings.Cult());
            }
        }
        public static string rs_AffichageDesLibelles
        {
            get
            {
                return GetRessource("rs_AffichageDesLibelles", ResourceStrings.Cult());
            }
        }
        public static string rs_AffichageDesSousTotaux
        {
            get
            {
                return GetRessource("rs_AffichageDesSousTotaux", ResourceStrings.Cult());
            }
        }
        public static string rs_AffichageDesSparklines
        {
            get
            {
                return GetRessource("rs_AffichageDesSparklines", ResourceStrings.Cult());
            }
        }
        public static string rs_AffichageDesTotaux
        {
            get
            {
                return GetRessource("rs_AffichageDesTotaux", ResourceStrings.Cult());
            }
        }
        public static string rs_AffichageDesValeursDeTri
        {
            get
            {
                return GetRessource("rs_AffichageDesValeursDeTri", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Any number of properties can be read in one expression. Each read does its own
        /// independent lookup and fallback.
        /// </summary>
        public static string rs_AffichageDuListing
        {
            get
            {
                return GetRessource("rs_AffichageDuListing", ResourceStrings.Cult());
            }
        }
        public static string rs_AffichageDuReport
        {
            get
            {
                return GetRessource("rs_AffichageDuReport", ResourceStrings.Cult());
            }
        }
        public static string rs_AffichageJauge
        {
            get
            {
                return GetRessource("rs_AffichageJauge", ResourceStrings.Cult());
            }
        }
        public static string rs_AffichageTendance
        {
            get
            {
                return GetRessource("rs_AffichageTendance", ResourceStrings.Cult());
            }
        }
        public static string rs_AffichageTranches
        {
            get
            {
                return GetRessource("rs_AffichageTranches", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// On a first-query hit, the cost of a read is Cult(), GetDico() and one GetString. On a
        /// miss, a CultureInfo construction and a second GetString are added.
        /// </summary>
        public static string rs_Afficher
        {
            get
            {
                return GetRessource("rs_Afficher", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherAlerteEnTete
        {
            get
            {
                return GetRessource("rs_AfficherAlerteEnTete", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherAxeCourbe
        {
            get
            {
                return GetRessource("rs_AfficherAxeCourbe", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherBanniere
        {
            get
            {
                return GetRessource("rs_AfficherBanniere", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherBarresLaterales
        {
            get
            {
                return GetRessource("rs_AfficherBarresLaterales", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherChampRecherche
        {
            get
            {
                return GetRessource("rs_AfficherChampRecherche", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// This getter returns only the text stored under its key, and no other data is read or
        /// exposed by it.
        /// </summary>
        public static string rs_AfficherClientSecret
        {
            get
            {
                return GetRessource("rs_AfficherClientSecret", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherCode
        {
            get
            {
                return GetRessource("rs_AfficherCode", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherDansReport
        {
            get
            {
                return GetRessource("rs_AfficherDansReport", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherDemandeElementsObsoletes
        {
            get
            {
                return GetRessource("rs_AfficherDemandeElementsObsoletes", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherDemandeEnregistrementExcel
        {
            get
            {
                return GetRessource("rs_AfficherDemandeEnregistrementExcel", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherDetailsCertificat
        {
            get
            {
                return GetRessource("rs_AfficherDetailsCertificat", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherDonneeGraphique
        {
            get
            {
                return GetRessource("rs_AfficherDonneeGraphique", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherGraphiqueHTML5
        {
            get
            {
                return GetRessource("rs_AfficherGraphiqueHTML5", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherGroupesDeUtilisateur
        {
            get
            {
                return GetRessource("rs_AfficherGroupesDeUtilisateur", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherGroupeXEtSesUtilisateurs
        {
            get
            {
                return GetRessource("rs_AfficherGroupeXEtSesUtilisateurs", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherImageBody
        {
            get
            {
                return GetRessource("rs_AfficherImageBody", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherImagePage
        {
            get
            {
                return GetRessource("rs_AfficherImagePage", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherLeDetail
        {
            get
            {
                return GetRessource("rs_AfficherLeDetail", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherLegende
        {
            get
            {
                return GetRessource("rs_AfficherLegende", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherLeLibelle
        {
            get
            {
                return GetRessource("rs_AfficherLeLibelle", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherLeLibelleDesChamps
        {
            get
            {
                return GetRessource("rs_AfficherLeLibelleDesChamps", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Keys that share a stem, such as the rs_AfficherLeLibelleDes ones, need an entry each per
        /// culture. Translating one of them into a new language leaves the others showing French
        /// until they are added too.
        /// </summary>
        public static string rs_AfficherLeLibelleDesColonnes
        {
            get
            {
                return GetRessource("rs_AfficherLeLibelleDesColonnes", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherLeLibelleDesIndicateurs
        {
            get
            {
                return GetRessource("rs_AfficherLeLibelleDesIndicateurs", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherLeLibelleDesLignes
        {
            get
            {
                return GetRessource("rs_AfficherLeLibelleDesLignes", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherLeLibelleIndicateur
        {
            get
            {
                return GetRessource("rs_AfficherLeLibelleIndicateur", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherLesDependances
        {
            get
            {
                return GetRessource("rs_AfficherLesDependances", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherLesOccurencesSansValeurs
        {
            get
            {
                return GetRessource("rs_AfficherLesOccurencesSansValeurs", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherLesPoints
        {
            get
            {
                return GetRessource("rs_AfficherLesPoints", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherLibelleOrdonnees
        {
            get
            {
                return GetRessource("rs_AfficherLibelleOrdonnees", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherLibelleValeurs
        {
            get
            {
                return GetRessource("rs_AfficherLibelleValeurs", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherListeProjets
        {
            get
            {
                return GetRessource("rs_AfficherListeProjets", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherLogo
        {
            get
            {
                return GetRessource("rs_AfficherLogo", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherModelesInvalides
        {
            get
            {
                return GetRessource("rs_AfficherModelesInvalides", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherMotDePasse
        {
            get
            {
                return GetRessource("rs_AfficherMotDePasse", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherNombreLignes
        {
            get
            {
                return GetRessource("rs_AfficherNombreLignes", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherNomColonnesEnLigne
        {
            get
            {
                return GetRessource("rs_AfficherNomColonnesEnLigne", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherNomInvite
        {
            get
            {
                return GetRessource("rs_AfficherNomInvite", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherOngletDiffusion
        {
            get
            {
                return GetRessource("rs_AfficherOngletDiffusion", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// This class raises no change notification, so a UI that read the value once keeps the old
        /// text after ChangerCulture until it reads the property again.
        /// </summary>
        public static string rs_AfficherOngletReporting
        {
            get
            {
                return GetRessource("rs_AfficherOngletReporting", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherPourcentages
        {
            get
            {
                return GetRessource("rs_AfficherPourcentages", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherUtilisateursDuGroupe
        {
            get
            {
                return GetRessource("rs_AfficherUtilisateursDuGroupe", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherUtilisateurXEtSesGroupes
        {
            get
            {
                return GetRessource("rs_AfficherUtilisateurXEtSesGroupes", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherValeur
        {
            get
            {
                return GetRessource("rs_AfficherValeur", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherValeurCible
        {
            get
            {
                return GetRessource("rs_AfficherValeurCible", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherValeurs
        {
            get
            {
                return GetRessource("rs_AfficherValeurs", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherValeursChamp
        {
            get
            {
                return GetRessource("rs_AfficherValeursChamp", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherValeursChampAlerte
        {
            get
            {
                return GetRessource("rs_AfficherValeursChampAlerte", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Property names must be valid C# identifiers, so a key with characters not allowed in an
        /// identifier cannot get a property of this form. Such a key can only be read through
        /// GetRessource.
        /// </summary>
        public static string rs_AfficherVersionDe0
        {
            get
            {
                return GetRessource("rs_AfficherVersionDe0", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherXMLGraphique
        {
            get
            {
                return GetRessource("rs_AfficherXMLGraphique", ResourceStrings.Cult());
            }
        }
        public static string rs_AfficherZero
        {
            get
            {
                return GetRessource("rs_AfficherZero", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// The returned text may be a full sentence. Its punctuation and length come entirely from
        /// the resource entry, and this class neither wraps nor truncates it.
        /// </summary>
        public static string rs_AfinAppliquerChangementsLicencesUtilisateursPublierModifications
        {
            get
            {
                return GetRessource("rs_AfinAppliquerChangementsLicencesUtilisateursPublierModifications", ResourceStrings.Cult());
            }
        }
        public static string rs_AfinDeValiderCetteEtapeRenseignerCleActivation
        {
            get
            {
                return GetRessource("rs_AfinDeValiderCetteEtapeRenseignerCleActivation", ResourceStrings.Cult());
            }
        }
        public static string rs_AfinDeValiderCetteEtapeRenseignerCleDesactivation
        {
            get
            {
                return GetRessource("rs_AfinDeValiderCetteEtapeRenseignerCleDesactivation", ResourceStrings.Cult());
            }
        }
        public static string rs_AfinLibererLicencesPourNouveauxUtilisateursPublierModifications
        {
            get
            {
                return GetRessource("rs_AfinLibererLicencesPourNouveauxUtilisateursPublierModifications", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// Only the culture passed explicitly reaches GetString, so the formatting culture set by
        /// ChangerCulture plays no part in which text is found.
        /// </summary>
        public static string rs_AfriqueDuSud
        {
            get
            {
                return GetRessource("rs_AfriqueDuSud", ResourceStrings.Cult());
            }
        }
        public static string rs_AGauche
        {
            get
            {
                return GetRessource("rs_AGauche", ResourceStrings.Cult());
            }
        }
        public static string rs_Agrandir
        {
            get
            {
                return GetRessource("rs_Agrandir", ResourceStrings.Cult());
            }
        }
        public static string rs_Agregation
        {
            get
            {
                return GetRessource("rs_Agregation", ResourceStrings.Cult());
            }
        }
        public static string rs_AgregerDonneesDuListing
        {
            get
            {
                return GetRessource("rs_AgregerDonneesDuListing", ResourceStrings.Cult());
            }
        }
        public static string rs_AgricultureSylvicultureEtPeche
        {
            get
            {
                return GetRessource("rs_AgricultureSylvicultureEtPeche", ResourceStrings.Cult());
            }
        }
        public static string rs_Aide
        {
            get
            {
                return GetRessource("rs_Aide", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// If the French entry for a key is empty and the current culture has none, the marker is
        /// shown, because empty counts as missing at both steps.
        /// </summary>
        public static string rs_AideDatabaseName
        {
            get
            {
                return GetRessource("rs_AideDatabaseName", ResourceStrings.Cult());
            }
        }
        public static string rs_AideEnLigne
        {
            get
            {
                return GetRessource("rs_AideEnLigne", ResourceStrings.Cult());
            }
        }
        /// <summary>
        /// This key, like the others, is made of ASCII letters only, so no accented characters are
        /// involved in matching it, although the returned text may contain any characters.
        /// </summary>
        public static string rs_AideFichiersAConsolider
        {
            get
            {
                return GetRessource("rs_AideFichiersAConsolider", ResourceStrings.Cult());
            }
        }
    }
}
