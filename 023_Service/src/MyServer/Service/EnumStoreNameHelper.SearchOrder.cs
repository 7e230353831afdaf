/*
 * Gives the certificate store names to search, in a fixed order.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace MyServer.Service
{
    /// <summary>
    /// Helper <see cref="StoreName"/>
    /// </summary>
    public static partial class EnumStoreNameHelper
    {
        #region Propriétés

        /// <summary>
        /// Obtenir les stores name
        /// </summary>
        public static IEnumerable<StoreName> StoreNames
        {
            // An iterator: each enumeration restarts and yields My, then Root, then TrustedPeople.
            get
            {
                yield return StoreName.My;
                yield return StoreName.Root;
                yield return StoreName.TrustedPeople;
            }
        }

        #endregion
    }
}
