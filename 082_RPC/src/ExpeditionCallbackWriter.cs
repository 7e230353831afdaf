/*
 * Writes expedition callback responses to a gRPC server stream through the base CallBackWriter,
 * and keeps an IExpeditionSimple and a Jeton alongside that stream.
 */
using Grpc.Core;
using GalroVik.RPC.Server.Helper;
using TelbeZa.RPC;

internal sealed class ExpeditionCallbackWriter : CallBackWriter<CallBackResponseExpedition>
{
    #region
    private readonly MyMessenger.BI.Service.Interface.IExpeditionSimple m_oExpedition;
    private readonly MyKernel.BI.Classe.Jeton m_oJeton;
    #endregion
    #region Constructeur
    /// <summary>
    /// Only the stream goes to the base constructor; the other two arguments are stored unchanged.
    /// </summary>
    public ExpeditionCallbackWriter(MyMessenger.BI.Service.Interface.IExpeditionSimple poExpedition, MyKernel.BI.Classe.Jeton poJeton, IServerStreamWriter<CallBackResponseExpedition> poQueue) : base(poQueue)
    {
        m_oExpedition = poExpedition;
        m_oJeton = poJeton;
    }
    #endregion
}
