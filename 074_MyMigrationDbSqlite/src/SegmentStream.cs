/// <summary>
/// CipherSettings that keeps another settings object plus its own copy of a byte range. Null
/// settings or data throw ArgumentNullException, the two-argument form copies the whole array, and
/// Array.Copy throws if offset and length fall outside data.
/// </summary>
internal sealed class SegmentStream : CipherSettings {
    private readonly CipherSettings parameters;
    private readonly byte[] segment;
    public SegmentStream(CipherSettings parameters, byte[] data)
      : this(parameters, data, 0, data.Length) {
    }

    public SegmentStream(CipherSettings parameters, byte[] data, int offset, int length) {
        if (parameters == null) {
          throw new System.ArgumentNullException(ResourceStrings.agc(1156371761));
        }
        if (data == null) {
          throw new System.ArgumentNullException(ResourceStrings.agc(1156368776));
        }
        this.parameters = parameters;
        this.segment = new byte[length];
        System.Array.Copy((System.Array) data, offset, (System.Array) this.segment, 0, length);
    }
}
