/*
 * Converts between account records (InfoCompte) and their transfer forms InfoCompteDTO and
 * CompteDTO. In the DTOs the identity-provider configuration is a single polymorphic object.
 * IntegrerConfigurationIdentityProvider flattens it into separate InfoCompte fields by dispatching
 * on its type to one Ajouter method per provider. Each Ajouter method fills its own provider's
 * fields and empties the string fields of the other providers, so switching an account to another
 * provider does not keep the old credentials.
 */
using MyIdentity.BI.DTO;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyKernel.BI.BI.Classe;
using System;

namespace MyKernel.BI.Helper
{
    public static class InfoCompteHelper
    {
        /// <summary>
        /// The plain fields are copied directly. The provider fields need a separate step because
        /// the DTO holds them as one configuration object.
        /// </summary>
        public static InfoCompte ToCompte(this InfoCompteDTO dto)
        {
            var infoCompte = new InfoCompte
            {
                Id = dto.Id,
                Nom = dto.Nom,
                CleLicence = dto.CleLicence,
                Edition = dto.Edition,
                IsSynchroAuto = dto.IsSynchroAuto
            };
            infoCompte.IntegrerConfigurationIdentityProvider(dto.ConfigurationIdentityProvider);
            return infoCompte;
        }

        /// <summary>
        /// Trasnforme l'objet en InfoCompteDTO
        /// </summary>
        public static InfoCompteDTO ToInfoCompteDTO(this InfoCompte compte)
        {
            // The provider fields go back into a single configuration object through
            // GetConfigurationIdentityProvider on the account.
            var dto = new InfoCompteDTO(compte.Nom,
                                        compte.Id,
                                        compte.CleLicence,
                                        compte.Edition,
                                        compte.GetConfigurationIdentityProvider(),
                                        compte.IsSynchroAuto);

            return dto;
        }

        /// <summary>
        /// Transforme un CompteDTO en InfoCompteDTO
        /// </summary>
        public static InfoCompteDTO ToInfoCompteDTO(this CompteDTO dto)
        {
            // CompteDTO names the account NomCompte, and its configuration object is handed
            // straight to the new DTO without passing through InfoCompte.
            var infoDto = new InfoCompteDTO(
                  dto.NomCompte
                , dto.Id
                , dto.CleLicence
                , dto.Edition
                , dto.ConfigurationIdentityProvider
                , dto.IsSynchroAuto
            );
            return infoDto;
        }

        /// <summary>
        /// Transforme un CompteDTO en infoCompte
        /// </summary>
        public static InfoCompte ToInfoCompte(this CompteDTO dto)
        {
            // Same mapping as ToCompte, except that the name is read from NomCompte.
            var infoCompte = new InfoCompte
            {
                Id = dto.Id,
                Nom = dto.NomCompte,
                CleLicence = dto.CleLicence,
                Edition = dto.Edition,
                IsSynchroAuto = dto.IsSynchroAuto
            };
            infoCompte.IntegrerConfigurationIdentityProvider(dto.ConfigurationIdentityProvider);
            return infoCompte;
        }

        /// <summary>
        /// Dispatches on the runtime type. A null configuration, or any type not listed, matches no
        /// branch and leaves the account's provider fields as they were.
        /// </summary>
        public static void IntegrerConfigurationIdentityProvider(this InfoCompte infoCompte, IConfigurationIdentityProvider configurationIdentityProvider)
        {
            // Active Directory
            if (configurationIdentityProvider is ConfigurationIdPActiveDirectory configAD)
            {
                AjouterConfigurationIdPActiveDirectory(infoCompte, configAD);
            }
            // Azure Active Directory
            else if (configurationIdentityProvider is ConfigurationAzureActiveDirectory configAAD)
            {
                AjouterConfigurationAzureActiveDirectory(infoCompte, configAAD);
            }
            else if (configurationIdentityProvider is ConfigurationAzureB2C azureB2C)
            {
                AjouterConfigurationAzureB2C(infoCompte, azureB2C);
            }
            else if (configurationIdentityProvider is ConfigurationIdentityProviderAucun configAucun)
            {
                AjouterConfigurationIdentityProviderAucun(infoCompte, configAucun);
            }
        }

