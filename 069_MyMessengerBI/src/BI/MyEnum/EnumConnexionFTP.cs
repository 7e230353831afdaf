/*
 * Serializable outcome of an FTP connection attempt: success, failure, or a certificate problem
 * that the caller must handle.
 */
using System.Runtime.Serialization;

namespace MyMessenger.BI.BI.MyEnum;

[DataContract(Name = "ConnexionFTPResult", Namespace = "TelbeZa.DataContract")]
public enum EnumConnexionFTP
{
    [EnumMember(Value = "Succes")]
    Reussie,

    [EnumMember(Value = "Fail")]
    Echoued,

    [EnumMember(Value = "Certificate")]
    ProblemeCertificat
}
