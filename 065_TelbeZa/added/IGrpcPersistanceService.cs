namespace MyKernel.RPC.Client;

/// <summary>
/// Le client gRPC de la persistance MySystem (ServicePersistanceMySystemGRPC) le déclare parmi ses interfaces ; aucun
/// appelant n'en lit de membre. Certains morceaux le nommaient comme type imbriqué du client, ce que C# refuse (base circulaire).
/// </summary>
internal interface IGrpcPersistanceService
{
}
