/*
 * Handles the application's start-up arguments. A single existing path with the expected project
 * suffix is opened as a project directly. Anything else is parsed with System.CommandLine; on any
 * parse error, one message listing all the arguments is shown, and otherwise the parsed command is
 * invoked.
 */
using MyBuilder.RUI;
using MyBuilder.RUI.VueModele;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyTranslation.FW;
using System;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.CommandLine.Parsing;
using System.IO;
using System.Threading.Tasks;

internal static partial class CommandLineRunner
{
    public static async Task ExecuterArgumentsAsync(string[] args, bool showProgress, EventHandler handler, bool overwriteExisting)
    {
        // The direct-open path needs exactly one argument, a case-insensitive suffix match and a
        // path that exists.
        if (args.Length == 1 && args[0].EndsWith(ResourceStrings.diy(-1113803058), StringComparison.OrdinalIgnoreCase) && Path.Exists(args[0]))
        {
            var result = await AppHelper.OuvrirProjetAsync(args[0]);
            if (!result.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(result, string.Empty);
            }
        }
        else
        {
            Parser parser = BuildParser(NewCommandLine(handler, showProgress, overwriteExisting));
            if (parser.Parse(args).Errors.Count > 0)
            {
                // The message quotes every argument joined by ", ", not only the unrecognised
                // ones.
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, string.Format(Traduction.rs_Argument0NonReconnu, string.Join(", ", args))), string.Empty);
            }
            else
            {
                // The arguments are parsed again here by the invocation, after the error check
                // above passed.
                await parser.InvokeAsync(args);
            }
        }
    }
}
