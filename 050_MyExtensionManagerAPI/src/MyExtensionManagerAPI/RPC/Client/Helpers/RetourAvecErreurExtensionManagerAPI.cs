/*
 * Builds the success and error messages that the extension-manager RPC calls return, each wrapped
 * in an already-completed task so a handler can return it without awaiting anything. Every
 * response type gets its result or its error from a separate helper, and no helper fills both. The
 * error helpers either take a prepared error message or take a plain string and build one through
 * CreateError. The class holds no state, so the helpers can be called in any order.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MyExtensionManagerAPI.RPC.Client.Helpers
{
    public static class RetourAvecErreurExtensionManagerAPI
    {
        /// <summary>
        /// Sets only the success flag. The message, detail and exception fields stay at the message
        /// type's defaults.
        /// </summary>
        public static TelbeZa.ExtensionManagerAPI.RPC.RetourAvecErreurProto CreateSuccess()
        {
            return new TelbeZa.ExtensionManagerAPI.RPC.RetourAvecErreurProto
            {                
                IsOperationReussie = true,                         
            };
        }

        /// <summary>
        /// Marks the failure as a handled error rather than an exception. A call with only a
        /// message, such as CreateError("not found"), gets an empty detail string from the default
        /// parameter.
        /// </summary>
        public static TelbeZa.ExtensionManagerAPI.RPC.RetourAvecErreurProto CreateError(string message, string detail = "")
        {
            return new TelbeZa.ExtensionManagerAPI.RPC.RetourAvecErreurProto
            {                
                MessageErreur = message,
                IsOperationReussie = false,
                IsException = false,
                DetailErreur = detail,
            };
        }

        /// <summary>
        /// The given error is placed on the response unchanged, and Result is left unset. A caller
        /// can tell success from failure by which of the two fields is present.
        /// </summary>
        public static Task<TelbeZa.ExtensionManagerAPI.RPC.GetConnectionUrlResponse> UrlResponseCreateError(TelbeZa.ExtensionManagerAPI.RPC.RetourAvecErreurProto erreur)
        {
            return Task.FromResult(new TelbeZa.ExtensionManagerAPI.RPC.GetConnectionUrlResponse
            {
                Error = erreur,
            });
        }

        /// <summary>
        /// Goes through CreateError with no detail, so the error carries only the message and has
        /// IsException set to false.
        /// </summary>
        public static Task<TelbeZa.ExtensionManagerAPI.RPC.GetConnectionUrlResponse> UrlResponseCreateError(string message)
        {
            return Task.FromResult(new TelbeZa.ExtensionManagerAPI.RPC.GetConnectionUrlResponse
            {
                Error = RetourAvecErreurExtensionManagerAPI.CreateError(message),
            });
        }

        /// <summary>
        /// The URL string is wrapped in its own value message and set as Result, with Error left
        /// unset.
        /// </summary>
        public static Task<TelbeZa.ExtensionManagerAPI.RPC.GetConnectionUrlResponse> UrlResponseCreateSuccess(string value)
        {
            return Task.FromResult(new TelbeZa.ExtensionManagerAPI.RPC.GetConnectionUrlResponse
            {
                Result = new TelbeZa.ExtensionManagerAPI.RPC.UrlValueProto { Url = value },                
            });
        }

        public static Task<TelbeZa.ExtensionManagerAPI.RPC.GetProjectExtensionsResponse> ExtensionResponseCreateSuccess(List<TelbeZa.ExtensionManagerAPI.RPC.ExtensionProto> details)
        {
            return Task.FromResult(new TelbeZa.ExtensionManagerAPI.RPC.GetProjectExtensionsResponse
            {
                Result = new TelbeZa.ExtensionManagerAPI.RPC.ProjectExtensionsProto { ExtensionList = { details } },
            });
        }

        /// <summary>
        /// Only an error-message overload exists for this response type, so callers must build the
        /// error with CreateError first.
        /// </summary>
        public static Task<TelbeZa.ExtensionManagerAPI.RPC.GetProjectExtensionsResponse> GetProjectExtensionsResponseCreateError(TelbeZa.ExtensionManagerAPI.RPC.RetourAvecErreurProto erreur)
        {
            return Task.FromResult(new TelbeZa.ExtensionManagerAPI.RPC.GetProjectExtensionsResponse
            {
                Error = erreur,
            });
        }

        /// <summary>
        /// The value is set as the response's custom header field, with Error left unset.
        /// </summary>
        public static Task<TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCustomHeaderResponse> AccessTokenResponseCreateSuccess(string value)
        {
            return Task.FromResult(new TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCustomHeaderResponse
            {
                Result = new TelbeZa.ExtensionManagerAPI.RPC.CustomHeaderProto { CustomHeader = value },
            });
        }

        public static Task<TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCustomHeaderResponse> AccessTokenResponseCreateError(TelbeZa.ExtensionManagerAPI.RPC.RetourAvecErreurProto erreur)
        {
            return Task.FromResult(new TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCustomHeaderResponse
            {
                Error = erreur,
            });
        }
        /// <summary>
        /// Same as the error-message overload, except the error is built here from the message with
        /// an empty detail.
        /// </summary>
        public static Task<TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCustomHeaderResponse> AccessTokenResponseCreateError(string message)
        {
            return Task.FromResult(new TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCustomHeaderResponse
            {
                Error = RetourAvecErreurExtensionManagerAPI.CreateError(message),
            });
        }

        /// <summary>
        /// The login and password are copied into the result as given, with no checks or changes.
        /// </summary>
        public static Task<TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCDataBasicAuthResponse> ConnectionCDataBasicAuthResponseCreateSuccess(string login, string motDePasse)
        {
            return Task.FromResult(new TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCDataBasicAuthResponse
            {
                Result = new TelbeZa.ExtensionManagerAPI.RPC.BasicAuthProto { Login = login, Password = motDePasse },
            });
        }

        public static Task<TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCDataBasicAuthResponse> CDataBasicAuthResponseResponseCreateError(TelbeZa.ExtensionManagerAPI.RPC.RetourAvecErreurProto erreur)
        {
            return Task.FromResult(new TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCDataBasicAuthResponse
            {
                Error = erreur,
            });
        }

        /// <summary>
        /// Builds the error from the message alone, which leaves the detail empty.
        /// </summary>
        public static Task<TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCDataBasicAuthResponse> CDataBasicAuthResponseResponseCreateError(string message)
        {
            return Task.FromResult(new TelbeZa.ExtensionManagerAPI.RPC.GetConnectionCDataBasicAuthResponse
            {
                Error = RetourAvecErreurExtensionManagerAPI.CreateError(message),
            });
        }
    }
}
