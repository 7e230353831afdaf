using System.CommandLine;
using System.CommandLine.Builder;
using System.CommandLine.Parsing;
using MyPage.RUI.VueModele;

internal static partial class CommandLineHost
{
    /// <summary>Hands a launch's arguments to the open page (first launch, or a later one redirected to this instance).</summary>
    internal static void TransfererArguments(string[] arguments, PageDC pageContext)
    {
        _ = AppliquerSelectionOuverture(pageContext, arguments);
    }

    /// <summary>The server, account and project that an "open" command line names: they pick the running instance to redirect to.</summary>
    internal static (string serveur, int idCompte, string projet) TraiterArgument(string[] arguments)
    {
        RootCommand rootCommand = new RootCommand(string.Empty);
        Parser parser = ConstruireParser(rootCommand);
        var ouvrirProjet = new OpenProjectCommand();
        rootCommand.AddCommand(ouvrirProjet.MyCommande);
        return ouvrirProjet.RecupererValeurs(arguments, parser);
    }

    // The builder keeps rootCommand, so the commands added after Build are parsed too.
    private static Parser ConstruireParser(RootCommand rootCommand)
    {
        return new CommandLineBuilder(rootCommand)
            .UseHelp()
            .UseParseErrorReporting()
            .UseExceptionHandler()
            .Build();
    }
}
