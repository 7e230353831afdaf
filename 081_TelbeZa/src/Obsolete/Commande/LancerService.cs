/*
 * Declares the launch-service verb, which takes only the generic options and returns LaunchService
 * as its Type.
 */
using CommandLine;
using TelbeZa.Obsolete.Helper;

namespace TelbeZa.Obsolete.Commande
{
    [Verb("launch-service", HelpText = "Lancer les services de l'application")]
    [System.Reflection.Obfuscation(Exclude = true)]
    internal sealed class LancerService : CommandeGeneriqueBase
    {
        internal override EnumTypeCommande Type { get => EnumTypeCommande.LaunchService; }
    }
}
