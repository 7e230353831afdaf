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

namespace MyPersistance.FW.Persistance.Classe
{
    using MyException.FW.Classe;

    /// <summary>IEnregistrable's loading and saving with the default arguments, for the files that import only this namespace (038's converters, velmerex).</summary>
    public static class EnregistrableGroupeVelmerex
    {
        /// <summary>Loads the object from the group with the default arguments.</summary>
        public static RetourAvecListErreur Charger(this IEnregistrable objet, GroupePersistantDico groupe) => objet.Charger(groupe, EnumEnregistrerArgs.Defaut, false);

        /// <summary>Writes the object into the group with the default arguments.</summary>
        public static void Enregistrer(this IEnregistrable objet, GroupePersistantDico groupe) => objet.Enregistrer(groupe, EnumEnregistrerArgs.Defaut);
    }
}
