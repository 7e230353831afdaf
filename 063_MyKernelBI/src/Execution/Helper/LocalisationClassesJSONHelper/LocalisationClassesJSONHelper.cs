/*
 * Defines the read-only records for countries, French departments, communes and regions that
 * DataContract JSON deserialization builds from files holding a "features" array. Each struct
 * keeps private readonly fields tagged with the JSON key names and exposes them in French through
 * its read-only interface. Each helper class is the root object whose Territoires property
 * receives that array. Departement and Commune also hold a parent object that is not part of the
 * contract, so only their constructors set it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MyKernel.BI.Execution.Helper.LocalisationClassesJSONHelper
{
    /// <summary>
    /// Pays has no constructor, so the serializer is the only thing that fills it. It writes
    /// straight into the private readonly fields named by DataMember, and a default Pays returns
    /// null from every property.
    /// </summary>
    [DataContract]
    public readonly struct Pays : IReadOnlyPays
    {
        [DataMember (Name ="name")]
        private readonly String name;
        [DataMember(Name = "french_name")]
        private readonly String french_name;
        [DataMember(Name = "system_name")]
        private readonly String system_name;
        [DataMember(Name = "capital")]
        private readonly String capital;
        [DataMember(Name = "french_capital")]
        private readonly String french_capital;
        [DataMember(Name = "name_long")]
        private readonly String name_long;
        [DataMember(Name = "iso_a2")]
        private readonly String iso_a2;
        [DataMember(Name = "iso_a3")]
        private readonly String iso_a3;
        [DataMember(Name = "continent")]
        private readonly String continent;
        #region Implementation IReadOnlyPays
        public string NomAnglais => name;

        public string NomFrancais => french_name;

        public string NomSysteme => system_name;

        public string CapitaleAnglais => capital;

        public string CapitaleFrancais => french_capital;

        public string NomLongAnglais => name_long;

        public string CodeIsoA2 => iso_a2;

        public string CodeIsoA3 => iso_a3;

        public string Continent => continent;


        #endregion
    }
    /// <summary>
    /// Territoires stays null until deserialization or a setter assigns the list, because the
    /// backing field starts uninitialized.
    /// </summary>
    [DataContract]
    public class PaysHelper
    {
        List<Pays> features;
        public PaysHelper() { }
        [DataMember(Name = "features")]
        public List<Pays> Territoires{ get => features; set => features = value; }
    }

    [DataContract]
    public readonly struct Departement : IReadOnlyDepartement
    {
        [DataMember(Name = "fr_name")]
        private readonly String fr_name;
        [DataMember(Name = "system_name")]
        private readonly String system_name;
        [DataMember(Name = "national_code")]
        private readonly String national_code;
        [DataMember(Name = "prefecture")]
        private readonly String prefecture;
        /// <summary>
        /// Stored as text, exactly as read from the "parent_id" key.
        /// </summary>
        [DataMember(Name = "parent_id")]
        private readonly String parent_id;

        /// <summary>
        /// This field has no DataMember, so it is never read from JSON. The serializer does not run
        /// the constructor, which leaves Region null on a deserialized department; only the
        /// constructor sets it.
        /// </summary>
        private readonly IReadOnlyRegion region;

        /// <summary>
        /// Each argument lands in the field tagged with its JSON key: chefLieu goes to "prefecture"
        /// and idParent goes to "parent_id".
        /// </summary>
        public Departement(string nom, string nomSysteme, string code, string chefLieu, string idParent, IReadOnlyRegion region)
        {
            this.fr_name = nom;
            this.system_name = nomSysteme;
            this.national_code = code;
            this.prefecture = chefLieu;
            this.parent_id = idParent;
            this.region = region;
        }
        
        #region Implementation IReadOnlyDepartement
        public string Nom => fr_name;

        public string NomSysteme => system_name;

        public string Code => national_code;

        public string ChefLieu => prefecture;

        public string IdParent => parent_id;

        public IReadOnlyRegion Region => region;
     
        #endregion
    }

    [DataContract]
    public sealed class DepartementHelper
    {
        List<Departement> features;
        public DepartementHelper() { } 
        [DataMember(Name = "features")]
        public List<Departement> Territoires { get => features; set => features = value; }
    }

    [DataContract]
    public readonly struct Commune : IReadOnlyCommune
    {
        [DataMember(Name = "fr_name")]
        private readonly String fr_name;        
        [DataMember(Name = "system_name")]
        private readonly String system_name;
        [DataMember(Name = "national_code")]
        private readonly String national_code;
        /// <summary>
        /// Holds the department code read from the "department" key. It is exposed as
        /// CodeDepartement and is separate from the Departement object below.
        /// </summary>
        [DataMember(Name = "department")]
        private readonly String department;
        [DataMember(Name = "postal_code")]
        private readonly String postal_code;

        /// <summary>
        /// Like Departement.region, this field is outside the contract, so it is set only through
        /// the constructor and stays null after deserialization.
        /// </summary>
        private readonly IReadOnlyDepartement departement;

        /// <summary>
        /// The arguments run codePostal then codeDepartement, the reverse of the field
        /// declarations. Callers must pass them in this order, or the postal code and the
        /// department code swap.
        /// </summary>
        public Commune(string nom, string nomSysteme, string code, string codePostal, string codeDepartement, IReadOnlyDepartement departement)
        {
            this.fr_name = nom;
            this.system_name = nomSysteme;
            this.national_code = code;
            this.postal_code = codePostal;
            this.department = codeDepartement;
            this.departement = departement;
        }

        #region Implementation IReadOnlyCommune
        public string Nom => fr_name;
        public string NomSysteme => system_name;
        public string Code => national_code;
        public string CodeDepartement => department;
        public string CodePostal => postal_code;

        public IReadOnlyDepartement Departement => departement;
        #endregion
    }

    [DataContract]
    public sealed class CommuneHelper
    {
        List<Commune> features;
        public CommuneHelper() { }
        [DataMember(Name = "features")]
        public List<Commune> Territoires { get => features; set => features = value; }
    }

    /// <summary>
    /// All four fields are in the contract and there is no parent reference. A Region therefore has
    /// the same contents whether it comes from the constructor or from JSON.
    /// </summary>
    [DataContract]
    public readonly struct Region : IReadOnlyRegion
    {
        [DataMember(Name = "fr_name")]
        private readonly String fr_name;
        [DataMember(Name = "system_name")]
        private readonly String system_name;
        [DataMember(Name = "national_code")]
        private readonly String national_code;
        [DataMember(Name = "id")]
        private readonly String id;
        /// <summary>
        /// The id argument is stored under the "id" key and returned by Id. It is distinct from
        /// Code, which comes from "national_code".
        /// </summary>
        public Region(string nom, string nomSysteme, string code, string id) 
        {
            this.fr_name = nom;
            this.system_name= nomSysteme;
            this.national_code= code;
            this.id = id;
        }

        #region Implementation IReadOnlyRegion
        public string Nom => fr_name;

        public string NomSysteme => system_name;

        public string Code => national_code;

        public string Id => id;

        #endregion
    }

    [DataContract]
    public class RegionHelper
    {
        List<Region> features;
        public RegionHelper() { }
        [DataMember(Name = "features")]
        public List<Region> Territoires { get => features; set => features = value; }
    }
}
