/*
 * Declares the command-line verb "Version", adding nothing to CommandeGenerique.
 */
using CommandLine;

namespace GalroVik.FW.Helper
{
    [Verb("Version")]
    public sealed class VersionCommand : CommandeGenerique
    {
    }
}
