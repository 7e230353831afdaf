/*
 * Declares the async contracts of the extension domain: a provider of extension details, settings
 * stores for the Talneria, Lucca and XRPFlex connectors, a repository for projects and extensions,
 * and a service that builds an extension model. Most calls take an IExtensionFilter naming a
 * project and an extension, plus a CancellationToken. Most return their value or failure inside a
 * RetourAvecErreur wrapper rather than as a bare value. IExtensionService.GetExtensionDetails
 * takes an ExtensionInfoEntity, the type the repository returns, together with a DetailExtension,
 * the type the provider returns.
 */
using System.Collections.Generic;
using System.Security;
using System.Buffers.Binary;

namespace Extension.Domain.Abstraction {
	public interface IDetailExtensionProvider {
		/// <summary>
		/// Looks up details by product key and version rather than by filter, so it needs no
		/// project or extension id.
		/// </summary>
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<Commun.DetailExtension>> GetDetailExtensionAsync(string productKey, string version, System.Threading.CancellationToken token);
	}

	/// <summary>
	/// Connection settings for the Talneria connector: its address and the basic credentials used
	/// for the CData OData link.
	/// </summary>
	public interface IExtensionTalneria {
		/// <summary>
		/// Get and Set come in pairs over the same value type, so a value read here can be passed
		/// back to the matching Set.
		/// </summary>
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<ExtensionTalneria.TalneriaProprieteURL>> GetTalneriaUrlAsync (Commun.IExtensionFilter filter, System.Threading.CancellationToken token);
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> SetTalneriaUrlAsync (Commun.IExtensionFilter filter, ExtensionTalneria.TalneriaProprieteURL url, System.Threading.CancellationToken token);
		/// <summary>
		/// Unlike its siblings this method has no Async suffix, yet it still returns a Task and
		/// must be awaited.
		/// </summary>
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<Propriete.ProprieteODataBasicAuth>> GetConnectionCDataBasicAuth (Commun.IExtensionFilter filter, System.Threading.CancellationToken token);
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> SetConnectionCDataBasicAuthAsync (Commun.IExtensionFilter filter, Propriete.ProprieteODataBasicAuth basicAuth, System.Threading.CancellationToken token);
	}

	/// <summary>
	/// Holds two independent settings per extension, a URL and an access token, each with its own
	/// get and set pair.
	/// </summary>
	public interface IExtensionLucca {
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<ExtensionLucca.LuccaProprieteURL>> GetLuccaUrlAsync (Commun.IExtensionFilter filter, System.Threading.CancellationToken token);
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<ExtensionLucca.LuccaProprieteAccessToken>> GetLuccaAccessTokenAsync (Commun.IExtensionFilter filter, System.Threading.CancellationToken token);
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> SetLuccaUrlAsync (Commun.IExtensionFilter filter, ExtensionLucca.LuccaProprieteURL url, System.Threading.CancellationToken token);
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> SetLuccaAccessTokenAsync (Commun.IExtensionFilter filter, ExtensionLucca.LuccaProprieteAccessToken accessToken, System.Threading.CancellationToken token);
	}

	public interface IExtensionRepository {
		/// <summary>
		/// Returns a bare bool with no error wrapper, so the caller gets only a yes or no answer.
		/// </summary>
		System.Threading.Tasks.Task<bool> CheckHealthAsync (System.Threading.CancellationToken token);
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<string>> GetIdConnectionByIdExtension(Commun.IExtensionFilter filter, System.Threading.CancellationToken token);
		/// <summary>
		/// Lists the extensions of a whole project, so it takes only the project id instead of a
		/// filter.
		/// </summary>
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<System.Collections.Generic.IEnumerable<Commun.ExtensionInfoEntity>>> GetExtensionsAsync (string idProject, System.Threading.CancellationToken token);
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<Commun.ExtensionInfoEntity>> GetInfoExtensionByIdAsync (Commun.IExtensionFilter filter, System.Threading.CancellationToken token);
		/// <summary>
		/// Returns a wrapped bool, so an error in the lookup is kept apart from a plain false
		/// result.
		/// </summary>
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<bool>> CheckProjectExistAsync (string idProject, System.Threading.CancellationToken token);
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<bool>> CheckExtensionExistAsync (Commun.IExtensionFilter filter, System.Threading.CancellationToken token);
		/// <summary>
		/// Takes an extra option string, unlike IExtensionConnection.TestConnectionAsync, which
		/// takes only the filter.
		/// </summary>
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<Commun.TestExtensionResult>> TestConnectionAsync (Commun.IExtensionFilter filter, string option, System.Threading.CancellationToken token);
		/// <summary>
		/// Checks rights from a project id and a user license id, again as a bare bool.
		/// </summary>
		System.Threading.Tasks.Task<bool> CheckEditRightAsync (string idProject, string idUserLicense, System.Threading.CancellationToken token);
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> LaunchProgrammationByNameAsync (Commun.IExtensionFilter filter, string nameProgrammation, System.Threading.CancellationToken token);
		/// <summary>
		/// These connection URL accessors reuse the Talneria URL type, the same one
		/// IExtensionTalneria reads and writes.
		/// </summary>
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<ExtensionTalneria.TalneriaProprieteURL>> GetConnectionUrlAsync (Commun.IExtensionFilter filter, System.Threading.CancellationToken token);
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> SetConnectionUrlAsync (Commun.IExtensionFilter filter, ExtensionTalneria.TalneriaProprieteURL url, System.Threading.CancellationToken token);
	}

	/// <summary>
	/// IExtensionConnection extends this interface, so every connection also exposes these two
	/// members; GetExtensionType is synchronous and returns a plain string.
	/// </summary>
	public interface IExtensionService {
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<Commun.ExtensionBase>> GetExtensionDetails(Commun.ExtensionInfoEntity infoEntity, Commun.DetailExtension detailExtaExtension, System.Threading.CancellationToken token);
		string GetExtensionType();
	}

	/// <summary>
	/// Same shape as the Talneria contract: an address plus CData basic credentials.
	/// </summary>
	public interface IExtensionXRPFlex {
		/// <summary>
		/// Only the URL type differs from IExtensionTalneria. The credential methods use the same
		/// ProprieteODataBasicAuth type and the same names, including the getter without an Async
		/// suffix.
		/// </summary>
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<ExtensionXRPFlex.XRPFlexProprieteURL>> GetXRPFlexUrlAsync (Commun.IExtensionFilter filter, System.Threading.CancellationToken token);
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> SetXRPFlexUrlAsync (Commun.IExtensionFilter filter, ExtensionXRPFlex.XRPFlexProprieteURL url, System.Threading.CancellationToken token);
        System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur<Propriete.ProprieteODataBasicAuth>> GetConnectionCDataBasicAuth (Commun.IExtensionFilter filter, System.Threading.CancellationToken token);
		System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> SetConnectionCDataBasicAuthAsync(Commun.IExtensionFilter filter, Propriete.ProprieteODataBasicAuth basicAuth, System.Threading.CancellationToken token);
	}
}
