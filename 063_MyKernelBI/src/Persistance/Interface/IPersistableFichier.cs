using MyKernel.BI.Persistance.MyEnum;

namespace MyKernel.BI.Persistance.Interface
{
    /// <summary>
    /// L'interface permet d'indiquer le type de persistance d'un fichier
    /// Cela permet de retrouver la route à prendre lors de cette persistance
    /// </summary>
    public interface IPersistableFichier
    {
        /// <summary>
        /// Retourn le type de sauvegarde effectué pour un fichier
        /// </summary>
        EnumTypeStockageFichier TypeStockageFichier { get; }
    }
}
