/*
 * Options subtype that passes the flags, credentials and read-only list to the base and keeps only
 * the command string itself.
 */
using System.Collections.Generic;
using GalroVik.FW.Helper;

internal sealed class ConfiguredOptions : Options {
    private readonly string _commandString;
    internal ConfiguredOptions(bool versionDemande = false, bool helpDemande = false, bool estCommandLine = false, string commandString = "", string identifiant = "", string motDePasse = "", IReadOnlyList<string> lectureSeule = null) : base(versionDemande, helpDemande, estCommandLine, identifiant, motDePasse, lectureSeule) {
        _commandString = commandString;
    }
}
