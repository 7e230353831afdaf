using System;
using System.Data;
using EvdeFen.Sql;
using Xunit;

namespace EvdeFen.Sql.Tests;

public class SqlExecutorTests
{
    private static DataTable Ventes()
    {
        var t = new DataTable("Ventes");
        t.Columns.Add("Id", typeof(long));
        t.Columns.Add("Region", typeof(string));
        t.Columns.Add("Montant", typeof(double));
        t.Rows.Add(1L, "Nord", 10.5);
        t.Rows.Add(2L, "Sud", 4.0);
        t.Rows.Add(3L, "Nord", 7.5);
        t.Rows.Add(4L, "Est", 20.0);
        return t;
    }

    private static DataTable Regions()
    {
        var t = new DataTable("Regions");
        t.Columns.Add("Code", typeof(string));
        t.Columns.Add("Chef", typeof(string));
        t.Rows.Add("Nord", "Anne");
        t.Rows.Add("Sud", "Paul");
        return t;
    }

    private static SqlExecutor Executor(DataTable ventes, QueryParameterCollection parameters = null)
    {
        var regions = Regions();
        return new SqlExecutor(t => string.Equals(t.GetName(), "Ventes", StringComparison.OrdinalIgnoreCase) ? ventes
            : string.Equals(t.GetName(), "Regions", StringComparison.OrdinalIgnoreCase) ? regions : null, parameters);
    }

    [Fact]
    public void Select_with_where_and_order_by_returns_the_matching_rows_in_order()
    {
        var parameters = new QueryParameterCollection { new QueryParameter("@min", 5.0) };
        var result = Executor(Ventes(), parameters).ExecuteQuery(new SqlParser("SELECT Id, Montant FROM Ventes WHERE Montant > @min ORDER BY Montant DESC"));

        Assert.Equal(new[] { "Id", "Montant" }, new[] { result.Columns[0].ColumnName, result.Columns[1].ColumnName });
        Assert.Equal(new[] { 4L, 1L, 3L }, new[] { (long)result.Rows[0][0], (long)result.Rows[1][0], (long)result.Rows[2][0] });
    }

    [Fact]
    public void Group_by_gives_the_sum_and_count_of_each_group()
    {
        var result = Executor(Ventes()).ExecuteQuery(new SqlParser("SELECT Region, SUM(Montant) AS Total, COUNT(*) AS N FROM Ventes GROUP BY Region HAVING COUNT(*) >= 1 ORDER BY Region"));

        Assert.Equal(3, result.Rows.Count);
        Assert.Equal(("Est", 20.0, 1L), ((string)result.Rows[0]["Region"], (double)result.Rows[0]["Total"], (long)result.Rows[0]["N"]));
        Assert.Equal(("Nord", 18.0, 2L), ((string)result.Rows[1]["Region"], (double)result.Rows[1]["Total"], (long)result.Rows[1]["N"]));
    }

    [Fact]
    public void Left_join_keeps_the_rows_without_a_match_their_columns_null_even_unqualified()
    {
        var result = Executor(Ventes()).ExecuteQuery(new SqlParser("SELECT v.Id, Chef FROM Ventes v LEFT JOIN Regions r ON v.Region = r.Code ORDER BY v.Id"));

        Assert.Equal(4, result.Rows.Count);
        Assert.Equal("Anne", result.Rows[0]["Chef"]);
        Assert.Equal(DBNull.Value, result.Rows[3]["Chef"]);
    }

    [Fact]
    public void In_and_exists_run_a_union_sub_query()
    {
        var result = Executor(Ventes()).ExecuteQuery(new SqlParser("SELECT Id FROM Ventes WHERE Region IN (SELECT Code FROM Regions WHERE Chef = 'Paul' "
            + "UNION SELECT Region FROM Ventes WHERE Id = 4) AND EXISTS (SELECT Code FROM Regions UNION SELECT Region FROM Ventes) ORDER BY Id"));

        Assert.Equal(new[] { 2L, 4L }, new[] { (long)result.Rows[0][0], (long)result.Rows[1][0] });
    }

    [Fact]
    public void A_date_compares_with_text_as_a_date_on_the_right_too()
    {
        var parameters = new QueryParameterCollection { new QueryParameter("@jour", new DateTime(2024, 3, 1)) };
        var result = Executor(Ventes(), parameters).ExecuteQuery(new SqlParser("SELECT Id FROM Ventes WHERE '2024-02-01' < @jour AND Id = 1"));

        Assert.Equal(1, result.Rows.Count);
    }

