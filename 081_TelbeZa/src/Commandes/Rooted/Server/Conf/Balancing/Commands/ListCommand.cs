/*
 * Implements the balancing "list" subcommand, which shows the secondary servers known to the
 * server, each paired with a connected flag. The handler authenticates, opens a
 * ServiceConsoleClient and fetches the list with GetServeurSecondaires. It passes the list and the
 * shared output-format option to a dispatcher that picks a CSV, JSON or plain-text writer. Each
 * writer prints its result as a single block through Prompt.ShowInformation.
 */
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using TelbeZa.BI.MyEnum;
using TelbeZa.Helpers;
using TelbeZa.Commandes.Rooted.Server.Conf.Balancing;
using MyServer.RPC.ServiceConsole;
using MyTranslation.FW;
using System.Text;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Text.Json;
using System.Text.Encodings.Web;

namespace TelbeZa.Commandes.Rooted.Server.Conf.Balancing.Commands;

internal static class ListCommand
{
    /// <summary>
    /// These names serve as both the JSON keys and the CSV header, so the two formats label fields
    /// identically.
    /// </summary>
    private const String _DATA = "Data";
    private const String _SERVER = "Server";
    private const String _PORT = "Port";
    private const String _CONNECTED = "Connected";

    #region Methods internal

    public static void Generer(Command parent)
    {
        var commandSub = new Command("list", Traduction.rs_cli_DescriptionCommandeListBalancing);
        commandSub.AddOption( RootedOptions.OptFormatSortie );
        commandSub.SetHandler(Appliquer);
        parent.AddCommand(commandSub);
    }

    #endregion

    #region Methods private

    /// <summary>
    /// Returns a completed task because nothing is awaited. The exit code is 301 on failed
    /// authentication, 500 when the server list cannot be fetched and 0 otherwise.
    /// </summary>
    private static Task<Int32> Appliquer(InvocationContext context)
    {
        // Authentification
        var rc1 = Helper.VerifierAuthentificationServer();

        if (!rc1.TryGetRetour(out var authentification))
        {
            Prompt.ShowRetourAvecErreur(rc1, "");
            return Task.FromResult(301);
        }

        using var serviceConsole = new ServiceConsoleClient(Helper.CreerConfigurationServeur(authentification), new ServiceConsoleCallbackBouchon());

        serviceConsole.Initialiser();

        var rc = serviceConsole.GetServeurSecondaires();

        if (!rc.TryGetRetour(out var serveurs))
        {
            Prompt.ShowRetourAvecErreur(rc, "");
            return Task.FromResult(500);
        }

        ShowListeServeurs(context.ParseResult.GetValueForOption(RootedOptions.OptFormatSortie), serveurs);

        return Task.FromResult(0);
    }

    /// <summary>
    /// JSon and PrettyJSon share one writer that differs only in indentation; Simple and any
    /// unlisted value fall through to the plain-text format.
    /// </summary>
    private static void ShowListeServeurs(EnumFormatSortie sortie, 
                                          List<(ServeurSecondaire, Boolean)> serveurs )
    {
        switch (sortie)
        {
            case EnumFormatSortie.CSV:
                ShowMessageCSV(serveurs);
            break;
            case EnumFormatSortie.JSon:
            case EnumFormatSortie.PrettyJSon:
                ShowMessageJSon(serveurs, sortie == EnumFormatSortie.PrettyJSon);
                break;
            case EnumFormatSortie.Simple:
            default:
                ShowMessageClassique(serveurs);
                break;
        }
    }

    /// <summary>
    /// Writes an object such as {"Data":[{"Server":"srv1","Port":9089,"Connected":true}]}, and
    /// {"Data":[]} when the list is empty.
    /// </summary>
    private static void ShowMessageJSon(List<(ServeurSecondaire, Boolean)> serveurs, Boolean isPretty)
    {
        var options = new JsonWriterOptions
        {
            Indented = isPretty
          , Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        using var stream = new MemoryStream();

        using ( var writer = new Utf8JsonWriter(stream, options))
        {
            writer.WriteStartObject();
            
            writer.WriteStartArray(_DATA);

            foreach (var serveur in serveurs)
            {
                writer.WriteStartObject();
                writer.WriteString(_SERVER, serveur.Item1.Serveur);
                writer.WriteNumber(_PORT, serveur.Item1.Port);
                writer.WriteBoolean(_CONNECTED, serveur.Item2);
                writer.WriteEndObject();
            }

            writer.WriteEndArray();

            writer.WriteEndObject();

            // Flush pushes the writer's buffered bytes into the stream; without it ToArray could
            // miss the end of the document.
            writer.Flush();

            Prompt.ShowInformation(Encoding.UTF8.GetString(stream.ToArray()));
        }
    }

    /// <summary>
    /// Each row passes the port as text and the flag as True or False, e.g. ("srv1", "9089",
    /// "True"). Trim drops the final newline, so an empty list prints only the header.
    /// </summary>
    private static void ShowMessageCSV(List<(ServeurSecondaire, Boolean)> serveurs)
    {
        var message = $"{Helper.GenererLigneCSV(_SERVER, _PORT, _CONNECTED)}{System.Environment.NewLine}";

        foreach (var serveur in serveurs)
            message += $"{Helper.GenererLigneCSV(serveur.Item1.Serveur, serveur.Item1.Port.ToString(), serveur.Item2.ToString())}{System.Environment.NewLine}";

        Prompt.ShowInformation(message.Trim());
    }

    /// <summary>
    /// Each line reads like srv1 (9089) : followed by the translated connected or not-connected
    /// text. Trim removes the trailing newline, so an empty list prints just the heading.
    /// </summary>
    private static void ShowMessageClassique(List<(ServeurSecondaire, Boolean)> serveurs)
    {
        var message = $"{Traduction.rs_ListeServeursSecondaires} :{System.Environment.NewLine}";

        foreach (var serveur in serveurs)
            message += $"{serveur.Item1.Serveur} ({serveur.Item1.Port}) : {( serveur.Item2 ? Traduction.rs_Connecte : Traduction.rs_NonConnecte)}{System.Environment.NewLine}";

        Prompt.ShowInformation(message.Trim());
    }

    #endregion
}
