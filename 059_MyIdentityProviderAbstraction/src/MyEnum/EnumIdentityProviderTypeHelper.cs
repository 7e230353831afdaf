/*
 * Yields four identity provider type values in a fixed order, starting with Aucun.
 */
using System.Collections.Generic;

namespace MyIdentityProvider.Abstraction.MyEnum
{
    public static partial class EnumIdentityProviderTypeHelper
    {
        /// <summary>
        /// Iterator method: nothing runs until the result is enumerated, and each new enumeration
        /// starts again from the first value.
        /// </summary>
        public static IEnumerable<EnumIdentityProviderType> ListEnum()
        {
            yield return EnumIdentityProviderType.Aucun;
            yield return EnumIdentityProviderType.ActiveDirectory;
            yield return EnumIdentityProviderType.AzureActiveDirectory;
            yield return EnumIdentityProviderType.AzureB2C;
        }
    }
}
