using Duende.IdentityServer.Models;
using MyIdentity.BI.Classe;
using ServerIdentity.Configurations;

/// <summary>
/// The clients that the server knows: the page preview, sent back to the client address of the settings, the embedded
/// dashboards' back end and the extension manager, by the ids that their constants give.
/// </summary>
internal sealed class ConfigurationClientExtended
{
    public IReadOnlyList<Client> Configure(ConfigurationIdentityServer configuration)
    {
        string urlClient = configuration.UrlClient;
        return
        [
            new Client
            {
                ClientId = ConstantesApercu.CLIENT_ID,
                ClientName = ConstantesApercu.CLIENT_ID,
                RedirectUris = { urlClient },
                PostLogoutRedirectUris = { urlClient },
            },
            new Client { ClientId = ConstantesEmbedded.GetClientIdBe(), ClientName = ConstantesEmbedded.EMBEDDED_SCOPE },
            new Client { ClientId = ConstantesExtension.EXTENSION_MANAGER, ClientName = ConstantesExtension.EXTENSION_MANAGER },
        ];
    }
}
