/*
 * Turns the settings of three identity provider kinds (AzureAD, LDAP and AzureB2C) into sequences
 * of ParametreIdentityProviderEF key/value entries, one entry per filled setting. Every Convert
 * overload is an iterator, so nothing is read from its input until the caller enumerates the
 * result. Each enumeration builds new entry objects. A setting that is null, empty or only
 * whitespace is left out rather than stored with an empty value, so a result holds from zero
 * entries up to one per setting. Keys come from constants on the matching AuthentificationResult
 * class, and entries appear in the order of the checks.
 */
using MyException.Configuration;
using MyIdentity.BI.ObjetInterne;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Service.Abstraction;
using MyIdentityProvider.Abstraction;
using MyIdentityProvider.Service.Abstraction;
using System.Collections.Generic;

namespace MyIdentity.Server.Helper
{
    /// <summary>
    /// Class contenant les functions utilisant EF résolvant les mapping entre les plugin et BI EF type MyIdentityProvider
    /// </summary>
    public static class IdentityProviderEFHelper
    {
        //////////
        /// MyIdentityProvider_AzureAD
        /////////

        /// <summary>
        /// mapping de la class AuthentificationResultAzureAD en  <see cref="ParametreIdentityProviderEF"/>
        /// </summary>
        public static IEnumerable<ParametreIdentityProviderEF> Convert(AuthentificationResultAzureAD autificationResult)
        {
            // Because execution is deferred, a null autificationResult raises
            // NullReferenceException at the first MoveNext here, not when Convert is called. The
            // value is passed through untrimmed, so " x " is kept with its spaces.
            if (!string.IsNullOrWhiteSpace(autificationResult.TenantName))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultAzureAD.TENANT_NAME_KEY, Value = autificationResult.TenantName };

            if (!string.IsNullOrWhiteSpace(autificationResult.TenantId))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultAzureAD.TENANT_ID_KEY, Value = autificationResult.TenantId };

            if (!string.IsNullOrWhiteSpace(autificationResult.ClientId))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultAzureAD.CLIENT_ID_KEY, Value = autificationResult.ClientId };

            // At most four entries come out. For example, if only TenantId and ClientSecret are
            // filled, the result is two entries in that order.
            if (!string.IsNullOrWhiteSpace(autificationResult.ClientSecret))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultAzureAD.CLIENT_SECRET_KEY, Value = autificationResult.ClientSecret };
        }

        /// <summary>
        /// mapping des informations de connexion LDAP en  <see cref="ParametreIdentityProviderEF"/>
        /// </summary>
        public static IEnumerable<ParametreIdentityProviderEF> Convert(string domaine, string identifiant, string motDePasse)
        {
            // This overload uses the same LDAP keys as the AuthentificationResultLDAP overload, so
            // loose strings and the object give matching entries. For example, ("corp", "  ",
            // "pw") yields DOMAINE_KEY=corp, then MOT_DE_PASSE_KEY=pw, and the whitespace
            // identifiant is dropped.
            if (!string.IsNullOrWhiteSpace(domaine))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultLDAP.DOMAINE_KEY, Value = domaine };

            if (!string.IsNullOrWhiteSpace(identifiant))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultLDAP.IDENTIFIANT_KEY, Value = identifiant };

            // If all three strings are blank, the result is an empty sequence, not null.
            if (!string.IsNullOrWhiteSpace(motDePasse))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultLDAP.MOT_DE_PASSE_KEY, Value = motDePasse };
        }

        //////////
        /// MyIdentityProvider_LDAP
        /////////

        /// <summary>
        /// mapping de la class AuthentificationResultLDAP en  <see cref="ParametreIdentityProviderEF"/>
        /// </summary>
        public static IEnumerable<ParametreIdentityProviderEF> Convert(AuthentificationResultLDAP autificationResult)
        {
            // A null argument behaves as in the AzureAD overload: the property read fails only
            // once enumeration starts.
            if (!string.IsNullOrWhiteSpace(autificationResult.Domaine))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultLDAP.DOMAINE_KEY, Value = autificationResult.Domaine };

            if (!string.IsNullOrWhiteSpace(autificationResult.Identifiant))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultLDAP.IDENTIFIANT_KEY, Value = autificationResult.Identifiant };

            if (!string.IsNullOrWhiteSpace(autificationResult.MotDePasse))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultLDAP.MOT_DE_PASSE_KEY, Value = autificationResult.MotDePasse };
        }



        //////////
        /// MyIdentityProvider_AzureB2C
        /////////

        /// <summary>
        /// mapping de la class AuthentificationResultB2C en  <see cref="ParametreIdentityProviderEF"/>
        /// </summary>
        public static IEnumerable<ParametreIdentityProviderEF> Convert(AuthentificationResultB2C autificationResult)
        {
            // B2C adds the domain and the two policy names to the AzureAD-like fields, giving at
            // most seven entries.
            if (!string.IsNullOrWhiteSpace(autificationResult.DomainName))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultB2C.DOMAINE_KEY, Value = autificationResult.DomainName };

            if (!string.IsNullOrWhiteSpace(autificationResult.TenantName))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultB2C.TENANT_NAME, Value = autificationResult.TenantName };

            if (!string.IsNullOrWhiteSpace(autificationResult.TenantId))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultB2C.TENANT_ID_KEY, Value = autificationResult.TenantId };

            if (!string.IsNullOrWhiteSpace(autificationResult.ClientId))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultB2C.CLIENT_ID_KEY, Value = autificationResult.ClientId };

            if (!string.IsNullOrWhiteSpace(autificationResult.ClientSecret))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultB2C.CLIENT_SECRET_KEY, Value = autificationResult.ClientSecret };

            // LoginPolicy is stored under POLICY_NAME_KEY, so code that reads the stored
            // parameters must look it up by that key, not by the property name.
            if (!string.IsNullOrWhiteSpace(autificationResult.LoginPolicy))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultB2C.POLICY_NAME_KEY, Value = autificationResult.LoginPolicy };

            // RopcPolicy is optional like the other settings. When it is blank, the sequence ends
            // after the earlier entries.
            if (!string.IsNullOrWhiteSpace(autificationResult.RopcPolicy))
                yield return new ParametreIdentityProviderEF { Key = AuthentificationResultB2C.ROPC_POLICY_KEY, Value = autificationResult.RopcPolicy };
             
        }
    }
}
