// Stand-in for the two outside servers of the Extensions API (009), for a run and its tests:
// - the identity server's token introspection (OAuth 2.0, RFC 7662), at SecrurityServerUrl: it issues opaque tokens to the
//   clients of its settings (POST /connect/token, client_credentials; every other form field of the request becomes a
//   claim of the token) and answers the introspection of the tokens it issued (POST /connect/introspect, by a client of
//   its settings), with the discovery document and the empty key set that the introspection handler reads first;
//   tokens live in memory;
// - the extension-detail API, at ConnectionStrings:ExtensionApi (013): GET api/detail/{product}/{version} answers the
//   detail of its settings ("Details": product key, version, type, first programmation), else 404; GET health/ready.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var clients = app.Configuration.GetSection("Clients").Get<Dictionary<string, string>>() ?? new();
var lifetime = TimeSpan.FromSeconds(app.Configuration.GetValue("TokenLifetimeSeconds", 3600));
var tokens = new ConcurrentDictionary<string, (DateTimeOffset Expiration, string ClientId, Dictionary<string, string> Claims)>();
string[] requestFields = ["grant_type", "client_id", "client_secret", "scope"];

// The client of a request: Basic header, else client_id/client_secret of the form; null when unknown or wrong secret.
string Client(HttpRequest request, IFormCollection form)
{
    string id = form["client_id"], secret = form["client_secret"];
    var header = request.Headers.Authorization.ToString();
    if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
    {
        var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header[6..])).Split(':', 2);
        (id, secret) = (Uri.UnescapeDataString(pair[0]), pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : string.Empty);
    }
    return id != null && clients.TryGetValue(id, out var expected) && expected == secret ? id : null;
}

app.MapGet("/.well-known/openid-configuration", (HttpRequest request) =>
{
    var issuer = $"{request.Scheme}://{request.Host}";
    return Results.Json(new Dictionary<string, object>
    {
        ["issuer"] = issuer,
        ["token_endpoint"] = $"{issuer}/connect/token",
        ["introspection_endpoint"] = $"{issuer}/connect/introspect",
        ["jwks_uri"] = $"{issuer}/.well-known/jwks",
        ["grant_types_supported"] = new[] { "client_credentials" },
    });
});
app.MapGet("/.well-known/jwks", () => Results.Json(new { keys = Array.Empty<object>() }));

app.MapPost("/connect/token", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var client = Client(request, form);
    if (client == null)
        return Results.Json(new { error = "invalid_client" }, statusCode: StatusCodes.Status401Unauthorized);
    if (form["grant_type"] != "client_credentials")
        return Results.Json(new { error = "unsupported_grant_type" }, statusCode: StatusCodes.Status400BadRequest);

    var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
    var claims = form.Where(f => !requestFields.Contains(f.Key)).ToDictionary(f => f.Key, f => f.Value.ToString());
    tokens[token] = (DateTimeOffset.UtcNow + lifetime, client, claims);
    return Results.Json(new { access_token = token, token_type = "Bearer", expires_in = (int)lifetime.TotalSeconds, scope = form["scope"].ToString() });
});

app.MapPost("/connect/introspect", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    if (Client(request, form) == null)
        return Results.Json(new { error = "invalid_client" }, statusCode: StatusCodes.Status401Unauthorized);
    if (!tokens.TryGetValue(form["token"].ToString(), out var issued) || issued.Expiration <= DateTimeOffset.UtcNow)
        return Results.Json(new { active = false });

    var answer = new Dictionary<string, object>(issued.Claims.Select(c => KeyValuePair.Create(c.Key, (object)c.Value)))
    {
        ["active"] = true,
        ["client_id"] = issued.ClientId,
        ["token_type"] = "Bearer",
        ["exp"] = issued.Expiration.ToUnixTimeSeconds(),
    };
    return Results.Json(answer);
});

var details = app.Configuration.GetSection("Details").Get<List<Detail>>() ?? new();
app.MapGet("/api/detail/{product}/{version}", (string product, string version)
    => details.FirstOrDefault(d => d.ProductKey == product && d.Version == version) is { } detail ? Results.Json(detail) : Results.NotFound());
app.MapGet("/health/ready", () => Results.Ok());

app.Run();

internal sealed record Detail(string ProductKey, string Version, string Type, string InitProgrammation);
