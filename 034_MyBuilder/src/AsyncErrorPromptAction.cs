/*
 * A command named "StartCheckVersion" that awaits AppHelper.ZoomerAsync with the stored event
 * handler and shows the returned result as an error prompt only when it reports a failed
 * operation.
 */
using MyBuilder.RUI;
using GalroVik.FW.Classe;
using System;
using System.Threading.Tasks;

internal sealed class AsyncErrorPromptAction : CommandBase
{
    private readonly EventHandler p_EventHandler;

    internal AsyncErrorPromptAction(EventHandler eventHandler)
        : base("StartCheckVersion")
    {
        this.p_EventHandler = eventHandler;
    }

    protected override async Task Appliquer(System.CommandLine.Invocation.InvocationContext context)
    {
        var ret = await AppHelper.ZoomerAsync(this.p_EventHandler);

        if (!ret.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(ret, string.Empty);
        }
    }
}
