namespace ODataProvider {
    /// <summary>
    /// The message translator of ErrorBuilder/ErrorMessages, as src/ODataProvider/System.Data.EvdeFen.OData.2.cs
    /// declares it. That file is still out of the build (it names the connection knot), so this copy
    /// of its three lines compiles instead; it goes when that file builds.
    /// </summary>
    internal interface IStringResolver
    {
        string ResolveString(string name, string defaultValue);
    }
}
