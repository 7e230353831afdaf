namespace MyPersistance.FW.Persistance.Classe
{
    public partial class GroupePersistantDico
    {
        /// <summary>
        /// The entry at this position, in the order the entries were added or read (written from its callers in 030,
        /// which read the two values of a saved condition as entries 0 and 1).
        /// </summary>
        public DonneePersistanteBase this[int index] => _donnees[index];
    }
}
