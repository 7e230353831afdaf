/*
 * Chooses which EnumTypeAuthentificationCData values are offered for a given EnumConnexion type.
 * ODATA and REST share the same ordered list except that only ODATA includes ClientCredentials,
 * REST_OAUTH2_CLOUD allows only OAuth20ConnectCloud, and any other connection type yields an empty
 * sequence rather than throwing.
 */
using MyDatabase.Interface.MyEnum;
using System.Collections.Generic;

namespace MyKernel.BI.BI.MyEnum
{
    public static partial class EnumTypeAuthentificationCDataHelper
    {
        public static IEnumerable<EnumTypeAuthentificationCData> EnumerateAll(EnumConnexion TypeConnexion)
        {
            
            switch (TypeConnexion)
            {
                case EnumConnexion.ODATA:
                    yield return EnumTypeAuthentificationCData.Aucun;
                    yield return EnumTypeAuthentificationCData.Ntlm;
                    yield return EnumTypeAuthentificationCData.OAuth20;
                    // ClientCredentials sits between OAuth20 and BasicAuth, so the ODATA list has
                    // six entries against five for REST.
                    yield return EnumTypeAuthentificationCData.ClientCredentials;
                    yield return EnumTypeAuthentificationCData.BasicAuth;
                    yield return EnumTypeAuthentificationCData.Digest;
                    break;
                case EnumConnexion.REST:
                    yield return EnumTypeAuthentificationCData.Aucun;
                    yield return EnumTypeAuthentificationCData.Ntlm;
                    yield return EnumTypeAuthentificationCData.OAuth20;
                    yield return EnumTypeAuthentificationCData.BasicAuth;
                    yield return EnumTypeAuthentificationCData.Digest;
                    break;
                case EnumConnexion.REST_OAUTH2_CLOUD:
                    yield return EnumTypeAuthentificationCData.OAuth20ConnectCloud;
                    break;
                // Unlike EnumOptionByProduit, an unhandled value ends enumeration silently here,
                // so callers receive an empty list.
                default:
                    break;
            }
        }
    }
}
