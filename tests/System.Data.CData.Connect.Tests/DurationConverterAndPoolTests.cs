using System.Globalization;
using System.Threading.Tasks;
using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// ConnectionTypeConverter's durations, ConverterTable's type slots and the connection pool's shutdown and freed room.
public class DurationConverterAndPoolTests
{
    [Fact]
    public void Une_duree_a_fraction_de_seconde_se_lit_aussi_en_culture_francaise()
    {
        CultureInfo avant = CultureInfo.CurrentCulture;
        var attendu = (DateValue)ConnectionTypeConverter.Default.ConvertValue("PT4.25S", 17, 0);
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            var lu = (DateValue)ConnectionTypeConverter.Default.ConvertValue("PT4.25S", 17, 0);
            Assert.Equal(attendu.GetTicks(), lu.GetTicks());
        }
        finally
        {
            CultureInfo.CurrentCulture = avant;
        }
    }

    [Fact]
    public void Le_type_moins_99_reste_dans_les_cases_de_sa_colonne()
    {
        var table = new ConverterTable(1);

        table.Set(0, -99, null);
        Assert.Null(table.Get(0, -99));
    }

    private sealed class ConnexionFactice : DefaultConnectionHolder
    {
        public ConnexionFactice() : base("test") { }
        public override void Open() { }
    }

    private sealed class SourceFactice : IProviderSource
    {
        public DefaultConnectionHolder CreateSource() { return new ConnexionFactice(); }
    }

    [Theory]
    [InlineData(100)]
    [InlineData(0)]
    public void L_arret_du_pool_libere_celui_qui_attend_une_connexion(int attente)
    {
        var pool = new ConnectionPool("test", null, null, new SynchronizedHashtable(), new PoolSettings(0, 1, 0, 0, attente, true, false), new SourceFactice());
        Assert.NotNull(pool.Acquire());

        Task<DefaultConnectionHolder> enAttente = Task.Run(() => pool.Acquire());
        Thread.Sleep(200);
        pool.Shutdown();

        Assert.True(enAttente.Wait(5000));
        Assert.Null(enAttente.Result);
    }

    [Fact]
    public void Sans_delai_d_attente_une_place_liberee_sert_a_qui_attend()
    {
        var pool = new ConnectionPool("test", null, null, new SynchronizedHashtable(), new PoolSettings(0, 1, 0, 0, 0, false, false), new SourceFactice());
        DefaultConnectionHolder premiere = pool.Acquire();

        Task<DefaultConnectionHolder> enAttente = Task.Run(() => pool.Acquire());
        Thread.Sleep(200);
        pool.Release(premiere);

        try
        {
            Assert.True(enAttente.Wait(5000));
            Assert.NotSame(premiere, enAttente.Result);
        }
        finally
        {
            pool.Shutdown();
        }
    }
}
