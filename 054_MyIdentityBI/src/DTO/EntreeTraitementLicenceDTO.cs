/*
 * Bundles a batch of licence work under one licence key: a list of assignments, a list of
 * releases, and a flag to activate embedded use.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using MyCore.FW.Helper;

namespace MyIdentity.BI.DTO
{
    [DataContract(Name = "EntreeTraitementLicenceDTO", Namespace = "TelbeZa.DataContract")]
    public sealed class EntreeTraitementLicenceDTO
    {
        private string cleLicence;
        private List<EntreeAttributionLicenceDTO> attributions;
        private List<EntreeLiberationLicenceDTO> liberations;
        private bool activerEmbedded;

        /// <summary>
        /// Starting both lists empty lets callers Add without a null check. A serializer that skips
        /// constructors, as the data-contract serializer does, leaves them null when assignments or
        /// liberations are absent from the payload.
        /// </summary>
        public EntreeTraitementLicenceDTO()
        {
            Attributions = new List<EntreeAttributionLicenceDTO>();
            Liberations = new List<EntreeLiberationLicenceDTO>();
        }

        [DataMember(Name = "license_key")]
        public string CleLicence { get => cleLicence; set => cleLicence = value; }

        [DataMember(Name = "assignments", IsRequired = false)]
        public List<EntreeAttributionLicenceDTO> Attributions { get => attributions; set => attributions = value; }

        [DataMember(Name = "liberations", IsRequired = false)]
        public List<EntreeLiberationLicenceDTO> Liberations { get => liberations; set => liberations = value; }

        [DataMember(Name = "activate_embedded")]
        public bool ActiverEmbedded { get => activerEmbedded; set => activerEmbedded = value; }
    }
}
