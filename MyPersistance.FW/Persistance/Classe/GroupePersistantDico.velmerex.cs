using MyPersistance.FW.Persistance.Interface;

namespace MyPersistance.FW.Persistance.Classe
{
    /// <summary>Members of GroupePersistantDico that 035's DTOs call (velmerex).</summary>
    public static class GroupePersistantDicoVelmerex
    {
        /// <summary>
        /// The new object of a group of a list, for GetListAndRemove's factory (CenterReportListingDTO's fields): the list
        /// then loads it from that group (Charger removes what it reads, so it is not loaded here).
        /// </summary>
        public static T ChargerProprietesUnitaire<T>(this GroupePersistantDico groupe) where T : IEnregistrable, new() => new T();
    }
}
