/*
 * Authentication kinds, numbered implicitly from Aucun at 0, so ApiKey comes last with the value
 * 7.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumTypeAuthentificationCData
    {
        Aucun,
        Ntlm,
        OAuth20,
        ClientCredentials,
        BasicAuth,
        Digest,
        OAuth20ConnectCloud,
        // named by EnumTypeAuthentificationCDataHelper, appended
        ApiKey
    }
}
