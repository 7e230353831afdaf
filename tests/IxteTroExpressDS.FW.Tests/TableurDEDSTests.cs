using IxteTroExpressDS.FW.FW.Classe;
using MyKernel.BI.Moteur.Classe;
using MyTableur.FW.FW.Classe;
using MyTableur.FW.FW.MyEnum;
using Xunit;

namespace IxteTroExpressDS.FW.Tests;

public class TableurDEDSTests
{
    private static TableurBase NouveauClasseur()
    {
        // The server's choice: the in-memory engine is the default one, so it also makes the blank workbooks.
        TableurDEDS.Initialiser(true, EnumTableur.DevExpress_Spreadsheet);
        var retour = FabriqueTableur.SeConnecter(EnumTableur.DevExpress_Spreadsheet, EnumFiger.NeRienFaire, false, false);
        Assert.True(retour.IsOperationReussie);
        return retour.Retour;
    }

    private static void Ecrire(TableurBase tableur, string cellule, object[,] valeurs, string masque = null)
    {
        var tableau = new TableauTableur(valeurs.GetLength(1), valeurs.GetLength(0));
        for (var ligne = 0; ligne < valeurs.GetLength(0); ligne++)
            for (var colonne = 0; colonne < valeurs.GetLength(1); colonne++)
                tableau[colonne, ligne] = new CelluleTableur(null, valeurs[ligne, colonne], masque, null, false);
        tableur.Ecrire(tableur.GetRange(tableur.GetFeuilleActive().Nom, cellule), tableau, false, false, false, null, 0,
            false, false, false, null, false, false, false, false, false, null);
    }

    [Fact]
    public void UnTableauEcritSeRelitALaMemePlace()
    {
        using var tableur = NouveauClasseur();
        var date = new DateTime(2024, 3, 1);

        Ecrire(tableur, "B2", new object[,] { { "Région", "Ventes" }, { "Nord", 12.5 }, { "Sud", date } });

        var valeurs = tableur.GetRange(tableur.GetFeuilleActive().Nom, "B2:C4").GetValeurs(false, false, null);
        Assert.Equal(new object[,] { { "Région", "Ventes" }, { "Nord", 12.5 }, { "Sud", date } }, valeurs);
        Assert.Null(tableur.GetRange(tableur.GetFeuilleActive().Nom, "A1").Valeur);
    }

    [Fact]
    public void UnTexteEntierDevientUnNombreSaufSousLeMasqueTexte()
    {
        using var tableur = NouveauClasseur();

        Ecrire(tableur, "A1", new object[,] { { "42" } });
        Ecrire(tableur, "A2", new object[,] { { "42" } }, "@");

        var feuille = tableur.GetFeuilleActive().Nom;
        Assert.Equal(42d, tableur.GetRange(feuille, "A1").Valeur);
        Assert.Equal("42", tableur.GetRange(feuille, "A2").Valeur);
    }

    [Fact]
    public void UnDecalageDeLignePartVersLeBas()
    {
        using var tableur = NouveauClasseur();
        var cellule = tableur.GetRange(tableur.GetFeuilleActive().Nom, "B2");

        var dessous = cellule.GetRange(1, 0);
        Assert.Equal((3, 2), (dessous.Ligne, dessous.Colonne));
        var droite = cellule.CalculOffset(1, 0, 1, 1);
        Assert.Equal((2, 3), (droite.Ligne, droite.Colonne));
    }

    [Fact]
    public void LaPremiereCelluleDUnePlageEstSonCoinHautGauche()
    {
        using var tableur = NouveauClasseur();

        Assert.Equal("B2", tableur.GetRange(tableur.GetFeuilleActive().Nom, "B2:C3").GetRangePremiereCellule().Adresse.Replace("$", ""));
    }
}
