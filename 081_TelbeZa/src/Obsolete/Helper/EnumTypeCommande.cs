/*
 * Lists the kinds of command the CLI can run, grouped as information commands, licence and project
 * imports and exports, user management, account and project creation, service launch and web
 * server setup.
 */
namespace TelbeZa.Obsolete.Helper
{
    /// <summary>
    /// Commande à executer
    /// </summary>
    internal enum EnumTypeCommande
    {
        /// <summary>
        /// Values follow declaration order from zero, so inserting a member shifts every later
        /// value.
        /// </summary>
        HelpCommandeLine,
        VersionCommandeLine,
        InfoCommandeLine,
        AddprojectserverCommandeLine,

        ImportProjetLicenceUtilisateurs,
        ExportLicenseGroups,
        ExportLicenseUsers,
        ImportLicenseGroups,
        ImportLicenseUsers,
        ExportProjectUsers,
        ExportProjectGroupsUsers,
        ImportProjectUsers,
        ImportProjectGroupsUsers,
        ImportProjectAttributesUsers,
        ImportProjectAttributesGroups,
        ExportProjectAttributesUsers,
        ExportProjectAttributesGroups,

        AddProjectUser,
        AddLicenseUser,
        ModifyLicenseUser,
        RemoveLicenseUser,
        RefreshConnectionsTokens,
        VerifyObsolescence,

        CreateAccount,
        CreateProject,
        ConfigureDatawarehouse,

        LaunchService,

        ConfigureWebServers
    }
}
