/*
 * Names the file transfer protocols a server can use. The enum is serialized by data contract
 * under the name FTPProtocol.
 */
using System.Runtime.Serialization;

namespace MyMessenger.BI.BI.MyEnum
{
    [DataContract(Namespace = "TelbeZa.DataContract", Name = "FTPProtocol")]
    public enum EnumProtocolFTP
    {
        [EnumMember]
        FTP,
        [EnumMember]
        FTPS,
        [EnumMember]
        SFTP
    }
}
