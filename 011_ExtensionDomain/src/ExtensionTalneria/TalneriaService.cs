/*
 * Reads, writes and tests an extension's Talneria connection settings, handling the URL and the
 * basic-auth part as two separate calls on the injected Talneria access and the repository. Each
 * method runs its steps in order and, on the first failed result, returns that failure converted
 * to its own return type, so later steps are skipped. TryUpdateConnectionAsync writes the new
 * settings and tests them, then either restores the previous settings or starts the init
 * programmation. GetExtensionDetails builds a full ExtensionTalneria entity from what GetAsync
 * reads.
 */
using Extension.Domain.Abstraction;
using Extension.Domain.Commun;
using Extension.Domain.Propriete;
using Microsoft.Extensions.Logging;
using MyException.FW.Classe;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Extension.Domain.ExtensionTalneria
{
	/// <summary>
	/// Implémentation de <see cref="IExtensionService"/> pour l'extension Talneria.
	/// </summary>
	public sealed class TalneriaService : IExtensionConnection<TalneriaProprietes, ExtensionTalneria>, IExtensionService
	{
		private readonly IExtensionRepository _repository;
		private readonly IExtensionTalneria _extensionTalneria;
		private readonly ILogger<TalneriaService> _logger;
		private readonly TalneriaProprietes.Factory _factory;

		public TalneriaService(IExtensionRepository repository, IExtensionTalneria extensionTalneria, TalneriaProprietes.Factory factory, ILogger<TalneriaService> logger)
		{
			_repository = repository;
			_extensionTalneria = extensionTalneria;
			_factory = factory;
			_logger = logger;
		}

		/// <inheritdoc/>
		public async Task<RetourAvecErreur<TalneriaProprietes>> GetAsync(IExtensionFilter filter, CancellationToken ct)
		{
			// The URL is read first; if that read fails, the auth read at the next step never
			// runs.
			RetourAvecErreur<TalneriaProprieteURL> talneriaUrl = await _extensionTalneria.GetTalneriaUrlAsync(filter, ct);
			if (!talneriaUrl.TryGetRetour(out TalneriaProprieteURL talneriaProprieteUrl))
			{
				return talneriaUrl.ToRetour<TalneriaProprietes>();
			}

			RetourAvecErreur<ProprieteODataBasicAuth> cDataAuth = await _extensionTalneria.GetConnectionCDataBasicAuth(filter, ct);
			if (!cDataAuth.TryGetRetour(out ProprieteODataBasicAuth proprieteODataBasicAuth))
			{
				return cDataAuth.ToRetour<TalneriaProprietes>();
			}

			// Both parts are combined through the injected factory; its result is returned as the
			// method's own result.
			return _factory.Creer(talneriaProprieteUrl, cDataAuth.Retour);
		}

		/// <inheritdoc/>
		public async Task<RetourAvecErreur> UpdateConnectionAsync(IExtensionFilter filter, TalneriaProprietes request, CancellationToken ct)
		{
			// The URL is written before the auth. If the auth write fails, the new URL stays
			// stored; nothing here rolls it back.
			RetourAvecErreur talneria = await _extensionTalneria.SetTalneriaUrlAsync(filter, request.Url, ct);
			if (!talneria.IsOperationReussie)
			{
				return talneria;
			}

			RetourAvecErreur cDataAuth = await _extensionTalneria.SetConnectionCDataBasicAuthAsync(filter, request.BasicAuth, ct);
			if (!cDataAuth.IsOperationReussie)
			{
				return cDataAuth;
			}

			return RetourAvecErreur.OperationReussie;
		}

		/// <inheritdoc/>
		public async Task<RetourAvecErreur<TestExtensionResult>> TryUpdateConnectionAsync(IExtensionFilter filter, ExtensionTalneria extensionTalneria, TalneriaProprietes request, CancellationToken ct)
		{
			// When the request equals the stored settings, nothing is written and only a
			// connection test runs.
			if (request == extensionTalneria.ProprietesTalneria)
			{
				RetourAvecErreur<TestExtensionResult> testConnexionTalneria = await TestConnectionAsync(filter, ct);
				return testConnexionTalneria;
			}

			RetourAvecErreur updateTalneriaUrl = await _extensionTalneria.SetTalneriaUrlAsync(filter, request.Url, ct);
			if (!updateTalneriaUrl.IsOperationReussie)
			{
				return updateTalneriaUrl.ToRetour<TestExtensionResult>();
			}

			RetourAvecErreur updateCDataAuth = await _extensionTalneria.SetConnectionCDataBasicAuthAsync(filter, request.BasicAuth, ct);
			if (!updateCDataAuth.IsOperationReussie)
			{
				return updateCDataAuth.ToRetour<TestExtensionResult>();
			}

			// The test runs against the values just written, so a failed test leaves the new
			// settings stored until the restore below.
			RetourAvecErreur<TestExtensionResult> testConnexion = await _repository.TestConnectionAsync(filter, string.Empty, ct);
			if (!testConnexion.TryGetRetour(out TestExtensionResult resultat))
			{
				return testConnexion.ToRetour<TestExtensionResult>();
			}

			// A failed connection restores both stored parts in the same order they were written,
			// using the entity's previous settings.
			if (!resultat.CanConnect)
			{
				var reset = await _extensionTalneria.SetTalneriaUrlAsync(filter, extensionTalneria.ProprietesTalneria.Url, ct);
				if (!reset.IsOperationReussie)
				{
					return reset.ToRetour<TestExtensionResult>();
				}

				var resetCData = await _extensionTalneria.SetConnectionCDataBasicAuthAsync(filter, extensionTalneria.ProprietesTalneria.BasicAuth, ct);
				if (!resetCData.IsOperationReussie)
				{
					return resetCData.ToRetour<TestExtensionResult>();
				}

				// Even after a successful restore, the result still carries CanConnect false and
				// the test's error message for the caller.
				return new TestExtensionResult(resultat.CanConnect, resultat.ErrorMessage);
			}

			if (request != extensionTalneria.ProprietesTalneria)
			{
				// Once the new settings connect, the programmation named by InitProgrammation is
				// launched.
				RetourAvecErreur startWatchDog = await _repository.LaunchProgrammationByNameAsync(filter, extensionTalneria.ExtensionProprietes.InitProgrammation, ct);
				if (!startWatchDog.IsOperationReussie)
				{
					// A failed launch is only logged, with the programmation name, extension id
					// and error message; the connection result is still returned.
					_logger.LogError(TalneriaResource.Talneria_RelanceWatchDog_Erreur, extensionTalneria.ExtensionProprietes.InitProgrammation, extensionTalneria.ExtensionProprietes.IdExtension, startWatchDog.MessageErreur);
				}
			}

			return new TestExtensionResult(resultat.CanConnect, resultat.ErrorMessage);
		}

		/// <inheritdoc/>
		public async Task<RetourAvecErreur<TestExtensionResult>> TestConnectionAsync(IExtensionFilter filter, CancellationToken ct)
		{
			return await _repository.TestConnectionAsync(filter, string.Empty, ct);
		}

		/// <inheritdoc/>
		public async Task<RetourAvecErreur<ExtensionBase>> GetExtensionDetails(ExtensionInfoEntity infoEntity, DetailExtension detailExtension, CancellationToken ct)
		{
			// Passes the info entity to GetAsync as the filter.
			RetourAvecErreur<TalneriaProprietes> talneriaProprietes = await GetAsync(infoEntity, ct);
			if (!talneriaProprietes.IsOperationReussie)
			{
				return new RetourAvecErreur<ExtensionBase>(talneriaProprietes);
			}

			// A successful read with a null value is returned as is, wrapped, and no entity is
			// built.
			if (talneriaProprietes.Retour == null)
			{
				return new RetourAvecErreur<ExtensionBase>(talneriaProprietes);
			}

			// The identifier is built from the product key and version; the other extension
			// properties come from the info entity, except InitProgrammation, which comes from the
			// detail.
			return new RetourAvecErreur<ExtensionBase>(
				new ExtensionTalneria(new ExtensionId(infoEntity.ProductKey, infoEntity.Version), new ExtensionProprietes()
				{
					IdExtension = infoEntity.IdExtension,
					CleProduit = infoEntity.ProductKey,
					Nom = infoEntity.ExtensionName,
					Version = infoEntity.Version,
					InitProgrammation = detailExtension.InitProgrammation,
					Description = infoEntity.Description
				},
				talneriaProprietes.Retour)
			);
		}

		/// <inheritdoc/>
		public string GetExtensionType()
		{
			// Returns the same TYPE_NAME constant that the entity exposes through its Type
			// property.
			return ExtensionTalneria.TYPE_NAME;
		}
	}
}
