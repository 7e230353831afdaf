/*
 * Serializable name-and-values attribute using the data contract names attribute, name and values.
 * Valeurs has no initializer, so it stays null until assigned or deserialized.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    [DataContract(Name = "attribute")]
    public sealed class AttributDTO
    {
        private string _nom;
        private List<string> _valeurs;

        [DataMember(Name = "name")]
        public string Nom
        {
            get { return _nom; }
            set { _nom = value; }
        }

        [DataMember(Name = "values")]
        public List<string> Valeurs
        {
            get { return _valeurs; }
            set { _valeurs = value; }
        }
    }
}
