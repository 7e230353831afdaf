using CommandLine;

namespace MyMessenger.RUI
{
    public static partial class CommandLineHelperMessengerRUI
    {
        /// <summary>
        /// The verbs and their options are read whatever their case; the parser writes no help or
        /// version text of its own.
        /// </summary>
        private static void ConfigurerParser(ParserSettings settings)
        {
            settings.AutoHelp = false;
            settings.AutoVersion = false;
            settings.CaseSensitive = false;
            settings.HelpWriter = null;
        }
    }
}
