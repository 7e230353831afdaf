/*
 * An identifiable object whose identifier can be replaced through SetIdentifiant.
 */
using GalroVik.FW.Interface;


namespace MyKernel.BI.BI.Interface
{
    public interface IIdentifiableModifiable : IIdentifiable
    {
        void SetIdentifiant(string newId);
    }
}
