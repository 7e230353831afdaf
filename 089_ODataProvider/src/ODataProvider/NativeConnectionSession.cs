using System;

namespace ODataProvider
{
    /// <summary>
    /// The driver session behind an ADO.NET connection (AdoConnection.ProviderConnection): the
    /// OData connection of the engine, named by the edition it runs as, that takes the ADO.NET
    /// connection's properties before it opens.
    /// </summary>
    internal partial class NativeConnectionSession : ODataConnection2
    {
        public NativeConnectionSession(string edition) : base(edition)
        {
        }

        /// <summary>Sets each property of the ADO.NET connection (name, value) on the session.</summary>
        public void ApplyProperties(ArgumentList properties)
        {
            KeyEnumerator names = properties.v();
            while (names.OUI())
            {
                object name = names.OUL();
                SetConnectionPropertyValue(Convert.ToString(name), properties.N(name));
            }
        }
    }
}