    [Fact]
    public void Insert_update_and_delete_change_the_driver_table()
    {
        var ventes = Ventes();
        var exec = Executor(ventes);

        Assert.Equal(2, exec.ExecuteUpdate(new SqlParser("INSERT INTO Ventes (Id, Region, Montant) VALUES (5, 'Ouest', 1.5), (6, 'Ouest', 2)")));
        Assert.Equal(2, exec.ExecuteUpdate(new SqlParser("UPDATE Ventes SET Montant = Montant * 2 WHERE Region = 'Nord'")));
        Assert.Equal(1, exec.ExecuteUpdate(new SqlParser("DELETE FROM Ventes WHERE Region LIKE 'S%'")));

        Assert.Equal(5, ventes.Rows.Count);
        Assert.Equal(21.0, (double)ventes.Select("Id = 1")[0]["Montant"]);
        Assert.Equal("Ouest", ventes.Select("Id = 5")[0]["Region"]);
        Assert.Equal(2.0, (double)ventes.Select("Id = 6")[0]["Montant"]);
    }

    [Fact]
    public void An_update_compares_each_row_with_the_table_as_it_was_before_the_update()
    {
        // AVG is 10.5: rows 2 and 3 are below it; row 4 (20) would be below the AVG after their update.
        Assert.Equal(2, Executor(Ventes()).ExecuteUpdate(new SqlParser("UPDATE Ventes SET Montant = Montant * 10 WHERE Montant < (SELECT AVG(Montant) FROM Ventes)")));
    }

    [Fact]
    public void The_builder_writes_count_distinct_back_with_its_distinct()
    {
        Assert.Equal("SELECT COUNT(DISTINCT \"Region\") FROM \"Ventes\"", SqlBuilder.CreateBuilder().Build(new SqlParser("SELECT COUNT(DISTINCT Region) FROM Ventes").GetStatement()));
    }

    [Fact]
    public void Cast_as_a_type_is_read_as_the_drivers_cast_arguments_and_written_back()
    {
        var parser = new SqlParser("SELECT CAST(Montant AS DOUBLE PRECISION) AS M, CAST(Id AS VARCHAR(MAX)) AS V, CAST(Id AS DECIMAL(10, 2)) AS D FROM Ventes");
        var cast = (SqlFormulaColumn)parser.GetStatement().GetColumns()[2];

        Assert.Equal(new object[] { "DECIMAL", 10L, 2L }, new[] { cast.GetParameters()[1].Evaluate().GetValue(), cast.GetParameters()[2].Evaluate().GetValue(), cast.GetParameters()[3].Evaluate().GetValue() });
        Assert.StartsWith("SELECT CAST(\"Montant\" AS DOUBLE PRECISION) AS \"M\", CAST(\"Id\" AS VARCHAR(MAX)) AS \"V\", CAST(\"Id\" AS DECIMAL(10, 2)) AS \"D\" FROM", SqlBuilder.CreateBuilder().Build(parser.GetStatement()));
    }

    [Theory]
    [InlineData("SELECT Id FROM")]
    [InlineData("SELECT Id Ventes WHERE")]
    [InlineData("SELEC * FROM Ventes")]
    [InlineData("INSERT INTO Ventes (Id, Region) VALUES (1)")]
    public void Bad_sql_is_refused_by_the_parser(string sql)
    {
        Assert.Throws<SqlParseException>(() => new SqlParser(sql));
    }

    [Fact]
    public void An_unknown_column_fails_at_execution()
    {
        var ex = Assert.Throws<SqlParseException>(() => Executor(Ventes()).ExecuteQuery(new SqlParser("SELECT Prix FROM Ventes")));
        Assert.Contains("Prix", ex.Message);
    }

    [Fact]
    public void A_function_argument_starting_with_not_reads_as_a_condition()
    {
        var iif = (SqlFormulaColumn)new SqlParser("SELECT IIF(NOT Montant > 5, 'small', 'big') FROM Ventes").GetSelect().GetColumns()[0];

        Assert.IsType<SqlConditionNot>(iif.GetParameters()[0]);
    }
}

public class PostgreSQLDialectTests
{
    [Fact]
    public void Copy_statement_is_parsed_by_the_dialect_and_written_back_for_stdin()
    {
        var parser = new SqlParser("COPY Ventes (Id, Region) FROM 'ventes.csv' WITH CSV HEADER", new PostgreSQLDialect());

        var copy = Assert.IsType<SqlCopyFromStatement>(parser.GetStatement());
        Assert.Equal("ventes.csv", copy.GetPath());
        Assert.Equal("COPY \"ventes\"(Id, Region) FROM STDIN WITH CSV HEADER", copy.ToString());
    }

    [Fact]
    public void Auto_increment_maps_integer_to_serial_and_refuses_other_types()
    {
        var dialect = new PostgreSQLDialect();

        Assert.Equal("\"id\" serial", dialect.BuildColumnDefinition(new SqlColumnDefinition("id") { DataType = "integer", AutoIncrement = "true" }));
        Assert.Equal("\"nom\" varchar(20)", dialect.BuildColumnDefinition(new SqlColumnDefinition("nom") { DataType = "varchar", ColumnSize = "20" }));
        Assert.Throws<SqlFunctions.ProviderException>(() => dialect.BuildColumnDefinition(new SqlColumnDefinition("nom") { DataType = "varchar", AutoIncrement = "true" }));
    }
}
