/*
 * Sends token conversions to a remote service over a caller-supplied gRPC channel and maps each
 * reply onto a result object. One method sends a string and gets bytes back, and the other sends
 * bytes and gets a string. Both read the reply's oneof case. Every exception, whether from the
 * call or from an unexpected case, is logged and returned as an error result rather than thrown.
 * Fermer makes no call and only reports success.
 */
using Google.Protobuf;
using Grpc.Core;
using Grpc.Net.Client;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.Service.Interface;
using MyIdentity.Service.Converters;
using MyException.FW.Interface;
using TelbeZa.RPC;
using MyTranslation.FW;

namespace MyKernel.RPC.Client;

public sealed class ServiceTokenGraphRecuperationGRPC(GrpcChannel channel) : ITokenGraphRecuperationSimple
{
    /// <summary>
    /// The channel comes from the caller; this class only builds a client on it and never closes
    /// it.
    /// </summary>
    private readonly TokenGraphRecuperationService.TokenGraphRecuperationServiceClient _serviceClient = new(channel);

    /// <summary>
    /// Returns an error result when the call or the reply fails, after logging the exception.
    /// </summary>
    public RetourAvecErreur<byte[]?> GetUnprotectedToken(string token)
    {
        try
        {
            GetUnProtectedTokenResponse wsTokenGraphRecuperationRetourAvecErreurUnprotectTokenResult = _serviceClient.GetUnprotectedToken(new TokenUnprotectedRequest
            { TokenUnprotected = token });
            switch (wsTokenGraphRecuperationRetourAvecErreurUnprotectTokenResult.RetourCase)
            {
                // A reply with no case set is thrown here and caught below, so the method ends up
                // returning an error result.
                case GetUnProtectedTokenResponse.RetourOneofCase.None:
                    throw new InterneException(Resources.GetRandomId());
                case GetUnProtectedTokenResponse.RetourOneofCase.Erreur:
                    return wsTokenGraphRecuperationRetourAvecErreurUnprotectTokenResult.Erreur.ToRetour<byte[]?>();
                case GetUnProtectedTokenResponse.RetourOneofCase.Token:
                    // The reply's byte string is copied into a new array for the caller.
                    return new RetourAvecErreur<byte[]?>(wsTokenGraphRecuperationRetourAvecErreurUnprotectTokenResult.Token.TokenProtected.ToByteArray(), true);
                default:
                    // This is reached only for a case value this switch does not know, and the
                    // catch below turns it into an error result too.
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return new RetourAvecErreur<byte[]?>(ex, true);
        }
    }

    public RetourAvecErreur<string?> GetProtectedToken(byte[] token)
    {
        try
        {
             GetProtectedTokenResponse wsTokenGraphRecuperationRetourAvecErreurProtectTokenResult = _serviceClient.GetProtectedToken(new TokenProtectedMessage()
            {TokenProtected =ByteString.CopyFrom(token)})  ;
            switch (wsTokenGraphRecuperationRetourAvecErreurProtectTokenResult.RetourCase)
            {
                case GetProtectedTokenResponse.RetourOneofCase.None:
                    throw new InterneException(Resources.GetRandomId());
                case GetProtectedTokenResponse.RetourOneofCase.Erreur:
                    return wsTokenGraphRecuperationRetourAvecErreurProtectTokenResult.Erreur.ToRetour<string?>();
                case GetProtectedTokenResponse.RetourOneofCase.Token:
                    // The token text from the reply is returned as it is, marked as a success.
                    return new RetourAvecErreur<string?>(wsTokenGraphRecuperationRetourAvecErreurProtectTokenResult.Token, true);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            // All failures, including a reply with no case set, end up as an error result after being logged.
            return new RetourAvecErreur<string?>(ex, true);
        }
    }

    public RetourAvecErreur Fermer()
    {
        try
        {
            // Nothing is released, so closing always reports success.
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }
}
