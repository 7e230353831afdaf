/*
 * Serves gRPC requests for the serialisation service, each first resolving the caller's
 * serialisation session from the call context. Every handler follows the same path. A failed
 * session lookup is converted into that handler's proto error reply. Otherwise the work runs and
 * its result is converted to proto. Any exception is logged and returned as an error reply instead
 * of propagating to gRPC. Synchronous results are wrapped with Task.FromResult, while the
 * update-key request awaits a real asynchronous call.
 */
using Grpc.Core;
using MyAdministrator.RPC.Client.Converters;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyIdentity.BI.Base;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Service.Interface;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using MyServer.Service;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MyServer.RPC.ServiceSerialisation
{
    public sealed partial class ServiceSerialisationServeur
        : TelbeZa.RPC.SerialisationService.SerialisationServiceBase
    {
        public override async Task<RetourListProjectDTOProto> GetProjetsSansCompte(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retourSerialisationSimple = GetSessionSerialisation(context);
                // The out target is not a local but a field of the class, so the resolved session
                // is stored there and then used on the next line.
                if (!retourSerialisationSimple.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<List<ProjectDTO>>(retourSerialisationSimple).ToRetourListProjectDTOProto();
                else
                    return await Task.FromResult(serialisationSimple.GetProjectsWithoutAccount().ToRetourListProjectDTOProto());
            }
            catch (Exception e)
            {
                // Logging comes before building the reply, so the exception is recorded even
                // though the client only receives a typed error result rather than a gRPC failure
                // status.
                Journal.EcrireException(e);
                return new RetourAvecErreur<List<ProjectDTO>>(e).ToRetourListProjectDTOProto();
            }
        }

        public override async Task<RetourIntProto> AjouterGroupe(AjouterGroupeRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retourSerialisationSimple = GetSessionSerialisation(context);
                if (!retourSerialisationSimple.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<int>(retourSerialisationSimple).ToProto();
                else
                    return await Task.FromResult(serialisationSimple.AjouterGroupe(request.NomGroupe, request.Sid, request.CompteId.Id).ToProto());
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur<int>(e).ToProto();
            }
        }

        public override async Task<RetourAvecErreurEtWarningsProto> ValiderCompatibiliteVersionSerialisation(ValiderCompatibiliteVersionSerialisationRequest request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retourSerialisationSimple = GetSessionSerialisation(context);
                // The session is only checked here. A failure returns its error, but the
                // validation below does not use the session object.
                if (!retourSerialisationSimple.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreurEtWarning(retourSerialisationSimple).ToProto();
                // Validation goes through the static CompatibiliteVersion, with the client
                // version, product and server name converted from the request.
                return await Task.FromResult(CompatibiliteVersion.ValiderCompatibiliteVersion(request.VersionClient.ToObjet(), request.Produit.ToEnum(), request.NomServeur).ToProto());
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                // The exception is first wrapped in a plain RetourAvecErreur, which is the form
                // RetourAvecErreurEtWarning is built from here.
                return new RetourAvecErreurEtWarning(new RetourAvecErreur(e)).ToProto();
            }
        }

        public override async Task<RetourStringProto> GetCleDemandeMettreAJourVersion(Empty request, ServerCallContext context)
        {
            try
            {
                RetourAvecErreur<ISerialisationSimple> retourSerialisationSimple = GetSessionSerialisation(context);
                if (!retourSerialisationSimple.TryGetRetour(out serialisationSimple))
                    return new RetourAvecErreur<string>(retourSerialisationSimple).ToProto();
                // Unlike the other handlers, this awaits a truly asynchronous call, so its
                // exceptions surface at the await and are caught below.
                return (await serialisationSimple.GetCleDemandeMettreAJourVersionAsync()).ToProto();
            }
            catch (Exception e)
            {
                Journal.EcrireException(e);
                return new RetourAvecErreur<string>(e).ToProto();
            }
        }
    }
}
