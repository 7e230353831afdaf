using VelmeRex.BI.Classe.DTO.Enum;
using System.Runtime.Serialization;

namespace ServerCenter.DTO.DashboardIndex
{
    /// <summary>
    /// Serialized by DataContract, so only members marked with DataMember appear, under the names
    /// given.
    /// </summary>
    [DataContract]
    public sealed class DashboardIndexDTO : ElementIndexDTOBase
    {
        /// <summary>
        /// Description
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }
        
        /// <summary>
        /// Propriétaires
        /// </summary>
        [DataMember(Name = "owners")]
        public List<string> Proprietaires { get; set; }
        
        /// <summary>
        /// Début de publication
        /// </summary>
        [DataMember(Name = "startPublication")]
        public string StartPublication { get; set; }

        /// <summary>
        /// Fin de la publication
        /// </summary>
        [DataMember(Name = "endPublication")]
        public string EndPublication { get; set; }

        /// <summary>
        /// Couleur de l'icône
        /// </summary>
        [DataMember(Name = "dashboardIconColor")]
        public string IconeTableauDeBord { get; set; }
        
        /// <summary>
        /// Date de dernière mise à jour
        /// </summary>
        [DataMember(Name = "lastDateETLOk")]
        public string LastDateETLOk { get; set; }

        /// <summary>
        /// Serialized as an enum value under "etatHorodatage".
        /// </summary>
        [DataMember(Name = "etatHorodatage")]
        public EnumEtatHorodatageReport EtatHorodatageReport { get; set; }
        
        public DashboardIndexDTO()
        {
            // Every instance is tagged as a dashboard in the shared index base type, so consumers
            // can tell it apart from other index items.
            TypeItem = EnumTypeItemDTO.DASHBOARD;
        }
    }
}
