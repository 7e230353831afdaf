using System.CommandLine;
using System.CommandLine.Invocation;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Service.Persistance;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Project.Connections.Commands;

/// <summary>
/// CLI command "configure": sets database parameters (key=value) of a project connection, on the
/// named database or on all of them, and saves the connection. Exit codes: 0 success, 301 not
/// authenticated, 500 any other failure (malformed parameter, unknown connection or database).
/// </summary>
internal static class ConfigureCommand
{
    private static readonly Option<string> _OptNom = new Option<string>("--completeName", () => "Datawarehouse", Traduction.rs_cli_NomCompletConnexion) { IsRequired = false };

    private static readonly Option<string?> _OptNomBDD = new Option<string?>("--database", Traduction.rs_BaseDeDonnees) { IsRequired = false };

    private static readonly Option<List<string>> _OptParametres = new Option<List<string>>("--parameters", Traduction.rs_cli_ListeParametresBDD) { IsRequired = true, AllowMultipleArgumentsPerToken = true };

    public static void Generer(Command parent)
    {
        Command command = new Command("configure", Traduction.rs_cli_ModifierProprietesConnexion);
        command.AddOption(_OptNom);
        command.AddOption(_OptNomBDD);
        command.AddOption(_OptParametres);
        command.SetHandler(Appliquer);
        parent.AddCommand(command);
    }

    static Task<int> Appliquer(InvocationContext context)
    {
        string nomConnexion = context.ParseResult.GetValueForOption(_OptNom) ?? "";
        string? nomBDD = context.ParseResult.GetValueForOption(_OptNomBDD);
        var retourParametres = Helper.ConvertirListeCleValeur(context.ParseResult.GetValueForOption(_OptParametres));
        if (!retourParametres.TryGetRetour(out var parametres))
        {
            Prompt.ShowRetourAvecErreur(retourParametres);
            return Task.FromResult<int>(500);
        }

        var verification = Helper.VerifierAuthentificationProjet();
        if (!verification.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(verification);
            return Task.FromResult<int>(301);
        }
        var (infoconnexion, compte) = verification.Retour;

        var persistanceProjet = FabriquePersistanceProjet.Creer(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa, Helper.CreerConfigurationServeur(infoconnexion), infoconnexion.Projet, compte);
        var retourInit = persistanceProjet.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), infoconnexion.LoginProjet);
        if (!retourInit.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourInit);
            return Task.FromResult<int>(500);
        }

        try
        {
            persistanceProjet.Projet = MyCore.FW.Classe.Fabrique<MyIdentity.BI.MyEditeur.MyEnum.EnumProduit, Projet>.Fabriquer(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa);
            var persis = (MyData.BI.Persistance.Classe.PersistanceMySystemClientLectureEcriture)persistanceProjet.GetPersistance();
            persis.ChargerProjet(persistanceProjet.Projet, true);

            var connexion = persistanceProjet.Projet.EnumererArbreConnexionBaseDeDonnee()
                                      .FirstOrDefault(c => c.NomComplet.Equals(nomConnexion, StringComparison.OrdinalIgnoreCase));
            if (connexion == null)
            {
                Prompt.ShowRetourAvecErreur(new MyException.FW.Classe.RetourAvecErreur(false, String.Format(Traduction.rs_LaConnexion0NonTrouved, nomConnexion)));
                return Task.FromResult<int>(500);
            }

            var retourConnexion = persis.ChargerConnexion(connexion, false);
            if (!retourConnexion.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourConnexion);
                return Task.FromResult<int>(500);
            }

            var bases = connexion.BaseDeDonnees.Where(b => b != null && (string.IsNullOrEmpty(nomBDD) || b.Nom.Equals(nomBDD, StringComparison.OrdinalIgnoreCase))).ToList();
            if (bases.Count == 0)
            {
                Prompt.ShowRetourAvecErreur(new MyException.FW.Classe.RetourAvecErreur(false, String.Format(Traduction.rs_LaConnexion0NonTrouved, nomBDD)));
                return Task.FromResult<int>(500);
            }
            foreach (var bdd in bases)
            {
                foreach (var parametre in parametres)
                {
                    bdd.Parametre[parametre.Key] = parametre.Value;
                }
            }

            var retourEnregistrer = persis.EnregistrerConnexion(connexion, EnumEnregistrerArgs.Defaut);
            if (!retourEnregistrer.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourEnregistrer);
                return Task.FromResult<int>(500);
            }

            Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
            return Task.FromResult<int>(0);
        }
        finally
        {
            persistanceProjet.Deconnecter(true);
        }
    }
}
