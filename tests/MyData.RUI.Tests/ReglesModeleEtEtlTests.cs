using MyData.BI.Classe;
using MyDatabase.Interface.MyEnum;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW.MyEnum;

using Xunit;

public class ReglesModeleEtEtlTests
{
    private static Modele Entrepot(Projet projet, string nom, string nomTable)
    {
        Modele modele = new Modele(nom, projet, false) { ChargementETL = EnumChargementETL.Complet };
        projet.Liste.Add(modele);
        modele.ConfigurationETL.CreerDestinationETL(EnumDestinationType.DW);
        modele.ConfigurationETL.SetNomTableSQL(new ValeurHeritable<string>(nomTable));
        return modele;
    }

    private static bool Verifier(Modele modele, ConnexionBaseDeDonnee entrepot)
    {
        RegleNomTableSql regle = new RegleNomTableSql(modele, entrepot, modele.GetProjet(), modele.ConfigurationETL.GetNomTableSQL());
        regle.Verifier();
        return regle.IsRespected;
    }

    // A model loaded into the warehouse: its table name is its own, and fits the warehouse's SQL names.
    [Fact]
    public void A_warehouse_table_name_taken_by_another_model_or_too_long_breaks_the_rule()
    {
        Projet projet = new Projet(EnumProduit.Data);
        ConnexionBaseDeDonnee entrepot = new ConnexionBaseDeDonnee("DW", null) { ConnexionType = EnumConnexion.SQLServerOLEDB };
        Modele ventes = Entrepot(projet, "Ventes", "VENTES");
        Modele achats = Entrepot(projet, "Achats", "VENTES");
        Modele stock = Entrepot(projet, "Stock", "STOCK");
        Modele historique = Entrepot(projet, "Historique", new string('H', 32));

        Assert.False(Verifier(ventes, entrepot));
        Assert.False(Verifier(achats, entrepot));
        Assert.True(Verifier(stock, entrepot));
        Assert.False(Verifier(historique, entrepot));
    }

    // The model's rule is built once; a table name edited afterwards is the one checked.
    [Fact]
    public void A_warehouse_table_name_edited_after_the_rule_was_built_is_the_one_checked()
    {
        Projet projet = new Projet(EnumProduit.Data);
        ConnexionBaseDeDonnee entrepot = new ConnexionBaseDeDonnee("DW", null) { ConnexionType = EnumConnexion.SQLServerOLEDB };
        Entrepot(projet, "Ventes", "VENTES");
        Modele stock = Entrepot(projet, "Stock", "STOCK");
        RegleNomTableSql regle = new RegleNomTableSql(stock, entrepot, projet, stock.ConfigurationETL.GetNomTableSQL());

        stock.ConfigurationETL.SetNomTableSQL(new ValeurHeritable<string>("VENTES"));
        regle.Verifier();
        Assert.False(regle.IsRespected);
        stock.ConfigurationETL.SetNomTableSQL(new ValeurHeritable<string>("NEUF"));
        regle.Verifier();
        Assert.True(regle.IsRespected);
    }

    // A join's or a filter's own formula: checked only when one is given, and it must parse.
    [Fact]
    public void A_custom_formula_that_does_not_parse_breaks_the_rule_only_when_it_is_used()
    {
        Modele modele = new Modele("Ventes", null, false);
        bool Verifier(bool isFormule, string formule)
        {
            FormuleValideRegle regle = new FormuleValideRegle(() => isFormule, () => formule, EnumLangue.Sql, modele);
            regle.Verifier();
            return regle.IsRespected;
        }

        Assert.True(Verifier(true, "3 > 5"));
        Assert.False(Verifier(true, "FonctionInexistante(1;2)"));
        Assert.True(Verifier(false, "FonctionInexistante(1;2)"));
    }

    // The ETL window's new program: added to the project, and taken out again by its undo step.
    [Fact]
    public void An_etl_program_added_is_removed_by_its_undo()
    {
        ProjetData projet = new ProjetData(EnumProduit.Data);
        ProgrammeEtl programme = new ProgrammeEtl("Nuit");
        AddEtlProgramUndo action = new AddEtlProgramUndo(projet, programme);

        UndoRedoManager.Do(action);
        Assert.Same(programme, Assert.Single(projet.ProgrammesETLs));
        UndoRedoManager.UnDo(action);
        Assert.Empty(projet.ProgrammesETLs);
    }
}
