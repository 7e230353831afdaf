/*
 * Data contract carrying a person's identity, contact details, company, optional distributor
 * information, and the machine, session and operating system. Each property maps to a snake_case
 * or lowercase wire name that differs from the C# name. Every member is required except the two
 * distributor fields.
 */
using System.Runtime.Serialization;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.MyEnum;

namespace MyBuilder.RUI.Service
{
    #region Signature

    [DataContract(Name = "EntreeVerificationMail", Namespace = "TelbeZa.DataContract")]
    public sealed class EntreeVerificationMail
    {
        private string m_Nom;
        private string m_Prenom;
        /// <summary>
        /// An enum member: its value is serialized through EnumCivilite's own contract, and the
        /// default is the enum's zero value.
        /// </summary>
        private EnumCivilite m_Civilite;
        private string m_Tel;
        private string m_Mail;
        private string m_NomSociete;
        private string m_Distributeur;
        private string m_DistributeurId;
        private string m_Machine;
        private string m_Session;
        private string m_OsVersion;

        #region Propriétés

        /// <summary>
        /// last_name maps to Nom and first_name to Prenom, so the wire order is not the display
        /// order.
        /// </summary>
        [DataMember(Name = "last_name", IsRequired = true)]
        public string Nom
        {
            get { return m_Nom; }
            set { m_Nom = value; }
        }

        [DataMember(Name = "first_name", IsRequired = true)]
        public string Prenom
        {
            get { return m_Prenom; }
            set { m_Prenom = value; }
        }

        [DataMember(Name = "civility", IsRequired = true)]
        public EnumCivilite Civilite
        {
            get { return m_Civilite; }
            set { m_Civilite = value; }
        }

        [DataMember(Name = "phone", IsRequired = true)]
        public string Tel
        {
            get { return m_Tel; }
            set { m_Tel = value; }
        }

        [DataMember(Name = "email_address", IsRequired = true)]
        public string Mail
        {
            get { return m_Mail; }
            set { m_Mail = value; }
        }

        /// <summary>
        /// The company name travels under the wire name account.
        /// </summary>
        [DataMember(Name = "account", IsRequired = true)]
        public string NomSociete
        {
            get { return m_NomSociete; }
            set { m_NomSociete = value; }
        }

        /// <summary>
        /// Optional, like distrib_id: the contract can be sent without a distributor and the member
        /// is then left at null.
        /// </summary>
        [DataMember(Name = "assigned_account", IsRequired = false)]
        public string Distributeur
        {
            get { return m_Distributeur; }
            set { m_Distributeur = value; }
        }

        /// <summary>
        /// Same wire name as in EntreeDistributorName, so both contracts share the distributor id
        /// key.
        /// </summary>
        [DataMember(Name = "distrib_id", IsRequired = false)]
        public string IdDistributeur
        {
            get { return m_DistributeurId; }
            set { m_DistributeurId = value; }
        }

        [DataMember(Name = "machine", IsRequired = true)]
        public string Machine
        {
            get { return m_Machine; }
            set { m_Machine = value; }
        }

        [DataMember(Name = "session", IsRequired = true)]
        public string Session
        {
            get { return m_Session; }
            set { m_Session = value; }
        }

        /// <summary>
        /// Required like machine and session, and serialized as os_version.
        /// </summary>
        [DataMember(Name = "os_version", IsRequired = true)]
        public string VersionSystemeExploitation
        {
            get { return m_OsVersion; }
            set { m_OsVersion = value; }
        }

        #endregion
    }

    #endregion
}
