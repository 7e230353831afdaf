/*
 * Carries a collaborative container across a data contract boundary. It adds a project item type
 * and a rights payload to the identifier, parent identifier, modifier token, usage flag and item
 * that the base class takes. The constructor passes those five shared values to the base and sets
 * the two extra ones through their properties.
 */
using System.Runtime.Serialization;
using MyCore.FW.Classe;
using MyCore.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// The contract Name and Namespace make up the serialized identity of this type, so changing
    /// either breaks peers that expect the current names.
    /// </summary>
    [DataContract(Name = "CollaborativeContainerData", Namespace = "TelbeZa.DataContract")]
    public sealed class ConteneurCollaboratifDataContractData : ConteneurCollaboratifDataContractBase
    {
        private EnumItemProjetType _itemProjetType;
        private GroupePersistantBinaire _droit;

        public ConteneurCollaboratifDataContractData(EnumItemProjetType itemProjetType, string identifiant, string idParent, Jeton jetonModificateur, bool isUtilised, GroupePersistantBinaire item, GroupePersistantBinaire droit)
            : base(identifiant, idParent, jetonModificateur, isUtilised, item)
        {
            ItemProjetType = itemProjetType;
            Droit = droit;
        }

        /// <summary>
        /// Cette classe possède un <see cref="EnumItemProjetType"/>.
        /// </summary>
        [DataMember(Name = "ContainerProjectItemType")]
        public EnumItemProjetType ItemProjetType
        {
            get
            {
                return _itemProjetType;
            }
            set
            {
                _itemProjetType = value;
            }
        }

        /// <summary>
        /// Kept apart from the item payload handed to the base: two separate binary groups travel
        /// side by side.
        /// </summary>
        [DataMember(Name = "Right")]
        public GroupePersistantBinaire Droit
        {
            get
            {
                return _droit;
            }
            set
            {
                _droit = value;
            }
        }
    }
}
