using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// A concurrent upload's jobs: the tracker counts a failed job as finished and keeps its error, so the uploader's wait
// loop ends and the upload fails with that error.
public class JobQueueTests
{
    private sealed class Envoi : IRowSourceNamed
    {
        public bool Echoue;
        public string GetRowSourceLabel() => "envoi";
        public void ApplyRowSource(OAuthClient.ExecutionContext context)
        {
            if (Echoue)
            {
                throw new InvalidOperationException("bloc refusé");
            }
        }
    }

    [Fact]
    public void Un_envoi_en_echec_compte_comme_termine_et_garde_son_erreur()
    {
        DataLakeJobTracker suivi = new DataLakeJobTracker();
        JobQueue file = new JobQueue(suivi, 2);
        file.B(new Envoi());
        file.B(new Envoi { Echoue = true });
        file.B(new Envoi());
        Threading.SpinWait.SpinUntil(() => suivi.GetCompletedCount() == 3, 10000);
        file.r();
        Assert.Equal(3, suivi.GetCompletedCount());
        Assert.Equal("bloc refusé", suivi.GetError().Message);
    }
}
