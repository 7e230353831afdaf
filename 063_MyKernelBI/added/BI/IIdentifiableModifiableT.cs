using GalroVik.FW.Interface;

namespace MyKernel.BI.BI.Interface
{
    /// <summary>
    /// Un élément dont l'identifiant typé peut être remplacé après sa création.
    /// </summary>
    public interface IIdentifiableModifiable<in T> where T : IIdentifiant
    {
        void SetIdentifiant(T identifiant);
    }
}
