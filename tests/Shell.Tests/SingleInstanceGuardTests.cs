using System.Collections.Generic;
using System.Threading;

using Xunit;

public class SingleInstanceGuardTests
{
    [Fact]
    public void A_later_instances_arguments_reach_the_first_one_in_order()
    {
        Assert.True(SingleInstanceGuard.IsFirstInstance);
        List<string>? recus = null;
        using ManualResetEventSlim arrive = new ManualResetEventSlim();
        SingleInstanceGuard.FichierOuvert += (_, e) =>
        {
            recus = e.Propriete;
            arrive.Set();
        };
        SingleInstanceGuard.StartListening();

        SingleInstanceGuard.SendMessage(new List<string> { "MAJ", "C:\\Projets\\Ventes.xlsx" });

        Assert.True(arrive.Wait(5000));
        Assert.Equal(new[] { "MAJ", "C:\\Projets\\Ventes.xlsx" }, recus);
    }
}
