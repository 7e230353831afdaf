using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur.Generateur;
using MyTranslation.FW.MyEnum;
using Xunit;

namespace MyKernel.BI.Tests
{
    /// <summary>
    /// Les enregistrements d'une source locale (fichier texte) calculés, filtrés et agrégés par le moteur hors SQL
    /// (GenerateurListeEnregistrementSourceLocale sur MoteurGenerationEnregistementNonSQL).
    /// </summary>
    public sealed class SourceLocaleTests : IDisposable
    {
        private readonly string _dossier = Directory.CreateTempSubdirectory("source-locale-").FullName;
        private readonly ConfigurationMySystemLocal _configuration;
        private readonly ModeleFichier _modele;
        private readonly Champ _client;
        private readonly Champ _montant;

        public SourceLocaleTests()
        {
            _configuration = new ConfigurationMySystemLocal(_dossier, EnumProduit.MyRecord);
            Directory.CreateDirectory(_configuration.CheminDossierDonnee());
            File.WriteAllText(Path.Combine(_configuration.CheminDossierDonnee(), "ventes.csv"), "Client;Montant\nDurand;100\nMartin;80\nDurand;20\nMartin;80\n");
            var config = new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Fichier);
            ((AccesLocal)config.AccesFichier).CheminFichier.StringToPath("ventes.csv");
            ((StructureTexte)config.StructureFichier).IsEntete = true;
            _modele = new ModeleFichier("Ventes", null, config, EnumTypeModele.Texte, false);
            _client = new Champ("CLIENT", "Client", "Client", null, _modele) { Type = EnumChamp.Texte };
            _montant = new Champ("MONTANT", "Montant", "Montant", null, _modele) { Type = EnumChamp.Decimal };
            _modele.ChampDestinations.Add(_client);
            _modele.ChampDestinations.Add(_montant);
        }

        public void Dispose() => Directory.Delete(_dossier, true);

        private List<object[]> Generer(bool isDistinct, FiltreGroupe where, params Champ[] champs)
        {
            var retour = GenerateurListeEnregistrementSourceLocale.GenererListeEnregistrementSourceLocale(_modele, new IdentifiantConnexion(),
                champs.Select(FabriqueFormuleExecution.CreerChampFormuleExecutionBI).ToList(), where, new FiltreGroupe(), isDistinct,
                new GestionnaireFichierSource(new ManagerCheminFichier(_configuration)), null, false, () => false);
            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            return retour.Retour.Select(r => { Assert.True(r.IsOperationReussie, r.MessageErreur); return r.Retour.GetTableau(); }).ToList();
        }

        [Fact]
        public void LesMontantsSontSommesParClient()
        {
            _montant.Agregation = EnumAgregation.Somme;

            var lignes = Generer(false, new FiltreGroupe(), _client, _montant);

            Assert.Equal(new[] { "Durand:120", "Martin:160" }, lignes.Select(l => l[0] + ":" + Convert.ToDecimal(l[1])).OrderBy(s => s));
        }

        [Fact]
        public void LeDistinctNeGardeQueLesLignesDifferentesEtLeFiltreLesRestreint()
        {
            Assert.Equal(3, Generer(true, new FiltreGroupe(), _client, _montant).Count);

            var interpretation = Interpreteur.Interpreter("[CLIENT] = \"Martin\"", EnumLangue.Sql, false, new ContainerGenerateurIdentifiantChamp(_modele), null);
            Assert.True(interpretation.IsOperationReussie, interpretation.MessageErreur);
            var filtre = new Filtre();
            ((IFormuleOnlyBI)filtre).FormuleTelbeZa = interpretation.Retour;
            var where = new FiltreGroupe();
            where.Add(filtre);

            var lignes = Generer(false, where, _client, _montant);

            Assert.Equal(new[] { "Martin", "Martin" }, lignes.Select(l => l[0]));
        }
        [Fact]
        public void LesLignesDUnClasseurSontSommeesParClient()
        {
            using (var classeur = new ClosedXML.Excel.XLWorkbook())
            {
                var feuille = classeur.AddWorksheet("Ventes");
                feuille.Cell(1, 1).Value = "Client";
                feuille.Cell(1, 2).Value = "Montant";
                feuille.Cell(2, 1).Value = "Durand";
                feuille.Cell(2, 2).Value = 100;
                feuille.Cell(3, 1).Value = "Martin";
                feuille.Cell(3, 2).Value = 80;
                feuille.Cell(4, 1).Value = "Durand";
                feuille.Cell(4, 2).Value = 20;
                classeur.SaveAs(Path.Combine(_configuration.CheminDossierDonnee(), "ventes.xlsx"));
            }
            var config = new ConfigurationFichier(EnumStructure.Excel, EnumAcces.Fichier);
            ((AccesLocal)config.AccesFichier).CheminFichier.StringToPath("ventes.xlsx");
            var modele = new ModeleFichier("Ventes", null, config, EnumTypeModele.Excel, false);
            var client = new Champ("CLIENT", "Client", "Client", null, modele) { Type = EnumChamp.Texte };
            var montant = new Champ("MONTANT", "Montant", "Montant", null, modele) { Type = EnumChamp.Decimal, Agregation = EnumAgregation.Somme };
            modele.ChampDestinations.Add(client);
            modele.ChampDestinations.Add(montant);

            var retour = GenerateurListeEnregistrementSourceLocale.GenererListeEnregistrementSourceLocale(modele, new IdentifiantConnexion(),
                new[] { client, montant }.Select(FabriqueFormuleExecution.CreerChampFormuleExecutionBI).ToList(), new FiltreGroupe(), new FiltreGroupe(), false,
                new GestionnaireFichierSource(new ManagerCheminFichier(_configuration)), null, false, () => false);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            var lignes = retour.Retour.Select(r => { Assert.True(r.IsOperationReussie, r.MessageErreur + r.DetailErreur); return r.Retour.GetTableau(); }).ToList();
            Assert.Equal(new[] { "Durand:120", "Martin:80" }, lignes.Select(l => l[0] + ":" + Convert.ToDecimal(l[1])).OrderBy(s => s));
        }

        [Fact]
        public void UnFichierAbsentRendUneErreurSansEnregistrement()
        {
            File.Delete(Path.Combine(_configuration.CheminDossierDonnee(), "ventes.csv"));

            var retour = GenerateurListeEnregistrementSourceLocale.GenererListeEnregistrementSourceLocale(_modele, new IdentifiantConnexion(),
                new[] { _client }.Select(FabriqueFormuleExecution.CreerChampFormuleExecutionBI).ToList(), new FiltreGroupe(), new FiltreGroupe(), false,
                new GestionnaireFichierSource(new ManagerCheminFichier(_configuration)), null, false, () => false);

            Assert.False(retour.IsOperationReussie && retour.Retour.All(r => r.IsOperationReussie));
        }
    }
}
