using System;
using GalroVik.RUI.VueModele;
using MyAdministrator.BI.Classe;

namespace MyAdministrator.RUI.VueModele
{
    /// <summary>
    /// The licences and accounts screen of a server: it holds the server's serialisation client, which
    /// closes with it.
    /// </summary>
    public sealed class SerialisationDC : VueModeleBase, IDisposable
    {
        private readonly ServiceSerialisationClient _client;

        internal SerialisationDC(ServiceSerialisationClient client)
        {
            _client = client;
        }

        /// <summary>The server's serialisation client.</summary>
        public ServiceSerialisationClient eqc => _client;

        public void Dispose() => _client.Dispose();
    }
}
