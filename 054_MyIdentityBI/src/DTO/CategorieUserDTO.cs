/*
 * Holds a per-user category record: whether it is enabled, the rights type, the rental flag, and
 * the Inside editor key and name. Serialization works on the fields, so DataContractSerializer
 * writes and restores them directly and bypasses both the property setters and the constructors.
 */
using MyIdentity.BI.MyEnum;

namespace MyIdentity.BI.DTO
{
    /// <summary>
    /// Carries DataMember attributes on its fields and a DataContract attribute, so
    /// DataContractSerializer serializes those fields under their declared names.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class CategorieUserDTO
    {
        /// <summary>
        /// Leaves every field at its default: false for the flags, the zero enum values, and null
        /// strings.
        /// </summary>
        public CategorieUserDTO() { }

        /// <summary>
        /// Sets each value through its property, whose setter only stores it.
        /// </summary>
        public CategorieUserDTO(bool isEnabled, EnumLicence type, bool isRent, EnumInside inside, string cleEditeurInside, string nomEditeurInside)
        {
            this.IsEnabled = isEnabled;
            this.Type = type;
            this.IsRent = isRent;
            this.Inside = inside;
            this.CleEditeurInside = cleEditeurInside;
            this.NomEditeurInside = nomEditeurInside;
        }

        /// <summary>
        /// Here the type is serialized as TypeLicence, while CategorieDTO writes it as Type. The
        /// contract has no Name or Namespace, so it defaults to the class name and a namespace
        /// built from MyIdentity.BI.DTO rather than TelbeZa.DataContract.
        /// </summary>
        [System.Runtime.Serialization.DataMember(Name = "IsEnabled")]
        private bool _IsEnabled;
        [System.Runtime.Serialization.DataMember(Name = "TypeLicence")]
        private EnumLicence _Type;
        [System.Runtime.Serialization.DataMember(Name = "IsRent")]
        private bool _IsRent;
        [System.Runtime.Serialization.DataMember(Name = "Inside")]
        private EnumInside _Inside;
        [System.Runtime.Serialization.DataMember(Name = "InsideEditorKey")]
        private string _CleEditeurInside;
        [System.Runtime.Serialization.DataMember(Name = "InsideEditorName")]
        private string _NomEditeurInside;

        public bool IsEnabled 
        { 
            get { return this._IsEnabled; } 
            set { this._IsEnabled = value; } 
        }

        public EnumLicence Type 
        { 
            get { return this._Type; } 
            set { this._Type = value; } 
        }

        public bool IsRent 
        { 
            get { return this._IsRent; } 
            set { this._IsRent = value; } 
        }

        public EnumInside Inside 
        { 
            get { return this._Inside; } 
            set { this._Inside = value; } 
        }

        public string CleEditeurInside 
        { 
            get { return this._CleEditeurInside; } 
            set { this._CleEditeurInside = value; } 
        }

        public string NomEditeurInside 
        { 
            get { return this._NomEditeurInside; } 
            set { this._NomEditeurInside = value; } 
        }
    }
}
