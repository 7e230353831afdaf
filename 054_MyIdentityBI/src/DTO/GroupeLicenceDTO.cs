/*
 * Describes a licence group with its users and categories, on top of the members of
 * UserLicenceBaseDTOBase.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MyIdentity.BI.DTO
{
    /// <summary>
    /// IsReference makes the serializer write each object once and refer back to it afterwards, so
    /// a user or category reached twice in a graph keeps one identity.
    /// </summary>
    [DataContract(Name = "GroupeLicence", Namespace = "TelbeZa.DataContract", IsReference = true)]
    public sealed class GroupeLicenceDTO : UserLicenceBaseDTOBase
    {
        private List<UserLicenceDTO> users;
        private List<CategorieGroupeLicenceDTO> categories;

        /// <summary>
        /// The lists start empty for callers; deserialization that skips this constructor can leave
        /// them null.
        /// </summary>
        public GroupeLicenceDTO()
        {
            Users = new List<UserLicenceDTO>();
            Categories = new List<CategorieGroupeLicenceDTO>();
        }

        [DataMember(Name = "Users")]
        public List<UserLicenceDTO> Users { get => users; set => users = value; }

        [DataMember(Name = "Categories")]
        public List<CategorieGroupeLicenceDTO> Categories { get => categories; set => categories = value; }

        /// <summary>The store keeps no inactive groups: a group is active unless a caller says otherwise.</summary>
        [DataMember(Name = "IsActive")]
        public bool IsActive { get; set; } = true;

        [DataMember(Name = "IsRunnyGroupe")]
        public bool IsRunnyGroupe { get; set; }
    }
}
