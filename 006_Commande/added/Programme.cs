using BuilderCLI.Commande;
using CommandLine;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur;

namespace BuilderCLI;

/// <summary>
/// Start of BuilderCLI: parses its verbs and hands each to the code that does its work. The workbook
/// refresh (Execute) and the batch edit (EditByBatch) run through the Builder's project manager
/// (030's ManagerProjetBuilder, ModificationParLotHelper), which is out of the build: those verbs end in
/// this program's error.
/// </summary>
internal static class Programme
{
    internal const int CODE_ERREUR = 1;

    private static int Main(string[] args)
    {
        using var parser = new Parser(with => { with.CaseInsensitiveEnumValues = true; with.CaseSensitive = false; with.HelpWriter = Console.Out; with.AutoVersion = false; });
        return parser.ParseArguments(args, typeof(ExecuteCommand), typeof(ModificationParLotCommand), typeof(VersionCommand))
            .MapResult(
                (VersionCommand _) => AfficherVersion(),
                (ExecuteCommand commande) => NonDisponible($"Execute --Workbook {commande.Workbook}"),
                (ModificationParLotCommand commande) => NonDisponible($"EditByBatch --PathFolderSource {commande.PathDossierSource}"),
                erreurs => erreurs.All(e => e.Tag is ErrorType.HelpRequestedError or ErrorType.HelpVerbRequestedError) ? 0 : CODE_ERREUR);
    }

    private static int AfficherVersion()
    {
        Console.WriteLine(Editeur.VersionComplete);
        return 0;
    }

    private static int NonDisponible(string verbe)
    {
        Console.Error.WriteLine($"{verbe}: the Builder's project manager is not part of this build.");
        return CODE_ERREUR;
    }
}
