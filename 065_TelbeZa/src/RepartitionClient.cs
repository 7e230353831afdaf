/*
 * Adapts the generated RepartitionService gRPC stub to IServiceRepartitionSimple. Each method
 * converts its argument to protobuf form, makes a blocking unary call and converts the reply back
 * into a RetourAvecErreur.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Interface;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using Disponibilite = MyKernel.BI.BI.Classe.Disponibilite;

internal sealed class RepartitionClient(Grpc.Net.Client.GrpcChannel channel) : IServiceRepartitionSimple 
{
    /// <summary>
    /// The stub is created once from the channel passed to the primary constructor and reused for
    /// every call. Errors from those calls are not caught here.
    /// </summary>
    private readonly RepartitionService.RepartitionServiceClient _client = new(channel);

    public RetourAvecErreur Initialiser(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire instanceRepartition)
    {
        return ConverterIdentityHelper.ToRetour(_client.Initialiser(ConverterKernelHelper.ToProto(instanceRepartition)));
    }

    public RetourAvecErreur TesterConnexionRetour(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire repartition)
    {
        return ConverterIdentityHelper.ToRetour(_client.TesterConnexionRetour(ConverterKernelHelper.ToProto(repartition)));
    }

    public RetourAvecErreur<Disponibilite> GetDisponibilite()
    {
       return ConverterRepartitionHelper.ToRetour(_client.GetDisponibilite(new Empty()));
    }
}
