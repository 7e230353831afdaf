/*
 * Command that keeps an EventHandler and takes its label from a resource string.
 */
using System;

internal sealed class EventHandlerWrapper : CommandBase
{
    private readonly EventHandler _Handler;

    internal EventHandlerWrapper(EventHandler handler)
    : base(ResourceStrings.GetString(-1113804008))
    {
        _Handler = handler;
    }
}
