/*
 * Holds category data tied to one licence id: the same type, rental and Inside fields as
 * CategorieDTO plus the licence identifier, all set through property setters. DataMember sits on
 * the properties, so DataContractSerializer reads and writes through the getters and setters.
 * IsReference = true keeps an instance shared within one graph as a single object.
 */
using MyIdentity.BI.MyEnum;
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    [DataContract(Namespace = "TelbeZa.DataContract", Name = "CategorieUserLicence", IsReference = true)]
    public sealed class CategorieUserLicenceDTO
    {
        public CategorieUserLicenceDTO() { }

        private string _IdLicence;
        private EnumLicence _Type;
        private bool _IsLocatif;
        private EnumInside _Inside;
        private string _CleEditeurInside;
        private string _NomEditeurInside;

        /// <summary>
        /// This is serialized as LicenceId, whereas AuthLicenceDTO writes its id as IdLicence.
        /// </summary>
        [DataMember(Name = "LicenceId")]
        public string IdLicence 
        { 
            get { return this._IdLicence; } 
            set { this._IdLicence = value; } 
        }

        [DataMember(Name = "Type")]
        public EnumLicence Type 
        { 
            get { return this._Type; } 
            set { this._Type = value; } 
        }

        [DataMember(Name = "IsRent")]
        public bool IsLocatif 
        { 
            get { return this._IsLocatif; } 
            set { this._IsLocatif = value; } 
        }

        [DataMember(Name = "Inside")]
        public EnumInside Inside 
        { 
            get { return this._Inside; } 
            set { this._Inside = value; } 
        }

        [DataMember(Name = "InsideEditorKey")]
        public string CleEditeurInside 
        { 
            get { return this._CleEditeurInside; } 
            set { this._CleEditeurInside = value; } 
        }

        [DataMember(Name = "InsideEditorName")]
        public string NomEditeurInside 
        { 
            get { return this._NomEditeurInside; } 
            set { this._NomEditeurInside = value; } 
        }
    }
}
