using Grpc.Core;
using MyKernel.Engine.Moteur.Classe;
using TelbeZa.RPC;
using MyKernel.BI.Classe;
using GalroVik.RPC.Server.Helper;
using MyKernel.RPC.Client;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using GalroVik.FW.Enumeration;
using MyIdentity.BI.util;
using MyIdentity.Service.Converters;

/// <summary>
/// Callback utilisé pour transmettre au client les résultats de l'ETL.
/// </summary>
internal sealed partial class EtlCallBackWriter : CallBackWriter<CallBackResponseETL>
{
    #region Fields

    /// <summary>
    /// Instance d'ETL concernée par cet envoi.
    /// </summary>
    IETLSimple _ETLSimple;

    /// <summary>
    /// Clé de la session concernée par cet envoi.
    /// </summary>
    readonly Jeton _Jeton;

    /// <summary>
    /// The tuple holds the availability flag, the distribution client and the secondary server
    /// chosen for this ETL run.
    /// </summary>
    private (bool, ServiceRepartitionClient, ServeurSecondaire) _disponibilite;

    #endregion

    #region Methods

    /// <summary>
    /// Constructeur de la classe <see cref="EtlCallBackWriter"/>.
    /// </summary>
    /// <param name="ETLSimple">instance d'ETL.</param>
    /// <param name="jeton">Clé de la session concernée par cet envoi.</param>
    /// <param name="responseStream">Callback utilisé pour transmettre le message créé au client concerné.</param>
    public EtlCallBackWriter(IETLSimple ETLSimple, Jeton jeton, IServerStreamWriter<CallBackResponseETL> responseStream, (bool, ServiceRepartitionClient, ServeurSecondaire) disponibilite) : base(responseStream)
    {
        this._ETLSimple = ETLSimple;
        this._Jeton = jeton;
        _disponibilite = disponibilite;
    }

    internal Jeton GetJeton() => _Jeton;
    #endregion
}
