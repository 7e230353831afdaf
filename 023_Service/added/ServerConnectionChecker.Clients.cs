using System;
using System.Net.Http;

/// <summary>
/// The connection checker's HTTP clients, each on the address that the server's settings give for the Center, the API
/// or the sign-in server.
/// </summary>
internal static partial class ServerConnectionChecker
{
    public static bool IsSet(string adresse) => !string.IsNullOrWhiteSpace(adresse);

    private static bool CheckAdresseServeurAPI(string adresse) =>
        Uri.TryCreate(adresse, UriKind.Absolute, out Uri? uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

    private static string GetUrlServeurAuthentification(string adresse) => adresse.TrimEnd('/');

    private static HttpClient GetHttpClientCenter(string adresse) => new HttpClient { BaseAddress = new Uri(adresse.TrimEnd('/') + "/") };

    private static HttpClient GetHttpClientApi(string adresse) => GetHttpClientCenter(adresse);

    private static HttpClient GetHttpClientAuthentification(string adresse) => GetHttpClientCenter(adresse);
}
