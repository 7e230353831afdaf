/*
 * Forwards each IRequeteurWebServiceSimple call to a RequeteurWebServiceService gRPC endpoint and
 * converts the protobuf replies into RetourAvecErreur results. The constructor only builds the
 * channel and client. No session is opened or closed, and the class has no finalizer. Each public
 * method makes one blocking unary call and converts the reply with an extension method or
 * ConverterRequeteur. On any exception it logs through Journal.EcrireException and returns an
 * error result rather than throwing. Apart from the generated client the class keeps no state, so
 * nothing from one call is remembered here for the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using Grpc.Net.Client;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Service.Requeteur;
using MyKernel.BI.Service.Requeteur.Interface;
using MyKernel.RPC.Client.Converters;
using MyKernel.RPC.Client.Converters.Requeteurs;
using Retour = TelbeZa.RPC.RetourAvecErreurProto;
using RetourBool = TelbeZa.RPC.RetourBoolProto;
using RetourInt = TelbeZa.RPC.RetourIntProto;
using RetourGPB = TelbeZa.RPC.RetourGroupePersistantBinaireProto;
using RetourListString = TelbeZa.RPC.RetourListStringProto;
using RetStringArray2 = TelbeZa.RPC.RetourListListObjectProto;
using RetourCurrentRequeteur = TelbeZa.RPC.RetourCurrentProto;
using MyIdentityString = Google.Protobuf.WellKnownTypes.StringValue;
using RetourTokenOAuth2 = TelbeZa.RPC.GetTokensOAuth2Response;
using RetourTupleString = TelbeZa.RPC.GetTexteRetourResponse;
using MyIdentity.Service.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using MyIdentity.Service.Helper;

namespace MyKernel.RPC.Client.Requeteurs
{
    public sealed class ServiceRequeteurWebServiceGRPC : IRequeteurWebServiceSimple
    {
        /// <summary>
        /// Generated stub for the web-service endpoint. It is readonly and created once, so every
        /// call goes through the channel built in the constructor.
        /// </summary>
        readonly TelbeZa.RPC.RequeteurWebServiceService.RequeteurWebServiceServiceClient _client;

        public ServiceRequeteurWebServiceGRPC(MyIdentity.BI.Interface.IReadOnlyConfigurationServeur configuration)
        {
            // The channel and its options both come from the same configuration. No
            // InitialiserSession call follows, so the first remote call happens only when a method
            // is invoked.
            GrpcChannel channel = FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration));
            this._client = new TelbeZa.RPC.RequeteurWebServiceService.RequeteurWebServiceServiceClient(channel);
        }

        /// <summary>
        /// Returns null on failure, not an error result, so callers must test for null. The
        /// exception itself is only in the log.
        /// </summary>
        public string GetVersion()
        {
            try
            {
                MyIdentityString version = this._client.GetVersion(new Empty());
                return version.Value;
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return null;
            }
        }

        /// <summary>
        /// Two persistent groups and the destination fields go into an
        /// InitialiserRequeteWebServiceRequest. Select is lazy, so the ToProto conversions run
        /// while the collection initializer fills the repeated field, still inside the try. A null
        /// champsDestination makes Select throw ArgumentNullException, which comes back as an error
        /// result.
        /// </summary>
        public RetourAvecErreur InitialiserRequete(GroupePersistantBinaire gpModele, GroupePersistantBinaire gpConnexion, List<GroupePersistantBinaire> champsDestination)
        {
            try
            {
                InitialiserRequeteWebServiceRequest request = new InitialiserRequeteWebServiceRequest()
                {
                    GpModele = gpModele.ToProto(),
                    GpConnexion = gpConnexion.ToProto(),
                    ChampsDestination = { champsDestination.Select(x => x.ToProto()) }
                };
                Retour retour = this._client.InitialiserRequeteWebService(request);
                return retour.ToRetour();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur(exep, true);
            }
        }

        /// <summary>
        /// Uses the same request shape as InitialiserRequete but sends it to
        /// InitialiserRequeteWebServicePourConfiguration.
        /// </summary>
        public RetourAvecErreur InitialiserRequetePourConfiguration(GroupePersistantBinaire gpModele, GroupePersistantBinaire gpConnexion, List<GroupePersistantBinaire> champsDestination)
        {
            try
            {
                InitialiserRequeteWebServiceRequest request = new InitialiserRequeteWebServiceRequest()
                {
                    GpModele = gpModele.ToProto(),
                    GpConnexion = gpConnexion.ToProto(),
                    ChampsDestination = { champsDestination.Select(x => x.ToProto()) }
                };
                Retour retour = this._client.InitialiserRequeteWebServicePourConfiguration(request);
                return retour.ToRetour();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur(exep, true);
            }
        }

        /// <summary>
        /// Sends an empty message and converts the GetTokensOAuth2Response into a TokenOAuth
        /// result. Nothing from the caller goes into this request.
        /// </summary>
        public RetourAvecErreur<TokenOAuth> GetTokensOAuth2()
        {
            try
            {
                RetourTokenOAuth2 token = this._client.GetTokensOAuth2(new Empty());
                return token.ToRetour();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur<TokenOAuth>(exep, true);
            }
        }
        
        /// <summary>
        /// Fetches the preloaded table as rows, each a list of objects. On failure an error result
        /// with the exception replaces the table.
        /// </summary>
        public RetourAvecErreur<List<List<object>>> GetTableauDonneePrecharged()
        {
            try
            {
                RetStringArray2 array = this._client.GetTableauDonneePrecharged(new Empty());
                return array.ToRetour();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur<List<List<object>>>(exep, true);
            }
        }

        /// <summary>
        /// Closes the connection through the service and returns the converted outcome. Exceptions
        /// are logged and returned, never thrown.
        /// </summary>
        public RetourAvecErreur FermerConnexion()
        {
            try
            {
                Retour retour = this._client.FermerConnexion(new Empty());
                return retour.ToRetour();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur(exep, true);
            }
        }
        
        /// <summary>
        /// The integer reply is converted to RetourAvecErreur&lt;int&gt;. On failure the caller
        /// gets an error result rather than a bare number.
        /// </summary>
        public RetourAvecErreur<int> CountValeur()
        {
            try
            {
                RetourInt retour = this._client.CountValeur(new Empty());
                return retour.ToRetour();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur<int>(exep, true);
            }
        }

        /// <summary>
        /// Column names come back through ToRetourListeString rather than the generic ToRetour used
        /// by the other methods.
        /// </summary>
        public RetourAvecErreur<List<string>> Colonnes()
        {
            try
            {
                RetourListString retour = this._client.Colonnes(new Empty());
                return retour.ToRetourListeString();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur<List<string>>(exep, true);
            }
        }
        
        /// <summary>
        /// The row count travels in a GetTableDonneeRequest rather than the NbRowsToDisplayProto
        /// the text client uses. The reply goes through the same
        /// ConverterRequeteur.ToRetourInfoGetDonnees.
        /// </summary>
        public RetourAvecErreur<InfoGetDonnees> GetTableDonnee(int nbRowsToDisplay)
        {
            try
            {
                GetTableDonneeResponse retour = this._client.GetTableDonnee(new GetTableDonneeRequest() { NbRowsToDisplay = nbRowsToDisplay });
                return ConverterRequeteur.ToRetourInfoGetDonnees(retour);
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur<InfoGetDonnees>(exep, true);
            }
        }

        /// <summary>
        /// On failure the caller gets an error result rather than a bare bool, so the error should
        /// be checked before the value is read.
        /// </summary>
        public RetourAvecErreur<bool> IsFichierSourceIdentique()
        {
            try
            {
                RetourBool retour = this._client.IsFichierSourceIdentique(new Empty());
                return retour.ToRetour();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur<bool>(exep, true);
            }
        }
  
        /// <summary>
        /// gTable is converted to proto inside the try, so a conversion failure comes back as an
        /// error result rather than an exception.
        /// </summary>
        public RetourAvecErreur<GroupePersistantBinaire> CreerChampsSource(GroupePersistantBinaire gTable)
        {
            try
            {
                CreerChampsSourceRequest request = new CreerChampsSourceRequest()
                {
                    GTable = gTable.ToProto()
                };
                RetourGPB retour = this._client.CreerChampsSource(request);
                return retour.ToRetour();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur<GroupePersistantBinaire>(exep, true);
            }
        }

        /// <summary>
        /// Converts the GetTexteRetourResponse into a pair of a string and a bool. On failure an
        /// error result replaces the pair.
        /// </summary>
        public RetourAvecErreur<Tuple<string, bool>> GetTexteRetour()
        {
            try
            {
                RetourTupleString retour = this._client.GetTexteRetour(new Empty());
                return retour.ToRetour();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur<Tuple<string, bool>>(exep, true);
            }
        }

        /// <summary>
        /// The gRPC call blocks. Task.FromResult only wraps the finished result, so the returned
        /// task is already complete and awaiting it does not free the caller's thread during the
        /// call.
        /// </summary>
        public Task<IRetourAvecErreur> TesterConnexion()
        {
            try
            {
                Retour retour = this._client.TesterConnexion(new Empty());
                return Task.FromResult((IRetourAvecErreur)retour.ToRetour());
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return Task.FromResult<IRetourAvecErreur>(new RetourAvecErreur(exep, true));
            }
        }

        /// <summary>
        /// MoveNext, Reset and Current each send an empty message. This class keeps no position, so
        /// their results come only from the server's reply.
        /// </summary>
        public RetourAvecErreur<bool> MoveNext()
        {
            try
            {
                RetourBool retour = this._client.MoveNext(new Empty());
                return retour.ToRetour();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur<bool>(exep, true);
            }
        }

        public RetourAvecErreur Reset()
        {
            try
            {
                Retour retour = this._client.Reset(new Empty());
                return retour.ToRetour();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur(exep, true);
            }
        }
        
        /// <summary>
        /// The reply is converted into a page of records, each with its own error list. A failed
        /// call yields one error result for the whole page.
        /// </summary>
        public RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>> Current()
        {
            try
            {
                RetourCurrentRequeteur retour = this._client.Current(new Empty());
                return retour.ToRetour();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>>(exep, true);
            }
        }
    }
}
