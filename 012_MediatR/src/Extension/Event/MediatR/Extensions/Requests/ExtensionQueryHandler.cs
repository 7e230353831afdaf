/*
 * Resolves one extension for a query. It reads the extension's stored info through the repository,
 * hands that info to the extension factory, and wraps the built extension in an ExtensionResponse.
 * Each failure along the way ends the call early with an error result instead of a response. A
 * static helper, also called once per item by the list handler, builds an extension from its info.
 * It fetches the detail by product key and version from the provider, then dispatches on the
 * detail's type to one of three services.
 */
using Extension.Domain.Abstraction;
using Extension.Domain.Commun;
using Extension.Domain.ExtensionTalneria;
using Extension.Domain.ExtensionLucca;
using Extension.Domain.ExtensionXRPFlex;
using Extension.Event.MediatR.Extensions.Responses;
using MediatR;
using MyException.FW.Classe;

namespace Extension.Event.MediatR.Extensions.Requests
{
    /// <summary>
    /// Handler de la requête pour obtenir une extension par l'id de projet, <see cref="ExtensionQuery"/>.
    /// </summary>
    public sealed class ExtensionQueryHandler : IRequestHandler<ExtensionQuery, RetourAvecErreur<ExtensionResponse>>
    {
        private readonly IExtensionRepository _extensionRepository;
        private readonly ExtensionFactory _extensionFactory;

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="extensionRepository"><see cref="IExtensionRepository"/>.</param>
        /// <param name="storage"><see cref="IDetailExtensionProvider"/>.</param>
        /// <param name="extensionFactory"><see cref="ExtensionFactory"/>.</param>
        public ExtensionQueryHandler(
            IExtensionRepository extensionRepository,
            IDetailExtensionProvider storage,
            ExtensionFactory extensionFactory)
        {
            _extensionRepository = extensionRepository;
            _extensionFactory = extensionFactory;
        }

        /// <inheritdoc/>
        public async Task<RetourAvecErreur<ExtensionResponse>> Handle(ExtensionQuery request, CancellationToken cancellationToken)
        {
            // request.Filter is passed through unchanged; a failed read copies the repository's
            // message and detail into the returned error.
            var retourInfo = await _extensionRepository.GetInfoExtensionByIdAsync(request.Filter, cancellationToken);
            if (retourInfo.IsOperationReussie is false)
            {
                return new(
                    null,
                    false,
                    false,
                    retourInfo.MessageErreur,
                    retourInfo.DetailErreur);
            }

            // A successful read that yields no info means nothing matches the filter, reported
            // with the nonexistent project id message.
            if (retourInfo.Retour == null)
            {
                return new(null, false, false, Constant.Error_MessageProjetIdInexistant);
            }

            var retour = await _extensionFactory.CreerExtension(retourInfo.Retour, cancellationToken);

            // A failed build, or a success carrying no extension, returns the factory's own result
            // converted through ToRetour rather than a generic error.
            if (retour.IsOperationReussie is false || retour.Retour is null)
            {
                return retour.ToRetour<ExtensionResponse>();
            }

            // The true flag, false on every error path above, accompanies the only result that
            // carries a response.
            return new(new ExtensionResponse(retour.Retour), true);
        }

        /// <summary>
        /// Construire une extension à partir de ses informations.
        /// </summary>
        /// <param name="storage">Store des extensions.</param>
        /// <param name="infoEnity">Informations de l'extension.</param>
        /// <param name="luccaService">Service pour extraire l'information de Lucca.</param>
        /// <param name="xrpFlexService">Service pour extraire l'information de XRPFlex.</param>
        /// <param name="talneriaService">Service pour extraire l'information de Talneria.</param>
        /// <param name="cancellationToken">Token d'annulation.</param>
        /// <returns>Extension correspondant aux informations.</returns>
        internal static async Task<RetourAvecErreur<ExtensionBase>> BuildExtensionAsync(IDetailExtensionProvider storage, ExtensionInfoEntity infoEnity, LuccaService luccaService, XRPFlexService xrpFlexService, TalneriaService talneriaService, CancellationToken cancellationToken)
        {
            // The detail is looked up by ProductKey and Version of the info; its Type then picks
            // the service that completes the extension.
            var retour = await storage.GetDetailExtensionAsync(infoEnity.ProductKey, infoEnity.Version, cancellationToken);

            // A lookup that succeeds but returns no detail is treated the same as a failed one.
            if (retour.IsOperationReussie is false || retour.Retour is null)
            {
                return retour.ToRetour<ExtensionBase>();
            }

            switch (retour.Retour.Type)
            {
                case Constant.TypeExtensionLucca:
                    var retourLucca = await luccaService.GetExtensionDetails(infoEnity, retour.Retour, cancellationToken);
                    // TryGetRetour yields the extension only when the service produced one;
                    // otherwise the case breaks to the shared error below, so the service's own
                    // message is not passed on.
                    if (retourLucca.TryGetRetour(out var extensionLucca))
                    {
                        return extensionLucca;
                    }

                    break;
                case Constant.TypeExtensionXRPFlex:
                    var retourXrpFlex = await xrpFlexService.GetExtensionDetails(infoEnity, retour.Retour, cancellationToken);
                    if (retourXrpFlex.TryGetRetour(out var extensionXrpFlex))
                    {
                        return extensionXrpFlex;
                    }

                    break;
                case Constant.TypeExtensionTalneria:
                    var retourTalneria = await talneriaService.GetExtensionDetails(infoEnity, retour.Retour, cancellationToken);
                    if (retourTalneria.TryGetRetour(out var extensionTalneria))
                    {
                        return extensionTalneria;
                    }

                    break;
            }

            // Reached when Type matches none of the three cases or the matching service gave no
            // extension; the Type value itself becomes the error detail, so an unrecognized type
            // shows up verbatim.
            return new(
                null,
                false,
                false,
                Constant.Error_MessagErreurInconnu,
                 retour.Retour.Type);
        }
    }
}
