using System.IO;
using System.Threading;
using EvdeFen.Sql;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// FROM_UNIXTIME, the radix and striphtml formatters and the file lock on plain input.
public class UnixTimeFormatterAndFileLockTests
{
    [Fact]
    public void FROM_UNIXTIME_d_un_NULL_rend_NULL()
    {
        Assert.Null(new FromUnixTimeFunction().Evaluate(null, new object[] { null }));
    }

    [Fact]
    public void Radix_convertit_un_negatif_et_striphtml_n_ote_que_les_balises()
    {
        Assert.Equal("-FF", FormatterTests.Call(new RadixFormatter(), "-255", "16"));
        Assert.Equal("  x", FormatterTests.Call(new StripHtmlFormatter(), "  <b>x</b>"));
        Assert.Equal("a > b c", FormatterTests.Call(new StripHtmlFormatter(), "a > b <i>c</i>"));
    }

    [Fact]
    public void Une_lecture_expiree_ne_bloque_pas_l_ecriture_suivante()
    {
        string chemin = Path.Combine(Path.GetTempPath(), "filelock-" + Guid.NewGuid().ToString("N"));
        FileLock verrou = new FileLock(chemin);
        try
        {
            // another holder keeps the file for write, so the read lock times out
            using (new FileStream(chemin, FileMode.Open, FileAccess.Write, FileShare.None))
            {
                Assert.Throws<ProviderException>(() => verrou.AcquireReadLock(100));
            }
            Exception erreur = null;
            Thread ecrivain = new Thread(() => { try { verrou.AcquireWriteLock(500); verrou.ReleaseWriteLock(); } catch (Exception e) { erreur = e; } });
            ecrivain.Start();
            ecrivain.Join();
            Assert.Null(erreur);
        }
        finally
        {
            File.Delete(chemin);
        }
    }
}