        /// <summary>
        /// Active Directory: copies the domain, identifier, password and first-level flag, and
        /// empties the tenant, client, domain-name and policy fields.
        /// </summary>
        private static void AjouterConfigurationIdPActiveDirectory(this InfoCompte infoCompte, ConfigurationIdPActiveDirectory configuration)
        {
            infoCompte.IdentityProviderType = configuration.Type;
            infoCompte.DomaineActiveDirectory = configuration.Domaine;
            infoCompte.IdentifiantActiveDirectory = configuration.Identifiant;
            infoCompte.MotDePasseActiveDirectory = configuration.MotDePasse;
            infoCompte.IsOnlyFirstLevelActiveDirectory = configuration.IsOnlyFirstLevel;

            infoCompte.TenantName = string.Empty;
            infoCompte.TenantId = string.Empty;
            infoCompte.ClientId = string.Empty;
            infoCompte.ClientSecret = string.Empty;
            infoCompte.DomainName = string.Empty;

            infoCompte.LoginPolicy = string.Empty;
            infoCompte.RopcPolicy = string.Empty;
        }

        /// <summary>
        /// Azure Active Directory: copies the tenant and client credentials. DomainName and the two
        /// policies, which only the B2C branch fills, are emptied along with the Active Directory
        /// strings.
        /// </summary>
        private static void AjouterConfigurationAzureActiveDirectory(this InfoCompte infoCompte, ConfigurationAzureActiveDirectory configuration)
        {
            infoCompte.IdentityProviderType = configuration.Type;
            infoCompte.TenantName = configuration.TenantName;
            infoCompte.TenantId = configuration.TenantId;
            infoCompte.ClientId = configuration.ClientId;
            infoCompte.ClientSecret = configuration.ClientSecret;
            
            infoCompte.DomainName = string.Empty;

            infoCompte.LoginPolicy = string.Empty;
            infoCompte.RopcPolicy = string.Empty;

            infoCompte.DomaineActiveDirectory = string.Empty;
            infoCompte.IdentifiantActiveDirectory = string.Empty;
            infoCompte.MotDePasseActiveDirectory = string.Empty;
        }

        /// <summary>
        /// Azure B2C uses the same tenant and client fields as Azure Active Directory and adds the
        /// domain name and the login and ROPC policies. The Active Directory fields are reset,
        /// including the first-level flag.
        /// </summary>
        private static void AjouterConfigurationAzureB2C(this InfoCompte infoCompte, ConfigurationAzureB2C configuration)
        {
            infoCompte.IdentityProviderType = configuration.Type;
            infoCompte.TenantName = configuration.TenantName;
            infoCompte.TenantId = configuration.TenantId;
            infoCompte.ClientId = configuration.ClientId;
            infoCompte.ClientSecret = configuration.ClientSecret;
            infoCompte.DomainName = configuration.DomainName;
            infoCompte.LoginPolicy = configuration.LoginPolicy;
            infoCompte.RopcPolicy = configuration.RopcPolicy;

            infoCompte.DomaineActiveDirectory = string.Empty;
            infoCompte.IdentifiantActiveDirectory = string.Empty;
            infoCompte.MotDePasseActiveDirectory = string.Empty;
            infoCompte.IsOnlyFirstLevelActiveDirectory = false;
        }

        /// <summary>
        /// No provider: only the type is kept, the other provider fields are emptied and the
        /// first-level flag is set to false.
        /// </summary>
        private static void AjouterConfigurationIdentityProviderAucun(this InfoCompte infoCompte, ConfigurationIdentityProviderAucun configuration)
        {
            infoCompte.IdentityProviderType = configuration.Type;
            infoCompte.TenantName = string.Empty;
            infoCompte.TenantId = string.Empty;
            infoCompte.ClientId = string.Empty;
            infoCompte.ClientSecret = string.Empty;
            
            infoCompte.DomainName = string.Empty;
            infoCompte.LoginPolicy = string.Empty;
            infoCompte.RopcPolicy = string.Empty;

            infoCompte.DomaineActiveDirectory = string.Empty;
            infoCompte.IdentifiantActiveDirectory = string.Empty;
            infoCompte.MotDePasseActiveDirectory = string.Empty;
            infoCompte.IsOnlyFirstLevelActiveDirectory = false;
        }
    }
}
