/*
 * A transfer mode that its data contract serializes as TransferMode, with the members Binary and
 * ASCII.
 */
using System.Runtime.Serialization;

namespace MyKernel.BI.BI.MyEnum
{
    [DataContract(Name = "TransferMode", Namespace = "TelbeZa.DataContract")]
    public enum EnumModeTransfert
    {
        [EnumMember(Value = "Binary")]
        Binaire,
        [EnumMember(Value = "ASCII")]
        Ascii
    }
}
