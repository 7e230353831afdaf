using CommandLine;
using CyritiaCLI.Commande;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur;

namespace CyritiaCLI;

/// <summary>
/// Start of CyritiaCLI: parses its verbs and hands each to the code that does its work. Execute runs the
/// ETL of a project's items: 047's LanceurETL on 048's client takes the project opened on its server under a
/// signed-in token, and no part signs this program in (its verbs carry no login): that verb ends in this
/// program's error.
/// </summary>
internal static class Programme
{
    internal const int CODE_ERREUR = 1;

    private static int Main(string[] args)
    {
        using var parser = new Parser(with => { with.CaseSensitive = false; with.HelpWriter = Console.Out; with.AutoVersion = false; });
        return parser.ParseArguments(args, typeof(ExecuteCommand), typeof(VersionCommand))
            .MapResult(
                (VersionCommand _) => AfficherVersion(),
                (ExecuteCommand commande) => NonDisponible(commande),
                erreurs => erreurs.All(e => e.Tag is ErrorType.HelpRequestedError or ErrorType.HelpVerbRequestedError) ? 0 : CODE_ERREUR);
    }

    private static int AfficherVersion()
    {
        Console.WriteLine(Editeur.VersionComplete);
        return 0;
    }

    private static int NonDisponible(ExecuteCommand commande)
    {
        Console.Error.WriteLine($"Execute --Project {commande.Project}: no sign-in to the project's server is part of this program.");
        return CODE_ERREUR;
    }
}
