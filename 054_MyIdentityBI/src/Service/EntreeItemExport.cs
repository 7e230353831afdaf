/*
 * Describes, as an immutable value, one node of a named tree sent with a connector export check.
 * Each node has a name, an identifier, an EnumTypeItem kind and a list of child nodes of the same
 * type. Serializing the root therefore walks the whole tree.
 */
namespace MyIdentity.BI.Service
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract(Name = "EntreeItemExport", Namespace = "TelbeZa.DataContract")]
    public readonly struct EntreeItemExport
    {
        [DataMember(Name = "name")]
        private readonly string m_Nom;

        [DataMember(Name = "identifiant")]
        private readonly string m_Identifiant;

        [DataMember(Name = "type")]
        private readonly EnumTypeItem m_Type;

        /// <summary>
        /// The serialized key is "childs". A leaf may carry either null or an empty list here, and
        /// readers must handle both.
        /// </summary>
        [DataMember(Name = "childs")]
        private readonly List<EntreeItemExport> m_Enfants;

        /// <summary>
        /// Stores the child list by reference, so the node is only as fixed as that list.
        /// </summary>
        public EntreeItemExport(string nom, string identifiant, EnumTypeItem type, List<EntreeItemExport> enfants)
        {
            this.m_Nom = nom;
            this.m_Identifiant = identifiant;
            this.m_Type = type;
            this.m_Enfants = enfants;
        }

        public string Nom
        {
            get
            {
                return this.m_Nom;
            }
        }

        public string Identifiant
        {
            get
            {
                return this.m_Identifiant;
            }
        }

        public EnumTypeItem Type
        {
            get
            {
                return this.m_Type;
            }
        }

        public List<EntreeItemExport> Enfants
        {
            get
            {
                return this.m_Enfants;
            }
        }
    }
}
