using Extension.Domain.Commun;
using Extension.Domain.ExtensionLucca;
using Extension.Domain.ExtensionTalneria;
using MediatR;
using MyException.FW.Classe;

namespace Extension.Event.MediatR
{
    /// <summary>
    /// A read sent through the mediator, answered by one handler.
    /// </summary>
    public interface IQuery<out TResponse> : IRequest<TResponse>
    {
    }

    /// <summary>
    /// A change sent through the mediator; its answer carries the result or the error.
    /// </summary>
    public interface ICommandResult<TResult> : IRequest<RetourAvecErreur<TResult>>
    {
    }

    /// <summary>
    /// Extension types as the extension details name them, and the handlers' error texts.
    /// </summary>
    public static class Constant
    {
        public const string TypeExtensionLucca = ExtensionType.Lucca;
        public const string TypeExtensionXRPFlex = ExtensionType.XRPFlex;
        public const string TypeExtensionTalneria = ExtensionType.Talneria;
        public const string Error_MessageProjetIdInexistant = "L'extension n'existe pas pour ce projet";
        public const string Error_MessagErreurInconnu = "Erreur inconnue lors de la lecture de l'extension";
    }
}

namespace Extension.Event.MediatR.ExtensionLucca.Queries
{
    public sealed record LuccaQuery(string IdProject, string IdExtension) : IExtensionFilter, IQuery<RetourAvecErreur<LuccaProprietes>>;
}

namespace Extension.Event.MediatR.ExtensionLucca.Command
{
    public sealed record UpdateLuccaPropertyCommand(string IdProject, string IdExtension, LuccaProprietesDTO Proprietes) : IExtensionFilter, ICommandResult<TestExtensionResult>;
}

namespace Extension.Event.MediatR.ExtensionTalneria.Queries
{
    public sealed record TalneriaQuery(string IdProject, string IdExtension) : IExtensionFilter, IQuery<RetourAvecErreur<TalneriaProprietes>>;

    public sealed record TalneriaTestExtensionQuery(string IdProject, string IdExtension) : IExtensionFilter, IQuery<RetourAvecErreur<TestExtensionResult>>;
}

namespace Extension.Event.MediatR.ExtensionTalneria.Command
{
    public sealed record UpdateTalneriaPropertyCommand(string IdProject, string IdExtension, TalneriaProprietesDTO Proprietes) : IExtensionFilter, ICommandResult<TestExtensionResult>;
}

namespace Extension.Event.MediatR.Extensions.Responses
{
    internal static class NamespaceResponses { }
}

namespace MyResources
{
    /// <summary>
    /// Texts of the extension handlers.
    /// </summary>
    public static class MessagesExtensions
    {
        public const string ErreurExtensionNonExistant = "OPE_EVT_ERREUR_ConnecteurMalConfigure";
    }
}
