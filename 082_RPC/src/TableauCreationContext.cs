/*
 * Holds the state of one table creation: its builder, session token, creation and scheduling
 * callbacks, and a flag paired with a distribution client and secondary server.
 */
using MyBuilder.Engine.Service;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Interface;
using MyKernel.RPC.Client;
using Jeton = MyKernel.BI.Classe.Jeton;

internal sealed partial class TableauCreationContext
{
    #region fields
    private ICreationTableauSimple _CreationTableau;
    private Jeton _Jeton;
    private IServiceCreationTableauCallBack _CreationTableauCallBack;
    private IServiceProgrammationCallBack _ProgrammationCallBack;
    private (bool, ServiceRepartitionClient, ServeurSecondaire) _Repartition;
    #endregion
}
