/*
 * Replaces three help texts of System.CommandLine with translated strings; the required-option
 * label is the translated word wrapped in parentheses.
 */
using MyTranslation.FW;
using System.CommandLine;


namespace TelbeZa.Helpers {
    internal sealed class MyLocalizationResources : LocalizationResources {
        public override string HelpOptionDescription() => Traduction.rs_cli_Help;

        public override string HelpArgumentDefaultValueLabel() => Traduction.rs_ValeurParDefaut;

        public override string HelpOptionsRequiredLabel() => $"({Traduction.rs_cli_requis})";

    }
}
