/*
 * Holds category data for a licence group, set only through property setters because the sole
 * constructor takes no arguments. With IsReference = true, the serializer keeps an instance that
 * is shared within one graph as a single object.
 */
using MyIdentity.BI.MyEnum;
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    [DataContract(Namespace = "TelbeZa.DataContract", Name = "CategorieGroupeLicence", IsReference = true)]
    public sealed class CategorieGroupeLicenceDTO
    {
        public CategorieGroupeLicenceDTO() { }

        private EnumLicence _Type;
        private bool _IsLocatif;
        private EnumInside _Inside;
        private string _CleEditeurInside;
        private string _NomEditeurInside;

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

        /// <summary>
        /// This is computed on each read and is true for any Inside value other than
        /// EnumInside.Non.
        /// </summary>
        [DataMember(Name = "Inside")]
        public bool IsRapportsInside => Inside != EnumInside.Non;

        /// <summary>
        /// Holds the Inside enum value that IsRapportsInside reads.
        /// </summary>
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
