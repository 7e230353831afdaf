using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyPage.RUI.VueModele.Regles;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using Xunit;

/// <summary>A France map tile's place in the geographic drill-down of its page (the rule that each block checks on its report).</summary>
public class RegleReportCarteTests
{
    private static ReportCenter Report(EnumGeolocalisation lieu)
    {
        var report = FabriqueReportAndCo.Fabriquer<ReportCenter>(EnumCategorieReport.ReportCenter, null, string.Empty);
        report.ChampLignes.Add(FabriqueChampReport.Fabriquer<ChampReport>(new Champ("lieu", "Lieu", "Lieu", null, null) { ReferentielLocalisation = lieu }, report));
        return report;
    }

    [Fact]
    public void A_commune_map_first_on_its_page_needs_a_master_on_the_map_of_France_and_no_detail_on_it()
    {
        ReportCenter.InitialiserFabriqueReportCenterEtDerivees();
        ChampReportCenter.InitialiserFabriqueReport();
        var palettes = new PalettesManager();
        var dashboard = new Dashboard("Ventes", null, null, palettes, new ThemeProjet(palettes));
        var carte = Report(EnumGeolocalisation.FranceCommune);
        carte.TypeReport = EnumTypeReport.Carte;
        var maitre = Report(EnumGeolocalisation.Region);
        var onglet = new Onglet(null, dashboard);
        onglet.Blocs.AddRange([new Bloc(null) { Report = maitre }, new Bloc(null) { Report = carte, Colonne = 1 }]);
        dashboard.Onglets.Add(onglet);
        var regle = new RegleReportCarte(() => carte, dashboard);

        regle.Verifier();
        Assert.False(regle.IsRespected);

        maitre.AjouterReportAssocie(carte);
        regle.Verifier();
        Assert.True(regle.IsRespected);

        carte.AjouterReportAssocie(Report(EnumGeolocalisation.Departement));
        regle.Verifier();
        Assert.False(regle.IsRespected);
    }
}
