using MyPersistance.FW.Persistance.Classe;

namespace MyPersistance.FW.Persistance.Interface
{
    /// <summary>
    /// Groupe de données persistantes (dictionnaire ou liste) : une clé et des enfants.
    /// </summary>
    public partial interface IGroupePersistance : IEnumerable<DonneePersistanteBase>
    {
        string Cle { get; }

        int Count { get; }

        void Add(DonneePersistanteBase donnee);
    }
}
