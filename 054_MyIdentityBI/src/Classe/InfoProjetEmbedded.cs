/*
 * Immutable project description (name, id, client id and client secret) exposed through read-only
 * properties and serialized from the private fields. The contract name InfoProjectEmbedded and
 * member names such as Name differ from the C# names, so serialized data follows the attribute
 * names; ClientSecret is part of that serialized form.
 */
using System.Runtime.Serialization;

namespace MyIdentity.BI.Classe
{
    [DataContract(Name = "InfoProjectEmbedded", Namespace = "TelbeZa.DataContract")]
    public readonly struct InfoProjetEmbedded
    {
        [DataMember(Name = "Name")]
        private readonly string _nom;

        [DataMember(Name = "Id")]
        private readonly int _id;

        [DataMember(Name = "ClientId")]
        private readonly string _clientId;

        [DataMember(Name = "ClientSecret")]
        private readonly string _clientSecret;

        public InfoProjetEmbedded(string nom, int id, string clientId, string clientSecret)
        {
            _nom = nom;
            _id = id;
            _clientId = clientId;
            _clientSecret = clientSecret;
        }

        public string Nom => _nom;

        public int Id => _id;

        public string ClientId => _clientId;

        public string ClientSecret => _clientSecret;
    }
}
