/// <summary>
/// The other half of TransformStream: the wrapped stream, and the byte transform by absolute position, which is the
/// obfuscator's own resource key. It is in no part and is not rebuilt: the transform has its called signature only and
/// leaves each byte as it is (README, "Hidden strings").
/// </summary>
internal sealed partial class TransformStream
{
    private Stream GetStream() => _stream;

    private void SetStream(Stream stream) => _stream = stream;

    private static byte Transform(byte valeur, long position) => valeur;
}
