/// <summary>
/// Holds one shared zero-length array per element type T, reused instead of allocating a new one
/// each time.
/// </summary>
internal static class EmptyArrayCache<T>
{
    public static readonly T[] Empty = new T[0];
}
