/*
 * Helpers for gRPC server calls: a task that finishes when a token is cancelled, and reading the
 * session key from the request headers.
 */
using Grpc.Core;
using GalroVik.FW.Classe;

namespace GalroVik.RPC.Server.Helper;

public static class MyGrpcHelper
{
    public static Task AwaitCancellation(CancellationToken token)
    {
        var tcs = new TaskCompletionSource<object>();
        token.Register(() => tcs.SetResult(null));
        return tcs.Task;
    }

    public static CleSession GetCleSession(this ServerCallContext context)
    {
        // First throws if no header carries that key.
        return new CleSession(context.RequestHeaders.First(entry => entry.Key == CleSession.SESSION_KEY).Value);
    }
}
