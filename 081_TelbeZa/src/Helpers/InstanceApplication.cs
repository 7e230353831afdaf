using System.IO.Pipes;

namespace TelbeZa
{
    /// <summary>
    /// Hands "open"'s arguments to an instance of the program that is already running: the running
    /// program listens on a named pipe called after itself; when one answers, the arguments go to it,
    /// one a line, and this process ends.
    /// </summary>
    internal static class InstanceApplication
    {
        private const int _DelaiConnexionMs = 500;

        public static void RedirigerVersInstanceSiExiste(string produit, IEnumerable<string> arguments)
        {
            try
            {
                using var pipe = new NamedPipeClientStream(".", produit, PipeDirection.Out);
                pipe.Connect(_DelaiConnexionMs);
                using (var writer = new StreamWriter(pipe))
                {
                    foreach (string argument in arguments)
                    {
                        writer.WriteLine(argument);
                    }
                }
            }
            catch (Exception ex) when (ex is TimeoutException or IOException or UnauthorizedAccessException)
            {
                // No running instance: the caller starts the program.
                return;
            }
            Environment.Exit(0);
        }
    }

    /// <summary>
    /// The same for programs that run one instance per project: the pipe is named after the program
    /// and the project's server, account and name.
    /// </summary>
    internal static class InstanceApplicationParProjet
    {
        public static void RedirigerVersInstanceSiExiste(string produit, string[] arguments, Func<string[], (string serveur, int idCompte, string projet)> getProjet)
        {
            var (serveur, idCompte, projet) = getProjet(arguments);
            InstanceApplication.RedirigerVersInstanceSiExiste($"{produit}_{serveur}_{idCompte}_{projet}", arguments);
        }
    }
}
