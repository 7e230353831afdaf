/*
 * Exposes the persistence service and the Jeton that an implementation holds.
 */
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;

namespace MyMessenger.BI.Persistance.Interface
{
    public interface IPersistanceMySystemClientLectureMessenger
    {
        IPersistanceMySystemSimple ServicePersistanceMySystem { get; }
        Jeton Jeton { get; }
    }
}
