/// <summary>
/// Internal ServiceException subtype offering empty, message, and message-plus-inner-exception
/// constructors, each forwarding straight to the base.
/// </summary>
internal sealed class CacheException : ServiceException {
    public CacheException() {
    }

    public CacheException(string message)
      : base(message) {
    }

    public CacheException(string message, System.Exception innerException)
      : base(message, innerException) {
    }
}
