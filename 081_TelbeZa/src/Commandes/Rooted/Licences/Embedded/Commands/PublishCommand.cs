/*
 * Adds a "publish" subcommand that publishes the embedded license for the authenticated account,
 * optionally with a license count. The handler runs a fixed chain: it reads the option, checks
 * server authentication, builds a server configuration, initialises a serialisation client, loads
 * the CompteSysteme for the account id and calls Helper.PublierEmbedded. The chain stops at the
 * first failed result, shows its error and returns 301 for an authentication failure or 500
 * otherwise. On success it shows a confirmation and returns 0.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using TelbeZa.BI.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Licences.Embedded.Commands;

/// <summary>
/// Commande <c>publish</c> : publie la licence embarquée.
/// </summary>
internal static class PublishCommand
{
    /// <summary>
    /// The default factory yields null, so leaving out --nb-licenses passes null to PublierEmbedded
    /// rather than 0.
    /// </summary>
    private static readonly Option<int?> _OptNbLicences = new("--nb-licenses", () => null, Traduction.rs_ChoixConsultationsMensuellesAutorised) { IsRequired = false };

    public static void Generer(Command parent)
    {
        Command commande = new("publish", Traduction.rs_PublicationEmbedded);
        commande.AddOption(_OptNbLicences);
        commande.SetHandler(Appliquer);

        parent.AddCommand(commande);
    }

    private static Task<int> Appliquer(InvocationContext context)
    {
        // -------------------------------------------------------------------
        // Lecture des options
        // -------------------------------------------------------------------
        int? nbLicences = context.ParseResult.GetValueForOption(_OptNbLicences);

        // -------------------------------------------------------------------
        // Récupération de l'authentification et des infos compte
        // -------------------------------------------------------------------
        RetourAvecErreur<(Authentification auth, ComptePresentation compte)> authRetour = Helper.VerifierAuthentificationServerCompte();
        if (!authRetour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(authRetour);
            // An authentication failure gets its own code, 301, so callers can tell it apart from
            // the 500 used by every later step.
            return Task.FromResult(301);
        }

        (Authentification auth, ComptePresentation compte) = authRetour.Retour;

        MyKernel.BI.BI.Classe.ConfigurationServeur config = Helper.CreerConfigurationServeur(auth);
        using ServiceSerialisationClient serialClient = new(config, new MyIdentity.Service.Classe.ServiceSerialisationCallBackBouchon());

        // The client is initialised for the TelbeZa product before any query, and a failure here
        // ends the handler before the account is read.
        RetourAvecErreur init = serialClient.Initialiser(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa, true);
        if (!init.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(init);
            return Task.FromResult(500);
        }

        RetourAvecErreur<CompteSysteme> localRetour = serialClient.GetCompteSysteme(compte.Id);
        // TryGetRetour checks success and extracts the account in one step, so sc is used only
        // when it returned true.
        if (!localRetour.TryGetRetour(out CompteSysteme? sc))
        {
            Prompt.ShowRetourAvecErreur(localRetour);
            return Task.FromResult(500);
        }

        // -------------------------------------------------------------------
        // Publication
        // -------------------------------------------------------------------
        RetourAvecErreur retourPublierEmbedded = Helper.PublierEmbedded(sc, serialClient, nbLicences);
        if (!retourPublierEmbedded.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourPublierEmbedded);
            return Task.FromResult(500);
        }

        Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
        return Task.FromResult(0);
    }
}
