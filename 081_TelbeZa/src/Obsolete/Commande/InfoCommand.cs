/*
 * Declares a verb literally named --info that adds no options to the generic ones; Type returns
 * InfoCommandeLine.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;
using System.Reflection;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("--info", isDefault: false)]
    [System.Reflection.Obfuscation(Exclude = true)]
    public sealed class InfoCommand : CommandeGeneriqueBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.InfoCommandeLine; }
    }
}
