/*
 * Pairs a console instance with a stream writer of console callback responses. The constructor
 * stores the console and passes the stream to the base writer.
 */
using Grpc.Core;
using GalroVik.FW.Enumeration;
using GalroVik.RPC.Server.Helper;
using MyIdentity.BI.util;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Classe;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using MyServer.RPC;

/// <summary>
/// Classe worker utilisée pour l'écriture console.
/// </summary>
internal sealed class ConsoleCallBackWriter : CallBackWriter<CallBackResponseConsole>
{
    /// <summary>
    /// Set once by the constructor and exposed read-only through ConsoleSimple.
    /// </summary>
    private readonly IConsoleSimple consoleSimple;

    internal IConsoleSimple ConsoleSimple => consoleSimple;

    public ConsoleCallBackWriter(IConsoleSimple consoleSimple, IServerStreamWriter<CallBackResponseConsole> responseStream) : base(responseStream)
    {
        this.consoleSimple = consoleSimple;
    }
}
