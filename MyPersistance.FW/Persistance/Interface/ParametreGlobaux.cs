namespace MyPersistance.FW.Persistance.Interface
{
    /// <summary>
    /// Les clés et noms de fichiers des paramètres globaux d'un serveur : ses préférences, la liste de
    /// ses serveurs secondaires, et les clés d'une source enregistrée (sa configuration et le chemin du projet).
    /// </summary>
    public static class ParametreGlobaux
    {
        /// <summary>Le fichier des préférences du serveur.</summary>
        public const string ClePreferenceServeur = "PreferenceServer.xml";

        /// <summary>Le fichier de la liste des serveurs secondaires.</summary>
        public const string CleListeSourcesServeur = "SecondServers.xml";

        /// <summary>La clé de la liste des serveurs secondaires.</summary>
        public const string CleServeurSecondaire = "SecondServers";

        /// <summary>Le groupe de la configuration d'une source enregistrée.</summary>
        public const string CleParametre = "Configuration";

        /// <summary>Le chemin du projet dans la configuration d'une source.</summary>
        public const string CleCheminSrcSource = "MySystemPath";
    }
}
