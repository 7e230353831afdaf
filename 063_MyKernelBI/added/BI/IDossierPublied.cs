using MyPersistance.FW.Persistance.Interface;

namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// Un dossier publié : un ensemble nommé de modèles mis à disposition, copiable et persisté.
    /// </summary>
    public interface IDossierPublied : INom, ICopyable, IEnregistrable
    {
    }
}
