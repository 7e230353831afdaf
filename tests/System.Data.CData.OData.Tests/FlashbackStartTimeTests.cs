using EvdeFen.Sql;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The version start time of the flashback query keeps its afternoon hour.
public class FlashbackStartTimeTests
{
    [Fact]
    public void LHeureDeDebutEstEcriteEtLueSur24Heures()
    {
        var versions = new FlashbackCaptureBase.TableVersions { TableName = "\"T\"", MinimumVersion = 1, CurrentVersion = 2 };

        string sql = new FlashbackCaptureFull(null, false, false).BuildSelectQuery(versions, new ColumnInfo[0]);

        Assert.Contains("TO_CHAR(versions_starttime, 'yyyy-mm-dd\"T\"HH24:MI:SS')", sql);
    }
}
