/*
 * Declares a verb literally named --version that adds no options to the generic ones; Type returns
 * VersionCommandeLine.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;
using System.Reflection;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("--version", isDefault: false)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class VersionCommand : CommandeGeneriqueBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.VersionCommandeLine; }
    }
}
