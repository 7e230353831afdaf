namespace ODataProvider {
    // Copies of small interfaces that src/ODataProvider/System.Data.EvdeFen.OData.2.cs declares. That file is
    // still out of the build (it names the connection knot), so these copies of its lines compile instead;
    // they go when that file builds.

    /// <summary>The message translator of ErrorBuilder/ErrorMessages.</summary>
    internal interface IStringResolver
    {
        string ResolveString(string name, string defaultValue);
    }

    /// <summary>Where a decoder writes the characters it decodes (Redactor's StreamingDecoder).</summary>
    internal interface ICharWriter
    {
        void WriteChars(char[] buffer, int offset, int count);
    }
}
