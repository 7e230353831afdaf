/*
 * Extends the diagnostics view model so each report and reset covers both this process and the
 * remote service console reached through ServiceConsoleClient. Each Message override builds one
 * text block: a translated heading, a line break, the base class's local text, a "******"
 * separator, a line break, and then the string the client returns for the same metric. Each reset
 * or action override runs the local base version first and then sends the matching request to the
 * client.
 */
using System;
using MyKernel.RUI.VueModele;
using MyServer.RPC.ServiceConsole;
using MyTranslation.FW;

internal sealed class ServiceConsoleDiagnosticsVM : DiagnosticsVM
{
    private readonly MyServer.RPC.ServiceConsole.ServiceConsoleClient serviceConsoleClient;
    /// <summary>
    /// The client is stored as given and used by every override, so it must be non-null.
    /// </summary>
    public ServiceConsoleDiagnosticsVM(MyServer.RPC.ServiceConsole.ServiceConsoleClient serviceConsoleClient)
    {
        this.serviceConsoleClient = serviceConsoleClient;
    }
    /// <summary>
    /// Forwards the active state straight to the client, with no call to the base version.
    /// </summary>
    protected override void SetIsActif(bool actif)
    {
        this.serviceConsoleClient.SetIsDiagnosticsActif(actif);
    }
    /// <summary>
    /// Unlike the other overrides, any exception from the client call is caught and dropped here.
    /// Toggling ETL insertion therefore never raises to the caller.
    /// </summary>
    protected override void SetIsInsererValeurDansETL(bool etl)
    {
        try
        {
            this.serviceConsoleClient.SetIsInsererValeurDansETL(etl);
        }
        catch (Exception)
        {
        }
    }
    protected override string MessageObjetConstruitGC()
    {
        // For example, with local text L and remote text R, the result is heading, newline, L,
        // "******", newline, R. The separator follows L directly, so L's own trailing newline, if
        // it has one, decides whether the separator starts a line.
        string message = UnionTraduction(MyEnumTraduction.MessageObjetConstruitGC) +
                         Environment.NewLine +
                         base.MessageObjetConstruitGC() +
                         "******" +
                         Environment.NewLine +
                         this.serviceConsoleClient.GetObjetConstruitGC();
        return message;
    }
    protected override string MessageObjetLibereGC()
    {
        string message = UnionTraduction(MyEnumTraduction.MessageObjetLibereGC) +
                         Environment.NewLine +
                         base.MessageObjetLibereGC() +
                         "******" +
                         Environment.NewLine +
                         this.serviceConsoleClient.GetObjetLibereGC();
        return message;
    }
    protected override string MessageObjetNonLibereGC()
    {
        string message = UnionTraduction(MyEnumTraduction.MessageObjetNonLibereGC) +
                         Environment.NewLine +
                         base.MessageObjetNonLibereGC() +
                         "******" +
                         Environment.NewLine +
                         this.serviceConsoleClient.GetObjetNonLibereGC();
        return message;
    }
    protected override void ReInitialiserInstanceCompteurGCExecute()
    {
        // The local counters are reset before the remote ones, so if the client call throws, the
        // local reset has already taken effect.
        base.ReInitialiserInstanceCompteurGCExecute();
        this.serviceConsoleClient.ReinitialiserInstanceCompteurGC();
    }
    protected override string MessageElementConstruitDisposable()
    {
        // Reuses the GC headings, followed by the disposable-element counts from the base and from
        // the client.
        string message = UnionTraduction(MyEnumTraduction.MessageObjetConstruitGC) +
                         Environment.NewLine +
                         base.MessageElementConstruitDisposable() +
                         "******" +
                         Environment.NewLine +
                         this.serviceConsoleClient.GetElementConstruitDisposable();
        return message;
    }
    protected override string MessageElementLibereDisposable()
    {
        string message = UnionTraduction(MyEnumTraduction.MessageObjetLibereGC) +
                         Environment.NewLine +
                         base.MessageElementLibereDisposable() +
                         "******" +
                         Environment.NewLine +
                         this.serviceConsoleClient.GetElementLibereDisposable();
        return message;
    }
    protected override string MessageElementNonSupprimeDisposable()
    {
        string message = UnionTraduction(MyEnumTraduction.MessageObjetNonLibereGC) +
                         Environment.NewLine +
                         base.MessageElementNonSupprimeDisposable() +
                         "******" +
                         Environment.NewLine +
                         this.serviceConsoleClient.GetElementNonSupprimableDisposable();
        return message;
    }
    protected override void ReInitialiserInstanceCompteurDisposableExecute()
    {
        base.ReInitialiserInstanceCompteurDisposableExecute();
        this.serviceConsoleClient.ReinitialiserInstanceCompteurDisposable();
    }
    protected override string MessageDuree()
    {
        string message = UnionTraduction(MyEnumTraduction.MessageDuree) +
                         Environment.NewLine +
                         base.MessageDuree() +
                         "******" +
                         Environment.NewLine +
                         this.serviceConsoleClient.GetDuree();
        return message;
    }
    protected override string MessageNombreAppel()
    {
        string message = UnionTraduction(MyEnumTraduction.MessageNombreAppel) +
                         Environment.NewLine +
                         base.MessageNombreAppel() +
                         "******" +
                         Environment.NewLine +
                         this.serviceConsoleClient.GetNombreAppel();
        return message;
    }
    protected override void ReinitialiserChronometreManagerExecute()
    {
        // Resets the local stopwatch manager first, then the remote one; a client failure leaves
        // only the local side reset.
        base.ReinitialiserChronometreManagerExecute();
        this.serviceConsoleClient.ReinitialiserChronometreManager();
    }
    protected override void GCExecute()
    {
        // Collection runs locally first and is then requested on the service side.
        base.GCExecute();
        this.serviceConsoleClient.GC();
    }
    protected override string MessageVoirMessage()
    {
        string message = UnionTraduction(MyEnumTraduction.MessageObjetVoirMessage) +
                         Environment.NewLine +
                         base.MessageVoirMessage() +
                         "******" +
                         Environment.NewLine +
                         this.serviceConsoleClient.VoirMessages();
        return message;
    }
    protected override void ViderConsoleExecute()
    {
        // Clears the local console, then asks the service to clear its own.
        base.ViderConsoleExecute();
        this.serviceConsoleClient.ViderConsole();
    }
}
