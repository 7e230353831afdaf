/*
 * Turns identity-provider settings into key/value records of type ParametreIdentityProviderEF.
 * Three configuration types (reached through the EntraParameters, ActiveDirectorParameters and
 * B2CParameters aliases) and a loose domain/identifier/password triple are each handled by a lazy
 * iterator. Each iterator checks fields in a fixed order and yields one record per field that is
 * not blank, so an all-blank input gives an empty sequence. Nothing runs until the caller
 * enumerates the result, and every enumeration builds new record objects. The directory-style
 * inputs reuse the ClientId, TenantId and ClientSecret keys for domain, identifier and password.
 */
using System.Collections.Generic;
using MyIdentity.Server.EntityFramework;
using System.Security.AccessControl;
using System.ServiceModel;
using MyIdentity.Server.Implementation;
using MyIdentityProvider.Service.Implementation;
using MyIdentityProvider.Service.Abstraction;
using MyTranslation.Traduction.Abstraction;
using MyIdentityProvider.Implementation;
using MyException.Error.Implementation;
using MyIdentityProviderSystem.Server.Helper;
using MyIdentity.EntityFramework.Helper;
using MyFile.Data.Export.Abstraction;
using MyPersistance.Implementation;
using MyException.Error.Containt;
using EntraParameters = MyIdentityProvider.Abstraction.Classe.ConfigurationAzureActiveDirectory;
using ActiveDirectorParameters = MyIdentityProvider.Abstraction.Classe.ConfigurationIdPActiveDirectory;
using B2CParameters = MyIdentityProvider.Abstraction.Classe.ConfigurationAzureB2C;

namespace MyIdentity.Server.Helper
{
    public static class IdentityProviderEFHelper
    {


        /// <summary>
        /// Extension over the EntraParameters alias that yields at most four records, in the order
        /// TenantName, TenantId, ClientId, ClientSecret. For example, if TenantId holds only spaces
        /// and the other three are filled, three records come out and TenantId is skipped. Because
        /// this is an iterator, a null param throws only when enumeration starts, not at the call.
        /// </summary>
        public static IEnumerable<ParametreIdentityProviderEF> GetParametreEF(this EntraParameters param)
        {
            // IsNullOrWhiteSpace rejects null, empty and whitespace-only strings. Accepted values
            // are stored as given, not trimmed, so " abc " keeps its spaces.
            if (!string.IsNullOrWhiteSpace(param.TenantName))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.TenantName,
                    Value = param.TenantName,
                };
            }
            if (!string.IsNullOrWhiteSpace(param.TenantId))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.TenantId,
                    Value = param.TenantId,
                };
            }
            if (!string.IsNullOrWhiteSpace(param.ClientId))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.ClientId,
                    Value = param.ClientId,
                };
            }
            if (!string.IsNullOrWhiteSpace(param.ClientSecret))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.ClientSecret,
                    Value = param.ClientSecret,
                };
            }

        }
        /// <summary>
        /// Plain static overload for callers holding loose strings instead of a configuration
        /// object. It stores domaine under ClientId, identifiant under TenantId and motDePasse
        /// under ClientSecret, the same mapping the ActiveDirectorParameters overload uses, but
        /// without its extra flag record. Null arguments are skipped, not rejected.
        /// </summary>
        public static IEnumerable<ParametreIdentityProviderEF> GetParametreEF(string domaine, string identifiant, string motDePasse)
        {
            if (!string.IsNullOrWhiteSpace(domaine))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.ClientId,
                    Value = domaine,
                };
            }
            if (!string.IsNullOrWhiteSpace(identifiant))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.TenantId,
                    Value = identifiant,
                };
            }
            if (!string.IsNullOrWhiteSpace(motDePasse))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.ClientSecret,
                    Value = motDePasse,
                };
            }

        }
        /// <summary>
        /// Uses the same three-key mapping as the string overload, in the order Domaine,
        /// Identifiant, MotDePasse, plus one optional record for IsOnlyFirstLevel, so it yields at
        /// most four records.
        /// </summary>
        public static IEnumerable<ParametreIdentityProviderEF> GetParametreEF(this ActiveDirectorParameters param)
        {
            if (!string.IsNullOrWhiteSpace(param.Domaine))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.ClientId,
                    Value = param.Domaine,
                };
            }
            if (!string.IsNullOrWhiteSpace(param.Identifiant))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.TenantId,
                    Value = param.Identifiant,
                };
            }
            if (!string.IsNullOrWhiteSpace(param.MotDePasse))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.ClientSecret,
                    Value = param.MotDePasse,
                };
            }
            // Only a true flag yields a record; a false flag produces nothing. The record goes
            // under TenantName, a key the three string fields above do not use in this overload,
            // so no key repeats. Its value is the EnumParameterKeys.False member.
            if (param.IsOnlyFirstLevel)
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.TenantName,
                    Value = EnumParameterKeys.False,
                };
            }

        }
        /// <summary>
        /// Extension over the B2CParameters alias that yields at most seven records, in the order
        /// TenantName, TenantId, ClientId, ClientSecret, DomainName, LoginPolicy, RopcPolicy. The
        /// first four use the same keys as the EntraParameters overload. For example, with only
        /// ClientId and RopcPolicy set, it yields two records: ClientId, then RopcPolicy.
        /// </summary>
        public static IEnumerable<ParametreIdentityProviderEF> GetParametreEF(this B2CParameters param)
        {
            if (!string.IsNullOrWhiteSpace(param.TenantName))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.TenantName,
                    Value = param.TenantName,
                };
            }
            if (!string.IsNullOrWhiteSpace(param.TenantId))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.TenantId,
                    Value = param.TenantId,
                };
            }
            if (!string.IsNullOrWhiteSpace(param.ClientId))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.ClientId,
                    Value = param.ClientId,
                };
            }
            if (!string.IsNullOrWhiteSpace(param.ClientSecret))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.ClientSecret,
                    Value = param.ClientSecret,
                };
            }
            if (!string.IsNullOrWhiteSpace(param.DomainName))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.DomainName,
                    Value = param.DomainName,
                };
            }

            // Each policy name gets its own key, so setting both LoginPolicy and RopcPolicy yields
            // two separate records.
            if (!string.IsNullOrWhiteSpace(param.LoginPolicy))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.LoginPolicy,
                    Value = param.LoginPolicy,
                };
            }
            if (!string.IsNullOrWhiteSpace(param.RopcPolicy))
            {
                yield return new ParametreIdentityProviderEF()
                {
                    Key = EnumParameterKeys.RopcPolicy,
                    Value = param.RopcPolicy,
                };
            }
        }


    }
}
