using EvdeFen.Sql;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The CSV driver's AggregateFiles mode (dwo240S.cs's AggregateQueryValidator) applies a _ResourceURI IN (...) filter
// itself: it reads the IN list as the criteria's right side, a SqlExpressionList, as the engine's parser gives it.
public class ResourceInFilterTests
{
    [Fact]
    public void Une_liste_de_fichiers_en_in_est_appliquee_par_le_pilote()
    {
        PooledConnection connexion = new PooledConnection("csv-aggregate-in");
        connexion.SS("AggregateFiles=true;IncludeResourceColumns=true");
        AggregateQueryValidator validation = new AggregateQueryValidator();
        validation.SetConnection(connexion);

        IQueryEvaluationResult resultat = validation.CanExecute(new SQLQuery(SqlParser.Parse("SELECT * FROM ventes WHERE _ResourceURI IN ('a.csv', 'b.csv')"), 1));

        Assert.Equal(ResultInfo.Complete, resultat.GetResultInfo());
        Assert.Empty(resultat.GetUnsupportedElements());
    }
}
