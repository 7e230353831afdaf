using MyCore.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Authentification;
using MyKernel.BI.Service.Persistance;
using MyKernel.RPC.Client;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.BI.Classe;
using Xunit;
using GroupesAttributs = TelbeZa.Commandes.Rooted.Project.Groups.Attributs.Commands;
using UtilisateursAttributs = TelbeZa.Commandes.Rooted.Project.Users.Attributs.Commands;

namespace TelbeZa.Tests;

/// <summary>
/// The project attribute commands behind their sign-in (which MyDES, hidden, refuses here), on a project created by the
/// command line: its attribute saved as the Administrator saves one, its users and groups through the project
/// persistence, then each command's own lines from the project's load on, read back as the command loads the project.
/// </summary>
public partial class ServeurTests
{
    private const string AdministrateurProjet = "admin.attributs";

    /// <summary>
    /// A project created by the command line with its attribute Region, its users durand (Region: Nord) and martin and its
    /// group Ventes (Region: Nord); then what the project's sign-in hands the commands: the login and the account's information.
    /// </summary>
    private async Task<(Authentification, InfoCompte)> ProjetAvecAttributs(string nom)
    {
        await CreerProjet(nom);
        var auth = new Authentification { Serveur = "localhost", Port = 9089, Compte = "Societe T", Projet = nom, LoginProjet = AdministrateurProjet };
        var configuration = Helpers.Helper.CreerConfigurationServeur(auth);
        using var authentification = new ServiceAuthentificationClient(configuration, new ServiceAuthentificationCallBackBouchon(), EnumProduit.TelbeZa);
        authentification.Initialiser(true);
        var infoCompte = authentification.GetInfoCompte("Societe T", AdministrateurProjet).Retour;

        // The attribute as the Administrator's persistence saves one (AjouterAttribut).
        var service = new ServicePersistanceMySystemGRPC(configuration, new ServicePersistanceCallBackBouchon(false));
        Assert.True(service.Initialiser(new Jeton(nom, AdministrateurProjet, EnumProduit.TelbeZa)).IsOperationReussie);
        Assert.True(service.EnregistrerAttribut("Region", new Attribut("Region") { Type = EnumChamp.UNIQUEID }.Enregistrer(), EnumTypeStockageFichier.XML, 0).IsOperationReussie);
        service.Deconnecter();

        var (persistance, projet) = Charger(auth, infoCompte);
        var durand = new Utilisateur(projet, projet.GestionUtilisateurs, "durand") { Email = "durand@t.fr" };
        durand.Attributs[new Attribut("Region")] = [new ValeurAttribut("Nord")];
        projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(durand);
        projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(new Utilisateur(projet, projet.GestionUtilisateurs, "martin"));
        var ventes = new UtilisateurGroupe(projet, projet.GestionUtilisateurs) { Nom = "Ventes" };
        ventes.Attributs[new Attribut("Region")] = [new ValeurAttribut("Nord")];
        projet.GestionUtilisateurs.Groupes.Add(ventes);
        Assert.True(((PersistanceMySystemClientProgramation)persistance.GetPersistance()).EnregistrerUtilisateurs(projet.GestionUtilisateurs, true, false).IsOperationReussie);
        persistance.Deconnecter(true);
        return (auth, infoCompte);
    }

