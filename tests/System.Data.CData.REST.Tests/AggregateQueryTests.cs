using EvdeFen.Sql;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// Which WHERE parts the CSV driver applies itself in AggregateFiles mode (CsvProvider.cs's AggregateQueryValidator): a
// filter on _ResourceURI (the file read) is its own when the resource columns are included, any other comparison is
// left to the engine.
public class AggregateQueryTests
{
    private static IQueryEvaluationResult Evaluer(string sql)
    {
        PooledConnection connexion = new PooledConnection("csv-aggregate");
        connexion.SS("AggregateFiles=true;IncludeResourceColumns=true");
        AggregateQueryValidator validation = new AggregateQueryValidator();
        validation.SetConnection(connexion);
        return validation.CanExecute(new SQLQuery(SqlParser.Parse(sql), 1));
    }

    [Fact]
    public void Un_filtre_sur_le_fichier_est_applique_par_le_pilote()
    {
        IQueryEvaluationResult resultat = Evaluer("SELECT * FROM ventes WHERE _ResourceURI = 'a.csv'");

        Assert.Equal(ResultInfo.Complete, resultat.GetResultInfo());
        Assert.Empty(resultat.GetUnsupportedElements());
    }

    [Fact]
    public void Un_autre_filtre_est_laisse_au_moteur()
    {
        IQueryEvaluationResult resultat = Evaluer("SELECT * FROM ventes WHERE _ResourceURI = 'a.csv' AND montant > 5");

        Assert.Equal(ResultInfo.Partial, resultat.GetResultInfo());
        Assert.Single((Collections.IEnumerable)resultat.GetUnsupportedOperations()[OperationRank.Where]);
    }
}
