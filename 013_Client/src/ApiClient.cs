/*
 * Fetches the detail record for one product and version over HTTP and maps it into the domain
 * `DetailExtension`, wrapped in `RetourAvecErreur`. `GetDetailExtensionAsync` builds a relative
 * path, so the named client's base address, set when the module registers it, decides the host. A
 * non-success status becomes an error result carrying a message, and a thrown exception becomes an
 * error result carrying that exception. `DetailExtensionEntity` is the JSON shape read from the
 * response, and only its `Type` and `InitProgrammation` reach the result.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading;
using System.Threading.Tasks;
using MyException.FW.Classe;
using Extension.Domain.Abstraction;
using Extension.Domain.Commun;

internal sealed class DetailExtensionProvider(IHttpClientFactory httpClientFactory) : IDetailExtensionProvider
{
    /// <summary>
    /// The named client is taken once per provider instance, and the provider is registered as
    /// transient, so each resolution asks the factory for a new client.
    /// </summary>
    private readonly HttpClient _httpClient = httpClientFactory.CreateClient(nameof(Extension));

    public async Task<RetourAvecErreur<DetailExtension>> GetDetailExtensionAsync(
        string product,
        string version,
        CancellationToken cancellationToken)
    {
        // Product and version are inserted as given, so "abc" and "1.2" give "api/detail/abc/1.2",
        // resolved against the client's base address.
        var EndPointApi = $"api/detail/{product}/{version}";
        try
        {
            var response = await _httpClient.GetAsync(EndPointApi, cancellationToken);
            if (!response.IsSuccessStatusCode)
            {
                // A non-2xx status throws nothing and returns a null value with a message naming
                // the product and version.
                return RetourAvecErreurHelper.CreateAvecErreur<DetailExtension>(null, $"Failed to retrieve details for {product}/{version}");
            }
            var detailExtension = await response.Content.ReadFromJsonAsync<DetailExtensionEntity>(cancellationToken);
            return new DetailExtension(detailExtension.Type, detailExtension.InitProgrammation);
        }
        catch (Exception ex)
        {
            // This also catches cancellation, so a cancelled call returns an error result instead
            // of throwing.
            return new RetourAvecErreur<DetailExtension>(ex, true);
        }
    }
}

internal sealed class DetailExtensionEntity
{
    /// <summary>
    /// JSON deserialization uses this parameterless constructor, so any field absent from the
    /// response keeps its empty-string default.
    /// </summary>
    public DetailExtensionEntity()
    {
        PartitionKey = string.Empty;
        RowKey = string.Empty;
        Timestamp = DateTimeOffset.Now;
        ETag = Azure.ETag.All;
        ProductKey = string.Empty;
        Version = string.Empty;
        Type = string.Empty;
        InitProgrammation = string.Empty;
    }

    public DetailExtensionEntity(string PartitionKey, string RowKey, DateTimeOffset? Timestamp, Azure.ETag ETag, string ProductKey, string Version, string Type, string InitProgrammation)
    {
        this.PartitionKey = PartitionKey;
        this.RowKey = RowKey;
        this.Timestamp = Timestamp;
        this.ETag = ETag;

        this.ProductKey = ProductKey;
        this.Version = Version;
        this.Type = Type;
        this.InitProgrammation = InitProgrammation;
    }

    public string PartitionKey { get; set; }
    public string RowKey { get; set; }
    public DateTimeOffset? Timestamp { get; set; }
    public Azure.ETag ETag { get; set; }

    public string ProductKey { get; set; }
    public string Version { get; set; }
    public string Type { get; set; }
    public string InitProgrammation { get; set; }
}
