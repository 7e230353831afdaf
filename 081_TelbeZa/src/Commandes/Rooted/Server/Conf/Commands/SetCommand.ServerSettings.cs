/*
 * Defines the "set" subcommand, which changes server settings through the server console service.
 * Every option defaults to null, except the SSL store, so an omitted option is distinct from a
 * given value. A command validator and per-option validators reject bad input during parsing,
 * before the handler runs. The handler authenticates, then sends one service call per supplied
 * setting in a fixed order. It stops with code 500 at the first rejected call, and calls that
 * succeeded before it stay applied.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using System.CommandLine.Parsing;
using System.Linq;
using System.Threading.Tasks;
using MyTranslation.FW;
using MyTranslation.FW.MyEnum;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyIdentity.BI.Interface;
using MyServer.RPC.ServiceConsole;
using MyKernel.BI.BI.Classe;
using TelbeZa.BI.MyEnum;

namespace TelbeZa.Commandes.Rooted.Server.Conf.Commands
{
	static class SetCommand
	{
		static readonly Option<string> _OptLangue = new("--language", () => null, Traduction.rs_ChoixDeLaLangueDAdmin) { IsRequired = false };
		static readonly Option<int?> _OptMaxModelesETL = new("--max-etl-models", () => null, Traduction.rs_NbMaxModelesSimultaned) { IsRequired = false };

		static readonly Option<int?> _OptMaxMemory = new("--max-memory", () => null, Traduction.rs_MaxAllowedMemory) { IsRequired = false };

		static readonly Option<string> _OptCheminMySystems = new("--mysystems-path", () => null, Traduction.rs_DossierStockageProjetsSurServeur) { IsRequired = false };

		static readonly Option<bool?> _OptActivityLog = new("--activity-log", () => null, Traduction.rs_ActiverJournalActivite) { IsRequired = false };
		static readonly Option<string> _OptCheminActivityLog = new("--activity-log-path", () => null, Traduction.rs_JournalActivite) { IsRequired = false };

		static readonly Option<bool?> _OptIsSSL = new("--is-ssl", () => null, Traduction.rs_ConnexionSecuriseeSSL) { IsRequired = false };
		/// <summary>
		/// This option is not nullable and defaults to My, so it always has a value, but the
		/// handler uses it only when --is-ssl is given.
		/// </summary>
		static readonly Option<EnumMyStoreName> _OptStoreSSL = new("--ssl-store", () => EnumMyStoreName.My, Traduction.rs_MagasinDuCertificatSSL) { IsRequired = false };
		static readonly Option<string> _OptSujetSSL = new("--ssl-subject", () => null, Traduction.rs_ObjetDuCertificatSSL) { IsRequired = false };

		static readonly Option<int?> _OptPort = new("--port", ()=>null, Traduction.rs_Port) { IsRequired = false };
		static readonly Option<string> _OptServeurPourCenter = new("--center-server-name", () => null, Traduction.rs_AdresseExterneDuServeur) { IsRequired = false };
		static readonly Option<int?> _OptPortPourCenter = new("--center-server-port", ()=>null, Traduction.rs_Port) { IsRequired = false };
		static readonly Option<bool?> _OptIsSSLPourCenter = new("--center-server-is-ssl", () => null, Traduction.rs_ConnexionSecuriseeSSL) { IsRequired = false };

		public static void Generer(Command parent)
		{
			var commande = new Command("set", Traduction.rs_cli_DescriptionCommandeServeurSet);

			commande.AddOption(_OptLangue);
			commande.AddOption(_OptMaxModelesETL);
			commande.AddOption(_OptMaxMemory);
			commande.AddOption(_OptCheminMySystems);
			commande.AddOption(_OptActivityLog);
			commande.AddOption(_OptCheminActivityLog);
			commande.AddOption(_OptIsSSL);
			commande.AddOption(_OptStoreSSL);
			commande.AddOption(_OptSujetSSL);
			commande.AddOption(_OptPort);
			commande.AddOption(_OptServeurPourCenter);
			commande.AddOption(_OptPortPourCenter);
			commande.AddOption(_OptIsSSLPourCenter);

            // Rejects a bare "set": if no option is given on the command line, parsing fails before the handler
            // runs and nothing connects to the server.
            commande.AddValidator(context =>
			{
				// An option result marked implicit was filled from its default and counts as not
				// given. Any other child counts as not given when it has no tokens. Without the
				// implicit check, the --ssl-store default alone would satisfy the rule.
				bool aucunParametre = context.Children.All(c => c is OptionResult o ? o.IsImplicit : c.Tokens.Count == 0);
				context.ErrorMessage = aucunParametre ? Traduction.rs_CetteCommandeNecessiteDeFournirAuMoinsUnParametre : null;
			});

			commande.SetHandler(Appliquer);

			parent.AddCommand(commande);
			// The validators are attached to the shared static option objects and run at parse
			// time for this command.
			AddValidations();
		}

		private static void AddValidations()
		{
			// Only the labels produced by EnumLangueHelper.GetLibelle for French and English are
			// accepted. The handler converts the chosen label back with GetEnum.
			_OptLangue.FromAmong(EnumLangueHelper.GetLibelle(EnumLangue.Francais), EnumLangueHelper.GetLibelle(EnumLangue.Anglais));

			_OptMaxMemory.AddValidator(result =>
			{
				int? valeur = result.GetValueForOption(_OptMaxMemory);
				// The accepted range is 1 to 2000 inclusive, so 0 and 2001 both fail. A null value
				// means the option was absent and is not checked.
				if (valeur.HasValue && (valeur > 2_000 || valeur < 1))
				{
					result.ErrorMessage = string.Format(Traduction.rs_cli_ValeurDe0DoitEtreCompriseEntre1Et2, _OptMaxMemory.Name, "1", "2000");
				}
			});

			_OptMaxModelesETL.AddValidator(result =>
			{
				int? valeur = result.GetValueForOption(_OptMaxModelesETL);
				// A value of -1 is let through as well as 1 to 64. For example, -1 passes, while 0
				// and 65 fail.
				if (valeur.HasValue && valeur != -1 && (valeur > 64 || valeur < 1))
				{
					result.ErrorMessage = string.Format(Traduction.rs_cli_ValeurDe0DoitEtreCompriseEntre1Et2, _OptMaxModelesETL.Name, "1", "64");
				}
			});

			_OptMaxModelesETL.AddValidator(result =>
			{
				int? valeur = result.GetValueForOption(_OptMaxModelesETL);
				if (valeur.HasValue && valeur != -1 && (valeur > 64 || valeur < 1))
				{
					result.ErrorMessage = string.Format(Traduction.rs_cli_ValeurDe0DoitEtreCompriseEntre1Et2, _OptMaxModelesETL.Name, "1", "64");
				}
			});
			// This validator sits on --is-ssl but reads --ssl-subject. "--is-ssl true" without a
			// subject fails parsing, while "--is-ssl false" needs no subject.
			_OptIsSSL.AddValidator(result =>
			{
				bool? isSSL = result.GetValueForOption(_OptIsSSL);
				string sujetSSL = result.GetValueForOption(_OptSujetSSL);
				if(isSSL == true && string.IsNullOrEmpty(sujetSSL))
				{
					result.ErrorMessage = Traduction.rs_cli_sslError;
				}
			});
		}

		private static Task<int> Appliquer(InvocationContext context)
		{
			// A failed authentication check returns 301 before any setting is sent.
			var retourAuth = Helpers.Helper.VerifierAuthentificationServer();
			if (!retourAuth.TryGetRetour(out var authServeur))
			{
				Prompt.ShowRetourAvecErreur(retourAuth);
				return Task.FromResult(301);
			}

            // Disposal through using covers every early 500 return as well as the final success.
            using (var client = new ServiceConsoleClient(Helpers.Helper.CreerConfigurationServeur(authServeur), new ServiceConsoleCallbackBouchon()))
            {
				client.Initialiser();

				// LANGUE
				var langue = context.ParseResult.GetValueForOption(_OptLangue);
				// A null language means the option was omitted. Because of FromAmong, any non-null
				// value is one of the two accepted labels.
				if (langue is not null)
				{
					var retour = client.ChangerLangue(EnumLangueHelper.GetEnum(langue));
					if (!retour.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(retour);
						return Task.FromResult(500);
					}
				}

				// MODELES ETL
				var maxETL = context.ParseResult.GetValueForOption(_OptMaxModelesETL);
				if (maxETL.HasValue)
				{
					// The value is sent unchanged, so -1 reaches the service as -1.
					var retour = client.SetNbThreadsPourETL(maxETL.Value);
					if (!retour.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(retour);
						return Task.FromResult(500);
					}
				}


				// MAX MEMORY
				var maxMemory = context.ParseResult.GetValueForOption(_OptMaxMemory);
				if (maxMemory.HasValue)
				{
					var retour = client.SetMaxAllowedMemory(maxMemory.Value);
					if (!retour.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(retour);
						return Task.FromResult(500);
					}
				}

				// MYSYSTEM PATH
				var cheminMySystem = context.ParseResult.GetValueForOption(_OptCheminMySystems);
				// Both null and empty paths are treated as "not given" and skipped.
				if (!string.IsNullOrEmpty(cheminMySystem))
				{
					var retour = client.SetCheminReferenceMySystem(cheminMySystem);
					if (!retour.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(retour);
						return Task.FromResult(500);
					}
				}

				// ACTIVE LOG
				var activateLOG = context.ParseResult.GetValueForOption(_OptActivityLog);
				if (activateLOG.HasValue)
				{
					var retour = client.SetIsJournalActiviteActif(activateLOG.Value);
					if (!retour.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(retour);
						return Task.FromResult(500);
					}
				}

				// CHEMIN LOG
				var cheminLOG = context.ParseResult.GetValueForOption(_OptCheminActivityLog);
				if (!string.IsNullOrEmpty(cheminLOG))
				{
					// Giving a log path turns the activity log on before the path is stored. Since
					// this step runs after the --activity-log step, "--activity-log false"
					// combined with a path ends with the log enabled.
					var retour = client.SetIsJournalActiviteActif(true);
					if (!retour.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(retour);
						return Task.FromResult(500);
					}

					retour = client.SetCheminJournalActivite(cheminLOG);
					if (!retour.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(retour);
						return Task.FromResult(500);
					}
				}

				// SSL
				var isSSL = context.ParseResult.GetValueForOption(_OptIsSSL);
				// The store is converted even when --is-ssl is absent, but it is only sent inside
				// the block below. There, the subject may be null when isSSL is false.
				var storeSSL = EnumMyStoreNameHelper.ToStore(context.ParseResult.GetValueForOption(_OptStoreSSL));
				var sujetSSL = context.ParseResult.GetValueForOption(_OptSujetSSL);
				if (isSSL.HasValue)
				{
					var retour = client.SetSSL(isSSL.Value, sujetSSL, storeSSL);
					if (!retour.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(retour);
						return (Task.FromResult(500));
					}
					// The restart notice is only informational, and the handler goes on to the
					// remaining settings.
					Prompt.ShowInformation(Traduction.rs_ModifSSLNecessiteRedemarageService);
				}

				// PORT
				var port = context.ParseResult.GetValueForOption(_OptPort);
				if (port.HasValue)
				{
					var retour = client.SetPort(port.Value);
					if (!retour.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(retour);
						return Task.FromResult(500);
					}
					// The same restart notice follows a successful port change, and processing
					// continues.
					Prompt.ShowInformation(Traduction.rs_ModifPortNecessiteRedemarageService);
				}

				// POUR CENTER
				var serveurPourCenter = context.ParseResult.GetValueForOption(_OptServeurPourCenter);
				// An empty external name is skipped in the same way as an omitted one.
				if (!string.IsNullOrEmpty(serveurPourCenter))
				{
					var retour = client.SetServeurPourCenter(serveurPourCenter);
					if (!retour.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(retour);
						return Task.FromResult(500);
					}
				}

				// POUR CENTER
				var portPourCenter = context.ParseResult.GetValueForOption(_OptPortPourCenter);
				if (portPourCenter.HasValue)
				{
					var retour = client.SetPortPourCenter(portPourCenter.Value);
					if (!retour.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(retour);
						return Task.FromResult(500);
					}
				}

				// POUR CENTER
				var isSSLPourCenter = context.ParseResult.GetValueForOption(_OptIsSSLPourCenter);
				if (isSSLPourCenter.HasValue)
				{
					var retour = client.SetIsSSLPourCenter(isSSLPourCenter.Value);
					if (!retour.IsOperationReussie)
					{
						Prompt.ShowRetourAvecErreur(retour);
						return Task.FromResult(500);
					}
				}

				// The success message and code 0 are reached only when every requested setting was
				// accepted.
				Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
				return Task.FromResult(0);
			}
        }
	}
}
