namespace VelmeRex.BI.Constante.Gray.MiseEnForme
{
    /// <summary>Keys of MiseEnFormeDTO in the desktop (Gray) form: its group key is the Cle of its ClasseAutomatized.</summary>
    internal static class BIConstanteMiseEnFormeKPIGraySerial
    {
        internal static class Cle
        {
            public const string GroupePersistantCle = "MiseEnForme";
        }
    }

    /// <summary>Keys and default of MiseEnFormeDetailDTO: its group key is the Cle of its ClasseAutomatized, its default colour the ValeurParDefaut of Couleur.</summary>
    internal static class BIConstanteMiseEnFormeDetailKPIGrayDataContract
    {
        internal static class Cle
        {
            public const string GroupePersistantCle = "MiseEnFormeDetail";
        }

        internal static class Default
        {
            public const string Couleur = "#FFF";
        }
    }

    /// <summary>Keys of OngletDTO: its group key is the Cle of its ClasseAutomatized.</summary>
    internal static class BIConstanteOngletGrayDataContract
    {
        internal static class Cle
        {
            public const string GroupePersistantCle = "Onglet";
        }
    }
}

namespace VelmeRex.BI.Classe.DTO
{
    using MyKernel.BI.BI.Interface;
    using MyPersistance.FW.Persistance.Classe;
    using MyPersistance.FW.Persistance.Interface;

    /// <summary>Helpers of the DTOs' persistence.</summary>
    internal static class CHelp
    {
        /// <summary>
        /// Writes an element held by a DTO into a group of the element's key inside the DTO's group (BlockDTO's report,
        /// where CenterReportBaseDTO.TryChargerCenterReportBase looks for it when the block loads); nothing when there is
        /// no element.
        /// </summary>
        public static void PostChargerIEnregistrable(GroupePersistantDico groupe, IEnregistrable? element, EnumEnregistrerArgs args)
        {
            groupe.AjouterIEnregistrable(args, element);
        }
    }
}
