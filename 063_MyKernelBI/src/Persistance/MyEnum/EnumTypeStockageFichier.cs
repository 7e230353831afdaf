using System.Runtime.Serialization;

namespace MyKernel.BI.Persistance.MyEnum
{
    /// <summary>
    /// Le type de stockage mySystem que le fichier à utilisé
    /// ie en xml / en binaire dans le mySystem
    /// </summary>
    [DataContract(Name = "FileStorage", Namespace = "TelbeZa.DataContract")]
    public enum EnumTypeStockageFichier
    {
        /// <summary>
        /// Le fichier a été stocké dans MySystem en xml
        /// </summary>
        [EnumMember(Value = "Xml")]
        XML,

        /// <summary>
        /// Le fichier a été sauvegardé dans mySystem en binaire
        /// </summary>
        [EnumMember(Value = "Binary")]
        Binaire
    }
}
