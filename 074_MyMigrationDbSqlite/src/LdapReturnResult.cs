/*
 * Wraps either a value or an exception in the base result type and adds a flag telling whether
 * LDAP was connected, which is serialized as "IsLdapConnect" and read back through its getter.
 */
using System;
using System.Runtime.Serialization;
using MyException.FW.Classe;

[DataContract(Name = "ReturnWithErrorLDAP", Namespace = "TelbeZa.DataContract")]
internal sealed class LdapReturnResult<T0> : RetourAvecErreurBase<T0>
{
    [DataMember(Name = "IsLdapConnect")]
    private readonly bool isLdapConnect;

    /// <summary>
    /// With only the value and flag given, the result counts as successful with null message and
    /// detail.
    /// </summary>
    public LdapReturnResult(T0 value, bool isLdapConnect, bool success = true, string message = null, string detail = null) : base(value, success, false, message, detail, false, (string)null)
    {
        this.isLdapConnect = isLdapConnect;
    }

    /// <summary>
    /// The flag is stored here, not in the base.
    /// </summary>
    public LdapReturnResult(Exception exception, bool flag, string message, bool isLdapConnect) : base(exception, flag, message)
    {
        this.isLdapConnect = isLdapConnect;
    }

    public bool GetIsLdapConnect()
    {
        return this.isLdapConnect;
    }
}
