using EvdeFen.Sql;
using Xunit;

namespace EvdeFen.Sql.Tests;

public class StatementParsingTests
{
    [Fact]
    public void An_unsigned_parameter_writes_a_negative_int_as_its_unsigned_value()
    {
        Assert.Equal("4294967295", new QueryParameter("p", 4, QueryParameter.DIR_IN, -1, false).GetValueAsString());
    }

    [Fact]
    public void PostgreSql_alter_column_type_keeps_the_scale()
    {
        var dialect = new PostgreSQLDialect();
        var action = dialect.ParseAlterAction(new SqlTokenizer("ALTER COLUMN c TYPE numeric(10,2)"));
        Assert.EndsWith("SET DATA TYPE numeric(10,2)", dialect.BuildAlterAction(action));
    }

    [Fact]
    public void PostgreSql_copy_without_a_quoted_file_is_malformed_sql()
    {
        Assert.Throws<SqlParseException>(() => new PostgreSQLDialect().Parse(new SqlTokenizer("COPY t FROM STDIN")));
    }

    [Fact]
    public void Loadfolder_reads_the_with_options_without_into()
    {
        var statement = new SqlLoadFolderStatement(new SqlTokenizer("LOADFOLDER WITH (Projection = 'a AS b')"), new PostgreSQLDialect());
        Assert.Equal(1, statement.GetProjectionColumn().Size());
    }
}
