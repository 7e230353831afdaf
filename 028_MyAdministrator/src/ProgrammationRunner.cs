/*
 * Holds a programmation service reference; construction passes the callback and server
 * configuration straight to Initialize.
 */
using System;

internal sealed partial class ProgrammationRunner : IDisposable
{
    private MyKernel.BI.Service.Interface.IServiceProgrammation programmationService;

    public ProgrammationRunner(MyKernel.BI.Service.Interface.IServiceProgrammationCallBack callback, MyKernel.BI.BI.Classe.ConfigurationServeur configuration)
    {
        Initialize(callback, configuration);
    }

    /// <summary>
    /// The body is empty, so disposing leaves the service field as it was.
    /// </summary>
    public void Dispose()
    {

    }
}
