/*
 * Defines the "add" subcommand, which reads the server name, port and SSL flag from the command
 * line and asks the server console service to register them as a secondary server. Authentication
 * is checked first. The process result is 301 when authentication fails, 500 when the service
 * rejects the request, and 0 on success.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Threading.Tasks;
using MyTranslation.FW;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyIdentity.BI.Interface;
using MyServer.RPC.ServiceConsole;
using MyKernel.BI.BI.Classe;

namespace TelbeZa.Commandes.Rooted.Server.Conf.Balancing.Commands
{
	static class AddCommand
	{
		static readonly Option<string> _OptName = new("--name", Traduction.rs_cli_NomOuAdresseServeur) { IsRequired = true };
		/// <summary>
		/// When --port is omitted, the parsed value is 9089.
		/// </summary>
		static readonly Option<int> _OptPort = new("--port", ()=>9089, Traduction.rs_Port) { IsRequired = false };
		static readonly Option<bool> _OptIsSSL = new("--is-ssl", ()=>false, Traduction.rs_ConnexionSecuriseeSSL) { IsRequired = false};
		static readonly Option<string> _OptDomaineSSL = new("--ssl-domain", ()=>"", Traduction.rs_DomaineCertificat) { IsRequired = false };

		public static void Generer(Command parent)
		{
			var commande = new Command("add", Traduction.rs_cli_AddServeurSecondaire);
			commande.AddOption(_OptName);
			commande.AddOption(_OptPort);
			commande.AddOption(_OptIsSSL);
			commande.AddOption(_OptDomaineSSL);

			commande.SetHandler(Appliquer);

			parent.AddCommand(commande);
		}

		private static Task<int> Appliquer(InvocationContext context)
		{
			// Authentication is checked before any client is built, so a failure here returns 301
			// without opening a connection.
			var retourAuth = Helpers.Helper.VerifierAuthentificationServer();
			if (!retourAuth.TryGetRetour(out var authServeur))
			{
				Prompt.ShowRetourAvecErreur(retourAuth);
				return Task.FromResult(301);
			}

            // The using block disposes the client on every return path below, including the 500
            // and 0 exits.
            using (var client = new ServiceConsoleClient(Helpers.Helper.CreerConfigurationServeur(authServeur), new ServiceConsoleCallbackBouchon()))
            {
				client.Initialiser();

				var name = context.ParseResult.GetValueForOption(_OptName);
				var port = context.ParseResult.GetValueForOption(_OptPort);
				var isSSL = context.ParseResult.GetValueForOption (_OptIsSSL);
				var domaineSSL = context.ParseResult.GetValueForOption(_OptDomaineSSL);

				var serveur = new ServeurSecondaire()
				{
					Serveur = name,
					Port = port,
					IsSSL = isSSL
				};

				// A rejected addition is reported through the returned result's error details and
				// ends with exit code 500.
				var retour = client.AjouterServeur(serveur);
				if (!retour.IsOperationReussie)
				{
					Prompt.ShowRetourAvecErreur(retour);
					return Task.FromResult(500);
				}

				Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
				return Task.FromResult(0);
			}
        }
	}
}
