/*
 * Entry point for command-line handling. It builds a System.CommandLine parser around a root
 * command, with help, directives, typo suggestions, parse error reporting, exception handling and
 * cancellation on process termination, all using translated help texts. It then runs the parser on
 * the given arguments and returns the handler's exit code.
 */
using TelbeZa.Commandes.Rooted;
using TelbeZa.Helpers;
using MyTranslation.FW;
using System.CommandLine;
using System.CommandLine.Builder;
using System.CommandLine.Parsing;





namespace TelbeZa.Commandes {
    internal static class CommandeManager {
        public static async Task<int> Lancer(string[] args, IConsole console) {
            return await CreerRootCommand().InvokeAsync(args, console);
        }
        private static Parser CreerRootCommand() {
            RootCommand rootCommand = new(description: Traduction.rs_cli_DescriptionRootCommand);

            Parser parser = new CommandLineBuilder(rootCommand)
                .UseHelp()
                .UseEnvironmentVariableDirective()
                .UseParseDirective()
                .UseSuggestDirective()
                .RegisterWithDotnetSuggest()
                .UseTypoCorrections()
                .UseParseErrorReporting()
                .UseExceptionHandler()
                .CancelOnProcessTermination()
                .UseLocalizationResources(new MyLocalizationResources())
                .Build();

            // Subcommands are attached after Build, which works because the parser keeps the same
            // rootCommand object.
            RootedModule.Generer(rootCommand);

            return parser;
        }
    }
}
