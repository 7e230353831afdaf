using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// The engine's rewrite rules and matchers of the Connect driver, through 087's own classes.
public class RewriteTests
{
    [Fact]
    public void Coalesce_devient_un_CASE_WHEN_IS_NOT_NULL()
    {
        var a = new SqlGeneralColumn("a");
        var b = new SqlGeneralColumn("b");
        var coalesce = new SqlFormulaColumn("COALESCE", "c", new SqlCollection<SqlExpression> { a, b });
        var rule = new CoalesceRewriteRule();

        Assert.True(rule.CanRewrite(coalesce));
        var cas = Assert.IsType<SqlFormulaColumn>(rule.Rewrite(coalesce));

        Assert.Equal("CASE", cas.GetColumnName());
        Assert.Equal("c", cas.GetAlias());
        var p = cas.GetParameters();
        Assert.Null(p[0]);
        var when = Assert.IsType<SqlCriteria>(p[1]);
        Assert.Same(a, when.GetLeft());
        Assert.Equal(ComparisonType.IS_NOT, when.GetOperator());
        Assert.Same(a, p[2]);
        Assert.Same(b, p[3]);
    }

    [Fact]
    public void Coalesce_a_un_seul_parametre_ne_se_reecrit_pas()
    {
        var coalesce = new SqlFormulaColumn("COALESCE", new SqlCollection<SqlExpression> { new SqlGeneralColumn("a") });
        Assert.False(new CoalesceRewriteRule().CanRewrite(coalesce));
    }

    [Fact]
    public void Deux_colonnes_se_rejoignent_quand_le_nom_de_l_une_est_l_alias_de_l_autre()
    {
        var named = new SqlGeneralColumn("Total");
        var aliased = new SqlGeneralColumn("Amount", "Total");
        var matcher = new ColumnMatcher();

        Assert.True(matcher.ColumnsMatch(named, aliased));
        Assert.True(matcher.ColumnsMatch(named, new SqlGeneralColumn("Total")));
    }

    [Fact]
    public void Une_colonne_renommee_pour_le_cache_garde_son_nom_de_resultat()
    {
        // zJD's cache rules: the alias rule first, then the rename to the cache's column name.
        var parser = new SqlParser("SELECT Region FROM Ventes");
        var regles = new ColumnRuleModifier();
        regles.AddAliasRule(null, null, "Ventes", "Region");
        regles.AddRenameRule(null, null, "Ventes", "Region", "Rgn");
        regles.Modify(parser);

        Assert.Equal("SELECT \"Rgn\" AS \"Region\" FROM \"Ventes\"", SqlBuilder.CreateBuilder().Build(parser.GetStatement()));
    }

    [Fact]
    public void Deux_tables_se_rejoignent_quand_l_une_nomme_l_alias_de_l_autre()
    {
        var matcher = new TableMatcher2();
        Assert.True(matcher.TablesMatch(new SqlTable("o"), new SqlTable("Orders", "o")));
        Assert.False(matcher.TablesMatch(new SqlTable("Orders"), new SqlTable("Orders")));
    }

    [Fact]
    public void Les_noms_de_colonnes_perdent_leurs_voyelles_et_sont_tronques()
    {
        var parser = SqlParser.Parse("SELECT CustomerName, Amount FROM Orders");
        var normalizer = new ColumnNameNormalizer();
        normalizer.SetMaxNameLength(6);
        normalizer.SetRemoveVowels(true);

        normalizer.Modify(parser);

        var columns = parser.GetStatement().GetColumns();
        Assert.Equal("Cstmr", columns[0].GetColumnName());
        Assert.Equal("mnt", columns[1].GetColumnName());
    }

    [Fact]
    public void Un_nom_deja_pris_dans_la_table_recoit_un_suffixe_chiffre()
    {
        var table = new SqlTable("Orders");
        var names = new TypedHashtable<string, string>();
        names.Put((table.GetFullName() + "[CustomerId]").ToLowerInvariant(), "Cstmr");

        Assert.Equal("Cstm0", ColumnNameNormalizer.Normalize(names, table, "CustomerName", 6, true));
        Assert.Equal("Cstmr", ColumnNameNormalizer.Normalize(names, new SqlTable("Clients"), "CustomerName", 6, true));
    }

