using System.Reflection;
using ODataProvider;
using Xunit;

namespace System.Data.CData.OData.Tests;

// A parallel page job run through RetryingInvoker: a transient fault is retried at once, and the
// command then runs no more times.
public class RetryingInvokerTests
{
    private sealed class Commande : CommandBase
    {
        public void Execute(IStreamContext context) { }
    }

    private sealed class Etat : IStateHolder
    {
        public object Valeur;
        public object GetState() => Valeur;
        public void SetState(object state) => Valeur = state;
    }

    public class Contexte : DispatchProxy
    {
        public int Appels;

        protected override object Invoke(MethodInfo method, object[] args)
        {
            if (method.Name == "LO" && ++Appels == 1)
                throw new TransientException("busy", "Service busy.");
            return null;
        }
    }

    [Fact]
    public void UneFauteTransitoireRelanceLaCommandeUneSeuleFois()
    {
        var contexte = DispatchProxy.Create<IStreamContext, Contexte>();
        var job = new ParallelPageReader.PageJobContext { Statement = new Commande(), ResultSet = contexte };

        new RetryingInvoker("page", null).SetEventState(new Etat { Valeur = job });

        Assert.Equal(2, ((Contexte)(object)contexte).Appels);
    }
}
