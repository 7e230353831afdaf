using System;
using System.Collections.Generic;

namespace MyIdentityProvider.Abstraction.MyEnum
{
    /// <summary>
    /// Stored and compared as its underlying int, so the member order fixes each value: Aucun is 0,
    /// ActiveDirectory 1, AzureActiveDirectory 2, AzureB2C 3. Inserting or reordering members
    /// shifts these numbers.
    /// </summary>
    public enum EnumIdentityProviderType
    {
        /// <summary>
        /// Aucun Fournisseur d'identité
        /// </summary>
        Aucun,

        /// <summary>
        /// AD ou Samba AD
        /// </summary>
        ActiveDirectory,

        /// <summary>
        /// Azure AD
        /// </summary>
        AzureActiveDirectory,

        /// <summary>
        /// AzureB2C
        /// </summary>
        AzureB2C,
        // kernel-k-bi: named by MyKernel.BI (063) InfoCompte, appended
        LDAP
    }

    /// <summary>
    /// Lists the provider types and maps each one to its translated display label.
    /// </summary>
    public static partial class EnumIdentityProviderTypeHelper
    {
        /// <summary>
        /// Obtenir tous les types
        /// </summary>
        public static IEnumerable<EnumIdentityProviderType> GetTypes()
        {
            // The yield order is the order callers receive, so Aucun always comes first. A new
            // enum member must also be added here, or it will never appear in this list.
            yield return EnumIdentityProviderType.Aucun;
            yield return EnumIdentityProviderType.ActiveDirectory;
            yield return EnumIdentityProviderType.AzureActiveDirectory;
            yield return EnumIdentityProviderType.AzureB2C;
        }

        /// <summary>
        /// Obtenir le libellé du type
        /// </summary>
        /// <param name="type">Le type</param>
        /// <returns>Le libellé</returns>
        public static string GetLibelle(this EnumIdentityProviderType type)
        {
            // Every member needs its own case, because any value without one, including an int
            // cast to the enum, throws instead of returning an empty label.
            switch (type)
            {
                case EnumIdentityProviderType.Aucun:
                    return MyTranslation.FW.Traduction.rs_Aucun;
                case EnumIdentityProviderType.ActiveDirectory:
                    return MyTranslation.FW.Traduction.rs_ActiveDirectory;
                case EnumIdentityProviderType.AzureActiveDirectory:
                    return MyTranslation.FW.Traduction.rs_AzureActiveDirectory;
                case EnumIdentityProviderType.AzureB2C:
                    return MyTranslation.FW.Traduction.rs_AzureB2C;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}
