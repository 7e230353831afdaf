/*
 * Lists the certificate stores the server offers and gives each one a translated label, so the
 * stores from GetMagasins can be shown through GetLibelle.
 */
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace MyServer.Service
{
    public static partial class EnumStoreNameHelper
    {
        /// <summary>
        /// Callers get the stores in this order: TrustedPeople, Root, My.
        /// </summary>
        public static IEnumerable<StoreName> GetMagasins()
        {
            yield return StoreName.TrustedPeople;
            yield return StoreName.Root;
            yield return StoreName.My;
        }

        public static string GetLibelle(this StoreName donnee)
        {
            switch(donnee)
            {
                case StoreName.TrustedPeople:
                    return Traduction.rs_MagasinSSLTrustedPeople;

                case StoreName.Root:
                    return Traduction.rs_MagasinSSLRoot;

                case StoreName.My:
                    return Traduction.rs_MagasinSSLMy;

                default:
                    // Any store other than these three, such as CertificateAuthority, has no label
                    // and throws.
                    throw new ArgumentOutOfRangeException("donnee");
            }
        }
    }
}
