/// <summary>
/// Resets the wrapped <see cref="IDigestTransform"/> when disposed.
/// </summary>
internal sealed class ConnectionReleaser : BlockTransform
{
    /// <summary>
    /// The wrapped <see cref="IDigestTransform"/> instance.
    /// </summary>
    private readonly IDigestTransform transform;

    public ConnectionReleaser(IDigestTransform owner) => transform = owner;

    /// <summary>
    /// Disposing does not release the wrapped transform; it only resets it, so the owner can keep
    /// using it.
    /// </summary>
    public override void Dispose() => transform.Reset();
}
