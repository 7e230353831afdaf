/*
 * Declares the create-account verb. Beyond the Report Server connection options it takes a
 * required license key and the settings of an identity provider. IdentityProviderType turns the
 * free-form provider text into an enum value. ConfigurationIdentityProvider then passes that
 * value, the Active Directory host and the Azure tenant and client fields to
 * FabriqueConfigurationIdentityProvider.Fabriquer on every read. Options for the provider not
 * chosen are still passed along, as nulls when omitted.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("create-account", HelpText = "Creer un nouveau compte sur le Report Server")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class CreerCompte : CommandeAvecGestionDuCompteBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.CreateAccount; }

        #region CommandLine.Parser
        [Option("license-key", Required = true, HelpText = "Licence key.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? LicenseKey { get; set; }


        [Option("identity-provider-type", HelpText = @"
            1 ou AD ou ActiveDirectory.  La gestion des utilisateurs se fera par Active Directory.
            2 ou AAD ou AzureAAD.        La gestion des utilisateurs se fera par Azure Active Directory.
            Si de fournisseur d'identité n'est spécifié alors La gestion des utilisateurs se fera par la base de la donnée." )]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? IdentityProviderTypeValue { get; set; }
        /// <summary>
        /// Maps the text without trimming: "1", "AD" or "activedirectory" give ActiveDirectory;
        /// "2", "AAD", "azureaad" or "AzureActiveDirectory" give AzureActiveDirectory; null, empty,
        /// "3" or " ad" give Aucun.
        /// </summary>
        internal MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType IdentityProviderType
        {
            get
            {
                // The digit checks use exact == comparison, while the names are compared ignoring
                // case. Because the literal is the receiver of Equals, a null value just fails
                // each test and falls through to Aucun.
                if (IdentityProviderTypeValue == "1" ||
                    "ad".Equals(IdentityProviderTypeValue, StringComparison.OrdinalIgnoreCase) ||
                    "ActiveDirectory".Equals(IdentityProviderTypeValue, StringComparison.OrdinalIgnoreCase))
                    return MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.ActiveDirectory;
                
                else if (IdentityProviderTypeValue == "2" ||
                    "aad".Equals(IdentityProviderTypeValue, StringComparison.OrdinalIgnoreCase) ||
                    "AzureAAD".Equals(IdentityProviderTypeValue, StringComparison.OrdinalIgnoreCase) ||
                    "AzureActiveDirectory".Equals(IdentityProviderTypeValue, StringComparison.OrdinalIgnoreCase))
                    return MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.AzureActiveDirectory;

                else 
                    return MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.Aucun;
            }
        }


        /// <summary>
        /// Passed to the factory whichever provider is chosen, including Azure or none.
        /// </summary>
        [Option("ad-host", Required = false, HelpText = "Nom du serveur Active Directory pour l'authentification.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? AdHost { get; set; }


        [Option("is-ad-auto-synchro", Required = false, HelpText = "Active Directory : Activer la synchronisation automatique.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? IsAdAutoSynchroValue { get; set; }
        /// <summary>
        /// Same rule as the other flags: only "true", ignoring case, enables automatic
        /// synchronisation.
        /// </summary>
        internal bool IsAdAutoSynchro { get => !string.IsNullOrEmpty(IsAdAutoSynchroValue) && IsAdAutoSynchroValue.Equals("true", StringComparison.OrdinalIgnoreCase); }


        /// <summary>
        /// The four aad- options are optional to the parser whichever provider is chosen; they go
        /// to the factory as given, null when omitted.
        /// </summary>
        [Option("aad-tenant-name", Required = false, HelpText = "Azure Active Directory : Nom de l'azure tenant.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? TenantName { get; set; }


        [Option("aad-tenant-id", Required = false, HelpText = "Azure Active Directory : Id de l'azure tenant.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? TenantId { get; set; }


        [Option("aad-client-id", Required = false, HelpText = "Azure Active Directory : Id de l'azure client.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? ClientId { get; set; }


        [Option("aad-client-secret", Required = false, HelpText = "Azure Active Directory : Azure client Secret")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? ClientSecret { get; set; }

        /// <summary>
        /// The identity provider the options describe (none, Active Directory on --ad-host, or Azure AD).
        /// </summary>
        internal MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider ConfigurationIdentityProvider =>
            MyIdentityProvider.Abstraction.Classe.FabriqueConfigurationIdentityProvider.Fabriquer(IdentityProviderType, AdHost, null, null, false, TenantName, TenantId, ClientId, ClientSecret, null, null, null);

        #endregion
    }
}
