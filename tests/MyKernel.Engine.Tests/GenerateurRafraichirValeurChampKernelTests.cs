using System;
using System.IO;
using System.Linq;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.Engine.Moteur;
using Xunit;

namespace MyKernel.Engine.Tests
{
    /// <summary>
    /// La liste des valeurs d'un champ, comme l'éditeur de filtre la demande au noyau (FiltreValeurVM) sur une source
    /// fichier : chaque valeur une fois.
    /// </summary>
    public sealed class GenerateurRafraichirValeurChampKernelTests : IDisposable
    {
        private readonly string _dossier = Directory.CreateTempSubdirectory("valeurs-champ-").FullName;

        public void Dispose() => Directory.Delete(_dossier, true);

        [Fact]
        public void LesValeursDuChampSontRenduesUneFois()
        {
            var retour = RafraichirClient(true, false);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            var valeurs = retour.Retour.Select(r => { Assert.True(r.IsOperationReussie, r.MessageErreur); return Convert.ToString(r.Retour[0]); });
            Assert.Equal(new[] { "Durand", "Martin" }, valeurs.OrderBy(s => s));
        }

        /// <summary>
        /// La fenêtre des valeurs d'un champ (VoirValeurChampVM) demande aussi le compte, avec le distinct du modèle (non) :
        /// colonne calculée, que le lecteur du fichier ne cherche pas parmi les colonnes du fichier.
        /// </summary>
        [Fact]
        public void LeCompteSuitChaqueValeur()
        {
            var retour = RafraichirClient(false, true);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            var valeurs = retour.Retour.Select(r => { Assert.True(r.IsOperationReussie, r.MessageErreur); return Convert.ToString(r.Retour[0]) + "=" + Convert.ToString(r.Retour[1]); });
            Assert.Equal(new[] { "Durand=2", "Martin=1" }, valeurs.OrderBy(s => s));
        }

        private MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.IEnumerable<MyException.FW.Classe.RetourAvecListErreur<MyKernel.BI.Execution.Classe.Enregistrement>>> RafraichirClient(bool isDistinct, bool isAjouterCount)
        {
            string fichier = Path.Combine(_dossier, "ventes.csv");
            File.WriteAllText(fichier, "Client;Montant\nDurand;100\nMartin;80\nDurand;20\n");
            var config = new ConfigurationFichier(EnumStructure.Texte, EnumAcces.Fichier);
            ((AccesLocal)config.AccesFichier).CheminFichier.StringToPath(fichier);
            ((StructureTexte)config.StructureFichier).IsEntete = true;
            var modele = new ModeleFichier("Ventes", null, config, EnumTypeModele.Texte, false);
            // Le champ du modèle lit la colonne Client du fichier, comme les champs qu'un modèle fichier crée sur sa table.
            Table table = modele.CreerTable(false, "Ventes", modele.Identifiant, true, "VENTES");
            var colonne = new Champ("COL_CLIENT", "Client", "Client", null, table) { Type = EnumChamp.Texte };
            var client = new Champ("CLIENT", "Client", "Client", null, modele) { Type = EnumChamp.Texte, ChampSource = colonne, Calcul = EnumCalcul.NonCalcule };
            modele.ChampDestinations.Add(client);

            return GenerateurRafraichirValeurChampKernel.RafraichirValeurChamp(modele, null, client, new FiltreGroupe(), isDistinct, isAjouterCount, false,
                null, null, EnumTypeExecution.Normal);
        }
    }
}
