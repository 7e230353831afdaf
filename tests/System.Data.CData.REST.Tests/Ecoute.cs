using System.Net;

namespace System.Data.CData.REST.Tests;

// The loopback listener of the tests' stand-in servers, on a free port under the given path.
internal static class Ecoute
{
    internal static HttpListener Ouvrir(string chemin, out string url)
    {
        for (int essai = 0; ; essai++)
        {
            // A listener whose Start failed (the port taken) is disposed: each try takes a new one.
            var ecoute = new HttpListener();
            url = "http://127.0.0.1:" + (20000 + Random.Shared.Next(20000)) + chemin;
            ecoute.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
            try { ecoute.Start(); return ecoute; }
            catch (HttpListenerException) when (essai < 20) { }
        }
    }
}
