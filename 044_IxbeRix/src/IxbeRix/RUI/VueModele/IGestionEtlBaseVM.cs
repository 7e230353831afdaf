/*
 * Contract for ETL-management view models: exposes the ETL service client, a read-write
 * persistence client, and whether an element may currently be deleted.
 */
using MyData.BI.Persistance.Classe;
using IxbeRix.RUI.Service;
using GalroVik.RUI.VueModele.Interface;

namespace IxbeRix.RUI.VueModele
{
    public interface IGestionEtlBaseVM : IVueModeleBase
    {
        bool CanSupprimerElement { get; }

        ServiceETLClient Service { get; }

        PersistanceMySystemClientLectureEcriture Persistance { get; }
    }
}
