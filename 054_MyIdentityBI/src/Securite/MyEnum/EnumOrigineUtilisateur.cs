using System.Runtime.Serialization;

namespace MyIdentity.BI.Securite.MyEnum;

/// <summary>
/// Origine des utilisateurs (userProfile) - internes ou AD
/// </summary>
[DataContract(Name = "UserProfileSource", Namespace = "TelbeZa.DataContract")]
public enum EnumOrigineUtilisateur
{
    /// <summary>
    /// TelbeZa
    /// </summary>
    [EnumMember(Value = "Internal")]
    TelbeZa = 0,

    /// <summary>
    /// AD
    /// </summary>
    [EnumMember(Value = "ActiveDirectory")]
    ActiveDirectory = 1,

    /// <summary>
    /// Licence
    /// </summary>
    [EnumMember(Value = "Licence")]
    Licence = 2,
}
