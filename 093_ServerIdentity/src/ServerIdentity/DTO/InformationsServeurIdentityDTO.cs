using System.Text.Json.Serialization;

namespace ServerIdentity.DTO
{
    /// <summary>
    /// Informations du serveur d'identité.
    /// </summary>
    public sealed class InformationsServeurIdentityDTO
    {
        /// <summary>
        /// Numero de release du serveur
        /// </summary>
        [JsonPropertyName("version")]
        public string? Version
        {
            get; set;
        }

        /// <summary>
        /// Version longue.
        /// </summary>
        [JsonPropertyName("longVersion")]
        public string? LongVersion
        {
            get; set;
        }

        /// <summary>
        /// Numero de revision du serveur
        /// </summary>
        [JsonPropertyName("revision")]
        public string? Revision
        {
            get; set;
        }

        /// <summary>
        /// Date de la compilation.
        /// </summary>
        [JsonPropertyName("compilation")]
        public string? Compilation
        {
            get; set;
        }

        /// <summary>
        /// L'editeur du serveur.
        /// </summary>
        [JsonPropertyName("editor")]
        public string? Editor
        {
            get; set;
        }

        /// <summary>
        /// Le nom de l'application d'administration du serveur d'identité.
        /// </summary>
        [JsonPropertyName("productName")]
        public string? ProductName
        {
            get; set;
        }

        #region Begin Migration Adressage
        /// <summary>
        /// L'adresse du client.
        /// </summary>
        [JsonPropertyName("urlClient")]
        public string? AdresseClient
        {
            get; set;
        }
        #endregion End Migration Adressage
    }
}
