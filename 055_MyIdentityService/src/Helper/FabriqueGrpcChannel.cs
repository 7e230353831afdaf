/*
 * Builds gRPC channels for a server configuration, using the factory stored by Initialiser when
 * one is set, otherwise the configuration's address and optional channel options.
 */
using Grpc.Net.Client;

using MyIdentity.BI.Interface;

namespace MyIdentity.Service.Helper;
public static class FabriqueGrpcChannel
{
	private static Func<GrpcChannel>? _fabrique;

	//Initialiser
	public static void Initialiser(Func<GrpcChannel> func) => _fabrique = func;

	//Fabriquer
	public static GrpcChannel Fabriquer(IReadOnlyConfigurationServeur configuration, GrpcChannelOptions? grpcChannelOptions = null)
	{
		if (_fabrique == null)
		{
			return grpcChannelOptions != null ? configuration.GetUriGrpc(grpcChannelOptions) : configuration.GetUriGrpc();
		}

		return _fabrique();
	}
}
