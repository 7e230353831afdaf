using System.Runtime.Serialization;

namespace MyKernel.BI.Persistance.MyEnum
{
    /// <summary>
    /// Différents type de categorie mySystem
    /// </summary>
    [DataContract(Name = "ProjectStorage", Namespace = "TelbeZa.DataContract")]
    public enum EnumStockageMySystem
    {
        /// <summary>
        /// mySystem est fenêtré sous la forme d'un dossier
        /// </summary>
        [EnumMember(Value = "Folder")]
        Dossier,
        /// <summary>
        /// Mysystem est fenêtré dans un ficher zip
        /// </summary>
        [EnumMember(Value = "Zip")]
        Zip
    }
}
