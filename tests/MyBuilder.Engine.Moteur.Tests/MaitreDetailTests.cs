using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using Xunit;

namespace MyBuilder.Engine.Moteur.Tests
{
    public class MaitreDetailTests
    {
        private static (ReportBuilder report, ChampReport client) ReportAvecUnChampClient()
        {
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(EnumCategorieReport.ReportBuilder, null, null);
            var client = report.CreerChampReport(new Champ("C1", "CLIENT", "Client", null, null), EnumFonction.Ligne);
            report.ChampLignes.Add(client);
            return (report, client);
        }

        [Fact]
        public void UneLigneMaitre_FiltreLeDetailSurLaValeurDeSonChamp()
        {
            var (report, client) = ReportAvecUnChampClient();
            var where = new FiltreGroupe("OR-DETAIL", null);
            var wheres = new Dictionary<ReportExecutableBase, FiltreGroupe> { [report] = where };
            var ligne = new MaitreDetailEnregistremet(new[] { new MaitreDetailValeur("ACME") });

            MaitreDetailHelper.GenererFiltresMaitreDetail(report, wheres, new[] { ligne });

            var groupeEt = Assert.IsType<FiltreGroupe>(Assert.Single(where.Liste));
            Assert.Equal(EnumOperateurLogique.And, groupeEt.Operateur);
            var filtre = Assert.IsType<FiltreReport>(Assert.Single(groupeEt.Enumerer().OfType<Filtre>()));
            Assert.Same(client, filtre.Champ);
            Assert.Equal(new[] { "ACME" }, filtre.Valeur1);
        }

        [Fact]
        public void UneLigneMaitreSansValeur_NAjouteAucunFiltre()
        {
            var (report, _) = ReportAvecUnChampClient();
            var where = new FiltreGroupe("OR-DETAIL", null);
            var wheres = new Dictionary<ReportExecutableBase, FiltreGroupe> { [report] = where };
            var ligne = new MaitreDetailEnregistremet(new[] { new MaitreDetailValeur((object)null) });

            MaitreDetailHelper.GenererFiltresMaitreDetail(report, wheres, new[] { ligne });

            var groupeEt = Assert.IsType<FiltreGroupe>(Assert.Single(where.Liste));
            Assert.Empty(groupeEt.Liste);
        }

        [Fact]
        public void UneDateDeLaLigneMaitre_EstEcriteSansCulture()
        {
            var champ = new Champ("C1", "JOUR", "Jour", null, null) { Type = EnumChamp.Date };
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                Assert.Equal("2026-12-13", MaitreDetailHelper.FormaterValeurFiltre("13/12/2026", champ));
                Assert.Equal("pas une date", MaitreDetailHelper.FormaterValeurFiltre("pas une date", champ));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void LesFiltresDuMaitre_SontCopiesDansLeDetailQuiRetientSesChampsMaitres()
        {
            var (maitre, client) = ReportAvecUnChampClient();
            var (detail, _) = ReportAvecUnChampClient();
            var filtresMaitre = new FiltreGroupe("OR-MAITRE", null);
            filtresMaitre.Liste.Add(new FiltreReport(maitre, "F1", filtresMaitre) { Champ = client });
            var filtresWhere = new Dictionary<ReportExecutableBase, FiltreGroupe> { [detail] = filtresMaitre };

            MaitreDetailHelper.AppliquerFiltresMaitreDetail(maitre, detail, filtresWhere, new Dictionary<ReportExecutableBase, FiltreGroupe>());

            var copie = Assert.IsType<FiltreGroupe>(Assert.Single(detail.FiltreWhere.Liste));
            Assert.NotSame(filtresMaitre, copie);
            Assert.Same(detail.FiltreWhere, copie.Parent);
            Assert.Single(filtresMaitre.Liste);
            Assert.Equal(new[] { client }, detail.ChampMaitre);
            Assert.Empty(detail.FiltreHaving.Liste);
        }
    }
}
