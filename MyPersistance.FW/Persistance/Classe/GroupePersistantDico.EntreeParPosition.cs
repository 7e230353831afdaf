namespace MyPersistance.FW.Persistance.Classe
{
    public partial class GroupePersistantDico
    {
        /// <summary>
        /// The entry at this position, in the order the entries were added or read (its callers are in 030,
        /// which read the two values of a saved condition as entries 0 and 1).
        /// </summary>
        public DonneePersistanteBase this[int index] => _donnees[index];

        /// <summary>
        /// Gray key of a group's type, numbered per entry (its caller is in 030, which looks the sources of a
        /// multi-report up under it), its own name.
        /// </summary>
        public const string CleType = nameof(CleType);
    }
}
