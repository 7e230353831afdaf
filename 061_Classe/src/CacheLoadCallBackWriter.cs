/*
 * Pairs a session token with the gRPC stream that carries cache-load callback responses, handing
 * the stream itself to its base writer.
 */
using GalroVik.RPC.Server.Helper;
using TelbeZa.RPC;
using Grpc.Core;
using MyKernel.BI.Classe;

internal sealed class CacheLoadCallBackWriter : CallBackWriter<CallBackResponseChargementCacheIdentityProvider>
{
	private readonly Jeton jeton;

	public CacheLoadCallBackWriter(Jeton jetonSession, IServerStreamWriter<CallBackResponseChargementCacheIdentityProvider> streamWriter)
		: base(streamWriter)
	{
		jeton = jetonSession;
	}
}
