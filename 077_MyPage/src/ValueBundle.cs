/*
 * Groups a project's identifier, type and version with a user identifier, plus a provenance map of
 * string pairs that starts empty.
 */
using System.Collections.Generic;

internal readonly struct ValueBundle
{
    private readonly string _projetId;
    private readonly string _projetType;
    private readonly string _projetVersion;
    private readonly string _utilisateurID;
    private readonly Dictionary<string, string> _provenance;

    internal ValueBundle(string projetId, string projetType, string projetVersion, string utilisateurID)
    {
        _projetType = projetType;
        _projetVersion = projetVersion;
        _utilisateurID = utilisateurID;
        _projetId = projetId;
        _provenance = [];
    }
}
