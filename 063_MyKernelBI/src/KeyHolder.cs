/// <summary>
/// Holds a static RsaKey built from exponent 65537 and an EntryCache.
/// </summary>
internal static class KeyHolder
{
   static readonly RsaKey _key = RsaKey.FromExponent(65537ul);
   static readonly EntryCache _cache = new();
}
