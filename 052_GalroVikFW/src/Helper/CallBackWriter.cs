/*
 * Sends responses down a gRPC server stream, with each write waiting on a shared queue and
 * releasing it afterwards so writes don't overlap.
 */
using GalroVik.FW.Helper;
using Grpc.Core;
using GalroVik.FW.Classe;

namespace GalroVik.RPC.Server.Helper;

public class CallBackWriter<T>
{

    private IServerStreamWriter<T> _callBack = null;
    public IServerStreamWriter<T> CallBack
    {
        get { return _callBack; }
        set { _callBack = value; }
    }

    protected CallBackWriter(IServerStreamWriter<T> callBack)
    {
        CallBack = callBack;
    }

    private readonly SemaphoreQueue _queue = new(1, 1);

    public async void WriteCallback(T response)
    {

        if (CallBack != null)
        {
            // The null check runs again inside the queue because the stream may be cleared while
            // this call waits.
            await WaitAndProcess(() => CallBack.WriteAsync(response), () => CallBack != null);
        }
    }

    private async Task WaitAndProcess(Func<Task> taskFunc, Func<bool> ifFunc)
    {
        await _queue.WaitAsync();
        try
        {
            if (ifFunc())
            {
                await taskFunc();
            }
        }
        catch (Exception ex) { if (!(ex is System.InvalidOperationException)) { Journal.EcrireException(ex); } }
        finally { _queue.Release(); }
    }
}
