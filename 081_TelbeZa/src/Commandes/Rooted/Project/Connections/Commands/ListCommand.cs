using System.CommandLine;
using System.CommandLine.Invocation;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Service.Persistance;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Project.Connections.Commands;

/// <summary>
/// CLI command "list": shows the complete name of each database connection of the signed-in project.
/// Exit codes: 0 success, 301 not authenticated, 500 any other failure.
/// </summary>
internal static class ListCommand
{
    public static void Generer(Command parent)
    {
        Command command = new Command("list", Traduction.rs_cli_ListerConnexions);
        command.SetHandler(Appliquer);
        parent.AddCommand(command);
    }

    static Task<int> Appliquer(InvocationContext context)
    {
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
            ((MyData.BI.Persistance.Classe.PersistanceMySystemClientLectureEcriture)persistanceProjet.GetPersistance()).ChargerProjet(persistanceProjet.Projet, true);

            foreach (var connexion in persistanceProjet.Projet.EnumererArbreConnexionBaseDeDonnee())
            {
                Prompt.ShowInformation(connexion.NomComplet);
            }
            return Task.FromResult<int>(0);
        }
        finally
        {
            persistanceProjet.Deconnecter(true);
        }
    }
}
