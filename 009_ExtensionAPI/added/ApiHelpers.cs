using Extension.API.Controllers.Interfaces;
using Extension.API.DTO;
using Extension.Domain.Commun;
using Extension.Domain.ExtensionLucca;
using FluentValidation.Results;

namespace Extension.API
{
    /// <summary>
    /// Log templates and messages of the endpoints, and the conversions from the domain to the API's DTOs.
    /// </summary>
    public static class ApiHelpers
    {
        public const string TYPE_TRACE = "Appel de l'API : {TypeTrace}";
        public const string TYPEM_API_EXTENSION = "Liste des extensions du projet";
        public const string TYPEM_AUTH = "Autorisations de l'utilisateur sur le projet";
        public const string ERREUR_PARAMS = "Le projet est obligatoire";

        public static ExtensionDto AsExtensionDto(this ExtensionBase extension)
            => new(extension.ExtensionProprietes.IdExtension, extension.ExtensionProprietes.Nom, extension.ExtensionProprietes.CleProduit,
                extension.ExtensionProprietes.Version, extension.Type, extension.IsConfigured, extension.ExtensionProprietes.Description);

        extension(Authorization authorization)
        {
            /// <summary>
            /// The name under which an authorization level is handed to the caller.
            /// </summary>
            public string Email => authorization == Authorization.Edit ? nameof(Authorization.ExtensionWrite) : nameof(Authorization.ExtensionRead);
        }

        public static TestExtensionDto ToDto(this TestExtensionResult result) => new(result.CanConnect, result.ErrorMessage);

        public static LuccaProprietesDtoApi ToApi(this LuccaProprietes proprietes) => new(proprietes.Url.Url, proprietes.AccessToken.AccessToken);

        /// <summary>
        /// The validation errors of a request, by property: code and message of each.
        /// </summary>
        public static IDictionary<string, IList<ErrorInfoDto>> ToErrorInfoDictionary(this ValidationResult result)
            => ToErrorInfoDictionary(result.Errors.Select(e => new CodeErreur(e.PropertyName, e.ErrorCode, e.ErrorMessage)));

        /// <summary>
        /// The errors met while building <typeparamref name="T"/> from the request <typeparamref name="TApi"/>, by property.
        /// </summary>
        public static IDictionary<string, IList<ErrorInfoDto>> ToErrorInfoDictionary<T, TApi>(this RetourAvecListCodeErreur<T> retour) where TApi : IDomainModel
            => ToErrorInfoDictionary(retour.Erreurs);

        private static IDictionary<string, IList<ErrorInfoDto>> ToErrorInfoDictionary(IEnumerable<CodeErreur> erreurs)
            => erreurs.GroupBy(e => e.NomPropriete)
                .ToDictionary(g => g.Key, g => (IList<ErrorInfoDto>)g.Select(e => new ErrorInfoDto(e.Code, e.MessageErreur)).ToList());
    }
}

namespace Extension.API.Controllers.Interfaces
{
    /// <summary>
    /// A request body that the API turns into a domain object.
    /// </summary>
    public interface IDomainModel
    {
    }
}

namespace Extension.API.Utility
{
    using Extension.Domain.ExtensionXRPFlex;

    /// <summary>
    /// Log templates of the calls that the API receives.
    /// </summary>
    public static class CstFlux
    {
        public const string BECALLINTERNE = "Appel interne : {Flux}";
        public const string GETXRPFLEX = "Lecture de la configuration XRPFlex";
        public const string SETXRPFLEX = "Enregistrement de la configuration XRPFlex";
        public const string TESTXRPFLEX = "Test de la configuration XRPFlex";
    }

    public static class UtilityExtensions
    {
        public static XRPFlexProprietesDtoApi ToDto(this XRPFlexProprietes proprietes) => new(proprietes.Url.Url, proprietes.BasicAuth.Login, proprietes.BasicAuth.Password);
    }
}

namespace Extension.API.Helper
{
    using Extension.Domain.ExtensionTalneria;

    public static class HelperExtensions
    {
        public static TalneriaProprietesDtoApi ConvertObjetDto(this TalneriaProprietes proprietes) => new(proprietes.Url.Url, proprietes.BasicAuth.Login, proprietes.BasicAuth.Password);

        public static TestExtensionDto ConvertObjetDto(this TestExtensionResult result) => result.ToDto();
    }
}
