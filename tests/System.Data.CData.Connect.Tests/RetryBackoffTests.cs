using SqlFunctions;
using Xunit;

namespace System.Data.CData.Connect.Tests;

// The retry schedule of a failed background job: 1, 3, 10, 30, 60, 120, 600 then 1440 minutes, then no more.
public class RetryBackoffTests
{
    private sealed class Minuterie : SqlFunctions.ITimer
    {
        public bool Marche;
        public void Start() { Marche = true; }
        public void Stop() { Marche = false; }
        public long ElapsedTicks() { return 0; }
    }

    [Fact]
    public void La_premiere_reprise_est_prevue_une_minute_plus_tard()
    {
        var retry = new RetryBackoff(new Minuterie());
        long avant = RetryBackoff.GetUnixSeconds();
        retry.ScheduleNext();
        Assert.True(retry.IsScheduled());
        Assert.InRange(retry.GetNextTime() - avant, 60, 61);
    }

    [Fact]
    public void Apres_huit_reprises_plus_rien_n_est_prevu()
    {
        var retry = new RetryBackoff(new Minuterie());
        for (int i = 0; i < 8; i++)
        {
            retry.ScheduleNext();
        }
        Assert.True(retry.IsScheduled());
        retry.ScheduleNext();
        Assert.False(retry.IsScheduled());
        Assert.False(retry.IsActive());
    }
}