    [Fact]
    public void Une_colonne_du_cache_prend_sa_taille_de_la_precision_pour_un_decimal()
    {
        var prix = new ColumnInfo(-1, "", "", "", "", "Prix", "Prix", (int)System.Data.DbType.Decimal, 0, 0, 12, 2, false, false, false, true, true, false, false, null, null, null);
        var nom = new ColumnInfo(-1, "", "", "", "", "Nom", "Nom", (int)System.Data.DbType.String, 0, 50, 0, 0, false, false, false, true, true, false, false, null, null, null);

        var d = TableOperations2.ToColumnDefinition(prix);
        Assert.Equal(("Prix", "DECIMAL", "12", "2"), (d.ColumnName, d.DataType, d.ColumnSize, d.Scale));
        var n = TableOperations2.ToColumnDefinition(nom);
        Assert.Equal(("VARCHAR", "50"), (n.DataType, n.ColumnSize));
    }

    [Fact]
    public void Une_liste_de_colonnes_donne_le_type_de_la_colonne_nommee_et_refuse_une_inconnue()
    {
        var resolver = new ColumnInfoResolver(new[] { new ColumnSpec("Total", 0, (int)System.Data.DbType.String) });

        var info = resolver.ResolveColumn(new SqlTable("Ventes"), new SqlGeneralColumn("Montant", "Total"));
        Assert.Equal(("Total", (int)System.Data.DbType.String), (info.GetColumnName(), info.GetDataType()));
        Assert.Throws<Exception>(() => resolver.ResolveColumn(new SqlTable("Ventes"), new SqlGeneralColumn("Total", "Autre")));
    }

    [Fact]
    public void Dialecte_ANSI_ecrit_l_auto_increment_donne_en_texte_apres_NOT_NULL()
    {
        var dialect = new AnsiIdentifierDialect();

        Assert.Equal(" \"id\" integer NOT NULL GENERATED ALWAYS AS IDENTITY",
            dialect.BuildColumnDefinition(new SqlColumnDefinition("id") { DataType = "integer", IsKey = true, AutoIncrement = "GENERATED ALWAYS AS IDENTITY" }));
        Assert.Equal(" \"nom\" varchar(20)", dialect.BuildColumnDefinition(new SqlColumnDefinition("nom") { DataType = "varchar", ColumnSize = "20" }));
    }

    [Fact]
    public void HAVING_lit_l_alias_de_la_liste_mais_pas_dans_une_sous_requete()
    {
        var parser = new SqlParser("SELECT Region, COUNT(*) AS N FROM Ventes GROUP BY Region HAVING N > 1");
        var select = (SqlSelectStatement)parser.GetStatement();

        Assert.True(new HavingAliasModifier(select.GetColumns()).Modify(parser));
        var having = Assert.IsType<SqlCriteria>(select.GetHavingClause());
        Assert.Equal("COUNT", Assert.IsType<SqlFormulaColumn>(having.GetLeft()).GetColumnName());

        var outer = new SqlParser("SELECT s.Region FROM (SELECT Region, COUNT(*) AS N FROM Ventes GROUP BY Region HAVING N > 1) s");
        var inner = (SqlSelectStatement)outer.GetStatement().GetTable().GetQuery();
        Assert.False(new HavingAliasModifier(inner.GetColumns()).Modify(outer));
        Assert.IsType<SqlGeneralColumn>(((SqlCriteria)inner.GetHavingClause()).GetLeft());
    }

    [Fact]
    public void Dialecte_propre_renomme_une_table_aux_parties_citees_et_jointes_par_un_point()
    {
        var dialect = new CustomSqlDialect();
        var alter = new SqlAlterTableStatement(dialect);
        alter.SetTable(new SqlTable("ventes", "dbo", "t\"1"));
        alter.SetAlterTableAction(new ReNameTableAction("t2"));

        Assert.Equal("RENAME TABLE \"ventes\".\"dbo\".\"t\"\"1\" TO \"t2\"", dialect.Build(alter));
    }
}
