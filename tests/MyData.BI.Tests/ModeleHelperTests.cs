using System.Collections.Generic;
using System.Linq;
using MyData.BI.Helper;
using MyKernel.BI.BI.Classe;
using Xunit;

namespace MyData.BI.Tests
{
    /// <summary>
    /// Une table d'un modèle redéfinie (ses champs relus de la source) : les champs retrouvés par leur nom SQL gardent
    /// leur identifiant, les nouveaux en reçoivent un.
    /// </summary>
    public sealed class ModeleHelperTests
    {
        [Fact]
        public void Les_champs_retrouves_gardent_leur_identifiant_et_les_nouveaux_en_recoivent_un()
        {
            var modele = new Modele();
            Table clients = modele.CreerTable(false, "Clients", modele.Identifiant, true, "CLIENTS");
            var nomAvant = new Champ("cliNom", "NOM", "Nom", null, clients);
            var villeAvant = new Champ("cliVille", "VILLE", "Ville", null, clients);
            clients.Champs.Add(nomAvant);
            clients.Champs.Add(villeAvant);
            var avant = new List<ChampBase>(clients.Champs);

            // The source now gives NOM again and a new CODE; VILLE is gone.
            var apres = new List<ChampBase> { new Champ(null, "NOM", "Nom", null, clients), new Champ(null, "CODE", "Code", null, clients) };
            ModeleHelper.SychroniserChampsTable(modele, clients, avant, apres);

            List<Champ> champs = clients.Champs.OfType<Champ>().ToList();
            Assert.Equal(new[] { "NOM", "CODE" }, champs.Select(c => c.NomSQL));
            Assert.Equal("cliNom", champs[0].Identifiant);
            Assert.False(string.IsNullOrEmpty(champs[1].Identifiant));
            Assert.NotEqual("cliVille", champs[1].Identifiant);
            Assert.NotEqual(champs[0].Identifiant, champs[1].Identifiant);
        }

        [Fact]
        public void Un_identifiant_retrouve_deja_pris_par_une_autre_table_est_change()
        {
            var modele = new Modele();
            Table clients = modele.CreerTable(false, "Clients", modele.Identifiant, true, "CLIENTS");
            Table commandes = modele.CreerTable(false, "Commandes", modele.Identifiant, true, "COMMANDES");
            commandes.Champs.Add(new Champ("code", "CODE", "Code", null, commandes));
            var avant = new List<ChampBase> { new Champ("code", "CODE", "Code", null, clients), new Champ("cliPays", "PAYS", "Pays", null, clients) };

            ModeleHelper.SychroniserChampsTable(modele, clients, avant, new List<ChampBase> { new Champ(null, "CODE", "Code", null, clients), new Champ(null, "PAYS", "Pays", null, clients) });

            List<Champ> champs = clients.Champs.OfType<Champ>().ToList();
            Assert.NotEqual("code", champs[0].Identifiant);
            Assert.Equal("cliPays", champs[1].Identifiant);
        }
    }
}
