/*
 * Exposes, over gRPC, conversion between a byte-array token and a string token by delegating to
 * one TokenGraphRecuperation instance created in the constructor. Each gRPC override calls that
 * shared instance and puts either the error or the token into the response. Exceptions are logged
 * and turned into an error response rather than propagating to gRPC. Plain overloads return the
 * raw result objects, and Ping and Fermer report success without doing any work.
 */
using Grpc.Core;

using MyIdentity.Server;
using MyIdentity.Service.Converters;

using TelbeZa.RPC;

namespace MyServer.RPC.ServiceTokenGraphRecuperation;

public sealed class ServiceTokenGraphRecuperationServeur : TokenGraphRecuperationService.TokenGraphRecuperationServiceBase
{
    private readonly MyIdentity.BI.Service.Interface.ITokenGraphRecuperationSimple enr;

    public ServiceTokenGraphRecuperationServeur()
    {
        enr = new TokenGraphRecuperation();
    }

    public override async Task<GetProtectedTokenResponse> GetProtectedToken(TokenProtectedMessage request, ServerCallContext context)
    {
        GetProtectedTokenResponse retour;

        try
        {
            var reponse = enr.GetProtectedToken(request.TokenProtected.ToByteArray());

            // A failed result fills only Erreur, from the result's own error. A successful one
            // puts the returned string into Token, so exactly one of the two fields is set.
            retour = !reponse.IsOperationReussie ? new() { Erreur = reponse.ToProto() } : new() { Token = reponse.Retour };

            // The work above is synchronous, so Task.FromResult only wraps the finished response
            // to satisfy the async signature.
            return await Task.FromResult(retour);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);

            // The exception becomes the response's Erreur, so the client receives a normal reply
            // instead of an RPC failure.
            retour = new() { Erreur = ex.ToProto() };
        }

        return retour;
    }

    public override async Task<GetUnProtectedTokenResponse> GetUnprotectedToken(TokenUnprotectedRequest request, ServerCallContext context)
    {
        GetUnProtectedTokenResponse retour;

        try
        {
            var reponse = enr.GetUnprotectedToken(request.TokenUnprotected);

            // The byte array result is copied into a ByteString nested inside a TokenProtected
            // message, mirroring the shape of the other call's request.
            retour = !reponse.IsOperationReussie ? new() { Erreur = reponse.ToProto() } :
                    new() { Token = new() { TokenProtected = Google.Protobuf.ByteString.CopyFrom(reponse.Retour) } };

            return await Task.FromResult(retour);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);

            retour = new() { Erreur = ex.ToProto() };
        }

        return retour;
    }

    /// <summary>
    /// Same call as the gRPC override but without proto mapping: the result object is passed back
    /// unchanged, and an exception is logged and returned as an error result.
    /// </summary>
    public MyException.FW.Classe.RetourAvecErreur<byte[]> GetUnprotectedToken(string token)
    {
        try
        {
            return enr.GetUnprotectedToken(token);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);

            return new(ex, true);
        }
    }

    public MyException.FW.Classe.RetourAvecErreur<string> GetProtectedToken(byte[] token)
    {
        try
        {
            return enr.GetProtectedToken(token);
        }
        catch (Exception ex)
        {
            GalroVik.FW.Helper.Journal.EcrireException(ex);

            return new(ex, true);
        }
    }

    /// <summary>
    /// Always succeeds. There is no state or connection to check.
    /// </summary>
    public MyException.FW.Classe.RetourAvecErreur Ping()
    {
        return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
    }

    public MyException.FW.Classe.RetourAvecErreur Fermer()
    {
        return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
    }
}
