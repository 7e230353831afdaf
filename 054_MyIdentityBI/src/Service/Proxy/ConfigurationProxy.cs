/*
 * Holds proxy settings as an immutable value: an active flag, an address, a port, a user name and
 * a password field named CryptedPassword. All of them are serialized under the contract name
 * ProxySettings.
 */
namespace MyIdentity.BI.Service.Proxy
{
    using System.Runtime.Serialization;

    [DataContract(Name = "ProxySettings", Namespace = "TelbeZa.DataContract")]
    public readonly struct ConfigurationProxy
    {
        [DataMember(Name = "IsActive")]
        private readonly bool m_IsActif;

        [DataMember(Name = "Address")]
        private readonly string m_Adresse;

        /// <summary>
        /// The port is kept as a string, so any parsing or range check happens wherever the setting
        /// is used.
        /// </summary>
        [DataMember(Name = "Port")]
        private readonly string m_Port;

        [DataMember(Name = "Username")]
        private readonly string m_Username;

        /// <summary>
        /// Stored and serialized exactly as given; nothing in this type transforms it.
        /// </summary>
        [DataMember(Name = "CryptedPassword")]
        private readonly string m_PasswordCrypted;

        /// <summary>
        /// Assigns each argument unchanged; nothing here requires an address or port when isActif
        /// is true.
        /// </summary>
        public ConfigurationProxy(
            bool isActif,
            string adresse,
            string port,
            string username,
            string passwordCrypted)
        {
            this.m_IsActif = isActif;
            this.m_Adresse = adresse;
            this.m_Port = port;
            this.m_Username = username;
            this.m_PasswordCrypted = passwordCrypted;
        }

        public bool IsActif
        {
            get
            {
                return this.m_IsActif;
            }
        }

        public string Adresse
        {
            get
            {
                return this.m_Adresse;
            }
        }

        public string Port
        {
            get
            {
                return this.m_Port;
            }
        }

        public string Username
        {
            get
            {
                return this.m_Username;
            }
        }

        public string PasswordCrypted
        {
            get
            {
                return this.m_PasswordCrypted;
            }
        }
    }
}
