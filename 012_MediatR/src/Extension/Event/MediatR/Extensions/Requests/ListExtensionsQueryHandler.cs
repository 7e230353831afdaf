/*
 * Lists every extension of a project. It reads the project's extension infos from the repository,
 * then builds each one with ExtensionQueryHandler.BuildExtensionAsync using the provider and the
 * three services held in fields. Builds are awaited one after another in list order, and the first
 * failure aborts the whole list rather than skipping that item.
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
    /// Handler de la requête pour obtenir la liste des extensions, <see cref="ListExtensionsQuery"/>.
    /// </summary>
    public sealed class ListExtensionsQueryHandler : IRequestHandler<ListExtensionsQuery, RetourAvecErreur<ListExtensionsResponse>>
    {
        private readonly IExtensionRepository _extensionRepository;
        private readonly IDetailExtensionProvider _storage;
        private readonly LuccaService _luccaService;
        private readonly XRPFlexService _xrpFlexService;
        private readonly TalneriaService _talneriaService;

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="extensionRepository"><see cref="IExtensionRepository"/>.</param>
        /// <param name="storage"><see cref="IDetailExtensionProvider"/>.</param>
        /// <param name="luccaService"><see cref="LuccaService"/>.</param>
        /// <param name="xrpFlexService"><see cref="XRPFlexService"/>.</param>
        /// <param name="talneriaService"><see cref="TalneriaService"/>.</param>
        public ListExtensionsQueryHandler(
            IExtensionRepository extensionRepository,
            IDetailExtensionProvider storage,
            LuccaService luccaService,
            XRPFlexService xrpFlexService,
            TalneriaService talneriaService)
        {
            _extensionRepository = extensionRepository;
            _storage = storage;
            _luccaService = luccaService;
            _xrpFlexService = xrpFlexService;
            _talneriaService = talneriaService;
        }

        /// <inheritdoc/>
        public async Task<RetourAvecErreur<ListExtensionsResponse>> Handle(ListExtensionsQuery request, CancellationToken cancellationToken)
        {
            var retourListe = await _extensionRepository.GetExtensionsAsync(request.IdProject, cancellationToken);

            // Created before the checks so that a successful read with no list can return an empty
            // response instead of an error.
            ListExtensionsResponse retourFinal = new(new List<ExtensionBase>());
            if (retourListe.IsOperationReussie is false)
            {
                return new(
                    null,
                    false,
                    false,
                    retourListe.MessageErreur,
                    retourListe.DetailErreur);
            }

            if (retourListe.Retour is null)
            {
                // The response is converted implicitly into a RetourAvecErreur; the same happens
                // for the filled list at the end.
                return retourFinal;
            }

            // Each info is built before the next starts, so the response keeps the repository's
            // order.
            foreach (var infoEnity in retourListe.Retour)
            {
                var retourExt = await ExtensionQueryHandler.BuildExtensionAsync(_storage, infoEnity, _luccaService, _xrpFlexService, _talneriaService, cancellationToken);
                if (retourExt is not null && retourExt.IsOperationReussie is true && retourExt.Retour is not null)
                {
                    retourFinal.Extensions.Add(retourExt.Retour);
                }
                else
                {
                    // Extensions already added are discarded: with three infos and the second one
                    // failing, the caller gets only the second build's error.
                    return retourExt.ToRetour<ListExtensionsResponse>();
                }
            }

            return retourFinal;
        }
    }
}
