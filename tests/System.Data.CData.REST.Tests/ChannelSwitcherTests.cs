using System.Collections.Generic;
using EvdeFen.Sql;
using OAuthClient;
using Xunit;

namespace System.Data.CData.REST.Tests;

// The failover of a session over its servers (src/ChannelSwitcher.cs): the server and the alternate servers of the
// connection each get a channel, the first is the default, a failure moves the session to the next one; a connection
// without a port is refused.
public class ChannelSwitcherTests
{
    private sealed class Bascule : ChannelSwitcher
    {
        public readonly Dictionary<ChannelState, string> Serveurs = new Dictionary<ChannelState, string>();
        public readonly List<string> Actifs = new List<string>();

        public Bascule(string chaine)
        {
            PooledConnection connexion = new PooledConnection("bascule");
            connexion.SS(chaine);
            Connection = connexion;
        }

        protected internal override ChannelState CreateChannel(string host, int port)
        {
            ChannelState canal = new ChannelState();
            Serveurs[canal] = host + ":" + port;
            return canal;
        }

        protected internal override void OnChannelChanged(IDataAccess dataAccess, ChannelState previous, ChannelState current)
        {
            Actifs.Add(Serveurs[current]);
        }
    }

    [Fact]
    public void Une_panne_bascule_la_session_sur_le_serveur_suivant()
    {
        Bascule bascule = new Bascule("Server=mq1.local;Port=5672;AlternateServers=mq2.local:5673,mq1.local:5672");
        bascule.LoadSettings();
        bascule.InitializeDefaultChannel();

        bascule.HandleFailure(new Exception("connexion perdue"), "Exec");

        Assert.Equal(new[] { "mq1.local:5672", "mq2.local:5673" }, bascule.Actifs);
        Assert.Equal(2, bascule.Serveurs.Count);
    }

    [Fact]
    public void Sans_port_la_connexion_est_refusee()
    {
        Assert.Contains("port setting", Assert.ThrowsAny<Exception>(() => new Bascule("Server=mq1.local").LoadSettings()).Message);
    }
}
