using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using MyDatabase.Data.Config;
using MyDatabase.Interface.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Interface;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.Engine.Moteur;
using Xunit;

namespace MyKernel.Engine.Tests
{
    /// <summary>
    /// Un modèle à deux requêtes (les ventes, les stocks) liées par un lien virtuel sur le client, lu par la génération
    /// multi-requête sur une source SQLite : une requête par table, leurs lignes fusionnées sur le client.
    /// </summary>
    [Collection("Connecteurs")]
    public sealed class MultiRequeteTests : IDisposable
    {
        private readonly string _dossier = Directory.CreateTempSubdirectory("multi-requete-").FullName;

        static MultiRequeteTests()
        {
            MyDatabase.Data.FabriqueConnecteurCoreInitialiseur.Initialiser(false);
        }

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            Directory.Delete(_dossier, true);
        }

        [Fact]
        public void LesLignesDesDeuxRequetesSontFusionneesSurLeLienVirtuel()
        {
            string fichier = Path.Combine(_dossier, "ventes.db");
            using (var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString))
            {
                connexion.Open();
                using var commande = connexion.CreateCommand();
                commande.CommandText = "CREATE TABLE VENTES (CLIENT TEXT, MONTANT REAL); INSERT INTO VENTES VALUES ('Martin', 80), ('Durand', 120);" +
                                       "CREATE TABLE STOCKS (CLIENT TEXT, QUANTITE REAL); INSERT INTO STOCKS VALUES ('Durand', 5), ('Martin', 3);";
                commande.ExecuteNonQuery();
            }
            BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("ventes", EnumConnexion.SQLite);
            baseDeDonnee.Parametre[Constantes.Fichier] = fichier;
            baseDeDonnee.Parametre[Constantes.Mdp] = string.Empty;
            var connexionBdd = new ConnexionBaseDeDonnee("Ventes", null) { ConnexionType = EnumConnexion.SQLite };
            connexionBdd.BaseDeDonnees.Add(baseDeDonnee);
            connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimTableG] = connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimChampG] = "\"";
            connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimTableD] = connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimChampD] = "\"";

            var modele = new Modele();
            Table ventes = modele.CreerTable(false, "VENTES", modele.Identifiant, true, "VENTES");
            Table stocks = modele.CreerTable(false, "STOCKS", modele.Identifiant, true, "STOCKS");
            Champ ColonneDe(Table table, string nom, EnumChamp type)
            {
                var colonne = new Champ(table.Nom + nom, nom, nom, null, table) { Type = type };
                table.AjouterChampBase(colonne);
                return colonne;
            }
            Champ clientVente = ColonneDe(ventes, "CLIENT", EnumChamp.Texte);
            Champ montant = ColonneDe(ventes, "MONTANT", EnumChamp.Decimal);
            Champ clientStock = ColonneDe(stocks, "CLIENT", EnumChamp.Texte);
            Champ quantite = ColonneDe(stocks, "QUANTITE", EnumChamp.Decimal);
            foreach (var (nomRequete, table) in new[] { ("R1", ventes), ("R2", stocks) })
            {
                var requete = new Requete(modele, nomRequete);
                requete.Tables.Add(table);
                modele.Requetes.Add(requete);
            }
            modele.LiensVirtuels.Add(new Jointure(clientVente, clientStock));
            // Les champs du modèle lisent chacun une colonne d'une table, comme les champs de destination d'un modèle.
            var champs = new List<IFormuleExecutionBI<Champ>>();
            foreach (var (nom, source, agregation) in new[] { ("CLIENT", clientVente, EnumAgregation.Aucune), ("MONTANT", montant, EnumAgregation.Somme), ("QUANTITE", quantite, EnumAgregation.Somme) })
            {
                var champ = new Champ(nom, nom, nom, null, modele) { Type = source.Type, ChampSource = source, Agregation = agregation };
                modele.ChampDestinations.Add(champ);
                champs.Add(new ChampFormuleExecutionBI<Champ>(champ, champ.FormuleTelbeZa, champ.Agregation, champ.Calcul));
            }

            var retour = GenerateurListeEnregistrementMultiRequete.GenererListeEnregistrementMultiRequete(modele, baseDeDonnee, champs, null!, null!, false,
                connexionBdd, false, null!, EnumTypeExecution.RequeteDW, () => false);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            var lignes = retour.Retour!.Select(r => string.Join(";", Enumerable.Range(0, 3).Select(i => Convert.ToString(r.Retour[i], System.Globalization.CultureInfo.InvariantCulture)))).OrderBy(s => s);
            Assert.Equal(new[] { "Durand;120;5", "Martin;80;3" }, lignes);
        }
    }
}
