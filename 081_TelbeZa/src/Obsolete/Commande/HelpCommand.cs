/*
 * Declares a verb literally named --help that has only the generic options; Type returns
 * HelpCommandeLine.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("--help", isDefault: false)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class HelpCommand : CommandeGeneriqueBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.HelpCommandeLine; }
    }
}
