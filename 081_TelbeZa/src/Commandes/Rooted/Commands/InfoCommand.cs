/*
 * Registers an "info" subcommand whose handler prints a small ASCII-art banner, then builds one
 * text block with product identity, build details and host and OS facts, and shows it through
 * Prompt.ShowInformation. Generer only wires the handler, and all the work happens when the
 * command is invoked. The handler does nothing asynchronous and reports exit code 0 through an
 * already completed task.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Text;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Commands;

/// <summary>
/// Commande <c>info</c> : affiche le logo de l'application, la version
/// complète ainsi que des informations sur le système d'exploitation.
/// </summary>
internal static class InfoCommand
{
    public static void Generer(Command parent)
    {
        Command commande = new("info", Traduction.rs_cli_DescriptionCommandeInfo);
        // Binding Appliquer here means nothing is read or printed when the command tree is built,
        // only when the user runs "info".
        commande.SetHandler(Appliquer);
        parent.AddCommand(commande);
    }

    private static Task<int> Appliquer(InvocationContext context)
    {
        AsciiArtPetit asciiArt = new();
        // The banner is printed before the StringBuilder is shown, so it appears above the text
        // block.
        asciiArt.AfficherMessage(Editeur.Solution);

        StringBuilder message = new();

        // --- Titre ---------------------------------------------------------
        message.Append(Environment.NewLine + Editeur.GetNomSolutionEtGammeLongue() + Environment.NewLine);
        message.Append(Traduction.rs_Version + " : " + Editeur.VersionComplete + Environment.NewLine + Environment.NewLine);

        // --- Produit -------------------------------------------------------
        message.Append(Traduction.rs_InformationsProduit + Environment.NewLine);
        message.Append(Traduction.rs_Editeur + " : " + Editeur.Company + Environment.NewLine);
        message.Append(Traduction.rs_DateDeCompilation + " : " + Editeur.GetDateCompilation() + Environment.NewLine);
        message.Append(Traduction.rs_NumeroBuild + " : " + Editeur.GitRevision + Environment.NewLine + Environment.NewLine);

        // --- Système -------------------------------------------------------
        message.Append(Traduction.rs_InformationsSysteme + Environment.NewLine);
        message.Append(Traduction.rs_NomUtilisateurWindows + " : " + Environment.UserName + Environment.NewLine);
        message.Append(Traduction.rs_NomOrdinateurLocal + " : " + System.Net.Dns.GetHostName() + Environment.NewLine);
        message.Append(Traduction.rs_NomDomaineReseau + " : " + Environment.UserDomainName + Environment.NewLine);
        // The null-conditional keeps a null OSVersion from throwing, and the concatenation then
        // inserts an empty string.
        message.Append(Traduction.rs_VersionSystemeExploitation + " : " + Environment.OSVersion?.ToString() + Environment.NewLine);
        message.Append(Traduction.rs_SystemeExploitation64Bits + " : " + (Environment.Is64BitOperatingSystem ? Traduction.rs_Oui : Traduction.rs_Non) + Environment.NewLine);
        message.Append(Traduction.rs_Processus64Bits + " : " + (Environment.Is64BitProcess ? Traduction.rs_Oui : Traduction.rs_Non) + Environment.NewLine);
        // Unlike the lines above, this one has no trailing newline, so the block ends right after
        // the runtime version.
        message.Append(Traduction.rs_VersionCLR + " : " + Environment.Version?.ToString());

        Prompt.ShowInformation(message.ToString());

        // The exit code is returned synchronously, because no step in this handler awaits
        // anything.
        return Task.FromResult(0);
    }
}
