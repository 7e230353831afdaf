using System.Runtime.Serialization;

namespace MyKernel.BI.BI.MyEnum
{
    /// <summary>
    /// The wire names come from EnumMember and not from the member names.
    /// </summary>
    [DataContract(Name = "ProjectItemType", Namespace = "TelbeZa.DataContract")]
    public enum EnumItemProjetType
    {
        [EnumMember(Value = "Model")]
        Modele,
        [EnumMember(Value = "Folder")]
        Dossier,
        [EnumMember(Value = "Connection")]
        Connexion,
        [EnumMember(Value = "Project")]
        Projet,
        ModeleSource,
        // The data editor's tree kinds: database and REST connections, the datawarehouse tab, file models, hierarchies, consolidation models.
        ConnexionBaseDeDonnee,
        CONNEXIONDATABASEDATA,
        CONNEXIONRESTDATA,
        DataWareHouse,
        FichierData,
        Hierarchie,
        ModeleDataConso,
    }
}
