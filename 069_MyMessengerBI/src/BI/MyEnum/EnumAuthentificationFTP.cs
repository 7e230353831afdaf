/*
 * Serializable choice of how an FTP login is made: with a login and password, or with a key file.
 */
using System.Runtime.Serialization;

namespace MyMessenger.BI.BI.MyEnum;

[DataContract(Name = "FTPAutentication", Namespace = "TelbeZa.DataContract")]
public enum EnumAuthentificationFTP
{
    [EnumMember(Value = "LoginPwd")]
    LoginPassword,

    [EnumMember(Value = "KeyFile")]
    FichierCle,
}
