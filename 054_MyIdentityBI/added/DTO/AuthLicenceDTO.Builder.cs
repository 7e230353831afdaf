using System.Runtime.Serialization;
using MyIdentity.BI.MyEnum;

namespace MyIdentity.BI.DTO
{
    /// <summary>
    /// Limitation au Builder portée par la licence du compte
    /// </summary>
    public sealed partial class AuthLicenceDTO
    {
        [DataMember(Name = "BuilderOnly")]
        private bool _IsBuilderOnly;
        [DataMember(Name = "BuilderPermission")]
        private EnumPermissionBuilder _PermissionBuilder;

        public bool IsBuilderOnly => this._IsBuilderOnly;
        public EnumPermissionBuilder PermissionBuilder => this._PermissionBuilder;
    }
}
