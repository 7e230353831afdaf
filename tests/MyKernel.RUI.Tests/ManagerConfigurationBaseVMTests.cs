using System.Collections.ObjectModel;
using GalroVik.FW.Helper;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.BI.BI.Classe;
using MyIdentity.Service.Helper;
using MyKernel.BI.Helper;
using MyKernel.BI.MyManager.Classe;
using MyKernel.BI.Service.Persistance;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.RUI.Helper;
using MyKernel.RUI.VueModele;
using ServiceServer.Tests;

using Xunit;

/// <summary>
/// Opening a project of a server (ManagerConfigurationBaseVM.SelectionnerSourceProjet's first step) against
/// ServiceServer hosted in memory on a data folder of its own, the program set up as its start does without its
/// windows, in command-line mode so that no sign-in window opens.
/// </summary>
[Collection(nameof(ServeurProjetVMTests))]
public sealed class ManagerConfigurationBaseVMTests : IDisposable
{
    public void Dispose()
    {
        FabriqueGrpcChannel.Initialiser(null);
        AppDataHelper.DossierServeur = null;
    }

    /// <summary>A program's configuration screen whose project is the sign-in's callback.</summary>
    private sealed class ConfigurationProgramme(ManagerProjetClient manager) : ManagerConfigurationBaseVM(manager)
    {
        internal int ProjetsCrees;

        internal RetourAvecErreurEtWarning SeConnecter(SourceProjetClientVM source) => GetInfoCompte(source);

        protected override void RemplirItemsMenuAjoutSource(ObservableCollection<ItemMenuAjouterVM> items)
        {
        }

        protected override IAuthentificationPersistanceMySystemCallback CreerProjetDC(SourceProjetClient source, Projet projet)
        {
            ProjetsCrees++;
            return new ServicePersistanceCallBackBouchon(true);
        }
    }

    [Fact]
    public void Opening_a_project_signs_in_on_its_server_first_and_a_login_that_the_account_does_not_hold_opens_nothing()
    {
        using var factory = ServeurDeTest.Creer();
        _ = factory.Server;
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory));
        // The account, behind the licence-key check, through the store's context.
        using var contexte = new SerialContext();
        contexte.Comptes.Add(new CompteEF { CleLicence = "CLE-A", NomCompte = "Societe A", Edition = EnumEditionProduit.BusinessEvolution, Login = "societe.a" });
        contexte.SaveChanges();
        InitialiseAppHelper.InitialiserCommunCliEtRUI(EnumProduit.Data, []);
        InitialiserAppHelperBI.InitialiserCli();
        Fabrique<EnumProduit, Projet>.Add(EnumProduit.Data, produit => new Projet(produit));
        FabriqueSourceProjet.Initialiser(serveur => new SourceProjetClient(EnumProduit.Data, serveur), (serveur, nom) => new SourceProjetClient(EnumProduit.Data, serveur, nom));
        var serveur = new ServeurProjet(new ConfigurationServeur("localhost") { Login = "inconnu", PasswordCrypted = "mot-de-passe-crypte", IsResterConnected = true }, new InfoCompte { Nom = "Societe A" });
        var source = FabriqueSourceProjet.CreerAvecNomProjet(serveur, "Ventes");
        serveur.SourceProjets.Add(source);
        // No server in the screen's list: its list view (ServeurProjetVM) is WPF's.
        var configuration = new ConfigurationProgramme(new ManagerProjetClient(false, EnumProduit.Data));

        var retour = configuration.SeConnecter(configuration.FabriquerSourceProjetClientVM(source));

        Assert.Equal(EnumRetour.EchecOperation, retour.Resultat);
        // The program's project was built for the session, then dropped with it when the server refused the login.
        Assert.Equal(1, configuration.ProjetsCrees);
        Assert.Null(source.AuthentificationCallback);
        Assert.Null(source.UtilisateurLogged);
    }
}
