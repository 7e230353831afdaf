/*
 * Reads the launch arguments and applies them to the given page context. It builds a parser over
 * an empty root command, registers the open-project command on that root, then invokes the parser
 * asynchronously.
 */
using System.CommandLine;
using System.CommandLine.Parsing;
using System.Threading.Tasks;
using MyPage.RUI.VueModele;

internal static partial class CommandLineHost
{
    internal static async Task AppliquerSelectionOuverture(PageDC pageContext, string[] arguments)
    {
        RootCommand rootCommand = new RootCommand(string.Empty);

        Parser parser = ConstruireParser(rootCommand);

        // Commande Ouvrir Projet / Dashboard
        var ouvrirProjet = new OpenProjectCommand(pageContext);
        rootCommand.AddCommand(ouvrirProjet.MyCommande);

        await parser.InvokeAsync(arguments);
    }
}
