/*
 * Serializable result of an FTP connection test: outcome, message, detail and an optional server
 * certificate. It can be built from explicit values, or from an exception to report a failure.
 */
using MyMessenger.BI.BI.MyEnum;
using MyException.FW.Helper;
using System;
using System.Runtime.Serialization;
using MyTranslation.FW;

namespace MyMessenger.BI.Service;

[DataContract(Name = "ReturnWelcomeFTP", Namespace = "TelbeZa.DataContract")]
public sealed class RetourWelcomeFTP
{
    #region Constructeurs

    public RetourWelcomeFTP(EnumConnexionFTP result, string message, string detail, CertificatFTP certificat)
    {
        mResult = result;
        mMessage = message;
        mDetail = detail;
        mCertificat = certificat;
    }

    /// <summary>
    /// Failure built from an exception: the outcome is Echoued and the message is a translated
    /// generic incident text. The detail comes from the exception, with the stack trace when
    /// isAvecPile is true. Certificat stays null.
    /// </summary>
    public RetourWelcomeFTP(Exception ex, bool isAvecPile)
    {
        mResult = EnumConnexionFTP.Echoued;
        mMessage = MyTranslation.FW.Traduction.rs_IncidentSurvenu;
        mDetail = ExceptionHelper.GetMessage(ex, isAvecPile);
    }

    #endregion
    #region Propriétés

    public EnumConnexionFTP Result => mResult;

    public string Message => mMessage;

    public string Detail => mDetail;

    public CertificatFTP Certificat => mCertificat;

    #endregion
    #region Attributs

    /// <summary>
    /// The private readonly fields carry the data contract; the properties only read them.
    /// </summary>
    [DataMember(Name = "Result")]
    private readonly EnumConnexionFTP mResult;
    [DataMember(Name = "Message")]
    private readonly string           mMessage;
    [DataMember(Name = "Detail")]
    private readonly string           mDetail;
    [DataMember(Name = "Certificate")]
    private readonly CertificatFTP    mCertificat;

    #endregion
}
