namespace MyPersistance.FW.Persistance
{
    /// <summary>
    /// The names that a program's start hands to the persistence (063 InjecteurPersistance); they are read
    /// through a hider there, so what they name stays unreadable (README, "Hidden strings").
    /// </summary>
    public static class InjecteurDependance
    {
        public static IReadOnlyList<string> Noms { get; private set; } = [];

        public static void Initialiser(string[] noms)
        {
            Noms = noms;
        }
    }
}
