#pragma warning disable CS1591

using System.Resources;
using System.Runtime.CompilerServices;

namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Sets the pattern that every property below repeats: the integer literal is the only part
        /// that differs between getters, so it alone decides which entry GetRessource resolves.
        /// Changing a literal sends the property to another entry with no compile-time error. Two
        /// properties given the same literal would return the same text.
        /// </summary>
        public static string rs_NumeroVersion
        {
            // No setter is declared, so callers can only read this property; an assignment such as
            // Traduction.rs_NumeroVersion = "x" does not compile.
            get
            {
                // C# evaluates arguments from left to right, so StateHolder.GetString runs before
                // ResourceStrings.GetContext on every read. There is no try/catch, so if either
                // call throws, GetRessource is never reached and the exception passes straight out
                // of the getter to the caller.
                return GetRessource(StateHolder.GetString(-2147211551), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Has its own key rather than being built from rs_NumeroVersion plus a suffix, so changing
        /// which entry one of the two reads leaves the other untouched.
        /// </summary>
        public static string rs_NumeroVersionDiffusionNonUnique
        {
            get
            {
                // Whatever GetRessource returns, including null or an empty string, reaches the
                // caller as is, because the getter adds no check, trimming or fallback text.
                return GetRessource(StateHolder.GetString(-2147211522), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Names in this block mix the casings 'OAuth' and 'Oauth'. C# identifiers are
        /// case-sensitive, so callers must match each spelling exactly, and changing the casing
        /// would be a breaking rename for every caller.
        /// </summary>
        public static string rs_OAuth20AuthentificationNavigateurParDefaut
        {
            get
            {
                // The context is requested anew inside the getter, not captured once. Reading this
                // property before and after the context changes can therefore give two different
                // strings.
                return GetRessource(StateHolder.GetString(-2147211743), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_OAuth20AuthorizationCode and rs_OAuth20ClientCredentials are separate properties with
        /// separate keys. Nothing in either getter refers to the other, so each entry can be
        /// changed on its own.
        /// </summary>
        public static string rs_OAuth20AuthorizationCode
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211683), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Its neighbours in the OAuth20 group use unrelated literals, so the key of one entry
        /// cannot be worked out from the key of another.
        /// </summary>
        public static string rs_OAuth20ClientCredentials
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211649), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The property is static on a static class, so it is read as
        /// Traduction.rs_OAuth20ConnectCloud. There is no instance whose state could change the
        /// result; only the three calls in the getter do.
        /// </summary>
        public static string rs_OAuth20ConnectCloud
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211367), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Each read makes three calls: the key lookup, the context lookup and the resource lookup.
        /// A caller that needs this text many times in a loop can read it once into a local
        /// variable.
        /// </summary>
        public static string rs_OAuthAccessTokenUrl
        {
            get
            {
                // The getter takes no lock and writes no state. How it behaves under concurrent
                // reads therefore depends only on StateHolder.GetString,
                // ResourceStrings.GetContext and GetRessource.
                return GetRessource(StateHolder.GetString(-2147211332), ResourceStrings.GetContext());
            }
        }

        public static string rs_OAuthClientSecret
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211309), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// GetRessource is called without qualification. Traduction is static and has no using
        /// static directive to draw on, so the compiler resolves the call to a static member of
        /// Traduction itself.
        /// </summary>
        public static string rs_OAuthParams
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211276), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The name ends in 'URL' while rs_OAuthAccessTokenUrl ends in 'Url'. Both must be written
        /// exactly as declared, and neither spelling affects which key is read.
        /// </summary>
        public static string rs_OAuthRefreshTokenURL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211517), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Callers must use this identifier letter for letter. It sits between
        /// rs_OAuthRefreshTokenURL and rs_OauthURLAuthentification because the whole block is
        /// ordered by full name ignoring case, and 'ul' sorts before 'ur'.
        /// </summary>
        public static string rs_OAuthULRDoivEtreRenseigne
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211487), ResourceStrings.GetContext());
            }
        }

        public static string rs_OauthURLAuthentification
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211454), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Reading this property checks no URL. It only resolves text for its key, so when the
        /// message is shown is decided entirely outside the getter.
        /// </summary>
        public static string rs_OauthURLCallBackInvalide
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211412), ResourceStrings.GetContext());
            }
        }

        public static string rs_OauthURLDataAccessToken
        {
            get
            {
                // The literals in this block do not follow the order of the names: this key lies
                // below the one used by rs_OauthURLCallBackInvalide, so new keys cannot be guessed
                // from their neighbours.
                return GetRessource(StateHolder.GetString(-2147212146), ResourceStrings.GetContext());
            }
        }

        public static string rs_OauthURLRetour
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212119), ResourceStrings.GetContext());
            }
        }

        public static string rs_OauthURLToken
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212095), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Objet and its longer neighbours, such as rs_ObjetCertificat and rs_ObjetPasRenseigne,
        /// are independent at the code level. Each getter resolves its own key and none calls
        /// another.
        /// </summary>
        public static string rs_Objet
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212066), ResourceStrings.GetContext());
            }
        }

        public static string rs_ObjetCertificat
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212049), ResourceStrings.GetContext());
            }
        }

        public static string rs_ObjetDuCertificatSSL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212282), ResourceStrings.GetContext());
            }
        }

        public static string rs_ObjetMailTestDiffusion
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212252), ResourceStrings.GetContext());
            }
        }

        public static string rs_ObjetPasRenseigne
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212220), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The length of a name plays no part in the lookup, because only the integer key reaches
        /// GetRessource. Renaming a property keeps it on the same entry but breaks every caller
        /// that uses the old name.
        /// </summary>
        public static string rs_ObsolescenceDefinieParEditeurParametresNonModifiables
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212199), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The getter passes no format arguments to GetRessource. Any value meant to go into the
        /// returned text has to be applied by the caller after reading it, for example with
        /// string.Format.
        /// </summary>
        public static string rs_ObsolescenceDuChampX
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211874), ResourceStrings.GetContext());
            }
        }

        public static string rs_ObsolescenceDuModeleX
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211844), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Obsolete, rs_ObsoleteLe and rs_ObsoletePar each return a complete entry of their own.
        /// The getters join nothing, so combining these pieces into a longer phrase is left to
        /// callers.
        /// </summary>
        public static string rs_Obsolete
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211811), ResourceStrings.GetContext());
            }
        }

        public static string rs_ObsoleteLe
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211793), ResourceStrings.GetContext());
            }
        }

        public static string rs_ObsoletePar
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211781), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_ObtenirCleDesactivation and rs_ObtenirCleTraitement read different keys. The getters
        /// hold no logic beyond the lookup, so they do nothing but fetch text.
        /// </summary>
        public static string rs_ObtenirCleDesactivation
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212010), ResourceStrings.GetContext());
            }
        }

        public static string rs_ObtenirCleTraitement
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211983), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Four rs_ObtenirLaCleDEnregistrement variants follow (plain, Locatif, NFR and
        /// NFRLocatif), each with a distinct literal. None of these getters inspects a mode or
        /// flag, so the caller chooses among them.
        /// </summary>
        public static string rs_ObtenirLaCleDEnregistrement
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211945), ResourceStrings.GetContext());
            }
        }

        public static string rs_ObtenirLaCleDEnregistrementLocatif
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147211918), ResourceStrings.GetContext());
            }
        }

        public static string rs_ObtenirLaCleDEnregistrementNFR
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212634), ResourceStrings.GetContext());
            }
        }

        public static string rs_ObtenirLaCleDEnregistrementNFRLocatif
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212594), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The identifier is the public contract and the literal is its only link to the stored
        /// entry. Callers must keep this exact spelling.
        /// </summary>
        public static string rs_Occurences
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212545), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Technology names such as OData, ODBC, OleDB and Oracle come through the same lookup as
        /// ordinary words. They are not fixed literals, so they too follow whatever context
        /// GetRessource receives.
        /// </summary>
        public static string rs_OData
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212789), ResourceStrings.GetContext());
            }
        }

        public static string rs_ODBC
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212776), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Off and rs_OK are separate entries. rs_OK comes after rs_OfflineLocatifTermined
        /// because ordering ignores case ('ok' follows 'of'), and new properties should be inserted
        /// by the same rule.
        /// </summary>
        public static string rs_Off
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212754), ResourceStrings.GetContext());
            }
        }

        public static string rs_OfflineLocatifEnCours
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212739), ResourceStrings.GetContext());
            }
        }

        public static string rs_OfflineLocatifTermined
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212718), ResourceStrings.GetContext());
            }
        }

        public static string rs_OK
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212686), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The getter resolves message text only. It compares no passwords and returns the same
        /// kind of lookup result whatever any password holds.
        /// </summary>
        public static string rs_OldPasswordMustBeDifferent
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212410), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Although the name mentions a file extension, the value comes through the same resource
        /// lookup as display text. Code that builds file names from it gets whatever string
        /// GetRessource returns for the current context, unchanged.
        /// </summary>
        public static string rs_OldVersionFileExportExtension
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212382), ResourceStrings.GetContext());
            }
        }

        public static string rs_OleDB
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212341), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_OneDrive, rs_OneDriveDispoEditionSupp, rs_OneDriveForBusiness and
        /// rs_OneDriveProConfig read four keys that are not consecutive, so each must be kept
        /// exactly as written.
        /// </summary>
        public static string rs_OneDrive
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212328), ResourceStrings.GetContext());
            }
        }

        public static string rs_OneDriveDispoEditionSupp
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212310), ResourceStrings.GetContext());
            }
        }

        public static string rs_OneDriveForBusiness
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212524), ResourceStrings.GetContext());
            }
        }

        public static string rs_OneDriveProConfig
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212501), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The two rs_OngletPropriete properties differ only in their last word and their key.
        /// Swapping the literals between them would silently swap the texts they return.
        /// </summary>
        public static string rs_OngletProprieteGraphique
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212468), ResourceStrings.GetContext());
            }
        }

        public static string rs_OngletProprieteJauge
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212434), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The getter reports nothing about any tab and tests for nothing. It only returns text,
        /// and the search whose failure the name describes happens outside this property.
        /// </summary>
        public static string rs_OngletTableauDeBordIntrouvable
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213172), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The letters X, Y and Z in the name are not parameters: the getter takes none and
        /// substitutes nothing. If the returned text holds composite-format items, a wrong argument
        /// count fails in the caller's formatting call, not here.
        /// </summary>
        public static string rs_OngletXLigneYColonneZ
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213132), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Operateur and rs_Operation sit next to each other because 'operat' followed by 'e'
        /// sorts before 'operat' followed by 'i'. They are two unrelated keys.
        /// </summary>
        public static string rs_Operateur
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213099), ResourceStrings.GetContext());
            }
        }

        public static string rs_Operation
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213082), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Use this identifier as spelled, including its VVContinuer ending. The getter is the same
        /// single lookup as the others and has no confirmation behaviour of its own.
        /// </summary>
        public static string rs_OperationPasReversibleEnregistrementProjetVVContinuer
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213069), ResourceStrings.GetContext());
            }
        }

        public static string rs_OperationPlusieursMinutesVVContinuer
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213264), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Option and rs_Options are distinct properties with different literals. Mixing them up
        /// still compiles but returns another entry.
        /// </summary>
        public static string rs_Option
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213210), ResourceStrings.GetContext());
            }
        }

        public static string rs_OptionArchivage
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213194), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_OptionDeLaConnexion comes before rs_OptionDisponibleUniquementAvecRuptureFeuille
        /// because 'optiondel' sorts before 'optiondis'. Both precede rs_Options, since 'd' comes
        /// before 's'.
        /// </summary>
        public static string rs_OptionDeLaConnexion
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212919), ResourceStrings.GetContext());
            }
        }

        public static string rs_OptionDisponibleUniquementAvecRuptureFeuille
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212884), ResourceStrings.GetContext());
            }
        }

        public static string rs_Options
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212838), ResourceStrings.GetContext());
            }
        }

        public static string rs_OptionsAffichage
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212811), ResourceStrings.GetContext());
            }
        }

        public static string rs_OptionsAvancees
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213041), ResourceStrings.GetContext());
            }
        }

        public static string rs_OptionsDeLaPage
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213018), ResourceStrings.GetContext());
            }
        }

        public static string rs_OptionsDeRequetage
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212999), ResourceStrings.GetContext());
            }
        }

        public static string rs_OptionsGenerales
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212963), ResourceStrings.GetContext());
            }
        }

        public static string rs_OptionsProjet
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147212937), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_OptionsRapport and rs_OptionsReport are two separate properties with separate keys.
        /// Callers must choose the one they mean, because the getters do not fall back to each
        /// other.
        /// </summary>
        public static string rs_OptionsRapport
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213684), ResourceStrings.GetContext());
            }
        }

        public static string rs_OptionsReport
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213660), ResourceStrings.GetContext());
            }
        }

        public static string rs_OptionsRubanApplication
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213635), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Oracle and rs_OracleClient read independent entries, so a change to one leaves the
        /// other as it is.
        /// </summary>
        public static string rs_Oracle
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213604), ResourceStrings.GetContext());
            }
        }

        public static string rs_OracleClient
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213588), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Ordonnee sorts before rs_OrdreAffichage because 'ordo' precedes 'ordr'. The keys
        /// follow no such order, so the order of names is the only guide in this block.
        /// </summary>
        public static string rs_Ordonnee
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213574), ResourceStrings.GetContext());
            }
        }

        public static string rs_OrdreAffichage
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213804), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Although the name extends rs_OrdreAffichage, this getter makes its own lookup and does
        /// not use the text of the shorter property.
        /// </summary>
        public static string rs_OrdreAffichageSousTitre
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213780), ResourceStrings.GetContext());
            }
        }

        public static string rs_OrdreDesConsolidations
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213745), ResourceStrings.GetContext());
            }
        }

        public static string rs_OrdreExecModeleConso
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213713), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Orientation and rs_OrientationDesLibelles are looked up separately. A shared prefix
        /// in a name never implies a shared or derived entry in this block.
        /// </summary>
        public static string rs_Orientation
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213427), ResourceStrings.GetContext());
            }
        }

        public static string rs_OrientationDesLibelles
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213416), ResourceStrings.GetContext());
            }
        }

        public static string rs_Origine
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213384), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Even a two-letter word like this is resolved through the full three-call lookup on every
        /// read, so it is not a compile-time constant and cannot be used in a switch case label or
        /// an attribute argument.
        /// </summary>
        public static string rs_Ou
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213365), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Sorted right after rs_Ou because 'ou' is a prefix of 'oucl'. The getter shares nothing
        /// with rs_Ou beyond the common lookup pattern.
        /// </summary>
        public static string rs_OuCliquezIciPourImporterFichier
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213345), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Oui and rs_OuiAvecScanToutesBases are separate entries. A caller offering both
        /// choices reads each property on its own.
        /// </summary>
        public static string rs_Oui
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213562), ResourceStrings.GetContext());
            }
        }

        public static string rs_OuiAvecScanToutesBases
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213547), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Comes after rs_OuiAvecScanToutesBases because case is ignored: 'ous' follows 'oui' at
        /// the third letter, even though the capital 'S' would sort earlier in an ordinal
        /// comparison.
        /// </summary>
        public static string rs_OuSiValeur
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213515), ResourceStrings.GetContext());
            }
        }

        public static string rs_Outils
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213503), ResourceStrings.GetContext());
            }
        }

        public static string rs_OuvertureAncienneVersion
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213487), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The trailing 0 belongs only to the identifier. The getter receives no index or argument,
        /// and the digit has no link to the key literal.
        /// </summary>
        public static string rs_OuvertureClasseur0
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213453), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_OuvertureMaxMinCloture comes before rs_OuvertureModele because 'ouverturema' precedes
        /// 'ouverturemo'.
        /// </summary>
        public static string rs_OuvertureMaxMinCloture
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214185), ResourceStrings.GetContext());
            }
        }

        public static string rs_OuvertureModele
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214153), ResourceStrings.GetContext());
            }
        }

        public static string rs_Ouvrir
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214130), ResourceStrings.GetContext());
            }
        }

        public static string rs_OuvrirLeFichier
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214114), ResourceStrings.GetContext());
            }
        }

        public static string rs_OuvrirModeleAssocied
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214095), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The two rs_OuvrirModele properties read separate keys, so changing what one returns
        /// leaves the other as it is.
        /// </summary>
        public static string rs_OuvrirModeleSource
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214313), ResourceStrings.GetContext());
            }
        }

        public static string rs_OuvrirSousReport
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214293), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_OuvrirTableX and rs_OuvrirX both end in X but take no arguments. Filling in any part
        /// of the returned text is done by the caller.
        /// </summary>
        public static string rs_OuvrirTableX
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214259), ResourceStrings.GetContext());
            }
        }

        public static string rs_OuvrirUnProjet
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214245), ResourceStrings.GetContext());
            }
        }

        public static string rs_OuvrirX
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214221), ResourceStrings.GetContext());
            }
        }

        public static string rs_Page
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213950), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Pagenumberparam, rs_Pageoffsetparam, rs_Pagesizeparam and rs_Pageurlpath are
        /// lowercase after 'Page'. Callers must write these exact casings, because C# would treat
        /// rs_PageSizeParam as a different, undeclared name.
        /// </summary>
        public static string rs_Pagenumberparam
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213936), ResourceStrings.GetContext());
            }
        }

        public static string rs_Pageoffsetparam
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213909), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Pages sorts after rs_Pageoffsetparam ('pageo' before 'pages') and before
        /// rs_PagesEtRapports. rs_PagesEtRapports in turn precedes rs_Pagesize, because 'pagese'
        /// comes before 'pagesi'.
        /// </summary>
        public static string rs_Pages
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213886), ResourceStrings.GetContext());
            }
        }

        public static string rs_PagesEtRapports
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213869), ResourceStrings.GetContext());
            }
        }

        public static string rs_Pagesize
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213846), ResourceStrings.GetContext());
            }
        }

        public static string rs_Pagesizeparam
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214076), ResourceStrings.GetContext());
            }
        }

        public static string rs_Pageurlpath
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214051), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The getter deletes no page and asks no question. It returns text, and any confirmation
        /// flow around it belongs to the caller.
        /// </summary>
        public static string rs_PageXSurPointEtreSupprimedVVContinuer
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214040), ResourceStrings.GetContext());
            }
        }

        public static string rs_Pagination
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213991), ResourceStrings.GetContext());
            }
        }

        public static string rs_PaletteDeCouleurs
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147213963), ResourceStrings.GetContext());
            }
        }

        public static string rs_PaletteDuProjet
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214706), ResourceStrings.GetContext());
            }
        }

        public static string rs_PaletteDuTableauDeBord
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214687), ResourceStrings.GetContext());
            }
        }

        public static string rs_PalettePersonnalisee
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214655), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Par is the shortest name in its group, and it still makes its own lookup. No rs_Par…
        /// property below builds on its value.
        /// </summary>
        public static string rs_Par
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214617), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametrageEmbeddedPasAccessibleRaisonsSuivantes
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214614), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametreAPI
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214804), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The digits in rs_ParametreBiblioAS400 are part of the name only. No number from the name
        /// reaches the lookup; the key literal alone is used.
        /// </summary>
        public static string rs_ParametreBiblioAS400
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214790), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The getter does not parse or test any connection string. It only returns the text for
        /// its key, whatever the state of any connection.
        /// </summary>
        public static string rs_ParametreConnecStringInvalide
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214760), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Although the names mention creating and dropping tables, these getters run no SQL. Each
        /// returns the resolved string for its key and does nothing else.
        /// </summary>
        public static string rs_ParametreCreateTable
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214463), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametreDropTable
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214425), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametreFinSelect
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214405), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametreParDefaut
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214369), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametrerAlertes
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214349), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Parametres sorts after rs_ParametrerAlertes because 'parametrer' precedes
        /// 'parametres'. Every rs_Parametres… property that follows is a separate lookup.
        /// </summary>
        public static string rs_Parametres
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214572), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametresChampLiaison
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214560), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametresDuListing
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214528), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametresDuReport
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214489), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametresDuTableau
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214469), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametresEnvoi
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215202), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametresExtraction
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215183), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametresRest
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215145), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametresSeuils
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215121), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_ParametreSupplementaire and rs_ParametreSupplementaireOAuth2 read separate keys. The
        /// longer name is not the shorter one's text with anything appended.
        /// </summary>
        public static string rs_ParametreSupplementaire
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215359), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametreSupplementaireOAuth2
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215328), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The getter returns text only and tests no parameter for emptiness. Any empty-value check
        /// that leads to showing this text happens outside the property.
        /// </summary>
        public static string rs_ParametreVide
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215287), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParametreXAbsentRequete
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215258), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// This name is ordered right after rs_ParametreXAbsentRequete because 'paramet' sorts
        /// before 'params' at the seventh letter.
        /// </summary>
        public static string rs_ParamsAzureAdB2CManquant
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214975), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Starts with a lowercase 'par', unlike the names around it. C# would treat rs_ParCenterBE
        /// as a different, undeclared name, so callers must use this exact spelling. Ordering
        /// ignores case, which places it between rs_ParamsAzureAdB2CManquant and rs_ParChampAgrege.
        /// </summary>
        public static string rs_parCenterBE
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214941), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParChampAgrege
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214914), ResourceStrings.GetContext());
            }
        }

        public static string rs_Parcourir
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214890), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParDefaut
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214877), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParDessus
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214852), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParEmail
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215095), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_ParentheseFerIntrouvableFonction and rs_ParentheseOuvIntrouvableFonction return texts
        /// only. Neither getter scans any expression for parentheses.
        /// </summary>
        public static string rs_ParentheseFerIntrouvableFonction
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215077), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParentheseOuvIntrouvableFonction
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215027), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParentheseVoirUtilisateurs
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147214985), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_ParGoogleDrive and rs_ParOneDrive are independent entries. Supporting another storage
        /// service means adding a new property with its own key rather than changing either of
        /// these.
        /// </summary>
        public static string rs_ParGoogleDrive
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215725), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParIndicateur
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215701), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParLeBas
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215680), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParLeHaut
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215662), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParOneDrive
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215633), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParRapport
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215622), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_ParRapport, rs_ParRapportA and rs_ParRapportAuJourDeReference share a prefix but not
        /// a lookup. Each returns only the text stored under its own key.
        /// </summary>
        public static string rs_ParRapportA
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215850), ResourceStrings.GetContext());
            }
        }

        public static string rs_ParRapportAuJourDeReference
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215827), ResourceStrings.GetContext());
            }
        }

        public static string rs_Partage
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215800), ResourceStrings.GetContext());
            }
        }

        public static string rs_PartageGlobal
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215781), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The three rs_PasAutorisedModifierPlanification properties differ only in their last word
        /// and their key. None of them checks any permission; they only return text.
        /// </summary>
        public static string rs_PasAutorisedModifierPlanificationDiffusions
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215760), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasAutorisedModifierPlanificationETL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215441), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasAutorisedModifierPlanificationProgrammations
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215395), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasDeCompte
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215596), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The identifier contains the non-ASCII letter 'ê'. C# accepts Unicode letters in names,
        /// but callers must type this exact character, and source files must be saved in an
        /// encoding that keeps it.
        /// </summary>
        public static string rs_PasDeMultiRequêteSurUnModeleAvecChargement
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215581), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasDeRepetition
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215521), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_PasDeReportAdresse0 comes before rs_PasDeReportAdresses because the digit '0' sorts
        /// before the letter 's'. The two read separate keys.
        /// </summary>
        public static string rs_PasDeReportAdresse0
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215498), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasDeReportAdresses
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216235), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasDeTcd
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216216), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasDeTitre
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216198), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasDeValeurAttributSelectionnee
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216170), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasDeValeurVariableSelectionnee
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216135), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasDroitEditionSurTableauDeBordX
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216352), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The letters X, Y and Z in this long name take no part in the getter. No values are
        /// substituted and no licence state is read; the property returns only the text for its
        /// key.
        /// </summary>
        public static string rs_PasPossibleActiverLicencesXModeYSurGroupeADSiLicencesXModeZActivees
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216310), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasPossibleActiverLicencesXSurGroupeADSiLicencesYActivees
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215975), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasPossibleActiverLicenceXModeYSurUtilisateurSiLicenceXModeZActivee
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147215910), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasPossibleActiverLicenceXSurUtilisateurSiLicenceYActivee
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216087), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// This name is spelled 'Grahique' while rs_PassageGraphiqueEtReport is spelled
        /// 'Graphique'. Both must be written exactly as declared, and the spelling has no effect on
        /// which key is read.
        /// </summary>
        public static string rs_PassageGrahiqueAutonome
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216022), ResourceStrings.GetContext());
            }
        }

        public static string rs_PassageGraphiqueEtReport
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216747), ResourceStrings.GetContext());
            }
        }

        public static string rs_PassageReportNonCroised
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216713), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasserCetteEtape
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216682), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasserCetteEtapeEtLancerApplication
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216664), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Password, rs_PasswordChanged, rs_PasswordInvalide and rs_PasswordModified each hold
        /// only a lookup. No password value passes through or is stored by these getters.
        /// </summary>
        public static string rs_Password
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216865), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasswordChanged
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216855), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasswordInvalide
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216832), ResourceStrings.GetContext());
            }
        }

        public static string rs_PasswordModified
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216806), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Country names such as rs_Pays, rs_PaysBas, rs_Pologne and rs_Portugal come from the same
        /// context-dependent lookup as every other entry. None is a fixed literal in this code.
        /// </summary>
        public static string rs_Pays
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216772), ResourceStrings.GetContext());
            }
        }

        public static string rs_PaysBas
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216510), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_PDF sorts after rs_PaysBas ('pd' after 'pa') and before
        /// rs_PermetTesterModelesSansChargementDonnees ('pe' after 'pd'), which shows that ordering
        /// ignores case even for an all-capitals name.
        /// </summary>
        public static string rs_PDF
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216483), ResourceStrings.GetContext());
            }
        }

        public static string rs_PermetTesterModelesSansChargementDonnees
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216480), ResourceStrings.GetContext());
            }
        }

        public static string rs_PermettreSelectionMultiple
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216430), ResourceStrings.GetContext());
            }
        }

        public static string rs_PermettreSelectionValeurVide
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216386), ResourceStrings.GetContext());
            }
        }

        public static string rs_PermissionsImportInside
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216604), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Callers must use this identifier exactly as it is spelled. The getter itself differs
        /// from its neighbours only in its key literal.
        /// </summary>
        public static string rs_PeroideEvaluation
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216569), ResourceStrings.GetContext());
            }
        }

        public static string rs_PersonnalisationAffichageChampX
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216552), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Personnalise and rs_Personnalisee are two properties that differ by one letter and
        /// read different keys. Picking the wrong one compiles but returns the other entry.
        /// </summary>
        public static string rs_Personnalise
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217277), ResourceStrings.GetContext());
            }
        }

        public static string rs_Personnalisee
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217255), ResourceStrings.GetContext());
            }
        }

        public static string rs_PersonnaliserAffichage
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217226), ResourceStrings.GetContext());
            }
        }

        public static string rs_PersonnaliserParametrageComparaison
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217194), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The getter changes no column and loses no data. It returns text for its key, and the
        /// operation the name describes happens outside this property.
        /// </summary>
        public static string rs_PerteDonneesColonneNomSQLCumul
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217403), ResourceStrings.GetContext());
            }
        }

        public static string rs_PerteModificationVVContinuer
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217363), ResourceStrings.GetContext());
            }
        }

        public static string rs_Photo
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217333), ResourceStrings.GetContext());
            }
        }

        public static string rs_PiedPage
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217320), ResourceStrings.GetContext());
            }
        }

        public static string rs_Pixels
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217302), ResourceStrings.GetContext());
            }
        }

        public static string rs_PlageDeDonnees
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217286), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The 255 in the name is not used by the getter, which counts no columns and takes no
        /// arguments. Any limit has to be checked by the caller before it shows this text.
        /// </summary>
        public static string rs_PlageDepasse255ColonnesVoulezVousContinuer
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217006), ResourceStrings.GetContext());
            }
        }

        public static string rs_PlageDeValeurs
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216946), ResourceStrings.GetContext());
            }
        }

        public static string rs_PlanificationDiffusions
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147216922), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_PlanificationDiffusions and rs_PlanificationETL read separate keys, so editing one
        /// entry never changes the text of the other.
        /// </summary>
        public static string rs_PlanificationETL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217151), ResourceStrings.GetContext());
            }
        }

        public static string rs_PlannifierEnvoiDiffusionDansProgrammation
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217125), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_PlannifierEnvoiDiffusionDansProgrammation and this X variant are distinct entries.
        /// The getter applies no argument for X, so any substitution is done after reading.
        /// </summary>
        public static string rs_PlannifierEnvoiDiffusionXDansProgrammation
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217068), ResourceStrings.GetContext());
            }
        }

        public static string rs_PlusAjouterParametre
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217792), ResourceStrings.GetContext());
            }
        }

        public static string rs_PlusAjouterValeur
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217754), ResourceStrings.GetContext());
            }
        }

        public static string rs_PlusieursComptesServeur
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217733), ResourceStrings.GetContext());
            }
        }

        public static string rs_PlusieursComptesUtilisateur
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217702), ResourceStrings.GetContext());
            }
        }

        public static string rs_PlusieursDiffusionsSerontPlusValides
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217919), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// Despite the plural wording in the names around it, every getter here returns one string
        /// for one key and never a list or a count.
        /// </summary>
        public static string rs_PlusieursRapports
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217865), ResourceStrings.GetContext());
            }
        }

        public static string rs_PlusieursUtilisateursRetrouved
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217848), ResourceStrings.GetContext());
            }
        }

        public static string rs_PlusParametres
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217808), ResourceStrings.GetContext());
            }
        }

        public static string rs_PlusRecente
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217528), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The five rs_Podium properties each have a separate key. rs_PodiumSurChamp0 carries a
        /// digit in its name, but like the others it takes no argument.
        /// </summary>
        public static string rs_Podium
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217497), ResourceStrings.GetContext());
            }
        }

        public static string rs_PodiumBasDeListe
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217481), ResourceStrings.GetContext());
            }
        }

        public static string rs_PodiumEtTotauxModeleIncompatibles
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217463), ResourceStrings.GetContext());
            }
        }

        public static string rs_PodiumSurChamp0
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217422), ResourceStrings.GetContext());
            }
        }

        public static string rs_PodiumTeteListe
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217643), ResourceStrings.GetContext());
            }
        }

        public static string rs_Point
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217620), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Points sorts after the rs_PointDoitContenir… properties because 'pointd' precedes
        /// 'points'. These getters test no chart points; they return text only.
        /// </summary>
        public static string rs_PointDoitContenirChampSerieActifVisible
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217603), ResourceStrings.GetContext());
            }
        }

        public static string rs_PointDoitContenirIndicateurAbscisseActifVisible
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217556), ResourceStrings.GetContext());
            }
        }

        public static string rs_PointDoitContenirIndicateurOrdonneeActifVisible
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218265), ResourceStrings.GetContext());
            }
        }

        public static string rs_Points
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218210), ResourceStrings.GetContext());
            }
        }

        public static string rs_Police
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218194), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The digits 1 to 3 are part of the names. The three getters read three unrelated keys and
        /// do not join their results, so any combining is left to the caller.
        /// </summary>
        public static string rs_PolitiqueConfidentialite1
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218178), ResourceStrings.GetContext());
            }
        }

        public static string rs_PolitiqueConfidentialite2
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218405), ResourceStrings.GetContext());
            }
        }

        public static string rs_PolitiqueConfidentialite3
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218364), ResourceStrings.GetContext());
            }
        }

        public static string rs_Pologne
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218335), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Port, rs_PortIncorrect, rs_PortInvalide and rs_PortParenteseDefaut are four
        /// independent lookups. None of them parses or validates a port number.
        /// </summary>
        public static string rs_Port
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218320), ResourceStrings.GetContext());
            }
        }

        public static string rs_PortIncorrect
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218042), ResourceStrings.GetContext());
            }
        }

        public static string rs_PortInvalide
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218017), ResourceStrings.GetContext());
            }
        }

        public static string rs_PortParenteseDefaut
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217995), ResourceStrings.GetContext());
            }
        }

        public static string rs_Portugal
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217976), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// The getter does not prompt anyone. It only resolves text for its key, in the same
        /// three-call sequence as the other properties.
        /// </summary>
        public static string rs_PoserLaQuestion
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217958), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_Position is followed by eight longer rs_Position… names, ordered by the rest of each
        /// name: 'du' before 'legende', then 'nement', then 'segments', then 'tcd' and 'titre'.
        /// </summary>
        public static string rs_Position
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147217923), ResourceStrings.GetContext());
            }
        }

        public static string rs_PositionDuGraphique
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218161), ResourceStrings.GetContext());
            }
        }

        /// <summary>
        /// rs_PositionDuTitre and rs_PositionTitre are different properties with different keys.
        /// Swapping one for the other compiles but returns another entry.
        /// </summary>
        public static string rs_PositionDuTitre
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218142), ResourceStrings.GetContext());
            }
        }

        public static string rs_PositionLegende
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218107), ResourceStrings.GetContext());
            }
        }

        public static string rs_PositionnementAGauche
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218084), ResourceStrings.GetContext());
            }
        }

        public static string rs_PositionnementEnHaut
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218051), ResourceStrings.GetContext());
            }
        }

        public static string rs_PositionSegments
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218797), ResourceStrings.GetContext());
            }
        }

        public static string rs_PositionTcd
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218763), ResourceStrings.GetContext());
            }
        }

        public static string rs_PositionTitre
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2147218752), ResourceStrings.GetContext());
            }
        }
    }
}

#pragma warning restore CS1591
