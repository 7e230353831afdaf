/*
 * Parses the process arguments into an Options object with CommandLineParser, accepting the verbs
 * defined by AjouterDiffusionCenterCommand and ModifierDiffusionCenterCommand. The parsed verb
 * sets its matching flag and copies its remaining arguments into the options.
 */
using CommandLine;

namespace MyMessenger.RUI
{
    public static partial class CommandLineHelperMessengerRUI
    {
        public static Options Parse(string[] args)
        {
            var parser = new Parser(ConfigurerParser);
            return ToOptions(parser.ParseArguments(args, typeof(AjouterDiffusionCenterCommand), typeof(ModifierDiffusionCenterCommand)));
        }

        private static Options ToOptions(ParserResult<object> result)
        {
            var options = new Options();
            // On a NotParsed result, for example an unknown verb or no arguments, no flag is set
            // and the options keep their defaults.
            if (result is Parsed<object> parsed)
            {
                switch (parsed.Value)
                {
                    case AjouterDiffusionCenterCommand ajouter:
                        options.IsParsedAjouterDiffusionCenter = true;
                        options.AutresArguments = ajouter.AutresArguments;
                        break;
                    case ModifierDiffusionCenterCommand modifier:
                        options.IsParsedModifierDiffusionCenter = true;
                        options.AutresArguments = modifier.AutresArguments;
                        break;
                }
            }
            return options;
        }
    }
}
