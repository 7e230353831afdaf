using System.Collections.Generic;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.Engine.Moteur;
using Xunit;

namespace MyKernel.Engine.Tests
{
    /// <summary>
    /// Le choix des requêtes d'un modèle que lit le calcul d'une classe : les moins nombreuses, dans l'ordre du modèle,
    /// dont les tables tiennent toutes les tables des champs lus.
    /// </summary>
    public sealed class SelecteurRequeteTests
    {
        private readonly Modele _modele = new Modele();

        private Champ ChampDe(Table table, string nom)
        {
            return new Champ(table.Nom + "." + nom, nom, nom, null, table);
        }

        private static IFormuleExecutionBI<Champ> Execution(Champ champ) => new ChampFormuleExecutionBI<Champ>(champ, champ.FormuleTelbeZa, champ.Agregation, champ.Calcul);

        private Requete Requete(string nom, params Table[] tables)
        {
            var requete = new Requete(_modele, nom);
            requete.Tables.AddRange(tables);
            return requete;
        }

        [Fact]
        public void LesRequetesLesMoinsNombreusesQuiCouvrentLesTablesLuesSontChoisies()
        {
            Table clients = _modele.CreerTable(false, "Clients", _modele.Identifiant, true, "CLIENTS");
            Table commandes = _modele.CreerTable(false, "Commandes", _modele.Identifiant, true, "COMMANDES");
            Requete seulementClients = Requete("R1", clients);
            Requete seulementCommandes = Requete("R2", commandes);
            Requete lesDeux = Requete("R3", clients, commandes);
            var requetes = new List<IRequete> { seulementClients, seulementCommandes, lesDeux };

            var champs = new List<IFormuleExecutionBI<Champ>> { Execution(ChampDe(clients, "NOM")), Execution(ChampDe(commandes, "MONTANT")) };
            IReadOnlyList<IRequete> choisies = SelecteurRequete.SelectionnerRequetes(requetes, new List<Jointure>(), champs, null);

            // One query holds both tables: it is preferred to the pair of single-table queries.
            Assert.Same(lesDeux, Assert.Single(choisies));

            // A field of one table only: the first query holding it.
            IReadOnlyList<IRequete> pourLesCommandes = SelecteurRequete.SelectionnerRequetes(requetes, new List<Jointure>(), new List<IFormuleExecutionBI<Champ>> { champs[1] }, null);
            Assert.Same(seulementCommandes, Assert.Single(pourLesCommandes));
        }

        [Fact]
        public void UnChampSurLequelPorteUneJointureNeDemandePasSaTable()
        {
            Table clients = _modele.CreerTable(false, "Clients", _modele.Identifiant, true, "CLIENTS");
            Table commandes = _modele.CreerTable(false, "Commandes", _modele.Identifiant, true, "COMMANDES");
            Champ idClient = ChampDe(clients, "ID");
            Champ client = ChampDe(commandes, "CLIENT");
            Requete seulementCommandes = Requete("R1", commandes);
            var requetes = new List<IRequete> { seulementCommandes };
            var jointure = new Jointure(idClient, client);

            // The clients' id is only read through the join: the query of the orders is enough.
            IReadOnlyList<IRequete> choisies = SelecteurRequete.SelectionnerRequetes(requetes, new List<Jointure> { jointure }, new List<IFormuleExecutionBI<Champ>> { Execution(idClient), Execution(ChampDe(commandes, "MONTANT")) }, null);

            Assert.Same(seulementCommandes, Assert.Single(choisies));
        }
    }
}
