/*
 * Holds three addresses as an immutable struct: the Center, its API and its authentication
 * endpoint. They are sent as CenterUrl, ApiUrl and AuthenticationUrl.
 */
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    [DataContract(Name = "CenterInformations", Namespace = "TelbeZa.DataContract")]
    public readonly struct InfosCenterDTO
    {
        [DataMember(Name = "CenterUrl")]
        private readonly string _adresseCenter;

        [DataMember(Name = "ApiUrl")]
        private readonly string _adresseApi;

        [DataMember(Name = "AuthenticationUrl")]
        private readonly string _adresseAuthentification;

        /// <summary>
        /// The values are stored as given, with no check; a default instance has all three null.
        /// </summary>
        public InfosCenterDTO(string adresseCenter, string adresseApi, string adresseAuthentification)
        {
            _adresseCenter = adresseCenter;
            _adresseApi = adresseApi;
            _adresseAuthentification = adresseAuthentification;
        }

        public string AdresseCenter => _adresseCenter;

        public string AdresseApi => _adresseApi;

        public string AdresseAuthentification => _adresseAuthentification;
    }
}
