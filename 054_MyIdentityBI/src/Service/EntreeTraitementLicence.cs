/*
 * Describes a license processing request as an immutable value. It carries the version, license
 * key, server serial number and name, an NFR flag and a flag to activate embedded licenses. It
 * also holds a list of assignments (EntreeAttributionLicence) and a list of integer ids to release
 * under "liberations". The constructor always gives both lists a fresh non-null instance, so code
 * that builds the request can iterate them without null checks. Deserialized values skip the
 * constructor, so there the lists may still be null when the keys are absent.
 */
namespace MyIdentity.BI.Service
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using MyIdentity.BI.MyEnum;

    [DataContract(Name = "EntreeTraitementLicence", Namespace = "TelbeZa.DataContract")]
    public readonly struct EntreeTraitementLicence
    {
        [DataMember(Name = "version")]
        private readonly string m_Version;

        [DataMember(Name = "license_key")]
        private readonly string m_CleLicence;

        [DataMember(Name = "server_serial_number")]
        private readonly string m_NumeroSeriesServeur;

        [DataMember(Name = "server_name")]
        private readonly string m_NomServeur;

        [DataMember(Name = "is_nfr")]
        private readonly bool m_IsNFR;

        /// <summary>
        /// Optional on the wire, unlike the scalar members above, because a request may only assign
        /// or only release.
        /// </summary>
        [DataMember(Name = "assignments", IsRequired = false)]
        private readonly List<EntreeAttributionLicence> m_Attributions;

        /// <summary>
        /// Plain int ids, matching the int LicenceId returned in SortieAttributionLicence.
        /// </summary>
        [DataMember(Name = "liberations", IsRequired = false)]
        private readonly List<int> m_Liberations;

        [DataMember(Name = "activate_embedded")]
        private readonly bool m_ActiverEmbedded;

        /// <summary>
        /// The lists passed in are copied, not kept: changing the caller's list after construction
        /// does not change the request.
        /// </summary>
        public EntreeTraitementLicence(
            string version, 
            string cleLicence, 
            string numeroSeriesServeur, 
            string nomServeur, 
            bool isNfr, 
            List<EntreeAttributionLicence> attributions, 
            List<int> liberations,
            bool activerEmbedded)
        {
            this.m_Version = version;
            this.m_CleLicence = cleLicence;
            this.m_NumeroSeriesServeur = numeroSeriesServeur;
            this.m_NomServeur = nomServeur;
            this.m_IsNFR = isNfr;
            this.m_ActiverEmbedded = activerEmbedded;

            // The field is set before the Attributions getter is used, so the AddRange below
            // targets the new list.
            this.m_Attributions = new List<EntreeAttributionLicence>();
            // A null or empty input leaves an empty list. For example, passing null gives
            // Attributions.Count == 0 rather than a null list.
            if (attributions != null && attributions.Count > 0)
            {
                this.Attributions.AddRange(attributions);
            }

            // Same rule as for assignments: a new list, filled only when the input has items.
            this.m_Liberations = new List<int>();
            if (liberations != null && liberations.Count > 0)
            {
                this.Liberations.AddRange(liberations);
            }
        }

        public string Version
        {
            get
            {
                return this.m_Version;
            }
        }

        public string CleLicence
        {
            get
            {
                return this.m_CleLicence;
            }
        }

        public string NumeroSeriesServeur
        {
            get
            {
                return this.m_NumeroSeriesServeur;
            }
        }

        public string NomServeur
        {
            get
            {
                return this.m_NomServeur;
            }
        }

        public bool IsNFR
        {
            get
            {
                return this.m_IsNFR;
            }
        }

        public List<EntreeAttributionLicence> Attributions
        {
            get
            {
                return this.m_Attributions;
            }
        }

        public List<int> Liberations
        {
            get
            {
                return this.m_Liberations;
            }
        }

        public bool ActiverEmbedded
        {
            get
            {
                return this.m_ActiverEmbedded;
            }
        }
    }
}
