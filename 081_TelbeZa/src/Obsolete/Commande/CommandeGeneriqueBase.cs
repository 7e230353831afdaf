/*
 * Root of every verb class. It declares the abstract Type that each verb overrides with its own
 * EnumTypeCommande value, plus the options all verbs share: extra positional arguments and
 * --non-interactive. Because Type is internal abstract, only types in this assembly can derive.
 */
using CommandLine;
using MyCore.FW.Helper;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyKernel.BI;
using TelbeZa.Obsolete.Helper;
using System.Security;

namespace TelbeZa.Obsolete.Commande
{
    /// <summary>
    /// Commande de base
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true)]
    public abstract class CommandeGeneriqueBase
    {
        /// <summary>
        /// Type de commande
        /// </summary>
        internal abstract EnumTypeCommande Type { get; }

        #region Commande CommandLine
        /// <summary>
        /// Bound by position at index 1 instead of by option name, collecting the unnamed arguments
        /// as a list.
        /// </summary>
        [Value(1, Required = false, HelpText = "Autres arguments de la commande.")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public IList<string>? AutresArguments { get; set; }


        [Option("non-interactive", Required = false, HelpText = "Exécution non interactive (Pas de demande de confirmation).")]
        [System.Reflection.Obfuscation(Exclude = true)]
        public string? NonInteractive { get; set; }
        /// <summary>
        /// True only for "true" ignoring case; omitting --non-interactive leaves it false.
        /// </summary>
        internal bool IsNonInteractive { get => !string.IsNullOrEmpty(NonInteractive) && NonInteractive.Equals("true", StringComparison.OrdinalIgnoreCase); }


        #endregion
    }
}
