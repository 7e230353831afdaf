/*
 * Carries a collaborative container for messaging across a data contract boundary. On top of the
 * base's identifier, parent, modifier token, usage flag and item, it records a diffusion type and
 * whether the container is a folder. The constructor passes the shared values to the base and sets
 * the two extra ones, which serialize as Type and IsFolder.
 */
using System;
using System.Runtime.Serialization;
using MyCore.FW.Classe;
using MyCore.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.BI.Classe
{
    [DataContract(Name = "CollaborativeContainerMessenger", Namespace = "TelbeZa.DataContract")]
    public sealed class ConteneurCollaboratifDataContractMessenger : ConteneurCollaboratifDataContractBase
    {
        private EnumTypeDiffusion _typeDiffusion;
        private bool _isDossier;

        public ConteneurCollaboratifDataContractMessenger(EnumTypeDiffusion typeDiffusion, bool isDossier, string identifiant, string idParent, Jeton jetonModificateur, bool isUtilised, GroupePersistantBinaire item)
            : base(identifiant, idParent, jetonModificateur, isUtilised, item)
        {
            TypeDiffusion = typeDiffusion;
            IsDossier = isDossier;
        }

        [DataMember(Name = "Type")]
        public EnumTypeDiffusion TypeDiffusion
        {
            get
            {
                return _typeDiffusion;
            }
            set
            {
                _typeDiffusion = value;
            }
        }

        /// <summary>
        /// If a payload omits IsFolder, the data contract serializer does not run the constructor,
        /// so the flag stays false.
        /// </summary>
        [DataMember(Name = "IsFolder")]
        public bool IsDossier
        {
            get
            {
                return _isDossier;
            }
            set
            {
                _isDossier = value;
            }
        }
    }
}
