using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace ServiceServer.Tests;

/// <summary>
/// A small FTP server on the local address's standard port (the FTP session writes no other port into its address), passive
/// mode only: it signs anyone in, lists a folder's names, stores the uploaded files in memory.
/// </summary>
internal sealed class ServeurFtpDeTest : IDisposable
{
    private readonly TcpListener _ecoute = new(IPAddress.Loopback, 21);

    internal ConcurrentDictionary<string, byte[]> Fichiers { get; } = new();

    internal ServeurFtpDeTest()
    {
        _ecoute.Start();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client;
                try { client = await _ecoute.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Servir(client));
            }
        });
    }

    private void Servir(TcpClient client)
    {
        using var _ = client;
        var flux = client.GetStream();
        var lecteur = new StreamReader(flux, Encoding.ASCII);
        var ecrivain = new StreamWriter(flux, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
        ecrivain.WriteLine("220 Bienvenue");
        TcpListener? donnees = null;
        string dossier = "/";
        for (string? ligne = lecteur.ReadLine(); ligne != null; ligne = lecteur.ReadLine())
        {
            string commande = ligne.Split(' ')[0].ToUpperInvariant(), argument = ligne.Length > commande.Length ? ligne[(commande.Length + 1)..] : string.Empty;
            switch (commande)
            {
                case "USER": ecrivain.WriteLine("331 Mot de passe"); break;
                case "PASS": ecrivain.WriteLine("230 Connecte"); break;
                case "PWD": ecrivain.WriteLine($"257 \"{dossier}\""); break;
                case "CWD": dossier = Chemin(dossier, argument); ecrivain.WriteLine("250 OK"); break;
                case "PASV":
                    donnees = new TcpListener(IPAddress.Loopback, 0);
                    donnees.Start();
                    int port = ((IPEndPoint)donnees.LocalEndpoint).Port;
                    ecrivain.WriteLine($"227 Entering Passive Mode (127,0,0,1,{port / 256},{port % 256})");
                    break;
                case "NLST":
                case "STOR":
                    ecrivain.WriteLine("150 Donnees");
                    using (var connexion = donnees!.AcceptTcpClient())
                    {
                        string chemin = Chemin(dossier, argument);
                        if (commande == "STOR")
                        {
                            var contenu = new MemoryStream();
                            connexion.GetStream().CopyTo(contenu);
                            Fichiers[chemin] = contenu.ToArray();
                        }
                        else
                        {
                            string prefixe = chemin.TrimEnd('/') + "/";
                            var noms = Fichiers.Keys.Where(f => f.StartsWith(prefixe)).Select(f => f[prefixe.Length..]);
                            connexion.GetStream().Write(Encoding.ASCII.GetBytes(string.Concat(noms.Select(n => n + "\r\n"))));
                        }
                    }
                    donnees.Stop();
                    ecrivain.WriteLine("226 Fini");
                    break;
                case "QUIT": ecrivain.WriteLine("221 Au revoir"); return;
                default: ecrivain.WriteLine("200 OK"); break;
            }
        }
    }

    private static string Chemin(string dossier, string argument) =>
        argument.Length == 0 ? dossier : argument.StartsWith('/') ? argument : dossier.TrimEnd('/') + "/" + argument;

    public void Dispose() => _ecoute.Stop();
}
