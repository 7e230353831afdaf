/*
 * Describes the authentication kinds for CData connections: a translated label for each one, and
 * which kinds are offered for an HTTP or an HTTPS web connection. It also gives two groupings, the
 * login/password kinds and the OAuth kinds that use a token.
 */
using MyCore.FW.Helper;

using MyDatabase.Interface.MyEnum;

using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static partial class EnumTypeAuthentificationCDataHelper
{
    public static string GetLibelle(this EnumTypeAuthentificationCData typeAuthentification)
    {
        switch (typeAuthentification)
        {
            case EnumTypeAuthentificationCData.ClientCredentials:
                return Traduction.rs_OAuth20ClientCredentials;

            case EnumTypeAuthentificationCData.OAuth20:
                return Traduction.rs_OAuth20AuthorizationCode;

            case EnumTypeAuthentificationCData.Ntlm:
                return Traduction.rs_AuthNTLM;

            case EnumTypeAuthentificationCData.BasicAuth:
                return Traduction.rs_BasicAuth;

            case EnumTypeAuthentificationCData.Digest:
                return Traduction.rs_AuthDigest;
            
            case EnumTypeAuthentificationCData.OAuth20ConnectCloud:
                return Traduction.rs_OAuth20ConnectCloud;

            case EnumTypeAuthentificationCData.Aucun:
                return Traduction.rs_Aucun;

            default:
                throw new ArgumentOutOfRangeException(nameof(typeAuthentification));
        }
    }

    /// <summary>
    /// Checks the value against BasicAuth, Digest and Ntlm through IsIn; ClientCredentials and the
    /// OAuth kinds are not in this group.
    /// </summary>
    public static bool IsLoginMotDePasse(this EnumTypeAuthentificationCData typeAuthentification)
        => typeAuthentification.IsIn(EnumTypeAuthentificationCData.BasicAuth, EnumTypeAuthentificationCData.Digest,
            EnumTypeAuthentificationCData.Ntlm);

    public static IEnumerable<EnumTypeAuthentificationCData>
        ToTypesAuthentificationCData(this EnumConnexion enumConnexion)
    {
        // Any connection other than the two web kinds yields an empty sequence rather than
        // throwing. HTTP offers four kinds, starting with BasicAuth. HTTPS offers five, starting
        // with OAuth20, adding OAuth20ConnectCloud and ApiKey and leaving out Ntlm and Digest. The
        // kinds are offered in the order they are yielded.
        switch (enumConnexion)
        {
            case EnumConnexion.ConnexionWebHttp:
                yield return EnumTypeAuthentificationCData.BasicAuth;
                yield return EnumTypeAuthentificationCData.Ntlm;
                yield return EnumTypeAuthentificationCData.Digest;
                yield return EnumTypeAuthentificationCData.ClientCredentials;
                break;

            case EnumConnexion.ConnexionWebHttps:
                yield return EnumTypeAuthentificationCData.OAuth20;
                yield return EnumTypeAuthentificationCData.ClientCredentials;
                yield return EnumTypeAuthentificationCData.BasicAuth;
                yield return EnumTypeAuthentificationCData.OAuth20ConnectCloud;
                yield return EnumTypeAuthentificationCData.ApiKey;

                break;
        }
    }

    /// <summary>
    /// Covers OAuth20 and OAuth20ConnectCloud only; ClientCredentials is not included.
    /// </summary>
    public static bool IsOAuthAvecToken(this EnumTypeAuthentificationCData typeAuthentification)
        => typeAuthentification.IsIn(EnumTypeAuthentificationCData.OAuth20, EnumTypeAuthentificationCData.OAuth20ConnectCloud);
}
