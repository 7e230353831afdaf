namespace ODataProvider {
    /// <summary>The empty buffer that AmqpFrame and SftpSession (both out of the build) make before they fill it.</summary>
    internal partial class AmqpBuffer {
        internal AmqpBuffer() {
            Data = EmptyBytes.I;
        }
    }
}
