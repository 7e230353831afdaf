/*
 * Describes a licence category: its rights type, rental flag, and Inside editor key and name. One
 * constructor sets all five values; the parameterless one leaves them at their defaults.
 * IsReference = true makes DataContractSerializer keep object identity, so an instance reached
 * twice in one graph is written once and later occurrences point back to it.
 */
using MyIdentity.BI.MyEnum;
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    [DataContract(Namespace = "TelbeZa.DataContract", Name = "Categorie", IsReference = true)]
    public sealed class CategorieDTO
    {
        public CategorieDTO() { }

        public CategorieDTO(EnumLicence type, bool isLocatif, EnumInside inside, string cleEditeurInside, string nomEditeurInside)
        {
            this.Type = type;
            this.IsLocatif = isLocatif;
            this.Inside = inside;
            this.CleEditeurInside = cleEditeurInside;
            this.NomEditeurInside = nomEditeurInside;
        }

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

        /// <summary>
        /// IsLocatif is serialized under the name IsRent, so its wire name and property name
        /// differ.
        /// </summary>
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
