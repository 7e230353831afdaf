/*
 * Builds a concrete extension in two awaited steps: it loads the stored detail for the entity's
 * product key and version, then passes the entity and that detail to the single registered
 * extension service whose type matches the detail's type, returning its extension or a failure
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Extension.Domain.Abstraction;
using Extension.Domain.ExtensionTalneria;
using Extension.Domain.ExtensionLucca;
using Extension.Domain.ExtensionXRPFlex;
using MyException.FW.Classe;

namespace Extension.Domain.Commun;

public class ExtensionFactory
{
	public ExtensionFactory(IDetailExtensionProvider storage, IEnumerable<IExtensionService> extensionServices, LuccaService luccaService, XRPFlexService xrpFlexService, TalneriaService talneriaService)
	{
		Storage = storage;
		ExtensionServices = extensionServices;
	}

	private IDetailExtensionProvider Storage { get; }

	private LuccaService LuccaService { get; }

	private XRPFlexService XrpFlexService { get; }

	private TalneriaService TalneriaService { get; }

	private IEnumerable<IExtensionService> ExtensionServices { get; }

	public async Task<RetourAvecErreur<ExtensionBase>> CreerExtension(ExtensionInfoEntity extension, CancellationToken ct)
	{
		RetourAvecErreur<DetailExtension> detailResult = await Storage.GetDetailExtensionAsync(extension.ProductKey, extension.Version, ct);
		// A successful lookup that returns no detail is also handed back through ToRetour, since
		// the detail's type is needed to choose a service below.
		if (!detailResult.IsOperationReussie || detailResult.Retour == null)
		{
			return RetourAvecErreurHelper.ToRetour<ExtensionBase>(detailResult);
		}

		// Single throws if no service, or more than one, reports this type, so each type needs
		// exactly one registered service.
		RetourAvecErreur<ExtensionBase> extensionResult = await ExtensionServices
			.Single(service => service.GetExtensionType() == detailResult.Retour.Type)
			.GetExtensionDetails(extension, detailResult.Retour, ct);

		if (RetourAvecErreurHelper.TryGetRetour<ExtensionBase>(extensionResult, out ExtensionBase extensionBase))
		{
			return (RetourAvecErreur<ExtensionBase>)extensionBase;
		}

		// Reached when no extension can be read from the service result; that result's own errors
		// are not passed on, only the detail type goes into the new failure result.
		return new RetourAvecErreur<ExtensionBase>(null, false, false, "", detailResult.Retour.Type, false, null);
	}
}
