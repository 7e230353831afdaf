/*
 * Holds the --format option shared by commands that print results; it is optional and defaults to
 * JSon when omitted.
 */
using TelbeZa.BI.MyEnum;
using MyTranslation.FW;
using System.CommandLine;



namespace TelbeZa.Commandes.Rooted {
    internal static class RootedOptions {

        internal static readonly Option<EnumFormatSortie> OptFormatSortie =
            new(aliases: ["--format"], () => EnumFormatSortie.JSon, Traduction.rs_cli_FormatSortie) {
                IsRequired = false
            };
    }
}
