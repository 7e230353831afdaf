using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.MyEnum;
using MyDatabase.Data.Config;
using MyDatabase.Interface.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;
using MyKernel.Engine.Moteur.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyBuilder.BI.Classe;
using Xunit;

namespace MyBuilder.Engine.Moteur.Tests
{
    /// <summary>
    /// La création d'un tableau telle que le service du serveur la mène (CreationTableau) : la connexion, le modèle et
    /// le report reçus sous leur forme persistée, le listing calculé sur la source SQLite du modèle.
    /// </summary>
    public sealed class CreationTableauTests : IDisposable
    {
        private readonly string _dossier = Directory.CreateTempSubdirectory("creation-tableau-").FullName;
        private Champ _annee, _canal;

        public void Dispose()
        {
            SqliteConnection.ClearAllPools();
            Directory.Delete(_dossier, true);
        }

        private static GroupePersistantBinaire Groupe(string cle, Action<GroupePersistantDico> enregistrer)
        {
            var groupe = new GroupePersistantDico(cle);
            enregistrer(groupe);
            return groupe.ToGroupePersistantBinaire();
        }

        /// <summary>La connexion SQLite des ventes et son modèle (table Vente : Region, Montant).</summary>
        private (ConnexionBaseDeDonnee, Modele, Champ region, Champ montant) Source()
        {
            string fichier = Path.Combine(_dossier, "ventes.db");
            using (var connexion = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = fichier, Pooling = false }.ConnectionString))
            {
                connexion.Open();
                using var commande = connexion.CreateCommand();
                commande.CommandText = "CREATE TABLE Vente (Id INTEGER PRIMARY KEY, Region TEXT, Montant REAL, Annee INTEGER, Canal TEXT);" +
                                       "INSERT INTO Vente VALUES (1, 'Nord', 100, 2023, 'Web'), (2, 'Sud', 40, 2024, 'Web'), (3, 'Est', 35, 2024, 'Magasin');";
                commande.ExecuteNonQuery();
            }
            BaseDeDonnee baseDeDonnee = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion("ventes", EnumConnexion.SQLite);
            baseDeDonnee.Parametre[Constantes.Fichier] = fichier;
            baseDeDonnee.Parametre[Constantes.Mdp] = string.Empty;
            var connexionBdd = new ConnexionBaseDeDonnee("Ventes", null) { ConnexionType = EnumConnexion.SQLite };
            connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimTableG] = connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimChampG] = "\"";
            connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimTableD] = connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimChampD] = "\"";
            connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimDateG] = connexionBdd.SyntaxeSQL[EnumSyntaxeSQL.DelimDateD] = "'";
            connexionBdd.BaseDeDonnees.Add(baseDeDonnee);

            var modele = new Modele { Parent = connexionBdd };
            Table vente = modele.CreerTable(false, "Vente", modele.Identifiant, true, "VENTE");
            Champ region = ReportCalculeDepuisSQLiteTests.ChampDuModele(modele, vente, "region", "Region", EnumChamp.Texte);
            Champ montant = ReportCalculeDepuisSQLiteTests.ChampDuModele(modele, vente, "montant", "Montant", EnumChamp.Decimal);
            _annee = ReportCalculeDepuisSQLiteTests.ChampDuModele(modele, vente, "annee", "Annee", EnumChamp.Entier);
            _canal = ReportCalculeDepuisSQLiteTests.ChampDuModele(modele, vente, "canal", "Canal", EnumChamp.Texte);
            connexionBdd.Liste.Add(modele);
            return (connexionBdd, modele, region, montant);
        }

        /// <summary>La session de création : le modèle tel que son chargement le range, la connexion reçue persistée.</summary>
        private static async Task<CreationTableau> Session(ConnexionBaseDeDonnee connexion, Modele modele)
        {
            var creation = new CreationTableau(null, null, -1, null);
            ((List<Modele>)typeof(CreationTableau).GetField("models", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(creation)).Add(modele);
            Assert.True((await creation.AjouterConnexionAsync(Groupe(connexion.Cle, g => connexion.Enregistrer(g)))).IsOperationReussie);
            return creation;
        }

        /// <summary>Le tableau mis en forme que CreationTableau calcule pour le report, sa connexion et son modèle reçus.</summary>
        private static async Task<MyKernel.BI.Moteur.Classe.TableauTableurAvecRupture> Calculer(ConnexionBaseDeDonnee connexion, Modele modele, ReportBuilder report, bool isViderReport = false, DateTime? dateHorodate = null)
        {
            var creation = await Session(connexion, modele);
            var retour = await creation.CreerTableauAsync(MyTableur.FW.FW.MyEnum.EnumTableur.Excel, Groupe(report.Cle, g => report.Enregistrer(g, EnumEnregistrerArgs.AvecDependantRecursif)), isViderReport, dateHorodate, new RecuperateurValeurs(), null);

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            return Assert.Single(retour.Retour.GetTableaux());
        }

        private static ChampReport ChampSur(ReportBuilder report, Champ champ) => report.CreerChampReport(champ, EnumFonction.Listing);

        /// <summary>Les lignes du tableau, ses cellules séparées par « | ».</summary>
        private static IEnumerable<string> Lignes(MyKernel.BI.Moteur.Classe.TableauTableurAvecRupture tableau)
            => Enumerable.Range(0, tableau.Hauteur).Select(y => string.Join("|", Enumerable.Range(0, tableau.Largeur).Select(x => tableau[x, y]?.Valeur)));

        /// <summary>
        /// La session reçoit la connexion mais pas le modèle du report : le report rechargé n'a pas de source, son calcul
        /// est refusé et l'erreur revient avec une liste vide. (Un modèle persisté ne se recharge pas ici : son drapeau de
        /// licence commerciale est chiffré par MyDES, que le README range parmi les textes cachés.)
        /// </summary>
        [Fact]
        public async Task UnReportDontLeModeleNAPasEteRecuNEstPasCalcule()
        {
            var (connexion, modele, region, _) = Source();
            var report = ReportCalculeDepuisSQLiteTests.Report(modele, EnumTypeReport.Listing);
            report.ChampListings.Add(ChampSur(report, region));

            var creation = new CreationTableau(null, null, -1, null);
            Assert.True((await creation.AjouterConnexionAsync(Groupe(connexion.Cle, g => connexion.Enregistrer(g)))).IsOperationReussie);

            var recuperateur = new RecuperateurValeurs();
            var retour = await creation.CreerSousTableauAsync(Groupe(report.Cle, g => report.Enregistrer(g, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.AvecDependantRecursif)), false, recuperateur, false, null);

            Assert.False(retour.IsOperationReussie);
            Assert.Empty(retour.Retour);
            Assert.Equal(retour.MessageErreur, recuperateur.RetourErreur);
        }

        /// <summary>
        /// Un listing calculé par CreationTableau rend son en-tête, une ligne par vente, puis sa ligne de total : le libellé du total
        /// à la place de la région, les montants sommés. (Le modèle est donné à la session tel que son chargement le
        /// range : voir le test précédent.)
        /// </summary>
        [Fact]
        public async Task UnListingCalculeRendSesLignesEtSaLigneDeTotal()
        {
            var (connexion, modele, report) = ListingAvecTotal();

            var tableau = await Calculer(connexion, modele, report);

            var lignes = Enumerable.Range(0, tableau.Hauteur).Select(y => (tableau[0, y]?.Valeur, tableau[1, y]?.Valeur)).Where(l => l.Item2 != null).ToList();
            Assert.Equal(new object[] { "Region", "Nord", "Sud", "Est", "Total" }, lignes.Select(l => l.Item1));
            Assert.Equal(new[] { 100m, 40m, 35m, 175m }, lignes.Skip(1).Select(l => Convert.ToDecimal(l.Item2)));
        }

        /// <summary>
        /// Le listing mis en forme par MoteurMiseEnForme : ses valeurs et son total portent le masque de leur champ ; un report horodaté a sous son tableau la date de l'exécution au masque date-heure.
        /// Le format propre du listing, rechargé avec le report, habille son en-tête, ses lignes et sa ligne de total.
        /// </summary>
        [Fact]
        public async Task UnListingMisEnFormePorteLeMasqueDeSesChampsEtSonHorodatage()
        {
            var (connexion, modele, report) = ListingAvecTotal();
            report.ChampListings[1].Masque = new MasqueAffichage("# ##0.00 €");
            report.ProprieteGenerale.IsHorodate = true;
            report.FormatListing.LibelleListing.FontName = "Verdana";
            report.FormatListing.Ligne1Listing.ForeColor = System.Drawing.Color.Navy;
            report.FormatListing.TotalListing.IsGras = true;
            var execution = new DateTime(2026, 3, 2, 9, 30, 0);

            var tableau = await Calculer(connexion, modele, report, false, execution);

            Assert.Equal(6, tableau.Hauteur);
            Assert.All(Enumerable.Range(1, 4), y => Assert.Equal("# ##0.00 €", tableau[1, y].Masque));
            Assert.All(Enumerable.Range(1, 4), y => Assert.Equal(report.ChampListings[0].Masque.MasqueNatif, tableau[0, y].Masque));
            Assert.Equal((execution, MasqueAffichageHelper.GetMasqueNatif(EnumMasqueAffichage.MasqueDateHeure)), (tableau[0, 5].Valeur, tableau[0, 5].Masque));
            Assert.Equal(("Verdana", System.Drawing.Color.Navy.ToArgb(), true), (tableau[1, 0].Format?.FontName, tableau[0, 2].Format?.ForeColor?.ToArgb(), tableau[1, 4].Format?.IsGras));
        }

        /// <summary>
        /// Le listing vidé (généré sans données) garde son en-tête sur une ligne vide, sans ligne de total.
        /// </summary>
        [Fact]
        public async Task UnListingVideNAQueSonEnTete()
        {
            var (connexion, modele, report) = ListingAvecTotal();

            var tableau = await Calculer(connexion, modele, report, true);

            Assert.Equal(2, tableau.Hauteur);
            Assert.Equal(new object[] { "Region", "Montant" }, new[] { tableau[0, 0].Valeur, tableau[1, 0].Valeur });
            Assert.Null(tableau[1, 1]?.Valeur);
        }

        /// <summary>Les ventes par région en listing, leur montant sommé, et le total du listing.</summary>
        private (ConnexionBaseDeDonnee, Modele, ReportBuilder) ListingAvecTotal()
        {
            var (connexion, modele, region, montant) = Source();
            var report = ReportCalculeDepuisSQLiteTests.Report(modele, EnumTypeReport.Listing);
            ChampReport champMontant = report.CreerChampReport(montant, EnumFonction.Listing);
            champMontant.Agregation = EnumAgregation.Somme;
            report.ChampListings.AddRange(new[] { ChampSur(report, region), champMontant });
            report.ProprieteListing.ProprieteTotalListing.Totaux.Add(new Total("Total"));
            return (connexion, modele, report);
        }

        /// <summary>
        /// Le zoom sur une cellule du listing rend l'enregistrement de sa ligne ; un clic hors du tableau ne désigne
        /// aucune ligne et le zoom est refusé.
        /// </summary>
        [Fact]
        public async Task LeZoomSurUneLigneDuListingRendSonEnregistrement()
        {
            var (connexion, modele, report) = ListingAvecTotal();
            var creation = await Session(connexion, modele);
            GroupePersistantBinaire groupe = Groupe(report.Cle, g => report.Enregistrer(g, EnumEnregistrerArgs.AvecDependantRecursif));

            var zoom = await creation.CreerEnregistrementZoomAsync(MyTableur.FW.FW.MyEnum.EnumTableur.Excel, groupe, null, new RecuperateurValeurs(), [Tuple.Create(1, 2)], [], null);
            var horsTableau = await creation.CreerEnregistrementZoomAsync(MyTableur.FW.FW.MyEnum.EnumTableur.Excel, groupe, null, new RecuperateurValeurs(), [Tuple.Create(5, 40)], [], null);

            Assert.True(zoom.IsOperationReussie, zoom.MessageErreur);
            object[] ligne = Assert.Single(zoom.Retour);
            Assert.Equal("Sud", ligne[0]);
            Assert.Equal(40m, Convert.ToDecimal(ligne[1]));
            Assert.False(horsTableau.IsOperationReussie);
        }

        /// <summary>
        /// Un tableau croisé calculé par CreationTableau rend, sous le libellé de son indicateur, une ligne par région, son
        /// montant sommé à côté. Son format propre habille les valeurs de son champ en ligne et celles de son indicateur.
        /// </summary>
        [Fact]
        public async Task UnTableauCroiseCalculeRendUneLigneParRegion()
        {
            var (connexion, modele, region, montant) = Source();
            var report = ReportCalculeDepuisSQLiteTests.Report(modele, EnumTypeReport.TableauCroise);
            ChampReport ligne = report.CreerChampReport(region, EnumFonction.Ligne);
            ChampReport indicateur = report.CreerChampReport(montant, EnumFonction.Indicateur);
            indicateur.Agregation = EnumAgregation.Somme;
            report.ChampLignes.Add(ligne);
            report.ChampIndicateurs.Add(indicateur);
            report.FormatTableauCroise.LigneValeur.IsGras = true;
            report.FormatTableauCroise.IndicValeur.BackColor = System.Drawing.Color.Teal;

            var tableau = await Calculer(connexion, modele, report);

            Assert.Equal(new[] { " Montant", "Nord 100", "Sud 40", "Est 35" }, Enumerable.Range(0, tableau.Hauteur).Select(y => tableau[0, y].Valeur + " " + tableau[1, y].Valeur));
            Assert.All(Enumerable.Range(1, tableau.Hauteur - 1), y => Assert.Equal((true, System.Drawing.Color.Teal.ToArgb()), (tableau[0, y].Format?.IsGras, tableau[1, y].Format?.BackColor?.ToArgb())));
        }

        /// <summary>
        /// Une carte calculée par CreationTableau rend, comme un tableau croisé, ses lieux (son champ en ligne) et le
        /// montant sommé de chacun, sous le libellé de son indicateur.
        /// </summary>
        [Fact]
        public async Task UneCarteCalculeeRendSesLieuxEtLeursMontants()
        {
            var (connexion, modele, region, montant) = Source();
            var report = ReportCalculeDepuisSQLiteTests.Report(modele, EnumTypeReport.Carte);
            report.ChampLignes.Add(report.CreerChampReport(region, EnumFonction.Ligne));
            ChampReport indicateur = report.CreerChampReport(montant, EnumFonction.Indicateur);
            indicateur.Agregation = EnumAgregation.Somme;
            report.ChampIndicateurs.Add(indicateur);

            var tableau = await Calculer(connexion, modele, report);

            Assert.Equal(new[] { " Montant", "Nord 100", "Sud 40", "Est 35" }, Enumerable.Range(0, tableau.Hauteur).Select(y => tableau[0, y].Valeur + " " + tableau[1, y].Valeur));
        }

        /// <summary>
        /// Un tableau croisé à deux champs en ligne (région puis ville) et le canal en colonne, le libellé de son indicateur
        /// masqué : chaque champ en ligne a sa colonne, le montant sommé de chaque ville sous son canal ; une ville sans
        /// vente sur un canal a sa cellule vide (l'Est ne vend qu'en magasin).
        /// </summary>
        [Fact]
        public async Task UnTableauCroiseADeuxChampsEnLigneRendChacunDansSaColonne()
        {
            var (connexion, modele, region, montant) = Source();
            Champ ville = ReportCalculeDepuisSQLiteTests.ChampDuModele(modele, modele.Tables[0], "ville", "Ville", EnumChamp.Texte);
            using (var sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(_dossier, "ventes.db"), Pooling = false }.ConnectionString))
            {
                sqlite.Open();
                using var commande = sqlite.CreateCommand();
                commande.CommandText = "ALTER TABLE Vente ADD COLUMN Ville TEXT; UPDATE Vente SET Ville = CASE Region WHEN 'Nord' THEN 'Lille' WHEN 'Sud' THEN 'Nice' ELSE 'Metz' END;" +
                                       "INSERT INTO Vente VALUES (4, 'Nord', 60, 2024, 'Web', 'Arras'), (5, 'Nord', 10, 2024, 'Web', 'Lille')";
                commande.ExecuteNonQuery();
            }
            var report = ReportCalculeDepuisSQLiteTests.Report(modele, EnumTypeReport.TableauCroise);
            report.ProprieteTableauCroise.IsAfficheLibelleIndicateur = false;
            report.ChampLignes.AddRange(new[] { report.CreerChampReport(region, EnumFonction.Ligne), report.CreerChampReport(ville, EnumFonction.Ligne) });
            report.ChampColonnes.Add(report.CreerChampReport(_canal, EnumFonction.Colonne));
            ChampReport indicateur = report.CreerChampReport(montant, EnumFonction.Indicateur);
            indicateur.Agregation = EnumAgregation.Somme;
            report.ChampIndicateurs.Add(indicateur);

            var tableau = await Calculer(connexion, modele, report);

            Assert.Equal(new[] { "||Web|Magasin", "Nord|Lille|110|", "Nord|Arras|60|", "Sud|Nice|40|", "Est|Metz||35" }, Lignes(tableau));
        }

        /// <summary>
        /// Un tableau croisé à deux indicateurs (le montant sommé, l'année la plus grande) par région, le canal en colonne
        /// ou non, ses indicateurs en ligne ou en colonne : chaque région et chaque canal ont la place des deux, l'Est
        /// sous le magasin.
        /// </summary>
        [Theory]
        [InlineData(false, EnumAlignementIndicateur.Ligne, new[] { "|Montant|Annee", "Nord|100|2023", "Sud|40|2024", "Est|35|2024" })]
        [InlineData(false, EnumAlignementIndicateur.Colonne, new[] { "Nord|Montant|100", "Nord|Annee|2023", "Sud|Montant|40", "Sud|Annee|2024", "Est|Montant|35", "Est|Annee|2024" })]
        [InlineData(true, EnumAlignementIndicateur.Ligne, new[] { "|Web|Web|Magasin|Magasin", "|Montant|Annee|Montant|Annee", "Nord|100|2023||", "Sud|40|2024||", "Est|||35|2024" })]
        [InlineData(true, EnumAlignementIndicateur.Colonne, new[] { "||Web|Magasin", "Nord|Montant|100|", "Nord|Annee|2023|", "Sud|Montant|40|", "Sud|Annee|2024|", "Est|Montant||35", "Est|Annee||2024" })]
        public async Task UnTableauCroiseADeuxIndicateursDonneSaPlaceAChacun(bool avecCanal, EnumAlignementIndicateur alignement, string[] attendu)
        {
            var (connexion, modele, region, montant) = Source();
            var report = ReportCalculeDepuisSQLiteTests.Report(modele, EnumTypeReport.TableauCroise);
            report.ProprieteGenerale.AlignementIndicateur = alignement;
            report.ChampLignes.Add(report.CreerChampReport(region, EnumFonction.Ligne));
            if (avecCanal)
                report.ChampColonnes.Add(report.CreerChampReport(_canal, EnumFonction.Colonne));
            ChampReport somme = report.CreerChampReport(montant, EnumFonction.Indicateur), maximum = report.CreerChampReport(_annee, EnumFonction.Indicateur);
            somme.Agregation = EnumAgregation.Somme;
            maximum.Agregation = EnumAgregation.Maximum;
            report.ChampIndicateurs.AddRange(new[] { somme, maximum });

            var tableau = await Calculer(connexion, modele, report);

            Assert.Equal(attendu, Lignes(tableau));
        }

        /// <summary>
        /// Un tableau croisé par région dont le montant est rendu en cumul, puis en rang : le cumul court le long des
        /// lignes, le plus grand montant a le rang 1.
        /// </summary>
        [Theory]
        [InlineData(false, new[] { " Montant", "Nord 100", "Sud 140", "Est 175" })]
        [InlineData(true, new[] { " Montant", "Nord 1", "Sud 2", "Est 3" })]
        public async Task UnTableauCroiseRendLeCumulOuLeRangDeSonIndicateur(bool isRang, string[] attendu)
        {
            var (connexion, modele, region, montant) = Source();
            var report = ReportCalculeDepuisSQLiteTests.Report(modele, EnumTypeReport.TableauCroise);
            ChampReport ligne = report.CreerChampReport(region, EnumFonction.Ligne);
            ChampReport indicateur = report.CreerChampReport(montant, EnumFonction.Indicateur);
            indicateur.Agregation = EnumAgregation.Somme;
            indicateur.IsCumul = !isRang;
            indicateur.IsRang = isRang;
            report.ChampLignes.Add(ligne);
            report.ChampIndicateurs.Add(indicateur);

            var tableau = await Calculer(connexion, modele, report);

            Assert.Equal(attendu, Enumerable.Range(0, tableau.Hauteur).Select(y => tableau[0, y].Valeur + " " + tableau[1, y].Valeur));
        }

        /// <summary>
        /// Un tableau croisé par région et canal, avec un total en ligne, un total en colonne, puis les deux, à leur
        /// position par défaut : le total en ligne sous les régions somme chaque canal, le total en colonne après les
        /// canaux somme chaque région, chacun sous son libellé ; leur croisement somme toutes les ventes.
        /// </summary>
        [Theory]
        [InlineData(true, false, new[] { "|Web|Magasin", "|Montant|Montant", "Nord|100|", "Sud|40|", "Est||35", "Toutes régions|140|35" })]
        [InlineData(false, true, new[] { "|Web|Magasin|Tous canaux", "|Montant|Montant|Montant", "Nord|100||100", "Sud|40||40", "Est||35|35" })]
        [InlineData(true, true, new[] { "|Web|Magasin|Tous canaux", "|Montant|Montant|Montant", "Nord|100||100", "Sud|40||40", "Est||35|35", "Toutes régions|140|35|175" })]
        public async Task UnTableauCroiseRendSesTotauxEnLigneEtEnColonne(bool isTotalEnLigne, bool isTotalEnColonne, string[] attendu)
        {
            var (connexion, modele, region, montant) = Source();
            var report = ReportCalculeDepuisSQLiteTests.Report(modele, EnumTypeReport.TableauCroise);
            report.ChampLignes.Add(report.CreerChampReport(region, EnumFonction.Ligne));
            report.ChampColonnes.Add(report.CreerChampReport(_canal, EnumFonction.Colonne));
            ChampReport indicateur = report.CreerChampReport(montant, EnumFonction.Indicateur);
            indicateur.Agregation = EnumAgregation.Somme;
            report.ChampIndicateurs.Add(indicateur);
            if (isTotalEnLigne)
                report.ProprieteTableauCroise.ProprieteTotalEnLigne.Totaux.Add(new Total("Toutes régions"));
            if (isTotalEnColonne)
                report.ProprieteTableauCroise.ProprieteTotalEnColonne.Totaux.Add(new Total("Tous canaux"));

            var tableau = await Calculer(connexion, modele, report);

            Assert.Equal(attendu, Lignes(tableau));
        }

        /// <summary>
        /// Un listing dont le montant est rendu en cumul : le cumul court le long de ses lignes, son total reste la
        /// somme des montants.
        /// </summary>
        [Fact]
        public async Task UnListingRendLeCumulDeSonMontant()
        {
            var (connexion, modele, report) = ListingAvecTotal();
            report.ChampListings[1].IsCumul = true;

            var tableau = await Calculer(connexion, modele, report);

            Assert.Equal(new[] { 100m, 140m, 175m, 175m }, Enumerable.Range(1, 4).Select(y => Convert.ToDecimal(tableau[1, y].Valeur)));
        }

        /// <summary>
        /// Un waterfall (années et régions en ligne, canal en colonne) dont l'indicateur porte une différence sur la
        /// colonne : CreationTableau recharge le report, le prépare (le champ des différences, les sous-totaux) puis le
        /// calcule ; le tableau du waterfall, tiré des totaux de chaque canal, en rend les années, leurs régions sommées.
        /// </summary>
        [Fact]
        public async Task UnWaterfallAvecUneDifferenceSeRechargeEtSeCalcule()
        {
            var (connexion, modele, region, montant) = Source();
            var report = ReportCalculeDepuisSQLiteTests.Report(modele, EnumTypeReport.Waterfall);
            ChampReport annee = report.CreerChampReport(_annee, EnumFonction.Ligne);
            ChampReport ligne = report.CreerChampReport(region, EnumFonction.Ligne);
            ChampReport colonne = report.CreerChampReport(_canal, EnumFonction.Colonne);
            ChampReport indicateur = report.CreerChampReport(montant, EnumFonction.Indicateur);
            indicateur.Agregation = EnumAgregation.Somme;
            indicateur.SetVariationDifference(new OperationIndicateur(() => EnumOperation.Difference) { IsReferenceColonne = true });
            indicateur.IsDifference = true;
            report.ChampLignes.AddRange(new[] { annee, ligne });
            report.ChampColonnes.Add(colonne);
            report.ChampIndicateurs.Add(indicateur);

            // une seconde région vendue sur le web en 2023 : le waterfall la range dans son année
            using (var sqlite = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(_dossier, "ventes.db"), Pooling = false }.ConnectionString))
            {
                sqlite.Open();
                using var commande = sqlite.CreateCommand();
                commande.CommandText = "INSERT INTO Vente VALUES (4, 'Ouest', 60, 2023, 'Web')";
                commande.ExecuteNonQuery();
            }

            var tableau = await Calculer(connexion, modele, report);

            Assert.Equal(new[] { "Web 160", "Web 40", "Magasin 35" }, Enumerable.Range(0, tableau.Hauteur).Select(y => tableau[0, y].Valeur + " " + tableau[1, y].Valeur));
        }

        /// <summary>
        /// Le report que CreationTableau recharge pour son processus garde son type, son modèle et ses champs avec leur
        /// masque (un listing ne redevient pas un tableau croisé).
        /// </summary>
        [Fact]
        public void UnListingRechargeResteUnListingAvecSesChamps()
        {
            var (_, modele, region, montant) = Source();
            var manager = new ManagerProjetRemote(new[] { modele }, null);
            var report = FabriqueReportAndCo.Fabriquer<ReportBuilder>(manager, null);
            report.TypeReport = EnumTypeReport.Listing;
            report.Modele = modele;
            ChampReport champMontant = ChampSur(report, montant);
            champMontant.Masque = new MasqueAffichage("# ##0.00 €");
            report.ChampListings.AddRange(new[] { ChampSur(report, region), champMontant });
            var groupe = new GroupePersistantDico(report.Cle);
            report.Enregistrer(groupe, EnumEnregistrerArgs.ExecutionTCPIP);

            var recharge = FabriqueReportAndCo.Fabriquer<ReportBuilder>(manager, null);
            Assert.True(((IEnregistrable)recharge).Charger(groupe.ToGroupePersistantBinaire(), EnumEnregistrerArgs.AvecDependantRecursif).IsOperationReussie);

            Assert.Equal(EnumTypeReport.Listing, recharge.TypeReport);
            Assert.Same(report.Modele, recharge.Modele);
            Assert.Equal(new[] { "Region", "Montant" }, recharge.ChampListings.Select(c => c.Nom));
            Assert.Equal("# ##0.00 €", recharge.ChampListings[1].Masque.MasqueNatif);
        }
    }
}
