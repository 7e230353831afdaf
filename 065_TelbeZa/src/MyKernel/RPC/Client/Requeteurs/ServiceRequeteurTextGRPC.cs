/*
 * Forwards each IRequeteurTexteSimple call to a RequeteurTextService gRPC endpoint and turns the
 * protobuf reply into the kernel's RetourAvecErreur types through the ToRetour-style converters.
 * The constructor builds one channel from the server configuration and opens a session straight
 * away. The finalizer closes that session when the object is collected. Every public method has
 * the same shape: a blocking unary call, conversion of the reply, and on any exception a log entry
 * through Journal.EcrireException plus an error result instead of a throw. The only field is the
 * generated client, so nothing from one call is remembered in this object for the next.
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
using RetListeLigneBrut = TelbeZa.RPC.ListRetourListStringProto;
using MyIdentity.Service.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using MyIdentity.Service.Helper;

namespace MyKernel.RPC.Client.Requeteurs
{
    public sealed class ServiceRequeteurTextGRPC : IRequeteurTexteSimple
    {
        /// <summary>
        /// Generated stub created once in the constructor and readonly, so every call of this
        /// instance goes through the same channel.
        /// </summary>
        readonly TelbeZa.RPC.RequeteurTextService.RequeteurTextServiceClient _client;

        public ServiceRequeteurTextGRPC(MyIdentity.BI.Interface.IReadOnlyConfigurationServeur configuration)
        {
            // The channel address and its options are both read from the same configuration. The
            // channel is held only through the client built on it below.
            GrpcChannel channel = FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration));
            this._client = new TelbeZa.RPC.RequeteurTextService.RequeteurTextServiceClient(channel);
            // Opens the session as soon as the client exists. _Init catches its own exceptions, so
            // a failed start does not stop construction. Its returned result is not used here,
            // which leaves the log entry as the only trace of such a failure.
            _Init();
        }

        /// <summary>
        /// Runs on the finalizer thread when the garbage collector reclaims the instance, at no
        /// fixed time. This is the only place in the class where FermerSession is reached.
        /// </summary>
        ~ServiceRequeteurTextGRPC()
        {
            _fermer();
        }

        /// <summary>
        /// Sends InitialiserSession with an empty message and converts the reply. Any exception,
        /// such as an RpcException from a failed call, is logged and wrapped in an error result.
        /// </summary>
        private RetourAvecErreur _Init()
        {
            try
            {
                Retour retour = this._client.InitialiserSession(new Empty());
                return retour.ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <summary>
        /// Sends FermerSession and discards the reply. Exceptions are logged and swallowed, which
        /// matters because an exception escaping a finalizer ends the process.
        /// </summary>
        private void _fermer()
        {
            try
            {
                this._client.FermerSession(new Empty());
                return;
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return;
            }
        }

        /// <summary>
        /// Returns the Value of the StringValue reply, or null when the call fails, so callers must
        /// test for null rather than for an error result.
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
        /// Packs the three persistent groups and the destination fields into one
        /// InitialiserRequeteRequest. Select is lazy, so the ToProto conversions run when the
        /// collection initializer fills the repeated field, still inside the try. A null
        /// champsDestination makes Select throw ArgumentNullException, which comes back as an error
        /// result.
        /// </summary>
        public RetourAvecErreur InitialiserRequete(GroupePersistantBinaire gpGestionnaireFichier, GroupePersistantBinaire gpModele,
                GroupePersistantBinaire gpIdentifiantConnexion, List<GroupePersistantBinaire> champsDestination)
        {
            try
            {
                InitialiserRequeteRequest request = new InitialiserRequeteRequest()
                {
                    GpGestionnaireFichier = gpGestionnaireFichier.ToProto(),
                    GpModele = gpModele.ToProto(),
                    GpIdentifiantConnexion = gpIdentifiantConnexion.ToProto(),
                    ChampsDestination = { champsDestination.Select(x => x.ToProto()) }
                };
                Retour retour = this._client.InitialiserRequete(request);
                return retour.ToRetour();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur(exep, true);
            }
        }

        /// <summary>
        /// Builds the same request as InitialiserRequete, field for field, but sends it to the
        /// InitialiserRequetePourConfiguration method of the service.
        /// </summary>
        public RetourAvecErreur InitialiserRequetePourConfiguration(GroupePersistantBinaire gpGestionnaireFichier, GroupePersistantBinaire gpModele,
                GroupePersistantBinaire gpIdentifiantConnexion, List<GroupePersistantBinaire> champsDestination)
        {
            try
            {
                InitialiserRequeteRequest request = new InitialiserRequeteRequest()
                {
                    GpGestionnaireFichier = gpGestionnaireFichier.ToProto(),
                    GpModele = gpModele.ToProto(),
                    GpIdentifiantConnexion = gpIdentifiantConnexion.ToProto(),
                    ChampsDestination = { champsDestination.Select(x => x.ToProto()) }
                };
                Retour retour = this._client.InitialiserRequetePourConfiguration(request);
                return retour.ToRetour();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new RetourAvecErreur(exep, true);
            }
        }

        /// <summary>
        /// Fetches the preloaded table as rows, each a list of objects, converted by the ToRetour
        /// extension.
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
        /// Closes the connection through the service and, unlike _fermer, returns the outcome to
        /// the caller. The session opened by the constructor stays open until the finalizer runs.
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
        /// Sends nbRowsToDisplay in a NbRowsToDisplayProto, and ToListe turns the reply into one
        /// RetourAvecErreur per line. On failure the list holds exactly one element carrying the
        /// exception, so callers cannot read a failed call as an empty result.
        /// </summary>
        public List<RetourAvecErreur<List<string>>> GetLigneBrut(int nbRowsToDisplay)
        {
            try
            {
                RetListeLigneBrut retour = this._client.GetLigneBrut(new NbRowsToDisplayProto() { NbRowsToDisplay = nbRowsToDisplay });
                return retour.ToListe();
            }
            catch (Exception exep)
            {
                Journal.EcrireException(exep);
                return new List<RetourAvecErreur<List<string>>>() { new RetourAvecErreur<List<string>>(exep, true) };
            }
        }

        /// <summary>
        /// Uses the same row-count message as GetLigneBrut, but
        /// ConverterRequeteur.ToRetourInfoGetDonnees converts the reply into a single
        /// InfoGetDonnees result.
        /// </summary>
        public RetourAvecErreur<InfoGetDonnees> GetTableDonnee(int nbRowsToDisplay)
        {
            try
            {
                GetTableDonneeResponse retour = this._client.GetTableDonnee(new NbRowsToDisplayProto() { NbRowsToDisplay = nbRowsToDisplay });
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
        /// The gRPC call blocks. Task.FromResult only wraps the finished result, so the returned
        /// task is already complete and awaiting it does not free the caller's thread during the
        /// network call. Both branches cast to IRetourAvecErreur to match the signature.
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
