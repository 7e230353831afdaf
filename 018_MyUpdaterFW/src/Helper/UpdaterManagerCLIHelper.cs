/*
 * Drives the external MyUpdateManagerCLI program through ProcessHelper.Start, either to run an
 * update or to ask for version information. LancerMiseAJour builds the update arguments, starts
 * the program and then ends the current process. GetLastVersion and GetVersionServiceUpdater
 * follow one pattern: start the program, read all of its standard output, and wait for it to exit.
 * A non-zero exit code becomes a failure result; otherwise the output is parsed as JSON into a
 * MyVersionUpdater. Exceptions are caught and returned as failed RetourAvecErreur values instead
 * of being thrown. The last flag passed to ProcessHelper.Start is true only in the two methods
 * that read output.
 */
using MyUpdater.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyTranslation.FW;
using System.Diagnostics;

namespace MyUpdater.FW.Helper;

public static class UpdaterManagerCLIHelper
{
    public static RetourAvecErreur LancerMiseAJour
    (
        string nomProduit,
        string version,
        string nomServeur,
        string idCompte,
        string nomProjet,
        string login
    )
    {
        try
        {
            // Each option is a separate list item, followed by its value as the next item. The
            // output option here is MessageBoxJSON, not the JSON used in GetLastVersion.
            List<string> listArgument = new()
            {
                "--output=MessageBoxJSON",
                "-v",
                "2",
                "-p",
                nomProduit,
                "-r",
                version,
                "-s",
                nomServeur,
                "-i",
                idCompte,
                "-n",
                nomProjet,
                "-l",
                login,
                "-y"
            };

            ProcessHelper.Start
            (
                "MyUpdateManagerCLI",
                listArgument,
                false,
                true,
                false
            );

            // The current process ends as soon as the CLI has started, leaving the CLI to run on
            // its own. Callers get a result back only when starting fails.
            Environment.Exit(0);

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            // The exception is logged first and then turned into a failed result that carries a
            // translated message plus the exception text.
            Journal.EcrireException(ex);

            return
                new RetourAvecErreur
                (
                    false,
                    Traduction.rs_ErreurLancementUpdater,
                    ex.Message
                );
        }
    }

    public static RetourAvecErreur<MyVersionUpdater> GetLastVersion
    (
        string nomProduit
    )
    {
        try
        {
            List<string> listArgument = new()
            {
                "--output=JSON",
                "-v",
                "2",
                "-z",
                nomProduit
            };

            Process proc = ProcessHelper.Start
            (
                "MyUpdateManagerCLI",
                listArgument,
                false,
                true,
                true
            );

            // Standard output is read to the end before WaitForExit. This avoids a deadlock when
            // the child fills the redirected output pipe while we wait.
            string? reponse = proc.StandardOutput.ReadToEnd();

            proc.WaitForExit();

            // On failure, any output is ignored. The message gives the arguments joined by spaces,
            // for example "--output=JSON -v 2 -z name", plus the exit code.
            if (proc.ExitCode != 0)
            {
                return new
                    RetourAvecErreur<MyVersionUpdater>
                    (
                        null,
                        false,
                        $"Erreur lors du lancement de l'updater : {String.Join
                        (
                            ' ',
                            listArgument
                        )}{Environment.NewLine}Code de retour : {proc.ExitCode}"
                    );
            }

            return
                JsonHelper.LireJSon<MyVersionUpdater>
                (
                    reponse
                );

        }
        catch (Exception ex)
        {
            // Unlike LancerMiseAJour, this failure path does not write to the Journal.
            return
                new RetourAvecErreur<MyVersionUpdater>
                (
                    ex,
                    false
                );
        }
    }

    public static RetourAvecErreur<MyVersionUpdater> GetVersionServiceUpdater()
    {

        try
        {
            // A single "--version" argument is passed as a string, not as a list.
            Process proc = ProcessHelper.Start
            (
                "MyUpdateManagerCLI",
                "--version",
                false,
                true,
                true
            );

            string? reponse = proc.StandardOutput.ReadToEnd();

            proc.WaitForExit();

            if (proc.ExitCode != 0)
            {
                return new
                    RetourAvecErreur<MyVersionUpdater>
                    (
                        null,
                        false,
                        $"Erreur lors de la lecture de la version de l'updater{Environment.NewLine}Code de retour : {proc.ExitCode}"
                    );
            }

            return
                JsonHelper.LireJSon<MyVersionUpdater>
                (
                    reponse
                );

        }
        catch (Exception ex)
        {
            return
                new RetourAvecErreur<MyVersionUpdater>
                (
                    ex,
                    false
                );
        }
    }
}