    /// <summary>The project loaded as the commands load it: the project, then its users and groups.</summary>
    private static (PersistanceProjetClient, Projet) Charger(Authentification auth, InfoCompte infoCompte)
    {
        PersistanceProjetClient persistance = FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, Helpers.Helper.CreerConfigurationServeur(auth), auth.Projet, infoCompte);
        Assert.True(persistance.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), auth.LoginProjet).IsOperationReussie);
        persistance.Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);
        Assert.True(persistance.GetPersistance().ChargerProjet(persistance.Projet, false).IsOperationReussie);
        Assert.True(persistance.ChargerGestionUtilisateursComplete(persistance.Projet.GestionUtilisateurs, null, false).IsOperationReussie);
        return (persistance, persistance.Projet);
    }

    private static List<string> Valeurs(Authentification auth, InfoCompte infoCompte, Func<GestionUtilisateurs, UtilisateurBase> element)
    {
        var (persistance, projet) = Charger(auth, infoCompte);
        persistance.Deconnecter(true);
        return element(projet.GestionUtilisateurs).Attributs.TryGetValue(new Attribut("Region"), out var valeurs) ? valeurs.Select(v => v.Valeur).ToList() : [];
    }

    /// <summary>A project created by the command line in the projects folder of the test, its administrator added first.</summary>
    private async Task CreerProjet(string nom)
    {
        await EnregistrerLogin(MotDePasseCrypte);
        Assert.Equal(0, (await ProgramTests.Lancer("server", "conf", "set", "--mysystems-path", Path.Combine(_dossier, "projets"))).code);
        Assert.Equal(0, (await ProgramTests.Lancer("licenses", "users", "add", "--login", AdministrateurProjet, "--password", "s", "--lastName", "Admin", "--firstName", "Attributs")).code);
        var (code, sortie) = await ProgramTests.Lancer("server", "projects", "create", "--name", nom, "--login-admin", AdministrateurProjet);
        Assert.True(code == 0, sortie);
    }

    private async Task Retirer(string nom)
    {
        await ProgramTests.Lancer("server", "projects", "remove", "--name", nom);
        Assert.Equal(0, (await ProgramTests.Lancer("licenses", "users", "remove", "--login", AdministrateurProjet)).code);
    }

    [Fact]
    public async Task Les_attributs_des_utilisateurs_s_exportent_en_csv()
    {
        try
        {
            var (auth, infoCompte) = await ProjetAvecAttributs("AttributsUtilisateursExport");
            string fichier = Path.Combine(_dossier, "utilisateurs.csv");

            Assert.Equal(0, await UtilisateursAttributs.ExportCommand.Exporter(auth, infoCompte, fichier));

            Assert.Equal(["Login;Email;Region", $"{AdministrateurProjet};;", "durand;durand@t.fr;\"Nord\"", "martin;;"], File.ReadAllLines(fichier));
        }
        finally
        {
            await Retirer("AttributsUtilisateursExport");
        }
    }

    [Fact]
    public async Task Un_import_d_attributs_d_utilisateurs_s_applique_sauf_s_il_nomme_un_inconnu()
    {
        try
        {
            var (auth, infoCompte) = await ProjetAvecAttributs("AttributsUtilisateursImport");
            string fichier = Path.Combine(_dossier, "utilisateurs.csv");

            File.WriteAllLines(fichier, ["Login;Email;Region", "durand;;\"Sud\"", "dupont;;\"Est\""]);
            Assert.Equal(500, await UtilisateursAttributs.ImportCommand.Importer(auth, infoCompte, fichier));
            Assert.Equal(["Nord"], Valeurs(auth, infoCompte, g => g.Utilisateurs.Single(u => u.Login == "durand")));

            // A row may name its user by its e-mail alone.
            File.WriteAllLines(fichier, ["Login;Email;Region", ";durand@t.fr;\"Sud;Ouest\"", "martin;;\"Est\""]);
            Assert.Equal(0, await UtilisateursAttributs.ImportCommand.Importer(auth, infoCompte, fichier));
            Assert.Equal(["Sud", "Ouest"], Valeurs(auth, infoCompte, g => g.Utilisateurs.Single(u => u.Login == "durand")));
            Assert.Equal(["Est"], Valeurs(auth, infoCompte, g => g.Utilisateurs.Single(u => u.Login == "martin")));
        }
        finally
        {
            await Retirer("AttributsUtilisateursImport");
        }
    }

    [Fact]
    public async Task Les_attributs_des_groupes_s_exportent_en_csv()
    {
        try
        {
            var (auth, infoCompte) = await ProjetAvecAttributs("AttributsGroupesExport");
            string fichier = Path.Combine(_dossier, "groupes.csv");

            Assert.Equal(0, await GroupesAttributs.ExportCommand.Exporter(auth, infoCompte, fichier));

            // The project's base group is left out.
            Assert.Equal(["Groupe;Region", "Admin;", "Ventes;\"Nord\""], File.ReadAllLines(fichier));
        }
        finally
        {
            await Retirer("AttributsGroupesExport");
        }
    }

    [Fact]
    public async Task Un_import_d_attributs_de_groupes_s_applique_sauf_s_il_nomme_deux_fois_un_nouveau_groupe()
    {
        try
        {
            var (auth, infoCompte) = await ProjetAvecAttributs("AttributsGroupesImport");
            string fichier = Path.Combine(_dossier, "groupes.csv");

            File.WriteAllLines(fichier, ["Groupe;Region", "Ventes;\"Sud\"", "Achats;\"Est\"", "Achats;\"Ouest\""]);
            Assert.Equal(500, await GroupesAttributs.ImportCommand.Importer((auth, infoCompte), fichier));
            Assert.Equal(["Nord"], Valeurs(auth, infoCompte, g => g.Groupes.Single(u => u.Nom == "Ventes")));

            File.WriteAllLines(fichier, ["Groupe;Region", "Ventes;\"Sud;Ouest\"", "Achats;\"Est\""]);
            Assert.Equal(0, await GroupesAttributs.ImportCommand.Importer((auth, infoCompte), fichier));
            Assert.Equal(["Sud", "Ouest"], Valeurs(auth, infoCompte, g => g.Groupes.Single(u => u.Nom == "Ventes")));
            Assert.Equal(["Est"], Valeurs(auth, infoCompte, g => g.Groupes.Single(u => u.Nom == "Achats")));
        }
        finally
        {
            await Retirer("AttributsGroupesImport");
        }
    }
}
