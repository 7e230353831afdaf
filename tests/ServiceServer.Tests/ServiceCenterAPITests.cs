using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI.MyEnum;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.DTO;
using VelmeRex.RPC.Client;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The Center's API (082's CenterAPI service) mapped by ServiceServer, through 038's client as the Center's web server
/// makes it: a dashboard of a served project is computed (GetCalcul) and its KPI read under the id handed back; a value
/// asked of a computation that the cache doesn't hold comes back with the cache's error code.
/// </summary>
public class ServiceCenterAPITests
{
    [Fact]
    public void Le_KPI_d_un_tableau_de_bord_calcule_par_le_serveur_se_lit_sous_l_id_du_calcul()
    {
        using var factory = ServeurDeTest.Creer();
        _ = factory.Server;
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory));
        try
        {
            var kpi = TableauDeBordServi.ProjetAvecTableauDeBord(factory, "ProjetCenterKpi", "jdupont", out Dashboard dashboard);
            var client = InjecteurDependanceCenterApiGrpc.CreerServiceCenterApiGrpc(new ConfigurationServeur("localhost"));
            var licence = new AuthLicenceDTO(1, "L1", DateTime.Today, false, null, null, null, EnumLicence.Viewer, EnumInside.Non, string.Empty, string.Empty) { EtatLicence = EnumErreurLicenceLocatives.Ok };

            var calcul = client.GetCalcul("ProjetCenterKpi", "jdupont", "1", dashboard.Identifiant, new List<AttributDTO>(), false, new List<IAuthLicencePermissions> { licence }, string.Empty, string.Empty);
            Assert.True(calcul.IsOperationReussie, calcul.CodeErreur + " " + calcul.MessageErreur + calcul.DetailErreur);

            var valeur = client.GetValeurKPI(long.Parse(calcul.Retour.result.CalculId), kpi.Identifiant, false, "r1");
            Assert.True(valeur.IsOperationReussie, valeur.CodeErreur + " " + valeur.MessageErreur + valeur.DetailErreur);
            Assert.Equal(175m, Convert.ToDecimal(valeur.Retour.result.ValeurPrincipale.Valeur));

            var inconnu = client.GetValeurKPI(42, kpi.Identifiant, false, "r1");
            Assert.False(inconnu.IsOperationReussie);
            Assert.Equal("MoteurCenterHelper-20", inconnu.CodeErreur);
            Assert.False(client.GetCalcul("ProjetCenterKpi", "inconnu", "1", dashboard.Identifiant, new List<AttributDTO>(), false, new List<IAuthLicencePermissions> { licence }, string.Empty, string.Empty).IsOperationReussie);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
            ProjectServerCache.SupprimerProjet(Path.Combine(ServeurDeTest.DossierDonnees, "ProjetCenterKpi"));
        }
    }

    [Fact]
    public void Les_tableaux_de_bord_servis_se_listent_et_se_lisent_avec_leurs_onglets_et_leurs_blocs()
    {
        using var factory = ServeurDeTest.Creer();
        _ = factory.Server;
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory));
        try
        {
            TableauDeBordServi.ProjetAvecTableauDeBord(factory, "ProjetCenterDashboard", "jdupont", out Dashboard dashboard);
            var client = InjecteurDependanceCenterApiGrpc.CreerServiceCenterApiGrpc(new ConfigurationServeur("localhost"));

            var lu = client.GetDashboardById("ProjetCenterDashboard", dashboard.Identifiant, "jdupont", "1", new List<AttributDTO>(), false, string.Empty, string.Empty);
            Assert.True(lu.IsOperationReussie, lu.CodeErreur + " " + lu.MessageErreur + lu.DetailErreur);
            Assert.Equal("Ventes", lu.Retour.Name);
            var bloc = Assert.Single(Assert.Single(lu.Retour.Tabs).Blocs);
            Assert.Equal("kpi", Assert.IsType<CenterReportKPIDTO>(bloc.Report).Id);

            var arbre = client.GetDashboardsEtDiffusions("ProjetCenterDashboard", "jdupont", "1");
            Assert.True(arbre.IsOperationReussie, arbre.CodeErreur + " " + arbre.MessageErreur + arbre.DetailErreur);
            Assert.Equal(dashboard.Identifiant, Assert.Single(arbre.Retour.Dashboards).Id);

            var inconnu = client.GetDashboardById("ProjetCenterDashboard", "inconnu", "jdupont", "1", new List<AttributDTO>(), false, string.Empty, string.Empty);
            Assert.False(inconnu.IsOperationReussie);
            Assert.Equal("ProjetDashboardHelper", inconnu.CodeErreur);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
            ProjectServerCache.SupprimerProjet(Path.Combine(ServeurDeTest.DossierDonnees, "ProjetCenterDashboard"));
        }
    }
}
