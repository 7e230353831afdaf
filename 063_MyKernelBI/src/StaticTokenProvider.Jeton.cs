using Microsoft.Kiota.Abstractions.Authentication;

/// <summary>
/// Les pièces du fournisseur de jeton fixe : le jeton gardé et
/// lu, et les hôtes admis (tous, faute de liste donnée).
/// </summary>
internal sealed partial class StaticTokenProvider
{
    public AllowedHostsValidator AllowedHostsValidator { get; } = new AllowedHostsValidator();

    private void SetToken(string accessToken) => token = accessToken;

    private string GetToken() => token;
}
