using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// NULLIF, NOT pushing, nested query walking, test_decoding text values and ODBC procedure names.
public class ConditionRewriteAndDecodingTests
{
    [Fact]
    public void NullIf_devient_CASE_WHEN_a_egal_b_THEN_NULL_ELSE_a()
    {
        var a = new SqlGeneralColumn("a");
        var b = new SqlGeneralColumn("b");
        var p = Assert.IsType<SqlFormulaColumn>(new NullIfRewriteRule().Rewrite(new SqlFormulaColumn("NULLIF", new SqlCollection<SqlExpression> { a, b }))).GetParameters();

        Assert.Equal(ComparisonType.EQUAL, Assert.IsType<SqlCriteria>(p[1]).GetOperator());
        Assert.True(Assert.IsType<SqlValueExpression>(p[2]).GetValue().IsNull());
        Assert.Same(a, p[3]);
    }

    [Fact]
    public void NOT_autour_d_un_operateur_personnalise_reste_un_NOT()
    {
        var parser = new SqlParser("SELECT a FROM t WHERE a = 1");
        var custom = new SqlCriteria(new SqlGeneralColumn("a"), "~", new SqlValueExpression(SqlValueType.NUMBER, "1"));
        parser.GetSelect().SetCriteria(new SqlConditionNot(custom));

        new NotPusher().Modify(parser);

        Assert.Same(custom, Assert.IsType<SqlConditionNot>(parser.GetSelect().GetCriteria()).GetCondition());
    }

    private sealed class Compteur : IStatementRewriter
    {
        public int Appels;
        public void Apply(SqlStatement statement, IDataMetadata metaData) { Appels++; }
    }

    [Fact]
    public void Une_sous_requete_au_bout_d_une_chaine_de_jointures_n_est_reecrite_qu_une_fois()
    {
        var t1 = new SqlTable("t1");
        var t2 = new SqlTable("t2");
        t1.SetJoin(new SqlJoin(JoinType.INNER, t2, null));
        t2.SetJoin(new SqlJoin(JoinType.INNER, new SqlTable(new SqlParser("SELECT y FROM u").GetSelect(), "s"), null));
        var compteur = new Compteur();

        new NestedQueryVisitor(compteur, new Collections.Generic.List<Exception>(), null).Visit(t1);

        Assert.Equal(1, compteur.Appels);
    }

    [Fact]
    public void Test_decoding_lit_une_apostrophe_doublee_dans_un_texte()
    {
        var decodeur = new TestDecodingDecoder(0);
        decodeur.SetData("INSERT: id[integer]:1 nom[text]:'l''eau'");
        var valeurs = new TypedHashtable<string, string>();

        Assert.Equal(0, decodeur.ReadOperation());
        decodeur.ReadColumns(valeurs);

        Assert.Equal("l'eau", valeurs.Get("nom"));
    }

    [Fact]
    public void Un_nom_de_procedure_ODBC_complete_d_espaces_perd_son_suffixe()
    {
        var lignes = new DataTable();
        lignes.Columns.Add("PROCEDURE_SCHEM");
        lignes.Columns.Add("PROCEDURE_NAME");
        lignes.Rows.Add("dbo", "Calcul;1   ");
        var curseur = new DataRowCursor(lignes);
        Assert.True(curseur.ReadNext());

        Assert.Equal("Calcul", new OdbcDialect(null).ReadProcedureInfo(curseur, "c", "dbo").GetProcedureName());
    }
}
