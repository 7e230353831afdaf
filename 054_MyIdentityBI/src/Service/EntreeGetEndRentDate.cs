/*
 * Describes a request for the end date of a rental, made of a license id string and a flag saying
 * whether the license is rental.
 */
namespace MyIdentity.BI.Service
{
    using System.Runtime.Serialization;

    [DataContract(Name = "EntreeGetEndRentDate", Namespace = "TelbeZa.DataContract")]
    public sealed class EntreeGetEndRentDate
    {
        [DataMember(Name = "license_id", IsRequired = false)]
        private string m_IdLicence;

        /// <summary>
        /// A bool with no value set reads as false, so an absent "is_locative" on read also gives
        /// false.
        /// </summary>
        [DataMember(Name = "is_locative", IsRequired = false)]
        private bool m_IsLocatif;

        public EntreeGetEndRentDate()
        {
        }

        public string IdLicence
        {
            get
            {
                return m_IdLicence;
            }
            set
            {
                m_IdLicence = value;
            }
        }

        public bool IsLocatif
        {
            get 
            { 
                return m_IsLocatif;
            }
            set
            {
                m_IsLocatif = value; 
            }
        }
    }
}
