/*
 * Provides read-only static string properties on Traduction, each of which looks up one text
 * entry. Every getter does the same two steps. It passes its own integer constant to
 * StateHolder.DecodeKey, then hands that result and the value of ResourceStrings.GetSource() to
 * GetRessource, returning whatever comes back unchanged. No field stores a result, so every read
 * repeats the whole lookup and sees the source as it is at that moment. The properties share no
 * state with one another, can be read in any order, and differ only in the constant they pass.
 */
using MyFile.Data;

namespace MyTranslation.FW
{
    public static partial class Traduction
    {

        /// <summary>
        /// The integer literal is the only thing that ties this property to its text. It goes
        /// through StateHolder.DecodeKey first, and GetRessource receives the decoded result, never
        /// the raw number. Editing the literal silently points the property at another entry,
        /// because any int literal compiles here.
        /// </summary>
        public static string rs_ListeDeroulanteDoitContenirChampActif
        {
            get
            {
                // C# evaluates arguments left to right, so DecodeKey runs before
                // ResourceStrings.GetSource on every read. If either call, or GetRessource itself,
                // throws, the exception leaves this getter as it is, since nothing here catches
                // it.
                return GetRessource(StateHolder.DecodeKey(-2146960229), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// The getter returns the text exactly as GetRessource gives it back. It applies no
        /// string.Format or replacement, so filling in any placeholder the text may hold is left to
        /// the code that reads rs_ListeDeroulanteX.
        /// </summary>
        public static string rs_ListeDeroulanteX
        {
            get
            {
                // The literal -2146960184 is unary minus applied to 2146960184, which is below
                // int.MaxValue (2147483647), so the constant is typed int. Every other constant in
                // this class has the same ten-digit form and stays inside the int range.
                return GetRessource(StateHolder.DecodeKey(-2146960184), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// Only a getter is declared, so an assignment to rs_ListeDesChampsPourLeReport does not
        /// compile. Changing what it shows means changing the entry its key selects, not this
        /// property.
        /// </summary>
        public static string rs_ListeDesChampsPourLeReport
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960158), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ListeDesDashboardsEcrased and rs_ListeDesDashboardsMisAJour pass different constants
        /// (-2146960370 and -2146960341). They are therefore separate lookups, and editing the text
        /// behind one leaves the other as it was.
        /// </summary>
        public static string rs_ListeDesDashboardsEcrased
        {
            get
            {
                // The constants are not sorted by property name. This one, -2146960370, is 212
                // lower than the -2146960158 used by the property just above it. A constant for a
                // new property therefore has to be chosen on its own, not by stepping from a
                // neighbour.
                return GetRessource(StateHolder.DecodeKey(-2146960370), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeDesDashboardsMisAJour
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960341), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ListeDesDiffusions, rs_ListeDesDiffusionsEcrased and rs_ListeDesDiffusionsMisAJour
        /// use three separate constants (-2146960297, -2146960277, -2146959980). None of them is
        /// built from another's text, so the three can differ freely.
        /// </summary>
        public static string rs_ListeDesDiffusions
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960297), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeDesDiffusionsEcrased
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960277), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeDesDiffusionsMisAJour
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146959980), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// The result is a plain string with no caching, so two reads of
        /// rs_ListeDesElementsAImporter can return different instances or contents if what
        /// GetSource returns changes between them.
        /// </summary>
        public static string rs_ListeDesElementsAImporter
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146959952), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ListeDesErreurs (-2146959907) and rs_MessageErreur (-2146963623) have similar names
        /// but read different keys. A change meant for one of them must be made to the entry behind
        /// that one's constant.
        /// </summary>
        public static string rs_ListeDesErreurs
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146959907), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeDesFeuillesDetails
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146959884), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// Like every getter here, rs_ListeDesGroupes passes GetRessource's return value straight
        /// through without a null or empty check. Whatever GetRessource yields for a missing entry
        /// is what the caller receives.
        /// </summary>
        public static string rs_ListeDesGroupes
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960105), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ListeDesModelesEcrased (-2146960082) and rs_ListeDesModelesMisAJour (-2146960050)
        /// follow the same Ecrased/MisAJour pairing as the dashboard and diffusion entries above,
        /// each with its own key.
        /// </summary>
        public static string rs_ListeDesModelesEcrased
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960082), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeDesModelesMisAJour
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960050), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeDesServeurs
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960023), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ListeDesTables (-2146960765) and rs_ListeDesTablesCorrespondancesEcrased
        /// (-2146960741) are independent. The longer entry is not rs_ListeDesTables plus a suffix,
        /// because no concatenation happens in these getters.
        /// </summary>
        public static string rs_ListeDesTables
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960765), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeDesTablesCorrespondancesEcrased
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960741), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ListeDesUtilisateurs uses -2146960695, while rs_ListeUtilisateurs further down uses
        /// -2146961385. The two near-identical names reach different entries, so callers must pick
        /// the exact identifier they mean.
        /// </summary>
        public static string rs_ListeDesUtilisateurs
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960695), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// The getter takes no arguments, so it cannot name the field or values the text may refer
        /// to. Any such detail has to be added by the caller after the string is returned.
        /// </summary>
        public static string rs_ListeDesValeursInexistanteDansChamp
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960657), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// Reading this property has no side effect visible in this code. It only computes and
        /// returns a string, so it can be read in any order relative to the other properties.
        /// </summary>
        public static string rs_ListeElementsObsoletes
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960878), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeETL
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960846), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ListeExtensions returns one fixed entry selected by -2146960820. It does not
        /// enumerate anything, and the plural in its name is only part of the identifier.
        /// </summary>
        public static string rs_ListeExtensions
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960820), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ListeIdentifiantsErreurX returns the raw text. Substituting the identifiers that the
        /// X in the name suggests is left entirely to the caller, since no formatting happens here.
        /// </summary>
        public static string rs_ListeIdentifiantsErreurX
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960793), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// Because nothing is stored, a change to the entry behind -2146960511 is seen on the next
        /// read of rs_ListeLogs without restarting anything in this class.
        /// </summary>
        public static string rs_ListeLogs
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960511), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeOptions
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960494), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// The getter has no parameter for a licence or machine count, so
        /// rs_ListePostesUtilisesLicenceX yields the same key's text on every read, and the caller
        /// composes any numbers into it.
        /// </summary>
        public static string rs_ListePostesUtilisesLicenceX
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960472), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeProgrammations
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960425), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeProjet
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960406), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ListeProjetServeurNonPublied (-2146960639), rs_ListeProjetServeurVide (-2146960593)
        /// and rs_ListeProjetServeurVideOuNonPublied (-2146960561) are three separate lookups. The
        /// combined one has its own key rather than joining the other two.
        /// </summary>
        public static string rs_ListeProjetServeurNonPublied
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960639), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeProjetServeurVide
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960593), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeProjetServeurVideOuNonPublied
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960561), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ListerAttributsGroupes (-2146960525) and rs_ListerAttributsUtilisateur (-2146961261)
        /// use keys 736 apart. Keys for closely related entries need not be near each other.
        /// </summary>
        public static string rs_ListerAttributsGroupes
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960525), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListerAttributsUtilisateur
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961261), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeServeursSecondaires
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961217), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListeTravauxEnCours
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961191), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ListeUnderscore is read like every other property. Nothing in the getter adds or
        /// strips an underscore, so the returned text is only what the key selects.
        /// </summary>
        public static string rs_ListeUnderscore
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961156), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// See rs_ListeDesUtilisateurs. This property's constant -2146961385 differs from that
        /// one's -2146960695, so replacing one identifier with the other in calling code changes
        /// the text shown.
        /// </summary>
        public static string rs_ListeUtilisateurs
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961385), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ListeX has no format arguments of its own. If its text contains a slot, the caller
        /// fills it, for example with string.Format(Traduction.rs_ListeX, value).
        /// </summary>
        public static string rs_ListeX
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961368), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Listing (-2146961352), rs_ListingAvecTCD (-2146961333) and rs_ListingSimple
        /// (-2146961007) are distinct entries. None of the three is derived from rs_Listing's text.
        /// </summary>
        public static string rs_Listing
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961352), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListingAvecTCD
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961333), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ListingDoitContenirChampActifVisible and rs_ListeDeroulanteDoitContenirChampActif
        /// near the top read different keys (-2146961309 and -2146960229), so the listing and
        /// drop-down wordings can be changed separately.
        /// </summary>
        public static string rs_ListingDoitContenirChampActifVisible
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961309), ResourceStrings.GetSource());
            }
        }

        public static string rs_ListingSimple
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961007), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// Every read calls ResourceStrings.GetSource again instead of keeping a copy. Code that
        /// reads rs_Loading repeatedly, for instance inside a loop, repeats the full lookup each
        /// time and can hold the string in a local instead.
        /// </summary>
        public static string rs_Loading
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960978), ResourceStrings.GetSource());
            }
        }

        public static string rs_Local
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960967), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Localisation (-2146960946) and rs_Location (-2146961142) have similar names but
        /// separate keys. Swapping one identifier for the other in calling code changes which entry
        /// is shown.
        /// </summary>
        public static string rs_Localisation
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960946), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Locatif (-2146960924) and rs_Locatives (-2146961116) are not singular and plural
        /// forms produced from one entry. Each one is its own lookup with its own constant.
        /// </summary>
        public static string rs_Locatif
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960924), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// The N in rs_LocatifExpireNJours is part of the name only. The getter accepts no day
        /// count, so inserting one into the text is the caller's job.
        /// </summary>
        public static string rs_LocatifExpireNJours
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146960905), ResourceStrings.GetSource());
            }
        }

        public static string rs_Location
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961142), ResourceStrings.GetSource());
            }
        }

        public static string rs_Locatives
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961116), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_LogDUtilisation (-2146961103) and rs_LogDUtilisationDesModelesEtDesChamps
        /// (-2146961080) are independent. The longer text is not built by appending to the shorter.
        /// </summary>
        public static string rs_LogDUtilisation
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961103), ResourceStrings.GetSource());
            }
        }

        public static string rs_LogDUtilisationDesModelesEtDesChamps
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961080), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Login returns a display text from the lookup chain. It reads no user or session state
        /// in this code; the only input is the constant passed to DecodeKey.
        /// </summary>
        public static string rs_Login
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961026), ResourceStrings.GetSource());
            }
        }

        public static string rs_LoginDejaUtilisedParAutreUtilisateur
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961777), ResourceStrings.GetSource());
            }
        }

        public static string rs_LoginEtGuidDejaPresent
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961731), ResourceStrings.GetSource());
            }
        }

        public static string rs_LoginIntrouvable
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961699), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_LoginMdp (-2146961673) and rs_LoginMdpIncorrect (-2146961919) are separate entries.
        /// Changing the label text behind one does not touch the error text behind the other.
        /// </summary>
        public static string rs_LoginMdp
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961673), ResourceStrings.GetSource());
            }
        }

        public static string rs_LoginMdpIncorrect
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961919), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// The three LoginOuMailUtilisateur properties (À chercher, À modifier, À supprimer) use
        /// keys -2146961894, -2146961843 and -2146961804. Each one can be reworded without
        /// affecting the other two.
        /// </summary>
        public static string rs_LoginOuMailUtilisateurAChercher
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961894), ResourceStrings.GetSource());
            }
        }

        public static string rs_LoginOuMailUtilisateurAModifier
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961843), ResourceStrings.GetSource());
            }
        }

        public static string rs_LoginOuMailUtilisateurASupprimer
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961804), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_LoginOuPwdVide (-2146961506) and rs_LoginPeutPasEtreVide (-2146961482) are two
        /// distinct entries for similar situations. Choosing between them is up to the calling
        /// code, since neither getter checks any input.
        /// </summary>
        public static string rs_LoginOuPwdVide
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961506), ResourceStrings.GetSource());
            }
        }

        public static string rs_LoginPeutPasEtreVide
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961482), ResourceStrings.GetSource());
            }
        }

        public static string rs_LoginPolicy
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961452), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// The getter does not read the imported file or count anything. It only returns the entry
        /// for -2146961437, and the caller supplies the login that the X in the name stands in for.
        /// </summary>
        public static string rs_LoginXApparaitPlusieursFoisDansFichierImported
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961437), ResourceStrings.GetSource());
            }
        }

        public static string rs_Logique
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961637), ResourceStrings.GetSource());
            }
        }

        public static string rs_LogsDeDiagnostic
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961622), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Lundi takes no parameter, so nothing here maps a day value to a name. rs_Mardi,
        /// rs_Mercredi and the others are each reached only through their own identifiers.
        /// </summary>
        public static string rs_Lundi
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961588), ResourceStrings.GetSource());
            }
        }

        public static string rs_LUtilisateurAnnuleAuthentification
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961571), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_LUtilisateurPortantXPasReferencedDansProjetLigneY returns unformatted text. Both the
        /// X and Y parts of the name are left to the caller, in whatever order the text expects
        /// them.
        /// </summary>
        public static string rs_LUtilisateurPortantXPasReferencedDansProjetLigneY
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962303), ResourceStrings.GetSource());
            }
        }

        public static string rs_LUtilisateurXEstConnecte
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962246), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_LUtilisateurXNaPasLesDroitsCreationRapport (-2146962204) and
        /// rs_LUtilisateurXNaPasLesDroitsVisualisationDeRapport (-2146962416) check no rights
        /// themselves. They only return the text for their keys.
        /// </summary>
        public static string rs_LUtilisateurXNaPasLesDroitsCreationRapport
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962204), ResourceStrings.GetSource());
            }
        }

        public static string rs_LUtilisateurXNaPasLesDroitsVisualisationDeRapport
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962416), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// Country-named properties such as rs_Luxembourg follow the same getter pattern. Nothing
        /// in these getters groups them, so code that needs several of them reads each property in
        /// turn.
        /// </summary>
        public static string rs_Luxembourg
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962347), ResourceStrings.GetSource());
            }
        }

        public static string rs_Machine
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962335), ResourceStrings.GetSource());
            }
        }

        public static string rs_Madagascar
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962320), ResourceStrings.GetSource());
            }
        }

        public static string rs_Madame
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962036), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MagasinCertificatSSL (-2146962020) and rs_MagasinDuCertificatSSL (-2146961998) differ
        /// by one word in the name and by 22 in the key. They are separate lookups, so the one a
        /// caller names is the one it gets.
        /// </summary>
        public static string rs_MagasinCertificatSSL
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962020), ResourceStrings.GetSource());
            }
        }

        public static string rs_MagasinDuCertificatSSL
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961998), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MagasinSSLMy, rs_MagasinSSLRoot and rs_MagasinSSLTrustedPeople return only texts.
        /// They do not open or query any certificate store, because the getters call nothing but
        /// DecodeKey, GetSource and GetRessource.
        /// </summary>
        public static string rs_MagasinSSLMy
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961966), ResourceStrings.GetSource());
            }
        }

        public static string rs_MagasinSSLRoot
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146961944), ResourceStrings.GetSource());
            }
        }

        public static string rs_MagasinSSLTrustedPeople
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962176), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Mai follows the same pattern as the day names: one fixed key (-2146962141), with no
        /// month number passed in or checked.
        /// </summary>
        public static string rs_Mai
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962141), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// Reading rs_MailNePossedePasLienOneDrive inspects no mail or link. The property only
        /// resolves the text for -2146962122, and the condition it describes must be tested by the
        /// caller.
        /// </summary>
        public static string rs_MailNePossedePasLienOneDrive
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962122), ResourceStrings.GetSource());
            }
        }

        public static string rs_MailResponsable
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962084), ResourceStrings.GetSource());
            }
        }

        public static string rs_MaintenirRubanOuvert
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962057), ResourceStrings.GetSource());
            }
        }

        public static string rs_MaitreDetail
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962795), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MajDonneesInsertionDonnees (-2146962781) is unrelated to rs_MiseAJourDonnees
        /// (-2146965938) as far as this code goes. Both are plain lookups with different keys.
        /// </summary>
        public static string rs_MajDonneesInsertionDonnees
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962781), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MajIdentifiantsModelsDuProjet (-2146962737) and rs_MajModelsIdentifiantsProjet
        /// (-2146962865) use the same words in a different order but different keys. Calling code
        /// must use the exact name it needs.
        /// </summary>
        public static string rs_MajIdentifiantsModelsDuProjet
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962737), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MajInsertionLigneBesoinClePrimaire and rs_MajInsertionLigneClePrimaireDoitSQL enforce
        /// nothing about primary keys. They only return their entries' texts.
        /// </summary>
        public static string rs_MajInsertionLigneBesoinClePrimaire
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962700), ResourceStrings.GetSource());
            }
        }

        public static string rs_MajInsertionLigneClePrimaireDoitSQL
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962920), ResourceStrings.GetSource());
            }
        }

        public static string rs_MajModelsIdentifiantsProjet
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962865), ResourceStrings.GetSource());
            }
        }

        public static string rs_MajModifierExpediteur
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962838), ResourceStrings.GetSource());
            }
        }

        public static string rs_MajModifierProprietaire
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962549), ResourceStrings.GetSource());
            }
        }

        public static string rs_MajProjetAvantExport
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962518), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// The 0 in rs_MajReport0EnCours is part of the identifier. The getter inserts no report
        /// name, so the caller formats one in if the text calls for it.
        /// </summary>
        public static string rs_MajReport0EnCours
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962488), ResourceStrings.GetSource());
            }
        }

        public static string rs_MajReport0Termined
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962451), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MajReportsTermined (-2146962687) is separate from rs_MajReport0Termined
        /// (-2146962451). The plural wording is not produced from the singular entry.
        /// </summary>
        public static string rs_MajReportsTermined
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962687), ResourceStrings.GetSource());
            }
        }

        public static string rs_Malaisie
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962651), ResourceStrings.GetSource());
            }
        }

        public static string rs_Mali
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962633), ResourceStrings.GetSource());
            }
        }

        public static string rs_Malte
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962619), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Manuel (-2146962614), rs_ManuelAutoformation (-2146962598) and rs_ManuelExploitation
        /// (-2146962567) each resolve their own key. None of them opens or locates a document.
        /// </summary>
        public static string rs_Manuel
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962614), ResourceStrings.GetSource());
            }
        }

        public static string rs_ManuelAutoformation
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962598), ResourceStrings.GetSource());
            }
        }

        public static string rs_ManuelExploitation
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962567), ResourceStrings.GetSource());
            }
        }

        public static string rs_Mapping
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963299), ResourceStrings.GetSource());
            }
        }

        public static string rs_Mardi
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963284), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MargeExterieure (-2146963267) and rs_MargeInterieure (-2146963244) are a pair of
        /// separate entries, so the two labels can be reworded independently.
        /// </summary>
        public static string rs_MargeExterieure
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963267), ResourceStrings.GetSource());
            }
        }

        public static string rs_MargeInterieure
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963244), ResourceStrings.GetSource());
            }
        }

        public static string rs_MariaDB
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963217), ResourceStrings.GetSource());
            }
        }

        public static string rs_Marketing
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963202), ResourceStrings.GetSource());
            }
        }

        public static string rs_Maroc
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963445), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MaSource returns the text for -2146963432 only. It does not return or describe the
        /// object that ResourceStrings.GetSource() gives, even though that call is made on every
        /// read.
        /// </summary>
        public static string rs_MaSource
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963432), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Masque (-2146963414), rs_MasqueAffichage (-2146963398) and rs_Masquer (-2146963363)
        /// have close names and separate keys. Picking the wrong identifier gives a different text
        /// without any compile error.
        /// </summary>
        public static string rs_Masque
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963414), ResourceStrings.GetSource());
            }
        }

        public static string rs_MasqueAffichage
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963398), ResourceStrings.GetSource());
            }
        }

        public static string rs_Masquer
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963363), ResourceStrings.GetSource());
            }
        }

        public static string rs_MasquerBarresLaterales
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963348), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MasquerDynamiquement hides nothing. Like the other Masquer entries, it only looks up
        /// and returns a string.
        /// </summary>
        public static string rs_MasquerDynamiquement
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963060), ResourceStrings.GetSource());
            }
        }

        public static string rs_MasquerGroupesDeUtilisateur
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963038), ResourceStrings.GetSource());
            }
        }

        public static string rs_MasquerLeDetail
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962999), ResourceStrings.GetSource());
            }
        }

        public static string rs_MasquerLeFiltre
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962976), ResourceStrings.GetSource());
            }
        }

        public static string rs_MasquerUtilisateursDuGroupe
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146962949), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MasquerUtilisateursInactifs (-2146963162) and rs_MasquerUtilisateursDuGroupe
        /// (-2146962949) are separate entries. Neither getter reads user or group data.
        /// </summary>
        public static string rs_MasquerUtilisateursInactifs
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963162), ResourceStrings.GetSource());
            }
        }

        public static string rs_MasquerValeursChamp
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963123), ResourceStrings.GetSource());
            }
        }

        public static string rs_Mathematiques
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963104), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Max (-2146963079) and rs_Maximum (-2146963802) are not short and long forms of one
        /// entry. Each has its own key, as do rs_Min and rs_Minimum further down.
        /// </summary>
        public static string rs_Max
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963079), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MaxAllowedMemory reads no memory setting. It returns only the text for -2146963828,
        /// and any limit value shown next to it comes from the caller.
        /// </summary>
        public static string rs_MaxAllowedMemory
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963828), ResourceStrings.GetSource());
            }
        }

        public static string rs_Maximum
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963802), ResourceStrings.GetSource());
            }
        }

        public static string rs_MaxMinCloture
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963791), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MdpAdminServeur and rs_MdpAdminSysteme return label texts only. They hold or read no
        /// password, since the getter's inputs are the fixed constant and GetSource().
        /// </summary>
        public static string rs_MdpAdminServeur
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963762), ResourceStrings.GetSource());
            }
        }

        public static string rs_MdpAdminSysteme
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963743), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MdpXPasValideLigneY returns unformatted text. The caller supplies both the value and
        /// the line number that the X and Y in the name refer to.
        /// </summary>
        public static string rs_MdpXPasValideLigneY
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963720), ResourceStrings.GetSource());
            }
        }

        public static string rs_Mensuelle
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963937), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MenuGestionGroupe (-2146963928) and rs_MenuGestionUtilisateurs (-2146963891) are
        /// independent lookups for two related labels.
        /// </summary>
        public static string rs_MenuGestionGroupe
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963928), ResourceStrings.GetSource());
            }
        }

        public static string rs_MenuGestionUtilisateurs
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963891), ResourceStrings.GetSource());
            }
        }

        public static string rs_Mercredi
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963860), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MesChampsCalculed (-2146963842) and rs_MesChampsCalculedReport (-2146963565) do not
        /// share text. The Report variant is a separate entry, not the first one with a suffix.
        /// </summary>
        public static string rs_MesChampsCalculed
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963842), ResourceStrings.GetSource());
            }
        }

        public static string rs_MesChampsCalculedReport
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963565), ResourceStrings.GetSource());
            }
        }

        public static string rs_MesFavoris
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963534), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Message is the shortest of many Message* properties. Each of them resolves its own
        /// constant, so rs_Message's text is never used as a prefix for the others.
        /// </summary>
        public static string rs_Message
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963506), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessageAucunUtilisateurEligibleAdmin
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963495), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MessageBridageExtensionsStarter applies no licence or extension limit. It only
        /// returns the text for -2146963697, and the decision to show it is made elsewhere.
        /// </summary>
        public static string rs_MessageBridageExtensionsStarter
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963697), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessageDoitEtreRenseigneSiTitre
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963658), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessageErreur
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963623), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// The Freemium-related properties (rs_MessageErreurActivationFreemium, rs_MessageFreemium,
        /// rs_MessageFreemiumDemandeCode, rs_MessageFreemiumEtApres,
        /// rs_MessageRemerciementFreemium) each read a different key, from -2146963594 to
        /// -2146964007.
        /// </summary>
        public static string rs_MessageErreurActivationFreemium
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146963594), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessageErreurParsingETLError
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964327), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MessageErreurResolutionEcran measures no screen. The getter returns the entry for
        /// -2146964281, and any resolution figures must be added by the caller.
        /// </summary>
        public static string rs_MessageErreurResolutionEcran
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964281), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessageExplicatifIsNFR
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964243), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessageExportLicenceCommerciale
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964467), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessageFreemium
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964428), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessageFreemiumDemandeCode
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964401), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessageFreemiumEtApres
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964373), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// The 0 in rs_MessageLicencingManuel0 is part of the name. The returned text is
        /// unformatted, so substituting anything into it happens after the getter returns.
        /// </summary>
        public static string rs_MessageLicencingManuel0
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964085), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessagePublicationManuelleEnAttente
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964054), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessageRemerciementFreemium
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964007), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessageSaisie
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964220), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessagesDeConfirmation
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964195), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessageTest
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964163), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MessageTestEnvoiDiffusionTestDestination (-2146964152), its EtMail variant
        /// (-2146964102) and its MailAvecFichier variant (-2146964814) are three separate entries.
        /// The getters send nothing.
        /// </summary>
        public static string rs_MessageTestEnvoiDiffusionTestDestination
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964152), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessageTestEnvoiDiffusionTestDestinationEtMail
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964102), ResourceStrings.GetSource());
            }
        }

        public static string rs_MessageTestEnvoiDiffusionTestMailAvecFichier
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964814), ResourceStrings.GetSource());
            }
        }

        public static string rs_MesServeursFTP
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964760), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Methode and the three MethodeWebService properties return display texts only. Get
        /// (-2146964973), Head (-2146964943) and Post (-2146964906) each resolve their own key and
        /// issue no request.
        /// </summary>
        public static string rs_Methode
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964992), ResourceStrings.GetSource());
            }
        }

        public static string rs_MethodeWebServiceGet
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964973), ResourceStrings.GetSource());
            }
        }

        public static string rs_MethodeWebServiceHead
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964943), ResourceStrings.GetSource());
            }
        }

        public static string rs_MethodeWebServicePost
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964906), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MettreAJour (-2146964873) and rs_MiseAJour (-2146965855) are separate entries despite
        /// similar meaning in their names. Changing one does not change the other.
        /// </summary>
        public static string rs_MettreAJour
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964873), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MettreAJourAttributsGroupesExistants (-2146964606) and
        /// rs_MettreAJourAttributsUtilisateursExistants (-2146964560) are independent and update
        /// nothing themselves.
        /// </summary>
        public static string rs_MettreAJourAttributsGroupesExistants
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964606), ResourceStrings.GetSource());
            }
        }

        public static string rs_MettreAJourAttributsUtilisateursExistants
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964560), ResourceStrings.GetSource());
            }
        }

        public static string rs_MettreAJourCondition
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964499), ResourceStrings.GetSource());
            }
        }

        public static string rs_MettreAJourDescriptionsChamps
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964733), ResourceStrings.GetSource());
            }
        }

        public static string rs_MettreAJourEntete
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964696), ResourceStrings.GetSource());
            }
        }

        public static string rs_MettreAJourGroupesExistants
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964659), ResourceStrings.GetSource());
            }
        }

        public static string rs_MettreAJourGroupeUtilisateursExistants
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964632), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MettreAJourIndex returns text for -2146965352 only. Unlike the MiseAJourIndex…ParX…
        /// entries below, it carries no X, Y or Z in its name, but no getter here formats anything
        /// either way.
        /// </summary>
        public static string rs_MettreAJourIndex
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965352), ResourceStrings.GetSource());
            }
        }

        public static string rs_MettreAJourLaListe
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965326), ResourceStrings.GetSource());
            }
        }

        public static string rs_MettreAJourLeLien
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965290), ResourceStrings.GetSource());
            }
        }

        public static string rs_MettreAJourLeProjet
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965269), ResourceStrings.GetSource());
            }
        }

        public static string rs_MettreAJourUtilisateursExistants
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965490), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MettreLaPremiereLettreEnMajX changes no letter case. It returns the stored text as
        /// is, including any slot the caller is expected to fill.
        /// </summary>
        public static string rs_MettreLaPremiereLettreEnMajX
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965456), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MettreVotreTexteEnGras (-2146965410) and rs_MettreVotreTexteEnItalique (-2146965378)
        /// apply no formatting to anything. They are plain label lookups.
        /// </summary>
        public static string rs_MettreVotreTexteEnGras
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965410), ResourceStrings.GetSource());
            }
        }

        public static string rs_MettreVotreTexteEnItalique
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965378), ResourceStrings.GetSource());
            }
        }

        public static string rs_Mexique
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965094), ResourceStrings.GetSource());
            }
        }

        public static string rs_MigrationJaugeZoneExcel
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965067), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// The 0 in rs_MigrationProjet0 belongs to the identifier. The getter does not insert a
        /// project name, so a caller that needs one formats it in.
        /// </summary>
        public static string rs_MigrationProjet0
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965036), ResourceStrings.GetSource());
            }
        }

        public static string rs_Migrer
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965010), ResourceStrings.GetSource());
            }
        }

        public static string rs_Milieu
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146964994), ResourceStrings.GetSource());
            }
        }

        public static string rs_Min
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965234), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// The trailing underscore is part of the identifier rs_Minimale_, so callers must write it
        /// exactly. C# identifiers are exact, and rs_Minimale would not refer to this property.
        /// </summary>
        public static string rs_Minimale_
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965219), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Minimum uses -2146965202, just 32 above rs_Min's -2146965234. Despite that, they are
        /// distinct keys and can carry unrelated texts.
        /// </summary>
        public static string rs_Minimum
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965202), ResourceStrings.GetSource());
            }
        }

        public static string rs_MinuteInitiale
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965191), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Minutes (-2146965167) and rs_MinutesParentheses (-2146965152) are separate entries.
        /// The parenthesised form is not produced by wrapping rs_Minutes in this code.
        /// </summary>
        public static string rs_Minutes
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965167), ResourceStrings.GetSource());
            }
        }

        public static string rs_MinutesParentheses
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965152), ResourceStrings.GetSource());
            }
        }

        public static string rs_MisAJourDuProjetEffectued
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965884), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MiseAJour starts a long run of MiseAJour* properties. Each one resolves its own
        /// constant, so none of them reuses rs_MiseAJour's text as a prefix.
        /// </summary>
        public static string rs_MiseAJour
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965855), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseAJourClasseurs
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965838), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseAJourDesFiltresDesReports
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965802), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseAJourDesValeurs
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965761), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseAJourDico
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965998), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MiseAJourDisponible checks for no update. It returns the text for -2146965973, and
        /// whether an update exists is decided by whatever code chooses to show it.
        /// </summary>
        public static string rs_MiseAJourDisponible
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965973), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseAJourDonnees
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965938), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseAJourDuClasseur
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965920), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseAJourFavori
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965625), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// The 0 in rs_MiseAJourIndexesModele0EnCours is part of the name. The getter supplies no
        /// model name, so any insertion is left to the caller.
        /// </summary>
        public static string rs_MiseAJourIndexesModele0EnCours
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965602), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MiseAJourIndexLancedParXSurProjetYProduitZ (-2146965562) and
        /// rs_MiseAJourIndexTerminedParXSurProjetYProduitZ (-2146965518) return unformatted texts.
        /// The caller supplies all three values, X, Y and Z, for each.
        /// </summary>
        public static string rs_MiseAJourIndexLancedParXSurProjetYProduitZ
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965562), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseAJourIndexTerminedParXSurProjetYProduitZ
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965518), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseAJourListeTables
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965720), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseAJourOngletDansLesGlossaires
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965682), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseAJourReportsSuivants
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146965648), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MiseAJourValeursDuChampX (-2146966382) and rs_MiseAJourValeursFiltre (-2146966340)
        /// are independent entries. The field name that the X in the first name refers to is added
        /// by the caller.
        /// </summary>
        public static string rs_MiseAJourValeursDuChampX
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966382), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseAJourValeursFiltre
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966340), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseEnFormeDesSeriesDeDonnees
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966308), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseEnFormeIndicateurs
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966523), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MiseEnPage (-2146966491), rs_MiseEnPageDesReportsEnRupture (-2146966479) and
        /// rs_MiseEnPagePersonnalised (-2146966434) are three lookups with no shared text.
        /// </summary>
        public static string rs_MiseEnPage
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966491), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseEnPageDesReportsEnRupture
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966479), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseEnPagePersonnalised
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966434), ResourceStrings.GetSource());
            }
        }

        public static string rs_MiseJourVersionManuelle
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966407), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_MisePauseServiceEnAttente controls no service. It only resolves the text for
        /// -2146966120.
        /// </summary>
        public static string rs_MisePauseServiceEnAttente
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966120), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Mo returns the entry for -2146966075 as it stands. The getter does no size
        /// arithmetic, so pairing it with a number is the caller's task.
        /// </summary>
        public static string rs_Mo
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966075), ResourceStrings.GetSource());
            }
        }

        public static string rs_Mobile
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966071), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ModeAutreQueSuppTableInsertionDisponibleEditionSupp returns text only. It does not
        /// check which mode is active, since the getter's sole inputs are its constant and
        /// GetSource().
        /// </summary>
        public static string rs_ModeAutreQueSuppTableInsertionDisponibleEditionSupp
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966055), ResourceStrings.GetSource());
            }
        }

        public static string rs_ModeCumulNonSupportePourSortie
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966244), ResourceStrings.GetSource());
            }
        }

        public static string rs_ModeDAffichage
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966204), ResourceStrings.GetSource());
            }
        }

        public static string rs_ModedeChargement
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966180), ResourceStrings.GetSource());
            }
        }

        public static string rs_ModeDeTransfert
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966154), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ModeEmbedded is read the same way as its French-named neighbours. The language of an
        /// identifier has no effect on the lookup, only the constant -2146966903 does.
        /// </summary>
        public static string rs_ModeEmbedded
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966903), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Modele starts the Modele* run. rs_Modele (-2146966873) and rs_ModeleExcel
        /// (-2146967385), like the others, read separate keys.
        /// </summary>
        public static string rs_Modele
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966873), ResourceStrings.GetSource());
            }
        }

        public static string rs_Modele0Copier
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966857), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Modele0DeLExtension1Contact2 returns raw text. The 0, 1 and 2 in its name are part of
        /// the identifier, and the getter supplies no values for them, so the caller formats any it
        /// needs.
        /// </summary>
        public static string rs_Modele0DeLExtension1Contact2
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966836), ResourceStrings.GetSource());
            }
        }

        public static string rs_Modele0ExistePasOuAEteSupprime
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966806), ResourceStrings.GetSource());
            }
        }

        public static string rs_Modele0Invalide
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146967022), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Modele0UtiliseModelesSouExtensionNonActive (-2146966987) and
        /// rs_Modele0UtiliseModelesSuivantSousExtensionNonActive (-2146966943) are two distinct
        /// entries with near-identical names. Callers should use the exact identifier, as written,
        /// for the text they want.
        /// </summary>
        public static string rs_Modele0UtiliseModelesSouExtensionNonActive
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966987), ResourceStrings.GetSource());
            }
        }

        public static string rs_Modele0UtiliseModelesSuivantSousExtensionNonActive
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966943), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_Modele0VerrouillePar1 locks and reads nothing. It returns the text for -2146966619,
        /// and the model and user in its message are supplied by the caller.
        /// </summary>
        public static string rs_Modele0VerrouillePar1
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966619), ResourceStrings.GetSource());
            }
        }

        public static string rs_ModeleAutomatique
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966598), ResourceStrings.GetSource());
            }
        }

        public static string rs_ModeleBaseDonnee
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966561), ResourceStrings.GetSource());
            }
        }

        public static string rs_ModeleCharged
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966543), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ModeleConso (-2146966770) and rs_modeleConsommation (-2146966747) differ in key and
        /// in the case of the first letter of the name. Because C# is case-sensitive, the lowercase
        /// m must be kept when referring to rs_modeleConsommation.
        /// </summary>
        public static string rs_ModeleConso
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966770), ResourceStrings.GetSource());
            }
        }

        public static string rs_modeleConsommation
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966747), ResourceStrings.GetSource());
            }
        }

        public static string rs_ModeleContientChampsObsoletes
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966727), ResourceStrings.GetSource());
            }
        }

        public static string rs_ModeleDeConsolidation
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146966682), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ModeleEcrasedParImport overwrites nothing. It is a text lookup like the
        /// ListeDes…Ecrased entries at the top and is independent of them.
        /// </summary>
        public static string rs_ModeleEcrasedParImport
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146967417), ResourceStrings.GetSource());
            }
        }

        public static string rs_ModeleExcel
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146967385), ResourceStrings.GetSource());
            }
        }

        /// <summary>
        /// rs_ModeleExisteDeja checks for no existing model. The caller decides when the text for
        /// -2146967374 applies and shows it.
        /// </summary>
        public static string rs_ModeleExisteDeja
        {
            get
            {
                return GetRessource(StateHolder.DecodeKey(-2146967374), ResourceStrings.GetSource());
            }
        }
    }
}
