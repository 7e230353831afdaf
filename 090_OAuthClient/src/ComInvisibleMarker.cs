namespace OAuthClient
{
    using System.Data.Common;

    /// <summary>
    /// Keeps this type hidden from COM callers even if the assembly is marked COM-visible.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    class ComInvisibleMarker
    {
        ///<summary>
        /// Creates a new ComInvisibleMarker
        ///</summary>
        public ComInvisibleMarker()
        {
        }
    }
}
