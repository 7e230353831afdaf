/* Begin Namespace */
namespace SqlFunctions
{
    /// <summary>
    /// Provider error in the "Internal" category; paged reads absorb it unless ThrowsKeyNotFound is
    /// true.
    /// </summary>
    internal class InternalException : ProviderException
    {
        public InternalException(string ctag)
            : base("Internal", ctag)
        {
        }
    }
}
