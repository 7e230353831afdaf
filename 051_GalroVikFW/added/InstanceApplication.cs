using System.IO.Pipes;
using GalroVik.FW.Events;

namespace GalroVik.FW.Win
{
    /// <summary>
    /// One running copy of a desktop program: a later launch hands its arguments to the running copy
    /// through a named pipe called after the program, one a line, and ends; the running copy listens
    /// and hands each launch's arguments to its handler.
    /// </summary>
    public static class InstanceApplication
    {
        private const int DelaiConnexionMs = 500;

        /// <summary>Ends this process once a running copy has taken the arguments; returns when none answers.</summary>
        public static void RedirigerVersInstanceSiExiste(string produit, IEnumerable<string> arguments)
        {
            try
            {
                EnvoyerArguments(produit, arguments, DelaiConnexionMs);
            }
            catch (Exception ex) when (ex is TimeoutException or IOException or UnauthorizedAccessException)
            {
                return;
            }
            Environment.Exit(0);
        }

        /// <summary>Writes the arguments, one a line, to the running copy listening on the pipe; throws when none answers in time.</summary>
        public static void EnvoyerArguments(string produit, IEnumerable<string> arguments, int delaiConnexionMs)
        {
            using var pipe = new NamedPipeClientStream(".", produit, PipeDirection.Out);
            pipe.Connect(delaiConnexionMs);
            using var writer = new StreamWriter(pipe);
            foreach (string argument in arguments)
            {
                writer.WriteLine(argument);
            }
        }

        /// <summary>Listens on a background thread; each later launch's lines reach the handler as one list.</summary>
        public static void GererLancementApplication(string produit, EventHandler<EventArgs<List<string>>> lancement)
        {
            var thread = new Thread(() =>
            {
                while (true)
                {
                    var arguments = new List<string>();
                    using (var pipe = new NamedPipeServerStream(produit, PipeDirection.In, 1))
                    {
                        pipe.WaitForConnection();
                        using var reader = new StreamReader(pipe);
                        string ligne;
                        while ((ligne = reader.ReadLine()) is not null)
                        {
                            arguments.Add(ligne);
                        }
                    }
                    lancement(null, new EventArgs<List<string>>(arguments));
                }
            })
            {
                IsBackground = true,
            };
            thread.Start();
        }
    }

    /// <summary>
    /// The same for programs that run one copy per project: the pipe is named after the program and
    /// the project's server, account and name that the first launch's arguments give.
    /// </summary>
    public static class InstanceApplicationParProjet
    {
        private static string _cle;

        public static void RedirigerVersInstanceSiExiste(string produit, string[] arguments, Func<string[], (string serveur, int idCompte, string projet)> getProjet)
        {
            var (serveur, idCompte, projet) = getProjet(arguments);
            _cle = $"{produit}_{serveur}_{idCompte}_{projet}";
            InstanceApplication.RedirigerVersInstanceSiExiste(_cle, arguments);
        }

        public static void GererLancementApplication(string produit, EventHandler<EventArgs<List<string>>> lancement)
        {
            InstanceApplication.GererLancementApplication(_cle ?? produit, lancement);
        }
    }
}
