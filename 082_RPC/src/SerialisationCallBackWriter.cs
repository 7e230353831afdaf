/*
 * Sends sign-in, sign-out and phantom-connection-removal events to a client over a gRPC stream.
 * The sign-in and sign-out callbacks copy the user's id, e-mail and names into a LicenceProto,
 * pair it with the converted token and write one response. A missing user or token sends nothing.
 * Each callback logs exceptions to Journal instead of throwing, so a failed write never reaches
 * the caller; OnFaulted does nothing.
 */
using Grpc.Core;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using GalroVik.RPC.Server.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Interface;
using MyIdentity.Server;
using MyKernel.BI.Classe;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;

/// <summary>
/// Callback utilisé pour la sérialisation.
/// </summary>
internal sealed class SerialisationCallBackWriter : CallBackWriter<CallBackSerialisationResponse>, IServiceSerialisationCallBack
{
    #region Methods

    /// <summary>
    /// Constructeur de la classe <see cref="SerialisationCallBackWriter"/>
    /// </summary>
    public SerialisationCallBackWriter(IServerStreamWriter<CallBackSerialisationResponse> responseStream) : base(responseStream)
    {
    }

    /// <inheritdoc cref="IServiceSerialisationCallBack.OnFaulted"/>
    public void OnFaulted()
    {
    }

    /// <inheritdoc cref="IServiceSerialisationCallBack.CallBack_Connexion(AuthUserDTO?, Jeton?)"/>
    public void CallBack_Connexion(AuthUserDTO? user, Jeton? jeton)
    {
        try
        {
            // Nothing is sent, and nothing logged, when either argument is null.
            if (user == null || jeton == null)
                return;

            // Only the id, e-mail, last name and first name of the user are sent.
            LicenceProto licenceProto = new LicenceProto
            {
                Id = user.Id,
                Email = user.Email,
                LastName = user.LastName,
                FirstName = user.FirstName,
            };
            CallBackSerialisationResponse response = new CallBackSerialisationResponse()
            {
                Connexion = new CallBack_Connexion()
                {
                    Licence = licenceProto,
                    Jeton = ConverterIdentityHelper.ToProto(jeton)
                }
            };
            // The write sits inside the try, so stream errors are logged instead of propagated.
            this.WriteCallback(response);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    /// <inheritdoc cref="IServiceSerialisationCallBack.CallBack_Deconnexion(AuthUserDTO?, Jeton?)"/>
    public void CallBack_Deconnexion(AuthUserDTO? user, Jeton? jeton)
    {
        try
        {
            if (user == null || jeton == null)
                return;
            // Built the same way as for a sign-in; only the response field differs.
            LicenceProto licenceProto = new LicenceProto
            {
                Id = user.Id,
                Email = user.Email,
                LastName = user.LastName,
                FirstName = user.FirstName,
            };
            CallBackSerialisationResponse response = new CallBackSerialisationResponse()
            {
                Deconnexion = new CallBack_Deconnexion()
                {
                    Licence = licenceProto,
                    Jeton = ConverterIdentityHelper.ToProto(jeton)
                }
            };
            this.WriteCallback(response);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

	public void CallBack_ConnexionFantomeSupprimed()
	{

        try
        {
            // The event carries no data; the set field alone tells the client what happened.
            CallBackSerialisationResponse response = new CallBackSerialisationResponse()
            {
                ConnexionFantomeSupprimed = new CallBack_ConnexionFantomeSupprimed()
            };
            this.WriteCallback(response);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }
    #endregion
}
