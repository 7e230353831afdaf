using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyServer.Service.Classe;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using VelmeRex.BI.MyEnum;
using Xunit;

namespace MyServer.Service.Tests;

/// <summary>
/// The server's project (ProjetServeur) keeps the usage scan of its models up to date as dashboards are saved and
/// deleted: the impact of a model or field lists the dashboards that use it, with their owners.
/// </summary>
public class ScanneurProjetTests
{
    private static (ProjetServeur, Dashboard, Modele, Champ) ProjetAvecTableauDeBord()
    {
        var projet = new ProjetServeur(EnumProduit.Server) { Nom = "Ventes" };
        var proprietaire = new Utilisateur(projet, projet.GestionUtilisateurs, "durand") { Prenom = "Jean", NomUtilisateur = "Durand" };
        projet.GestionUtilisateurs.Utilisateurs.Add(proprietaire);

        var modele = new ModeleFichier("Commandes", null, new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Fichier), EnumTypeModele.Texte, false);
        var champ = new Champ("CLIENT", "Client", "Client", null, modele) { Type = EnumChamp.Texte };

        ReportCenter.InitialiserFabriqueReportCenterEtDerivees();
        ChampReportCenter.InitialiserFabriqueReport();
        var palettes = new PalettesManager();
        var dashboard = new Dashboard("Synthèse", null, null, palettes, new ThemeProjet(palettes));
        dashboard.Droit.DroitUtilisateursBase.Add(new ItemDroitUtilisateurBase(proprietaire, EnumDroit.Proprietaire));
        var rapport = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, null, string.Empty);
        rapport.Modele = modele;
        rapport.ChampLignes.Add(rapport.CreerChampReport(champ, EnumFonction.Ligne));
        var onglet = new Onglet(null, dashboard);
        onglet.Blocs.Add(new Bloc(null) { Report = rapport });
        dashboard.Onglets.Add(onglet);
        return (projet, dashboard, modele, champ);
    }

    [Fact]
    public void Un_tableau_de_bord_enregistre_figure_dans_l_impact_de_son_modele_et_de_ses_champs_puis_en_sort_a_sa_suppression()
    {
        var (projet, dashboard, modele, champ) = ProjetAvecTableauDeBord();

        projet.OnEnregistrerDashboard(dashboard);

        var impact = Assert.Single(projet.ScanProjet.GetImpactEtDependanceModeles([modele.Identifiant])[modele.Identifiant]);
        Assert.Equal((EnumImpactEtDependanceTypeItemImpacted.TableauDeBord, "Synthèse", dashboard.Identifiant), (impact.Type, impact.Nom, impact.Identifiant));
        Assert.Equal("durand", Assert.Single(impact.Proprietaires).Login);
        Assert.Single(projet.ScanProjet.GetImpactEtDependanceItemImpacted([(modele.Identifiant, champ.Identifiant)])[(modele.Identifiant, champ.Identifiant)]);

        // Saved again, the dashboard is listed once.
        projet.OnEnregistrerDashboard(dashboard);
        Assert.Single(projet.ScanProjet.GetImpactEtDependanceModeles([modele.Identifiant])[modele.Identifiant]);

        projet.OnSupprimerDashboard(dashboard.Identifiant);
        Assert.Empty(projet.ScanProjet.GetImpactEtDependanceModeles([modele.Identifiant]));
        Assert.Empty(projet.ScanProjet.GetImpactEtDependanceItemImpacted([(modele.Identifiant, champ.Identifiant)]));
    }

    [Fact]
    public void Une_diffusion_qui_envoie_le_tableau_de_bord_figure_dans_l_impact_de_son_modele_avec_son_createur()
    {
        var (projet, dashboard, modele, _) = ProjetAvecTableauDeBord();
        projet.OnEnregistrerDashboard(dashboard);
        var diffusion = new MyMessenger.BI.BI.Classe.DiffusionFTP("Envoi du lundi", null) { Createur = projet.GestionUtilisateurs.Utilisateurs[0] };
        diffusion.ListeFichierDiffused.Add(new MyMessenger.BI.BI.Classe.FichierDiffused { Source = "Synthèse.xlsx" });
        var autre = new MyMessenger.BI.BI.Classe.DiffusionFTP("Autre envoi", null);
        autre.ListeFichierDiffused.Add(new MyMessenger.BI.BI.Classe.FichierDiffused { Source = "Autre.xlsx" });

        projet.ScanProjet.ScanDiffusion(diffusion, null!);
        projet.ScanProjet.ScanDiffusion(autre, null!);

        var envoi = Assert.Single(projet.ScanProjet.GetImpactEtDependanceModeles([modele.Identifiant])[modele.Identifiant], i => i.Type == EnumImpactEtDependanceTypeItemImpacted.Diffusion);
        Assert.Equal(("Envoi du lundi", "durand"), (envoi.Nom, Assert.Single(envoi.Proprietaires).Login));

        projet.ScanProjet.RenameDiffusion(diffusion, "Envoi du mardi");
        projet.ScanProjet.DeleteDashboard(dashboard);
        Assert.Equal("Envoi du mardi", Assert.Single(projet.ScanProjet.GetImpactEtDependanceModeles([modele.Identifiant])[modele.Identifiant]).Nom);
    }

    [Fact]
    public void Le_filtre_de_donnees_d_un_groupe_figure_dans_l_impact_du_champ_qu_il_lit_une_seule_fois()
    {
        var (projet, _, modele, champ) = ProjetAvecTableauDeBord();
        var groupe = new UtilisateurGroupe(projet, projet.GestionUtilisateurs) { Nom = "Commerciaux" };
        groupe.FiltreWhere = new FiltreGroupe();
        var filtre = new FiltreUtilisateur(projet, "F1", groupe.FiltreWhere) { Champ = champ };
        filtre.ChangerOwner(modele);
        groupe.FiltreWhere.Liste.Add(filtre);
        projet.GestionUtilisateurs.Groupes.Add(groupe);

        projet.ScanProjet.ScanFiltreUtilisateurGroupe(projet.GestionUtilisateurs, null!);
        projet.ScanProjet.ScanFiltreUtilisateurGroupe(projet.GestionUtilisateurs, null!);

        var impact = Assert.Single(projet.ScanProjet.GetImpactEtDependanceItemImpacted([(modele.Identifiant, champ.Identifiant)])[(modele.Identifiant, champ.Identifiant)]);
        Assert.Equal((EnumImpactEtDependanceTypeItemImpacted.Filtre, "Commerciaux"), (impact.Type, impact.Nom));
        Assert.True(Assert.Single(impact.Proprietaires).IsGroupe);

        projet.ScanProjet.ClearAllFiltreUtilisateurGroupe();
        Assert.Empty(projet.ScanProjet.GetImpactEtDependanceItemImpacted([(modele.Identifiant, champ.Identifiant)]));
    }
}
