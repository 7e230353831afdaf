/*
 * Stream writer with a one-minute deadline, set at construction and pushed forward by ResetExpiry.
 */
using System;
using Grpc.Core;
using GalroVik.RPC.Server.Helper;

internal abstract class ExpiringCallBackWriter<T> : CallBackWriter<T>
{
    private DateTime _datePeremption;

    protected ExpiringCallBackWriter(IServerStreamWriter<T> serverStreamWriter) : base(serverStreamWriter)
    {
        ResetExpiry();
    }

    public bool IsExpired()
    {
        // If created at t, it is expired after t + 60 s unless reset.
        return _datePeremption < DateTime.UtcNow;
    }

    public void ResetExpiry()
    {
        _datePeremption = DateTime.UtcNow.AddMinutes(1);
    }
}
