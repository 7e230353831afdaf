using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// The logger that hands the connection's log lines to a callback: lines above its verbosity are dropped,
// arguments are put into the text, and nothing goes out once the logger is closed.
public class FilteredLoggerTests
{
    private sealed class Recueil : INameProvider
    {
        public readonly Collections.Generic.List<string> Lignes = new Collections.Generic.List<string>();
        public void GetName(string name) { Lignes.Add(name); }
    }

    [Fact]
    public void LesLignesSuiventLaVerbositeEtLaFermeture()
    {
        var recueil = new Recueil();
        var journal = new FilteredLogger(recueil, 2, "NO_ID");

        journal.Log(3, (EvdeFen.Sql.ILogModule)null, "détail");
        journal.Log(1, (EvdeFen.Sql.ILogModule)null, "Ouverte en {0} ms", 12);
        journal.zb();
        journal.Log(1, (EvdeFen.Sql.ILogModule)null, "après fermeture");

        Assert.Equal(new[] { "Ouverte en 12 ms" }, recueil.Lignes);
    }
}
