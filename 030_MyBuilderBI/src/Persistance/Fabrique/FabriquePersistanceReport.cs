/*
 * Factory that returns a new PersistanceReport, typed as IPersistanceReport, on every call.
 */
using MyBuilder.BI.Persistance.Interface;
using MyBuilder.BI.Persistance.Classe;

namespace MyBuilder.BI.Persistance.Fabrique;

public static class FabriquePersistanceReport
{
    public static IPersistanceReport Fabriquer()
    {
        return new PersistanceReport();
    }
}
