/*
 * Wraps an extension URL string. It converts implicitly from string and treats null or empty as
 * not configured.
 */
namespace Extension.Domain.ExtensionTalneria;

public sealed record TalneriaProprieteURL
{
    public TalneriaProprieteURL(string url) => Url = url;

    public string Url { get; }

    public bool IsConfigured => !string.IsNullOrEmpty(Url);

    public static implicit operator TalneriaProprieteURL(string url) => new(url);

    public void Deconstruct(out string url) => url = Url;
}
