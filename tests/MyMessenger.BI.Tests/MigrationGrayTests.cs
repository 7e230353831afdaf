using System.Collections.Generic;
using System.Linq;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.Classe.MigrationGray;
using Xunit;

namespace MyMessenger.BI.Tests
{
    public class MigrationGrayTests
    {
        [Fact]
        public void UnDossierDeLAncienFormatDevientUnDossierDeDiffusionsAvecSesSousDossiers()
        {
            var ventes = new DiffusionGroupeGray("Ventes", null);
            var mensuel = new DiffusionGroupeGray("Mensuel", ventes);
            ventes.ListeDiffusion.Add(mensuel);
            mensuel.ListeDiffusion.Add(new DiffusionGroupeGray("Regions", mensuel));

            Assert.Equal(new[] { "Ventes", "Mensuel", "Regions" }, new[] { ventes }.Aplatir().Select(d => d.Nom));

            var groupe = Assert.IsType<DiffusionGroupe>(Assert.Single(ventes.CreateDiffusionEnumerator(null, null, new Dictionary<string, string>())));
            var sousGroupe = Assert.IsType<DiffusionGroupe>(Assert.Single(groupe.Liste));
            Assert.Equal(("Ventes", "Mensuel", "Regions"), (groupe.Nom, sousGroupe.Nom, Assert.Single(sousGroupe.Liste).Nom));
        }
    }
}
